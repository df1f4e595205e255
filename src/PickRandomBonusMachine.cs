/*
 * Draws bonus picks by weight without replacement until the configured number of "EndBonus"
 * results has been drawn. Every result left undrawn is then reported as a non-winning. Amounts are
 * multiplied by the bet only for results flagged with ScaleResult. Each instance owns its own
 * Random, seeded from one shared static generator.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
	public class PickRandomBonusMachine : BonusMachine
	{
		static Random RandSeed = new Random();
		Random Rand;
		
		public PickRandomBonusMachine(PickRandomConfig pickConfig)
		{
			this.config = pickConfig;
			
			this.Rand = new Random(RandSeed.Next());
		}
		
		PickRandomConfig config;
		
		public PickRandomConfig Config
		{
			get { return config; }
		}
		
		public Queue<Resource> BuildWinnings(double betAmount, out Queue<Resource> NonWinnings)
		{
			Queue<Resource> winnings = new Queue<Resource>();
			NonWinnings = new Queue<Resource>();
			
			List<PickRandomResult> possibilities = new List<PickRandomResult>();
			
			foreach (PickRandomResult res in this.config.PossibleResults)
			{
				possibilities.Add(res);
			}
			
			int endBonusCount = 0;
			int nonEndBonusCount = 0;
			// Weights are summed again on every pass because each drawn result leaves the pool; if
			// a float rounding miss leaves no entry matched, index 0 is used.
			while (endBonusCount < Config.NumberFailPicksEndBonus)
			{
				float totalWeight = 0;
				foreach (PickRandomResult res in possibilities)
				{
					totalWeight += res.Weight;
				}
				
				float target = (float)Rand.NextDouble() * totalWeight;
				int testIndex = 0;
				for (int n = 0; n < possibilities.Count; n++)
				{
					if (target < possibilities[n].Weight)
					{
						testIndex = n;
						break;
					}
					
					target -= possibilities[n].Weight;
				}
				
				PickRandomResult poss = possibilities[testIndex];
				
				// The EndBonus that would close the bonus is rejected and redrawn, without leaving
				// the pool, until MinimumPicks other results have been drawn; e.g. with one fail
				// pick and a minimum of 2, an early EndBonus draw is discarded.
				if (poss.UnscaledWin.Name == "EndBonus")
				{
					if (endBonusCount + 1 == config.NumberFailPicksEndBonus)
					{
						if (nonEndBonusCount < Config.MinimumPicks)
						{
							continue;
						}
					}
				}
				else
				{
					nonEndBonusCount++;
				}
				
				winnings.Enqueue( new Resource(){ Name = poss.UnscaledWin.Name, Count = (poss.ScaleResult == true) ? poss.UnscaledWin.Count * betAmount : poss.UnscaledWin.Count } );
				// Remove takes out only one matching entry, so a result listed twice can still be
				// drawn again.
				possibilities.Remove(poss);
				
				if (poss.UnscaledWin.Name == "EndBonus")
				{
					endBonusCount++;
				}
			}
			
			foreach (PickRandomResult poss in possibilities)
			{
				NonWinnings.Enqueue( new Resource(){ Name = poss.UnscaledWin.Name, Count = (poss.ScaleResult == true) ? poss.UnscaledWin.Count * betAmount : poss.UnscaledWin.Count } );
			}
			
			
			return winnings;
		}
	}
}
