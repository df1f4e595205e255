/*
 * Builds the reveal order for a pair-finding bonus in which one configured result, drawn by
 * weight, is the prize. Every other result adds two decoy copies. Some decoys are revealed as
 * misses, and the rest are returned separately as unrevealed tiles. Each tile's amount is the
 * result's unscaled count times the bet. Every instance owns its own Random, seeded from one
 * shared static generator.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Engine
{
	public class FindPairBonusMachine : BonusMachine
	{
		static Random RandSeed = new Random();
		Random Rand;
		
		public FindPairBonusMachine(FindPairConfig pickConfig)
		{
			this.config = pickConfig;
			
			this.Rand = new Random(RandSeed.Next());
		}
		
		FindPairConfig config;
		
		public FindPairConfig Config
		{
			get { return config; }
		}
		
		public Queue<GraphicAndResource> BuildWinnings(double betAmount, out Queue<GraphicAndResource> NonWinnings)
		{
			// Two tiles are for the prize and the rest are failed picks, so the total runs from
			// MinimumPicks up to PossibleResults.Count - 1; e.g. a minimum of 3 with 6 results
			// gives 3, 4 or 5 picks.
			int totalPicks = this.config.MinimumPicks + Rand.Next(this.config.PossibleResults.Count - this.config.MinimumPicks);
			
			Queue<GraphicAndResource> winnings = new Queue<GraphicAndResource>();
			NonWinnings = new Queue<GraphicAndResource>();
			
			List<FindPairResult> possibilities = new List<FindPairResult>();
			
			foreach (FindPairResult res in this.config.PossibleResults)
			{
				possibilities.Add(res);
			}
			
			float totalWeight = 0;
			foreach (FindPairResult res in possibilities)
			{
				totalWeight += res.Weight;
			}
			
			// Weighted draw: with weights 5, 3, 2 and a target of 6.5, the first entry is passed
			// (6.5 is not below 5, leaving 1.5) and the second is chosen; if no entry matches,
			// index 0 stays selected.
			float target = (float)Rand.NextDouble() * totalWeight;
			
			int targetIndex = 0;
			for (int n = 0; n < possibilities.Count; n++)
			{
				if (target < possibilities[n].Weight)
				{
					targetIndex = n;
					break;
				}
				
				target -= possibilities[n].Weight;
			}
			
			FindPairResult winningPair = possibilities[targetIndex];
			
			List<FindPairResult> fakePairs = new List<FindPairResult>();
			
			foreach (FindPairResult poss in possibilities)
			{
				if (poss != winningPair)
				{
					fakePairs.Add(poss);
					fakePairs.Add(poss);
				}
			}
			
			// Each failed pick reveals one decoy and then removes both of its copies, so no decoy
			// is revealed twice.
			int numFailedPairs = totalPicks - 2;
			
			List<FindPairResult> nonWins = new List<FindPairResult>();
			
			for (int i = 0; i < numFailedPairs; i++)
			{
				FindPairResult poss = fakePairs[Rand.Next(fakePairs.Count)];
				
				nonWins.Add(poss);
				NonWinnings.Enqueue( new GraphicAndResource(){ Graphic = poss.Graphic, Name = poss.UnscaledWin.Name, Count = (poss.UnscaledWin.Count * betAmount) } );
				
				fakePairs.RemoveAll(r => r == poss);
			}
			
			// Leftover decoy copies go to NonWinnings in random order, including both copies of
			// any result that was never revealed.
			while (fakePairs.Count > 0)
			{
				int index = Rand.Next(fakePairs.Count);
				FindPairResult poss = fakePairs[index];
				NonWinnings.Enqueue( new GraphicAndResource(){ Graphic = poss.Graphic, Name = poss.UnscaledWin.Name, Count = (poss.UnscaledWin.Count * betAmount) } );
				fakePairs.RemoveAt(index);
			}
			
			// The revealed decoys and one prize tile are shuffled together, and the second prize
			// tile is always appended last, so the match completes on the final reveal.
			nonWins.Add(winningPair);
			
			while (nonWins.Count > 0)
			{
				int index = Rand.Next(nonWins.Count);
				FindPairResult poss = nonWins[index];
				winnings.Enqueue( new GraphicAndResource(){ Graphic = poss.Graphic, Name = poss.UnscaledWin.Name, Count = (poss.UnscaledWin.Count * betAmount) } );
				nonWins.RemoveAt(index);
			}
			
			winnings.Enqueue( new GraphicAndResource(){ Graphic = winningPair.Graphic, Name = winningPair.UnscaledWin.Name, Count = (winningPair.UnscaledWin.Count * betAmount) } );
			
			return winnings;
		}
	}
}
