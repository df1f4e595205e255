using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

// GameConfig.Instance is shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Engine.Tests
{
    /// <summary>
    /// Builds slot workbooks in memory and resets the game-wide settings the tests rely on.
    /// </summary>
    static class Workbooks
    {
        public const string Symbols = "Name|Type|Art|Sound|Animation|Hit|AntSound|AntAnimation|Multiplier|SyncHiddenWeight\n"
            + "Wild|Wild|||||||2\nCherry|Normal\nBell|Normal\nGem|Normal\nSeven|Normal||||||||1\nHidden|SyncHidden";

        /// <summary>
        /// Sheets come as a name followed by its rows: one line a row, cells split on '|'. Numbers
        /// become number cells and empty cells are left out.
        /// </summary>
        public static SlotConfig Load(params string[] sheets)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            for (int s = 0; s < sheets.Length; s += 2)
            {
                ISheet sheet = book.CreateSheet(sheets[s]);
                string[] rows = sheets[s + 1].Split('\n');
                for (int r = 0; r < rows.Length; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    string[] cells = rows[r].Split('|');
                    for (int c = 0; c < cells.Length; c++)
                    {
                        double number;
                        if (double.TryParse(cells[c], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                            row.CreateCell(c).SetCellValue(number);
                        else if (cells[c] != "")
                            row.CreateCell(c).SetCellValue(cells[c]);
                    }
                }
            }
            MemoryStream stream = new MemoryStream();
            book.Write(stream, true);
            stream.Position = 0;
            return new SlotConfig(stream);
        }

        /// <summary>
        /// A machine named M, 3 reels by 1 row, every row a payline, paying Credits on the bet
        /// resource. Settings lines are added to (and override) the Machine sheet; reels are
        /// ReelLayout rows, rewards are Rewards rows.
        /// </summary>
        public static SlotConfig Machine(string settings, string reels, string rewards = "Cherry|Line|3|Credits|5", params string[] moreSheets)
        {
            List<string> sheets = new List<string> {
                "Machine", "Name|M\nReelCount|3\nVisibleSymbolsPerReel|1\nPaylineLayout|All\nBetResource|Credits\nScalingBet|True\n" + settings,
                "Symbols", Symbols,
                "ReelLayout", "Reels\n" + reels,
                "Rewards", "Rewards\n" + rewards,
            };
            sheets.AddRange(moreSheets);
            if (!sheets.Contains("Anticipation"))
                sheets.AddRange(new[] { "Anticipation", "Anticipation" });
            return Load(sheets.ToArray());
        }

        /// <summary>
        /// Levels 1 to 3 at 0, 100 and 1000 Exp, and managed thresholds high enough never to fire.
        /// </summary>
        public static void ResetGame()
        {
            GameConfig game = GameConfig.Instance;
            game.Levels = new List<Level> {
                new Level { LevelNum = 1, RequiredExp = 0, ExpSpinMultiplier = 1, DailyBonus = 50, LowerBand = 50, UpperBand = 1000, UpperBandOuter = 5000 },
                new Level { LevelNum = 2, RequiredExp = 100, ExpSpinMultiplier = 2, CreditGrant = 500, WinPointsGrant = 20, DailyBonus = 80 },
                new Level { LevelNum = 3, RequiredExp = 1000, ExpSpinMultiplier = 3, CreditGrant = 900, WinPointsGrant = 40 },
            };
            game.ManagedBigWinThreshold = game.ManagedFreeSpinThreshold = game.ManagedBonusThreshold = game.ManagedAnyWinThreshold = 1000;
            game.ManagedLowerBandThreshold = game.ManagedUpperBandThreshold = 1000;
            game.ManagedUpIncrement = 3;
            game.ManagedNeutralIncrement = 2;
            game.ManagedDownIncrement = 1;
        }
    }
}
