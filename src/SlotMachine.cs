/*
 * Runs one slot spin for a user: it picks a stop per reel, either by weighted random draw or from
 * a precomputed managed result, reads the visible grid, and hands that grid to the payout
 * evaluator. The evaluator overlays sticky-symbol buffs, scores paylines, scatters, anticipation
 * and random resource grants, then sorts the winnings. Spin then debits the bet, credits
 * experience and winnings, and applies resource trades. In managed mode, GetManagedResultType uses
 * counters stored as user resources, together with credit bands, to steer which result type is
 * drawn. Each instance owns a Random seeded from one shared static generator, and every draw here
 * goes through it.
 */
namespace Engine
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	
	
	
	public class SlotMachine
	{
		static Random RandSeed = new Random();
		Random Rand;
		
		SlotConfig config;
		
		/// <summary>
		/// Supplies the managed stop lists; it may be null, but managed mode reads it both in Spin
		/// and in GetManagedResultType.
		/// </summary>
		MachineResultCollection resultsCollection;

		public SlotMachine(SlotConfig slotConfig, MachineResultCollection results = null)
		{
			this.config = slotConfig;
			this.Rand = new Random(RandSeed.Next());
			
			this.resultsCollection = results;
		}
		
		public SlotConfig Config
		{
			get { return this.config; }
		}
		
		/// <summary>
		/// Requires the full bet when the bet scales and one unit otherwise, which are the same
		/// amounts Spin later debits.
		/// </summary>
		public bool CanSpin(double bet, User user)
		{
			Resource r = user.GetResource(this.Config.BetResource);
			
			if ((this.config.ScalingBet == true) && (r.Count < bet))
			{
				return false;
			}
			else if ((this.config.ScalingBet == false) && (r.Count < 1))
			{
				return false;
			}
			
			return true;
		}
		
		// Grab symbols on each reel, find matches (start with highest, work down)
		public Spin Spin(double bet, User user, double luckFactor = 0, int retryCount = 0, double expMultiplier = 1, bool verbose = false, bool managedMode = false, bool ignoreManagedBands = false)
		{
			MachineSymbols VisibleSymbols = new MachineSymbols();
			
			List<Buff> BuffsToRemove = new List<Buff>();
			
			// Melting sticky wilds whose turns have run out are dropped, and sync-hidden buffs are
			// dropped on every spin before new ones can be added further down.
			List<Buff> ActiveBuffs = user.BuffManager.GetValidActiveBuffs(this.config.Name, this.config.BetResource);
			
			foreach (Buff buff in ActiveBuffs)
			{
				if (buff is MeltingStickySymbolBuff)
				{
					MeltingStickySymbolBuff msBuff = buff as MeltingStickySymbolBuff;
					
					if (msBuff.TurnsRemaining <= 0)
					{
						BuffsToRemove.Add(msBuff);
					}
				}
				else if (buff is SyncHiddenSymbolBuff)
				{
					BuffsToRemove.Add(buff);
				}
			}
			
			foreach (Buff removeBuff in BuffsToRemove)
			{
				user.BuffManager.ActiveBuffs.Remove(removeBuff);
			}
			
			
			List<int> FinalPositions = new List<int>();
			List<int> PositionShifts = new List<int>();
			
			List<int> managedSelectedStops = null;
			if (managedMode == true)
			{
				// This is passed on as ignoreThresholdCounters, so on machines that bet anything
				// other than "Credits" the drought counters never force a result.
				bool stackWild = (this.config.BetResource != "Credits");
				
				managedSelectedStops = this.resultsCollection.GetResult( this.GetManagedResultType(user, ignoreManagedBands, stackWild));
			}
			
			foreach (WeightedReelLayout l in this.config.Layout)
			{
				int SelectedIndex = 0;
				
				// Get my Selected Symbol
				if (managedMode == true)
				{
					// FinalPositions gains one entry per reel, so its count is the index of the
					// current reel in the managed stop list.
					SelectedIndex = managedSelectedStops[FinalPositions.Count];
				}
				else
				{
					// SelectedIndex counts whole layout entries while the draw runs over weights;
					// e.g. with weights 3, 1, 2 and a target of 4, the first two entries are
					// passed (running totals 3, then 4) and entry 2 is selected.
					int totalStops = 0;
					foreach (WeightedSymbol ws in l)
					{
						totalStops += ws.GetWeight(luckFactor);
					}
					
					int target = this.Rand.Next(totalStops);
					
					int trackedStops = 0;
					for (int n = 0; n < l.Count; n++)
					{
						if (trackedStops + l[n].GetWeight(luckFactor) > target)
						{
							break;
						}
						
						SelectedIndex++;
						
						trackedStops += l[n].GetWeight(luckFactor);
					}
					if (SelectedIndex >= l.Count)
					{
						throw new Exception("Index issue!!!");
					}
					
					if (verbose == true)
					{
						Console.WriteLine("Index: " + SelectedIndex + " " + totalStops);
					}
				}
				
				FinalPositions.Add(SelectedIndex);
				
				// The last row that holds a shift symbol sets the shift: a "+" gives 2 in the
				// bottom row and 1 in the row above it, and a "-" gives -2 in the top row and -1
				// in the second row. With three rows, a "+" in row 1 gives 1 and a "-" there gives
				// -1.
				int PositionShift = 0;
				
				//Pre-pass to check for position shift
				for (int row = 0; row < this.config.VisibleSymbolsPerReel; row++)
				{
					Symbol s = null;
					int wrappedIndex = (SelectedIndex + row) % l.Count;
					s = l[wrappedIndex].Symbol;
					WeightedSymbol weightedSymbol = l[wrappedIndex];
					
					if (s != null)
					{
						if (weightedSymbol.ShiftType == "+")
						{
							if (row >= this.config.VisibleSymbolsPerReel - 2)
							{
								if (row == this.config.VisibleSymbolsPerReel - 1)
								{
									PositionShift = 2;
								}
								else if (row == this.config.VisibleSymbolsPerReel - 2)
								{
									PositionShift = 1;
								}
							}
						}
						else if (weightedSymbol.ShiftType == "-")
						{
							if (row <= 1)
							{
								if (row == 0)
								{
									PositionShift = -2;
								}
								else if (row == 1)
								{
									PositionShift = -1;
								}
							}
						}
					}
				}
				
				PositionShifts.Add(PositionShift);
				
				ReelSymbols reelSymbols = new ReelSymbols();
				
				for (int row = 0; row < this.config.VisibleSymbolsPerReel; row++)
				{
					Symbol s = null;
					// Adding l.Count keeps a negative shift from producing a negative remainder;
					// e.g. index 0, shift -2 and 20 entries reads entry 18 for the top row.
					int wrappedIndex = (SelectedIndex + row + PositionShift + l.Count) % l.Count;
					s = l[wrappedIndex].Symbol;
					
					if (s != null)
					{
						reelSymbols.Add(s);
					}
					else
					{
						throw new Exception("Symbol not found!");
					}
				}
				
				VisibleSymbols.Add(reelSymbols);
			}
			
			
			List<Buff> newlyAddedBuffs = new List<Buff>();
			if (!String.IsNullOrEmpty(this.Config.StickyPattern) && (this.config.StickyPattern == "Wilds"))
			{
				for (int i = 0; i < VisibleSymbols.Count; i++)
				{
					for (int j = 0; j < VisibleSymbols[i].Count; j++)
					{
						// Every cell's new buffs are gathered, so a retry can undo them all.
						newlyAddedBuffs.AddRange(user.BuffManager.TryAddStickyWild(i, j, VisibleSymbols[i][j], this.config.Name, this.config.BetResource));
					}
				}
			}
			else if (!String.IsNullOrEmpty(this.Config.StickyPattern) && (this.config.StickyPattern == "MeltingWilds"))
			{
				// The clear pattern is expected as "Spins:N", e.g. "Spins:5" gives 5 spins; any
				// other shape keeps the default of 3, and a non-numeric N makes Convert.ToInt32
				// throw.
				string[] parts = this.config.StickyClearPattern.Split(':');
				int spins = 3;
				if (parts.Length == 2)
				{
					
					if (parts[0] == "Spins")
					{
						spins = Convert.ToInt32(parts[1]);
					}
				}
				
				for (int i = 0; i < VisibleSymbols.Count; i++)
				{
					for (int j = 0; j < VisibleSymbols[i].Count; j++)
					{
						newlyAddedBuffs.AddRange(user.BuffManager.TryAddMeltingStickyWild(i, j, VisibleSymbols[i][j], spins, this.config.Name, this.config.BetResource, VisibleSymbols[i].Count));
					}
				}
			}
			else if (!String.IsNullOrEmpty(this.Config.StickyPattern) && (this.config.StickyPattern == "SyncHidden"))
			{
				// The list returned here becomes the set of buffs that is removed if this spin is
				// retried.
				newlyAddedBuffs = user.BuffManager.TryAddSyncHidden(VisibleSymbols, this.config.Symbols, this.config.Name, this.config.BetResource);
			}
			
			// The evaluator writes stuck symbols into VisibleSymbols itself, so buffs added above
			// already count in this result.
			SpinResult results = this.CalculateResultsForLayout(VisibleSymbols, user);
			results.FinalPositions = FinalPositions;
			results.PositionShifts = PositionShifts;
			
			Spin spin = new Spin()
			{
				BetAmount = bet,
				Result = results,
				User = user
			};
			
			// A retry happens only when the spin won no "Credits". The new buffs are taken back,
			// and because nothing has been debited yet, the discarded spin costs nothing. The
			// recursive call leaves managedMode and ignoreManagedBands at their defaults, so
			// retries use weighted reel draws.
			if (retryCount > 0)
			{
				if (!spin.Result.Winnings.Any(w => w.Payout.RewardType == "Credits"))
				{
					// The "fsRetry" counter rises once, when the attempt with exactly 30 retries
					// left misses.
					if (retryCount == 30)
					{
						user.GetResource("fsRetry").Count += 1;
					}
					
					if (newlyAddedBuffs != null)
					{
						foreach (Buff remove in newlyAddedBuffs)
						{
							if (user.BuffManager.ActiveBuffs.Contains(remove))
							{
								user.BuffManager.ActiveBuffs.Remove(remove);
							}
						}
						
						newlyAddedBuffs.Clear();
						newlyAddedBuffs = null;
					}
					
					return this.Spin(bet, user, luckFactor, retryCount - 1, expMultiplier, verbose);
				}
			}
			
			// Turn counters tick only for the spin that is kept, after any retries; buffs that
			// reach zero are removed at the start of the next spin.
			ActiveBuffs = user.BuffManager.GetValidActiveBuffs(this.config.Name, this.config.BetResource);
			foreach (Buff buff in ActiveBuffs)
			{
				if (buff is MeltingStickySymbolBuff)
				{
					MeltingStickySymbolBuff msBuff = buff as MeltingStickySymbolBuff;
					
					msBuff.TurnsRemaining -= 1;
				}
			}
			
			double use = 1;
			if (this.Config.ScalingBet == true)
			{
				use = bet;
			}
			
			user.UpdateResource(new Resource(){ Name = this.Config.BetResource, Count = -use });
			
			// SpinExp is recorded before the clamp below, so a multiplier of 0.5 is reported at
			// half while the credited exp uses 1.
			results.SpinExp = user.Level.ExpSpinMultiplier * bet * expMultiplier;
			
			if (expMultiplier < 1)
			{
				expMultiplier = 1;
			}
			
			user.UpdateResource(new Resource(){ Name = "Exp", Count = (user.Level.ExpSpinMultiplier * bet * expMultiplier)  });
			
			// Exp winnings are scaled by the clamped multiplier before crediting; e.g. a 10 Exp
			// scatter with a multiplier of 2 credits 20.
			List<Resource> winnings = spin.AllWinnings();
			foreach (Resource r in winnings)
			{
				if (r.Name == "Exp")
				{
					r.Count *= expMultiplier;
				}
			}
			
			// The same list, after exp scaling, is what gets credited and drained.
			user.UpdateResources(winnings);
			user.DrainWinPoints(winnings);
			
			if (this.Config.ResourceTrades != null)
			{
				foreach (ResourceTrade trade in this.Config.ResourceTrades)
				{
					// Each trade fires at most once per spin, when the balance covers its source
					// amount. Trades run in config order, so an earlier trade can fund or drain a
					// later one. The two entries added afterwards only record the exchange in the
					// spin result.
					if (user.GetResource(trade.SourceResource.Name).Count >= trade.SourceResource.Count)
					{
						user.UpdateResources( trade.GenerateTradeList() );
						
						spin.Result.Winnings.Add( new TradeSource(){Payout = new Payout(){ RewardType = trade.SourceResource.Name, Amount = -trade.SourceResource.Count } } );
						spin.Result.Winnings.Add( new TradeResult(){Payout = new Payout(){ RewardType = trade.ResultResource.Name, Amount = trade.ResultResource.Count } } );
					}
				}
			}
			if (managedMode == true)
			{
				// This runs after winnings are credited, so Down mode ends once the balance has
				// fallen to the lower band.
				this.PostSpinManagedWeightCheck(user);
			}
			
			return spin;
		}
		
		/// <summary>
		/// Decodes pos as a mixed-radix number with one digit per reel, the first reel being least
		/// significant and each base being that reel's weighted stop total. For example, reels of
		/// 10 and 8 stops with pos 23 give stop 3 on the first reel and stop 2 on the second.
		/// Unlike Spin, stops here are weight units, no position shift is applied, and luckFactor
		/// defaults to 1.
		/// </summary>
		public SpinResult CalculateResultsForPosition(int pos, User user, double luckFactor = 1)
		{
			if (pos >= this.config.Layout.GetTotalStops(luckFactor))
			{
				throw new Exception("Pos out of bounds");
			}
						
			MachineSymbols VisibleSymbols = new MachineSymbols();
			
			for (int reel = 0; reel < this.config.Layout.Count; reel++)
			{
				WeightedReelLayout layout = this.config.Layout[reel];
				
				int totalStops = 0;
				foreach (WeightedSymbol ws in layout)
				{
					totalStops += ws.GetWeight(luckFactor);
				}
				
				int reelStop = pos % layout.GetTotalStops(luckFactor);
				pos -= reelStop;
				pos /= layout.GetTotalStops(luckFactor);
				
				ReelSymbols reelSymbols = new ReelSymbols();
				
				for (int row = 0; row < this.config.VisibleSymbolsPerReel; row++)
				{
					Symbol s = null;
					// Each row's stop maps to a symbol by subtracting weights until the remainder
					// goes negative; e.g. weights 3, 1, 2 with stop 4 reach -2 at the third entry.
					int targetPos = (reelStop + row) % totalStops;
					
					foreach (WeightedSymbol w in layout)
					{
						targetPos -= w.GetWeight(luckFactor);
						
						if (targetPos < 0)
						{
							s = w.Symbol;
							break;
						}
					}
					
					if (s != null)
					{
						reelSymbols.Add(s);
					}
					else
					{
						throw new Exception("Symbol not found!");
					}
				}
				
				VisibleSymbols.Add(reelSymbols);
			}
			
			SpinResult results = this.CalculateResultsForLayout(VisibleSymbols, user);
			
			return results;
		}
		
		/// <summary>
		/// Scores a visible grid and changes it in place with sticky buffs. The resource grant draw
		/// advances the shared instance generator even when called from
		/// CalculateResultsForPosition.
		/// </summary>
		private SpinResult CalculateResultsForLayout(MachineSymbols visibleSymbols, User user)
		{
			SpinResult results = new SpinResult();
			
			List<int> anticipatingReels = new List<int>();
			
			List<Buff> ActiveBuffs = user.BuffManager.GetValidActiveBuffs(this.config.Name, this.config.BetResource);
			
			// StickySymbolBuff and SyncHiddenSymbolBuff overwrite cell [X][Y] in the caller's
			// grid, where X is the reel and Y is the row.
			foreach (Buff buff in ActiveBuffs)
			{
				if (buff is ResultLayoutAdjustmentBuff)
				{
					if (buff is StickySymbolBuff)
					{
						StickySymbolBuff stickySymbol = buff as StickySymbolBuff;
						
						visibleSymbols[stickySymbol.X][stickySymbol.Y] = stickySymbol.StuckSymbol;
					}
					else if (buff is SyncHiddenSymbolBuff)
					{
						SyncHiddenSymbolBuff stickySymbol = buff as SyncHiddenSymbolBuff;
						
						visibleSymbols[stickySymbol.X][stickySymbol.Y] = stickySymbol.StuckSymbol;
					}
				}
			}
			
			// Get Payline Combinations
			List<PaylineSymbols> fullLines = new List<PaylineSymbols>();
			
			foreach (Payline payline in this.config.Paylines)
			{
				fullLines.Add(payline.GetMaskedLine(visibleSymbols));
			}
			

			foreach (PaylineSymbols line in fullLines)
			{
				List<LinePayout> matches = new List<LinePayout>();
				// Among all matching line payouts the highest Amount wins, and ties keep the one
				// earliest in config order.
				foreach (Payout p in this.config.Payouts)
				{
					if (p is LinePayout)
					{
						LinePayout lp = p as LinePayout;
						
						if (lp.LineMatches(line))
						{
							matches.Add(lp);
						}
					}
				}
				
				if (matches.Count > 0)
				{
					LinePayout bestMatch = null;
					foreach (LinePayout match in matches)
					{
						if ((bestMatch == null) || (bestMatch.Amount < match.Amount))
						{
							bestMatch = match;
						}
					}
					
					// The line multiplier is the largest symbol multiplier on the line, at least
					// 1, times every multiplier buff aimed at this machine, bet resource and
					// reward type; e.g. symbols at 2 and 3 with a x2 buff give 6. It reads
					// ActiveBuffs directly rather than the validity-filtered list.
					double mult = 1;
					
					foreach (SymbolWithPosition symPos in line)
					{
						Symbol sym = symPos.Symbol;
						if (sym.Multiplier > mult)
						{
							mult = sym.Multiplier;
						}
					}
					
					foreach (Buff buff in user.BuffManager.ActiveBuffs)
					{
						if (buff.IsMachineSpecific() && (buff.TargetMachine == this.config.Name))
						{
							if (buff.IsMachineTypeSpecific() && (buff.TargetMachineType == this.config.BetResource))
							{
								if (buff is ResourceInflowBuff)
								{
									if (bestMatch.RewardType == (buff as ResourceInflowBuff).TargetResource)
									{
										if (buff is MultiplierBuff)
										{
											mult *= (buff as MultiplierBuff).ResourceMultiplier;
										}
									}
								}
							}
						}
					}
					
					// Special check to eliminate double wins
					bool winningIsOverruled = false;
					// Under "Longest", for the same symbol, a new line of equal or greater count
					// that overrules an earlier line replaces it, and a longer earlier line that
					// overrules the new one suppresses it. Only the first conflicting entry is
					// handled.
					if (this.Config.PayoutType == "Longest")
					{
						WinningLine toDelete = null;
						foreach (Winning w in results.Winnings)
						{
							if (w is WinningLine)
							{
								WinningLine wl = w as WinningLine;
								
								if ((bestMatch.Symbol == wl.Payout.Symbol) &&
								    (bestMatch.Count >= wl.Payout.Count))
								{
									if (line.Overrules(wl.Symbols, bestMatch.Symbol) == true)
									{
										toDelete = wl;
										break;
									}
								}
								else if ((bestMatch.Symbol == wl.Payout.Symbol) &&
								         (bestMatch.Count < wl.Payout.Count))
								{
									if (wl.Symbols.Overrules(line, bestMatch.Symbol) == true)
									{
										winningIsOverruled = true;
										break;
									}
								}
							}
						}
						
						if (toDelete != null)
						{
							results.Winnings.Remove(toDelete);
						}
					}
					
					if (winningIsOverruled == false)
					{
						results.Winnings.Add(new WinningLine(){ Payline = line.Payline, Symbols = line, Payout = bestMatch, Multiplier = mult });
					}
				}
				
				// Check for any anticipation
				foreach (Anticipation a in this.Config.Anticipation)
				{
					if (a is LineAnticipation)
					{
						int reel;
						List<Point2> positions;
						
						if ((a as LineAnticipation).IsAnticipated(line, out reel, out positions) == true)
						{
							anticipatingReels.Add(reel);
						}
					}
				}
			}
			
			// Check Scatter Wins
			foreach (Payout p in this.config.Payouts)
			{
				if (p is ScatterPayout)
				{
					ScatterPayout sp = p as ScatterPayout;
					
					if (sp.ScatterMatches(visibleSymbols) == true)
					{
						results.Winnings.Add(new WinningScatter(){ Payout = p });
					}
				}
				else if (p is IndependantScatterPayout)
				{
					IndependantScatterPayout isp = p as IndependantScatterPayout;
					
					int reelNum = 0;
					foreach (ReelSymbols rs in visibleSymbols)
					{
						int row = 0;
						foreach (Symbol s in rs)
						{
							if (isp.ScatterMatch(s))
							{
								results.Winnings.Add(new WinningIndependantScatter(){ Payout = p, Pos = new Point2(reelNum, row), DoubleExpAdded = false });
								
								if (p.RewardType == "Exp")
								{
									if (user.BuffManager.ActiveBuffs.Find(b => b is DoubleExpBuff) != null)
									{
										results.Winnings.Add(new WinningIndependantScatter(){ Payout = p, Pos = new Point2(reelNum, row), DoubleExpAdded = true });
									}
								}
							}
							
							++row;
						}
						
						++reelNum;
					}
				}
			}
			
			List<Point2> anticipationPositions = new List<Point2>();
			
			// Check for anticipation on scatters
			foreach (Anticipation a in this.Config.Anticipation)
			{
				if (a is ScatterAnticipation)
				{
					List<int> reels;
					List<Point2> positions;
					
					if ((a as ScatterAnticipation).IsAnticipated(visibleSymbols, this.config, out reels, out positions) == true)
					{
						anticipatingReels.AddRange(reels);
					}
					
					// Positions are kept even when IsAnticipated reports false.
					anticipationPositions.AddRange(positions);
				}
			}
			
			// Filter Duplicates
			List<int> finalAnticipation = new List<int>();
			// Keeps the first occurrence of each reel, in the order the reels were found.
			foreach (int a in anticipatingReels)
			{
				if (!finalAnticipation.Contains(a))
				{
					finalAnticipation.Add(a);
				}
			}
			
			results.AnticipationReels = finalAnticipation;
			results.AnticipatingSymbols = anticipationPositions;
			
			// The first draw picks how many grants there are. Each grant then draws a resource and
			// adds two entries: the resource itself and a "<name>Granted" marker with the same
			// amount.
			if (this.Config.ChanceOfResourceGrant != null)
			{
				WeightedResource numGranted = this.config.ChanceOfResourceGrant.PickRandom(this.Rand);
				
				for (int i = 0; i < numGranted.Count; i++)
				{
					WeightedResource resourceGranted = this.config.ResourceGrantLootTable.PickRandom(this.Rand);
					
					results.Winnings.Add(new ResourceGrant(){ Payout = new ResourceGrantPayout(){ Amount = resourceGranted.Count, RewardType = resourceGranted.Name } });
					
					results.Winnings.Add(new Winning(){ Payout = new ResourceGrantPayout(){ Amount = resourceGranted.Count, RewardType = resourceGranted.Name + "Granted" } });
				}
			}
			
			// Arrange winnings by type
			results.Winnings.Sort((Winning a , Winning b) => 
									{
										// Entries of the same type sort by Amount, largest first,
										// and "Credits" comes before every other type.
										if (a.Payout.RewardType == b.Payout.RewardType)
										{
											return -a.Payout.Amount.CompareTo(b.Payout.Amount);
										}
										else if (a.Payout.RewardType == "Credits")
										{
											return -1;
										}
										else
										{
											// Credits first, then the other types in name order
											return b.Payout.RewardType == "Credits" ? 1 : string.CompareOrdinal(a.Payout.RewardType, b.Payout.RewardType);
										}
									}
									);
			
			return results;
		}
		
		/// <summary>
		/// Leaves Down mode once credits are at or below the lower band.
		/// </summary>
		public void PostSpinManagedWeightCheck(User user)
		{
			if ((user.ResultMode == SpinResultMode.Down) && (user.GetResource("Credits").Count <= user.Level.LowerBand))
			{
				user.ResultMode = SpinResultMode.Neutral;
			}
		}
		
		public bool IsBigWinType(ResultType type)
		{
			return type == ResultType.BigWin;
		}
		
		/// <summary>
		/// Chooses the result type for a managed spin. Unless skipped, drought counters are tested
		/// in the order big win, free spin, bonus, any win. The first one over its threshold resets
		/// itself, halves the others (any-win halves nothing), and returns at once, without band
		/// updates or increments. E.g. SpinsSinceBigWin at 51 against a threshold of 50 returns
		/// BigWin and cuts SpinsSinceFreeSpin from 40 to 20.
		/// </summary>
		public ResultType GetManagedResultType(User user, bool ignoreManagedBands, bool ignoreThresholdCounters)
		{
			// Bonus counters are touched only when some payout rewards "Bonus".
			bool hasBonus = (this.config.Payouts.Find(p => p.RewardType == "Bonus") != null);
			
			
			if (!ignoreThresholdCounters)
			{
				if (user.GetResource("SpinsSinceBigWin").Count > GameConfig.Instance.ManagedBigWinThreshold)
				{
					user.GetResource("SpinsSinceBigWin").Count = 0;
					
					user.GetResource("SpinsSinceFreeSpin").Count /= 2;
					
					if (hasBonus)
					{ 
						user.GetResource("SpinsSinceBonus").Count /= 2;
					}
					
					user.GetResource("SpinsSinceAnyWin").Count /= 2;
					
					return ResultType.BigWin;
				}
				else if (user.GetResource("SpinsSinceFreeSpin").Count > GameConfig.Instance.ManagedFreeSpinThreshold)
				{
					user.GetResource("SpinsSinceFreeSpin").Count = 0;
					
					user.GetResource("SpinsSinceBigWin").Count /= 2;
					
					if (hasBonus)
					{ 
						user.GetResource("SpinsSinceBonus").Count /= 2;
					}
					
					user.GetResource("SpinsSinceAnyWin").Count /= 2;
					
					return ResultType.Freespin3;
				}
				else if (hasBonus && user.GetResource("SpinsSinceBonus").Count > GameConfig.Instance.ManagedBonusThreshold)
				{
					user.GetResource("SpinsSinceBonus").Count = 0;
					
					user.GetResource("SpinsSinceBigWin").Count /= 2;
					
					user.GetResource("SpinsSinceFreeSpin").Count /= 2;
					
					user.GetResource("SpinsSinceAnyWin").Count /= 2;
					
					return ResultType.Bonus;
				}
				else if (user.GetResource("SpinsSinceAnyWin").Count > GameConfig.Instance.ManagedAnyWinThreshold)
				{
					user.GetResource("SpinsSinceAnyWin").Count = 0;
					
					return ResultType.StandardWin;
				}
			}
			
			// Grace days force Neutral and reset both band counters, which skips the band logic.
			if (user.GetResource("ManagedGraceDays").Count > 0)
			{
				user.GetResource("SpinsSinceUpperBand").Count = 0;
				user.GetResource("SpinsSinceLowerBand").Count = 0;
				user.ResultMode = SpinResultMode.Neutral;
			}
			else if (!ignoreManagedBands)
			{
				// Above UpperBand the mode leaves Up, and above UpperBandOuter it switches to
				// Down; at or below LowerBand the mode leaves Down.
				if (user.GetResource("Credits").Count > user.Level.UpperBand)
				{
					user.GetResource("SpinsSinceUpperBand").Count = 0;
					
					if (user.ResultMode == SpinResultMode.Up)
					{
						user.ResultMode = SpinResultMode.Neutral;
					}
					
					if (user.GetResource("Credits").Count > user.Level.UpperBandOuter)
					{
						user.ResultMode = SpinResultMode.Down;
					}
				}
				else
				{
					user.GetResource("SpinsSinceUpperBand").Count += 1;
				}
				
				if (user.GetResource("Credits").Count <= user.Level.LowerBand)
				{
					user.GetResource("SpinsSinceLowerBand").Count = 0;
					
					if (user.ResultMode == SpinResultMode.Down)
					{
						user.ResultMode = SpinResultMode.Neutral;
					}
				}
				else
				{
					user.GetResource("SpinsSinceLowerBand").Count += 1;
				}
				
				// These checks come after the band updates so they can override them: too many
				// spins without touching the lower band force Down, and otherwise too many spins
				// without exceeding the upper band force Up.
				if (user.GetResource("SpinsSinceLowerBand").Count > GameConfig.Instance.ManagedLowerBandThreshold)
				{
					user.ResultMode = SpinResultMode.Down;
				}
				else if (user.GetResource("SpinsSinceUpperBand").Count > GameConfig.Instance.ManagedUpperBandThreshold)
				{
					user.ResultMode = SpinResultMode.Up;
				}
			}
			
			// Calculate total
			float totalWeights = 0;
			
			// Weighted draw over the column for the current mode. Zero-weight entries cannot
			// match, and if a float rounding miss leaves nothing matched, index 0 is used.
			foreach (SpinResultWeights weights in this.Config.SpinResultWeights)
			{
				if (user.ResultMode == SpinResultMode.Down)
				{
					totalWeights += weights.DownWeight;
				}
				else if (user.ResultMode == SpinResultMode.Neutral)
				{
					totalWeights += weights.NeutralWeight;
				}
				else if (user.ResultMode == SpinResultMode.Up)
				{
					totalWeights += weights.UpWeight;
				}
			}
			
			float resultTarget = (float)Rand.NextDouble() * totalWeights;
			int selectedIndex = 0;
			for (int i = 0; i < this.config.SpinResultWeights.Count; i++)
			{
				SpinResultWeights weights = this.config.SpinResultWeights[i];
				
				float testWeight = 0;
				if (user.ResultMode == SpinResultMode.Down)
				{
					testWeight = weights.DownWeight;
				}
				else if (user.ResultMode == SpinResultMode.Neutral)
				{
					testWeight = weights.NeutralWeight;
				}
				else if (user.ResultMode == SpinResultMode.Up)
				{
					testWeight = weights.UpWeight;
				}
				
				if (testWeight != 0)
				{
					if (resultTarget < testWeight)
					{
						selectedIndex = i;
						break;
					}
				}
				
				resultTarget -= testWeight;
			}
			
			ResultType result = this.config.SpinResultWeights[selectedIndex].Type;
			
			// Falls back to StandardWin when there are no precomputed stops of the drawn type.
			if (this.resultsCollection.Results[result].Count == 0)
			{
				result = ResultType.StandardWin;
			}
			
			// Drought counters grow by a step that depends on the mode, so the same number of
			// spins reaches a threshold sooner or later depending on the mode; SpinsSinceAnyWin
			// always grows by 1.
			double mod = GameConfig.Instance.ManagedDownIncrement;
			if (user.ResultMode == SpinResultMode.Up)
			{
				mod = GameConfig.Instance.ManagedUpIncrement;
			}
			else if (user.ResultMode == SpinResultMode.Down)
			{
				mod = GameConfig.Instance.ManagedDownIncrement;
			}
			else
			{
				mod = GameConfig.Instance.ManagedNeutralIncrement;
			}
			
			user.GetResource("SpinsSinceAnyWin").Count += 1;
			user.GetResource("SpinsSinceBigWin").Count += mod;
			if (hasBonus)
			{
				user.GetResource("SpinsSinceBonus").Count += mod;
			}
			user.GetResource("SpinsSinceFreeSpin").Count += mod;
			
			// Some fun with loss types
			if ((result != ResultType.UtterLoss) &&
			    (result != ResultType.LossWAnticipatedBonus) &&
			    (result != ResultType.LossWAnticipatedFreespin) &&
			    (result != ResultType.LossWDiamonds) &&
			    (result != ResultType.UtterLossWithWilds))
			{
				user.GetResource("SpinsSinceAnyWin").Count = 0;
				
				if (this.IsBigWinType(result) == true)
				{
					user.GetResource("SpinsSinceBigWin").Count = 0;
				}
				
				if (hasBonus)
				{ 
					if (result == ResultType.Bonus)
					{
						user.GetResource("SpinsSinceBonus").Count = 0;
					}
				}

				if ((result == ResultType.Freespin3) ||
				    (result == ResultType.Freespin4) ||
				    (result == ResultType.Freespin5))
				{
					user.GetResource("SpinsSinceFreeSpin").Count = 0;
				}
			}
			
			
			
			
			return result;
		}
	}
}
