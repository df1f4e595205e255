/*
 * Builds a slot machine's configuration from an Excel workbook by walking its sheets and handing
 * each known sheet name to a routine that fills symbols, reel strips, paylines, payouts,
 * anticipation rules, sounds, spin result weights and resource tables. Sheets are handled in
 * workbook order. The Symbols sheet must come before any sheet that looks symbols up by name,
 * because those lookups run on the symbols list. ReelCount, VisibleSymbolsPerReel and
 * PaylineLayout must already hold their values when the Machine, ReelLayout and PayLines sheets
 * are processed. When PaylineLayout is "All", every one-row-per-reel payline is generated instead
 * of being read.
 */
using System.Collections.Generic;
using System;
using Excel;
using System.IO;

namespace Engine
{
	/// <summary>
	/// A Slot is a slot machine with specific art, sounds, paylines, bonus behaviours etc.
	/// </summary>
	public class SlotConfig : MachineConfig
	{
		public string Name { get; set; }
		public int MinLevel { get; set; }
		public double MinBet { get; set; }
		public string BetResource { get; set; }
		public bool ScalingBet { get; set; }
		public bool AutoSpin { get; set; }
		public double BigWinThreshold { get; set; }
		public double MegaWinThreshold { get; set; }
		public double UltraWinThreshold { get; set; }
		public string StickyPattern { get; set; }
		public string StickyClearPattern { get; set; }

		public string FTUEBonusType  { get; set; }

		/// <summary>
		/// Null until a Symbols sheet is read, so any later lookup through this list needs that
		/// sheet to appear earlier in the workbook.
		/// </summary>
		public List<Symbol> Symbols { get { return symbols; } }
		private List<Symbol> symbols;

		/// <summary>
		/// Paylines are various layouts that winning symbols should match up on.
		/// </summary>
		public string PaylineLayout { get; set; }
		public string PayoutType { get; set; }

		public int ReelCount { get; set; }
		public int VisibleSymbolsPerReel { get; set; }

		public string BackgroundScene { get; set; }
		public string ForegroundUISet { get; set; }
		public string BackgroundAudio { get; set; }

		public string SpinPattern { get; set; }
		public float SpinTimeBeforeFirstStop { get; set; }
		public float SpinTimeBetweenEachStop { get; set; }
		public float AccelerationTime { get; set; }
		public float DecelerationTime { get; set; }
		public float SpinningSpeed { get; set; }

		public string SpinSound { get; set; }
		public string StopSound { get; set; }

		public bool AvoidEdgeWilds { get; set; }

		public string AnticipationSpinSound { get; set; }
		public float AnticiationSpinTimeBetweenEachStop { get; set; }
		public float AnticipationDecelerationTime { get; set; }
		public float AnticipationSpinningSpeed { get; set; }

		public string FreespinTransition { get; set; }

		/// <summary>
		/// Filled by CheckForSpecialConfigEntry with the cells that follow a "SymbolBG" label.
		/// </summary>
		private List<string> symbolBG;
		public List<string> SymbolBG { get { return symbolBG; } }

		public List<SpinResultWeights> SpinResultWeights;

		WeightedMachineLayout layout;
		public WeightedMachineLayout Layout { get { return layout; } }

		/// <summary>
		/// Set either by CheckPaylineLayout, when PaylineLayout is "All", or by PopulatePaylines
		/// from the PayLines sheet.
		/// </summary>
		List<Payline> paylines;
		public List<Payline> Paylines { get { return paylines; } }

		List<Payout> payouts;
		public List<Payout> Payouts { get { return payouts; } }

		List<Anticipation> anticipation;
		public List<Anticipation> Anticipation { get { return anticipation; } }

		public List<WeightedResource> ChanceOfResourceGrant;
		public List<WeightedResource> ResourceGrantLootTable;

		public List<ResourceTrade> ResourceTrades;

		public List<WinSound> WinSounds { get; set; }
		public List<PaytableEntry> PaytableLayout { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="SlotConfig"/> class from an Excel workbook.
		/// </summary>
		/// <param name='fileStream'>
		/// A stream holding the machine's workbook data.
		/// </param>
		public SlotConfig(Stream fileStream)
		{
			// Created before any sheet is read, so CheckForSpecialConfigEntry can append to it
			// whenever it runs.
			symbolBG = new List<string>();

			// In the default case, `continue` jumps to the while condition, so NextResult still
			// advances past sheets with other names instead of ending the loop.
			using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				do {
					switch (excelReader.Name) {
					case "Machine":
						PopulateMachineConfig(excelReader);
						// Runs right after the Machine sheet so paylines can be generated as soon
						// as the layout type and reel dimensions are known.
						CheckPaylineLayout();
						break;
					case "Symbols":
						PopulateSymbols(excelReader);
						break;
					case "PaytableLayout":
						PopulatePaytableLayout(excelReader);
						break;
					case "ReelLayout":
						PopulateReelLayout(excelReader);
						break;
					case "PayLines":
						// With the "All" layout the paylines already exist, so the sheet's
						// contents are ignored.
						if (PaylineLayout != "All")
							PopulatePaylines(excelReader);
						break;
					case "Rewards":
						PopulateRewardTable(excelReader);
						break;
					case "Anticipation":
						PopulateAnticipationTable(excelReader);
						break;
					case "Sounds":
						PopulateSoundTable(excelReader);
						break;
					case "Managed":
						PopulateExperienceTable(excelReader);
						break;
					case "ChanceOfResourceGrant":
						PopulateResourceGrantTable(excelReader);
						break;
					case "ResourceGrantLootTable":
						PopulateLootTable(excelReader);
						break;
					case "ResourceTrades":
						PopulateResourceTrades(excelReader);
						break;
					default:
						// Skip rest of sheets
						continue; 
					}
				} while (excelReader.NextResult());
			}
		}

		private void CheckPaylineLayout()
		{
			// For any other layout value, paylines stays as it is until a PayLines sheet fills it.
			if (PaylineLayout == "All") {
				paylines = new List<Payline> ();

				// Starts from a ReelCount by VisibleSymbolsPerReel grid of false cells that the
				// recursion copies and marks.
				MachineMask mask = new MachineMask();
				for (int reel = 0; reel < ReelCount; reel++) {
					ReelMask reelMask = new ReelMask ();
					for (int visibleSymbol = 0; visibleSymbol < VisibleSymbolsPerReel; visibleSymbol++) {
						reelMask.Add(false);
					}
					mask.Add (reelMask);
				}

				BuildPaylineMask (0, mask, paylines);
			}
		}

		/// <summary>
		/// Enumerates every way of picking one row on each reel, recursing one reel deeper per
		/// level, so the count is VisibleSymbolsPerReel to the power ReelCount. For example, 5
		/// reels of 3 rows give 243 paylines. With zero rows and at least one reel, no payline is
		/// produced.
		/// </summary>
		private void BuildPaylineMask(int reelNumber, MachineMask mask, List<Payline> paylines)
		{
			// Every reel has been assigned a row, so the finished mask becomes one payline. A
			// ReelCount of 0 yields a single payline with an empty mask.
			if (reelNumber == ReelCount) {
				Payline newPayline = new Payline (ReelCount, VisibleSymbolsPerReel);
				newPayline.Mask = mask;
				paylines.Add (newPayline);
			} else {
				for (int symbol = 0; symbol < VisibleSymbolsPerReel; symbol++) {
					// A fresh copy is made for each row choice, because sibling branches would
					// otherwise mark the same ReelMask lists and corrupt each other's paylines.
					MachineMask newMask = new MachineMask();
					for(int oldReel = 0; oldReel < mask.Count; oldReel++)
					{
						ReelMask newReelMask = new ReelMask();
						for (int oldSymbol = 0; oldSymbol < mask[oldReel].Count; oldSymbol++) {
							newReelMask.Add(mask[oldReel][oldSymbol]);
						}

						newMask.Add(newReelMask);
					}
						
					// Exactly one cell on the current reel is set true. The loop also clears the
					// others, which are already false in the copy.
					for (int visibleSymbol = 0; visibleSymbol < VisibleSymbolsPerReel; visibleSymbol++) {
						if (symbol == visibleSymbol) {
							newMask [reelNumber] [visibleSymbol] = true;
						} else {
							newMask [reelNumber] [visibleSymbol] = false;
						}
					}

					BuildPaylineMask (reelNumber + 1, newMask, paylines);
				}
			}
		}

		static Dictionary<string, int> reelIndices;

		private void PopulateResourceGrantTable(IExcelDataReader excelReader)
		{
			ChanceOfResourceGrant = new List<WeightedResource>();

			// Skip header rows
			excelReader.Read();

			while (excelReader.Read()) {
				if (!excelReader.IsDBNull (0)) {
					// Rows with a blank first cell are skipped. Every entry is named "Loot", with
					// column 0 as the count and column 1 as the weight.
					ChanceOfResourceGrant.Add(new WeightedResource{Name = "Loot",  Count = excelReader.GetInt32(0), Weight = excelReader.GetDouble(1)});
				}
			}
		}

		private void PopulateLootTable(IExcelDataReader excelReader)
		{
			ResourceGrantLootTable = new List<WeightedResource>();

			// Skip header rows
			excelReader.Read();

			while (excelReader.Read()) {
				if (!excelReader.IsDBNull (0)) {
					// Column 0 holds the resource name, column 1 the count and column 2 the
					// weight. Rows with a blank name are skipped.
					ResourceGrantLootTable.Add(new WeightedResource{Name = excelReader.GetString(0),  Count = excelReader.GetInt32(1), Weight = excelReader.GetDouble(2)});
				}
			}
		}

		private void PopulateResourceTrades(IExcelDataReader excelReader)
		{
			ResourceTrades = new List<ResourceTrade>();

			// Skip header rows
			excelReader.Read();

			while (excelReader.Read()) {
				if (!excelReader.IsDBNull (0)) {
					// Columns 0 and 1 give the resource and amount paid, and columns 2 and 3 give
					// the resource and amount received.
					ResourceTrades.Add(new ResourceTrade{
						SourceResource = new Resource{Name = excelReader.GetString(0), Count = excelReader.GetDouble(1)},
						ResultResource = new Resource{Name = excelReader.GetString(2), Count = excelReader.GetDouble(3)}
					});
				}
			}
		}

		private void PopulateSoundTable(IExcelDataReader excelReader)
		{
			WinSounds = new List<WinSound>();

			// Skip headers
			excelReader.Read();

			while (excelReader.Read()) {
				// Only rows whose first cell is zero or more become win sounds, so a negative
				// value there excludes the row.
				if (excelReader.GetDouble(0) >= 0) {
					// Column 0 is the lower win bound and column 1 the upper one. Column 2 may
					// list several sounds separated by colons, so "winA:winB" gives two names.
					WinSounds.Add(new WinSound{
						MinWin = excelReader.GetDouble(0),
						MaxWin = excelReader.GetDouble(1),
						SoundNames = excelReader.GetString(2).Split(':'),
					});
				}
			}
		}

		private void PopulateExperienceTable(IExcelDataReader excelReader)
		{
			this.SpinResultWeights = new List<SpinResultWeights>();

			Dictionary<string, ResultType> resultTypeMap = new Dictionary<string, ResultType>();

			// The name map is keyed by casting each index 0 to Length-1 to ResultType, so it only
			// matches the enum's names when its values run contiguously from 0.
			var resultTypes = Enum.GetValues (typeof(ResultType));
			for (int t = 0; t < resultTypes.Length; t++)
			{
				resultTypeMap[((ResultType)t).ToString()] = (ResultType)t;
			}



			// Skip header rows
			excelReader.Read();

			while (excelReader.Read()) {
				// Rows whose first cell is not a ResultType name are skipped. Columns 1 to 3 give
				// the down, neutral and up weights.
				if(resultTypeMap.ContainsKey(excelReader.GetString(0)))
				{
					this.SpinResultWeights.Add(new SpinResultWeights{
						Type = resultTypeMap[excelReader.GetString(0)],
						DownWeight = excelReader.GetFloat(1),
						NeutralWeight = excelReader.GetFloat(2),
						UpWeight = excelReader.GetFloat(3),
					});
				}
			}
		}

		private void PopulateAnticipationTable(IExcelDataReader excelReader)
		{
			anticipation = new List<Anticipation>();

			// Skip header rows
			excelReader.Read();

			while (excelReader.Read ()) 
			{
				if(!string.IsNullOrEmpty(excelReader.GetString(0)))
				{
					if(excelReader.GetString(1) == "Line")
					{
						// Rows with any other type than "Line" or "Scatter" are ignored. If the
						// symbol name is not found, Find returns null and the entry is kept with a
						// null Symbol.
						anticipation.Add(new LineAnticipation {
							Symbol = Symbols.Find(s=> s.Name == excelReader.GetString(0)), 
							Count = excelReader.GetInt32(2),
						});
					}
					else if(excelReader.GetString(1) == "Scatter")
					{
						anticipation.Add(new ScatterAnticipation {
							Symbol = Symbols.Find(s=> s.Name == excelReader.GetString(0)), 
							Count = excelReader.GetInt32(2),
						});
					}
				}
			}
		}

		private void PopulateRewardTable(IExcelDataReader excelReader)
		{
			// Populate Payouts
			payouts = new List<Payout>();

			// Skip header rows
			excelReader.Read();

			while (excelReader.Read()) {
				if (!string.IsNullOrEmpty(excelReader.GetString(0)))
				{
					// The column 1 text selects the payout class and is also stored as Type. Any
					// other value drops the row, and an unknown symbol name leaves Symbol null.
					if(excelReader.GetString(1) == "Line")
					{
						payouts.Add(new LinePayout {
							Symbol = Symbols.Find(s=> s.Name == excelReader.GetString(0)),
							Type = excelReader.GetString(1),
							Count = excelReader.GetInt32(2),
							RewardType = excelReader.GetString(3),
							Amount = excelReader.GetDouble(4),
						});
					}
					else if(excelReader.GetString(1) == "Scatter")
					{
						payouts.Add(new ScatterPayout {
							Symbol = Symbols.Find(s=> s.Name == excelReader.GetString(0)), 
							Type = excelReader.GetString(1),
							Count = excelReader.GetInt32(2),
							RewardType = excelReader.GetString(3),
							Amount = excelReader.GetDouble(4),
						});
					}
					else if(excelReader.GetString(1) == "IndependantScatter")
					{
						payouts.Add(new IndependantScatterPayout {
							Symbol = Symbols.Find(s=> s.Name == excelReader.GetString(0)), 
							Type = excelReader.GetString(1),
							Count = excelReader.GetInt32(2),
							RewardType = excelReader.GetString(3),
							Amount = excelReader.GetDouble(4),
						});
					}
				}
			}
		}

		private void PopulatePaylines(IExcelDataReader excelReader)
		{
			paylines = new List<Payline> ();

			// No header row is skipped here. Each payline block starts at a row whose column 0 is
			// greater than 0 and spans VisibleSymbolsPerReel rows, one per visible row.
			while (excelReader.Read ()) 
			{
				if(excelReader.GetInt32(0) > 0)
				{
					Payline newPayline = new Payline(ReelCount, VisibleSymbolsPerReel);

					for(int symbol = 0; symbol < VisibleSymbolsPerReel; symbol++)
					{
						for(int reel = 0; reel < ReelCount; reel++)
						{
							// Column reel+1 marks the cell. For example, a value above 0 in column
							// 3 on the block's second row sets reel 2, row 1.
							if(excelReader.GetInt32(reel + 1) > 0)
							{
								newPayline.Mask[reel][symbol] = true;
							}
						}

						// After the last row of a block, this Read lands on the row that follows
						// it, which the outer Read then passes over. Each block therefore consumes
						// one extra row.
						excelReader.Read();
					}

					paylines.Add(newPayline);
				}
			}
		}

		private void PopulatePaytableLayout(IExcelDataReader excelReader)
		{
			PaytableLayout = new List<PaytableEntry>();

			// Skip header rows
			excelReader.Read();

			while (excelReader.Read ()) 
			{
				// Column 1 is optional. A blank or unknown name leaves the entry with a null
				// symbol, while type, image and text still come from columns 0, 2 and 3.
				var symbolName = excelReader.GetString (1);

				Symbol symbol = null;
				if (!string.IsNullOrEmpty (symbolName)) {
					symbol = symbols.Find(s=> s.Name == symbolName);
				}

				PaytableLayout.Add (new PaytableEntry {
					Type = excelReader.GetString(0),
					Symbol = symbol,
					Image = excelReader.GetString(2),
					Text = excelReader.GetString(3),
				});
			}
		}

		private void PopulateReelLayout(IExcelDataReader excelReader)
		{
			layout = new WeightedMachineLayout ();

			// One weighted strip is created per reel up front, so the row loop can index layout by
			// reel.
			for (int r = 0; r < ReelCount; r++) {
				layout.Add (new WeightedReelLayout ());
			}

			// Skip header
			excelReader.Read ();

			while (excelReader.Read ()) {
				for (int reel = 0; reel < ReelCount; reel++) {
					// Each reel uses a group of three columns: base weight, lucky weight and
					// symbol name, so reel 2 reads columns 6, 7 and 8. A cell is taken only when
					// its base weight is above 0 and its lucky-weight cell is non-empty.
					if (excelReader.GetInt32 (reel * 3) > 0 && !string.IsNullOrEmpty (excelReader.GetString (reel * 3 + 1))) {
						int baseWeight = excelReader.GetInt32 (reel * 3);
						int luckyWeight = excelReader.GetInt32 (reel * 3 + 1);
						string symbolName = excelReader.GetString (reel * 3 + 2);
						string shiftType = null;
						int subPieceIndex = 0;
						int totalPieceCount = 0;

						// A name such as "Wild:0:2:Down" gives symbol Wild, piece 0 of 2 and shift
						// type "Down". Without the fourth part the shift type stays null, and
						// without a colon the piece values stay 0.
						if (symbolName.Contains (":")) {
							string[] symbolPieceParams = symbolName.Split (':');

							symbolName = symbolPieceParams[0];
							subPieceIndex = Convert.ToInt32 (symbolPieceParams [1]);
							totalPieceCount = Convert.ToInt32 (symbolPieceParams [2]);

							if (symbolPieceParams.Length > 3) {
								shiftType = symbolPieceParams [3];
							}
						}

						// Names that match no symbol are dropped without error, so a misspelled
						// entry simply disappears from the strip.
						Symbol symbol = symbols.Find (s => s.Name == symbolName);

						if (symbol != null) {
							layout [reel].Add (new WeightedSymbol {
								Symbol = symbol, 
								BaseWeight = baseWeight,
								LuckyWeight = luckyWeight,
								SubPiecePosition = subPieceIndex,
								TotalPieces = totalPieceCount,
								ShiftType = shiftType
							});
						}
					}
				}
			}
		}

		private void PopulateSymbols(IExcelDataReader excelReader)
		{
			symbols = new List<Symbol>();

			// Skip headers
			excelReader.Read();

			while (excelReader.Read()) {
				double multiplier = 1.0;
				// Columns 8 and 9 are optional, and the FieldCount checks let narrower sheets
				// load. The multiplier defaults to 1.0 unless the cell is positive, and the hidden
				// weight defaults to 0.0 unless the cell is zero or more.
				if (excelReader.FieldCount > 8 && excelReader.GetDouble (8) > 0) {
					multiplier = excelReader.GetDouble (8);
				}

				double syncHiddenWeight = 0.0;
				if (excelReader.FieldCount > 9 && excelReader.GetDouble (9) >= 0) {
					syncHiddenWeight = excelReader.GetDouble (9);
				}

				var matchAnimation = excelReader.GetString(4);
				string matchAnimationName = null;
				string matchAnimationType = null;

				// "name:type" splits into animation name and type, and parts after the second are
				// ignored. Without a colon, the whole text is the name and the type is null.
				if (matchAnimation != null && matchAnimation.Contains (":")) {
					var matchAnimationParams = matchAnimation.Split (':');

					matchAnimationName = matchAnimationParams [0];
					matchAnimationType = matchAnimationParams [1];
				} else {
					matchAnimationName = matchAnimation;
				}

				symbols.Add (new Symbol {
					Name = excelReader.GetString (0),
					Type = excelReader.GetString (1),
					ArtAsset = excelReader.GetString (2),
					MatchSound = excelReader.GetString (3),
					MatchAnimation = matchAnimationName,
					MatchAnimationType = matchAnimationType,
					HitSound = excelReader.GetString (5),
					AnticipationSound = excelReader.GetString (6),
					AnticipationAnimation = excelReader.GetString (7),
					Multiplier = multiplier,
					SyncHiddenWeight = syncHiddenWeight,
				});
			}
		}

		public override void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
		{
			if (excelReader.GetString(0) == "SymbolBG") {
				// Collects cells from column 1 rightwards and stops at the first null or empty
				// cell, so a gap ends the list.
				for(int i=1; !string.IsNullOrEmpty(excelReader.GetString(i)); i++)
				{
					symbolBG.Add(excelReader.GetString(i));
				}
			}
		}

		public void ResetSymbolHitCounts()
		{
			// Relies on the Symbols sheet having been read, since Symbols is null otherwise.
			foreach(Symbol symbol in Symbols)
			{
				symbol.ResetHitCount();
			}
		}

		public string GetWinSound(double win, double betAmount)
		{
			// The first range that accepts the win wins, so the order of rows in the Sounds sheet
			// sets priority when ranges overlap.
			var sound = WinSounds.Find(s => s.WithinRange(win, betAmount));

			if (sound != null) {
				return sound.SoundName;
			}

			// When no range matches, the last Sounds row is used, so WinSounds must hold at least
			// one entry.
			return WinSounds[WinSounds.Count - 1].SoundName;
		}
	}
}
