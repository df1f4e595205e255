/*
 * Checks that SlotConfig, built from a workbook stream, fills each part of its configuration.
 * These parts are the machine settings, symbols, paytable text, reel layout, paylines, payouts,
 * anticipation, win sounds, result weights, resource grants and trades. The first test reads the
 * sample Slot.xls. The second builds a sheet set in memory to show that PaylineLayout All
 * generates its own lines.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class SlotConfigTests
    {
        [Fact]
        public void TheSampleWorkbookFillsEveryPartOfTheConfig()
        {
            SlotConfig config;
            // Slot.xls is opened by a relative path, so it must sit in the test's working
            // directory.
            using (FileStream file = File.OpenRead("Slot.xls"))
                config = new SlotConfig(file);

            // Machine, with its SymbolBG row
            Assert.Equal("Sample", config.Name);
            Assert.Equal(5, config.ReelCount);
            Assert.Equal(3, config.VisibleSymbolsPerReel);
            Assert.True(config.ScalingBet);
            Assert.False(config.AutoSpin);
            Assert.Equal(10, config.BigWinThreshold);
            Assert.Equal(0.5f, config.SpinTimeBeforeFirstStop);
            Assert.Equal("Longest", config.PayoutType);
            Assert.Equal(new[] { "bg_low", "bg_mid", "bg_high" }, config.SymbolBG);

            Assert.Equal(new[] { "Cherry", "Bell", "Seven", "Wild", "Star", "Gem" }, config.Symbols.Select(s => s.Name));
            Symbol wild = config.Symbols[3], seven = config.Symbols[2];
            Assert.True(wild.IsWild());
            Assert.Equal(2, wild.Multiplier);
            Assert.Equal(1, seven.Multiplier);
            Assert.Equal("glow", seven.MatchAnimation);
            Assert.Equal("Loop", seven.MatchAnimationType);
            Assert.Equal("anticipate.wav", seven.AnticipationSound);

            Assert.Equal(3, config.PaytableLayout.Count);
            // Assert.Same shows that the paytable row holds the same Symbol object as Symbols. A
            // text-only row has a null Symbol.
            Assert.Same(seven, config.PaytableLayout[0].Symbol);
            Assert.Null(config.PaytableLayout[2].Symbol);
            Assert.Equal("Wild substitutes for all and doubles the line", config.PaytableLayout[2].Text);

            Assert.Equal(5, config.Layout.Count);
            Assert.All(config.Layout, reel => Assert.Equal(6, reel.Count));
            // Layout[1][0] is reel 1's first entry: Seven with base weight 4 and lucky weight 5.
            WeightedSymbol first = config.Layout[1][0];
            Assert.Equal("Seven", first.Symbol.Name);
            Assert.Equal(4, first.BaseWeight);
            Assert.Equal(5, first.LuckyWeight);

            // Five lines: middle, top, bottom, V and inverted V
            Assert.Equal(5, config.Paylines.Count);
            Assert.Equal(new[] { 0, 1, 2, 1, 0 }, config.Paylines[3].Mask.Select(reel => reel.IndexOf(true)));

            // The 11 payouts split into 9 line, 1 scatter and 1 independent scatter, as the two
            // Single() calls confirm.
            Assert.Equal(11, config.Payouts.Count);
            Assert.Equal(9, config.Payouts.OfType<LinePayout>().Count());
            ScatterPayout star = config.Payouts.OfType<ScatterPayout>().Single();
            Assert.Equal(new object[] { "Star", 3, "FreeSpin", 5.0 }, new object[] { star.Symbol.Name, star.Count, star.RewardType, star.Amount });
            IndependantScatterPayout gem = config.Payouts.OfType<IndependantScatterPayout>().Single();
            Assert.Equal("Exp", gem.RewardType);

            LineAnticipation line = config.Anticipation.OfType<LineAnticipation>().Single();
            ScatterAnticipation scatter = config.Anticipation.OfType<ScatterAnticipation>().Single();
            Assert.Equal(4, line.Count);
            Assert.Same(seven, line.Symbol);
            Assert.Equal("Star", scatter.Symbol.Name);
            Assert.Equal(2, scatter.Count);

            Assert.Equal(3, config.WinSounds.Count);
            Assert.Equal(new[] { "win_medium.wav", "win_medium2.wav" }, config.WinSounds[1].SoundNames);
            // A win of 500 on a bet of 1 picks win_big.wav.
            Assert.Equal("win_big.wav", config.GetWinSound(500, 1));

            // The result weights keep sheet order. The BigWin row (index 3) weighs 1 for Down, 3
            // for Neutral and 6 for Up.
            Assert.Equal(new[] { ResultType.UtterLoss, ResultType.LossWin, ResultType.StandardWin, ResultType.BigWin, ResultType.Freespin3 }, config.SpinResultWeights.Select(w => w.Type));
            Assert.Equal(new[] { 1f, 3f, 6f }, new[] { config.SpinResultWeights[3].DownWeight, config.SpinResultWeights[3].NeutralWeight, config.SpinResultWeights[3].UpWeight });

            // Grant counts 0, 1 and 2 weigh 90, 9 and 1, so most spins grant nothing. Each grant
            // draws from the Gems and Tickets loot table.
            Assert.Equal(new[] { 0.0, 1, 2 }, config.ChanceOfResourceGrant.Select(g => g.Count));
            Assert.All(config.ChanceOfResourceGrant, g => Assert.Equal("Loot", g.Name));
            Assert.Equal(new[] { 90.0, 9, 1 }, config.ChanceOfResourceGrant.Select(g => g.Weight));
            Assert.Equal(new[] { "Gems", "Tickets" }, config.ResourceGrantLootTable.Select(g => g.Name));
            Assert.Equal(2, config.ResourceGrantLootTable[1].Count);

            ResourceTrade trade = config.ResourceTrades.Single();
            // A single trade turns 10 Tickets into 500 Credits.
            Assert.Equal(new object[] { "Tickets", 10.0, "Credits", 500.0 }, new object[] { trade.SourceResource.Name, trade.SourceResource.Count, trade.ResultResource.Name, trade.ResultResource.Count });
        }

        [Fact]
        public void PaylineLayoutAllMakesOneLinePerRowChoiceAndLeavesThePayLinesSheetUnread()
        {
            // A 3-reel, 2-row machine with PaylineLayout All, plus a PayLines sheet that should
            // not be read.
            SlotConfig config = Workbooks.Load(
                "Machine", "ReelCount|3\nVisibleSymbolsPerReel|2\nPaylineLayout|All",
                "PayLines", "1|1|1|1\n|0|0|0\n");

            // Two rows on each of 3 reels give 2³ = 8 lines, each setting exactly one row per reel
            // and none repeated. The PayLines row adds nothing to the count.
            Assert.Equal(8, config.Paylines.Count);
            var rows = config.Paylines.Select(p => string.Join("", p.Mask.Select(reel => reel.IndexOf(true)))).ToList();
            Assert.All(config.Paylines, p => Assert.All(p.Mask, reel => Assert.Equal(1, reel.Count(set => set))));
            Assert.Equal(8, rows.Distinct().Count());
        }
    }
}
