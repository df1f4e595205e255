/*
 * Drives buffs through whole spins on tiny workbook machines and through BuffManager directly. The
 * luck values force what reel 0 shows, so a first spin can plant a Wild and a later spin can check
 * that it stuck. Direct calls check once-per-cell sticking, the free-spin multiplier, double exp
 * and how buff targets filter.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class BuffTests
    {
        // Reel 0 weighs Wild 1, 0 and Bell 1, 2: at luck -1 it always shows Wild, at luck 1 always
        // Bell. Reels 1 and 2 show Cherry, so a Wild on reel 0 makes a Cherry line.
        const string WildThenBell = "1|0|Wild|1|1|Cherry|1|1|Cherry\n1|2|Bell";
        const double WildLuck = -1, BellLuck = 1;

        public BuffTests()
        {
            Workbooks.ResetGame();
        }

        /// <summary>
        /// Counts only line wins, so other winning types do not make a spin a win.
        /// </summary>
        static bool Wins(Spin spin)
        {
            return spin.Result.Winnings.OfType<WinningLine>().Any();
        }

        [Fact]
        public void AStickyWildStaysOnLaterSpins()
        {
            SlotMachine machine = new SlotMachine(Workbooks.Machine("StickyPattern|Wilds", WildThenBell));
            User user = new User();

            Assert.True(Wins(machine.Spin(1, user, WildLuck)));
            // The Bell luck would show no Wild, so a win here comes from the stuck Wild.
            Spin later = machine.Spin(1, user, BellLuck);

            Assert.True(Wins(later));
            StickySymbolBuff sticky = Assert.IsType<StickySymbolBuff>(user.BuffManager.ActiveBuffs.Single());
            // The sticky buff records the cell it froze, reel 0 row 0, and the symbol.
            Assert.Equal(new object[] { 0, 0, "Wild" }, new object[] { sticky.X, sticky.Y, sticky.StuckSymbol.Name });
            // The Wild's multiplier of 2 applies to the line
            Assert.Equal(2, later.Result.Winnings[0].Multiplier);
        }

        [Fact]
        public void AMeltingWildLastsTheSpinsOfItsClearPattern()
        {
            SlotMachine machine = new SlotMachine(Workbooks.Machine("StickyPattern|MeltingWilds\nStickyClearPattern|Spins:2", WildThenBell));
            User user = new User();

            Assert.True(Wins(machine.Spin(1, user, WildLuck)));
            // Spins:2 leaves one turn after the spin that created the buff.
            Assert.Equal(1, ((MeltingStickySymbolBuff)user.BuffManager.ActiveBuffs.Single()).TurnsRemaining);
            Assert.True(Wins(machine.Spin(1, user, BellLuck)));
            // The third spin finds the buff gone, so the Bell shows and the line fails.
            Assert.False(Wins(machine.Spin(1, user, BellLuck)));
            Assert.Empty(user.BuffManager.ActiveBuffs);
        }

        [Fact]
        public void ASyncHiddenSymbolShowsTheWeightedPickForOneSpin()
        {
            // Reel 0 shows only Hidden beside Sevens, so both spins win only if Hidden stands in
            // as a Seven.
            SlotMachine machine = new SlotMachine(Workbooks.Machine("StickyPattern|SyncHidden", "1|1|Hidden|1|1|Seven|1|1|Seven", "Seven|Line|3|Credits|5"));
            User user = new User();

            Assert.True(Wins(machine.Spin(1, user)));
            Assert.True(Wins(machine.Spin(1, user)));

            SyncHiddenSymbolBuff hidden = Assert.IsType<SyncHiddenSymbolBuff>(user.BuffManager.ActiveBuffs.Single());
            Assert.Equal("Seven", hidden.StuckSymbol.Name);
        }

        [Fact]
        public void AWildSticksOnceACellOnEachMachineThatLandsIt()
        {
            BuffManager buffs = new BuffManager();
            Symbol wild = new Symbol { Name = "Wild", Type = "Wild" };

            // A Wild sticks once per cell per machine name: the repeat on A adds nothing, machine
            // B gets its own, and melting wilds follow the same rule.
            Assert.Single(buffs.TryAddStickyWild(0, 0, wild, "A", "Credits"));
            Assert.Empty(buffs.TryAddStickyWild(0, 0, wild, "A", "Credits"));
            Assert.Single(buffs.TryAddStickyWild(0, 0, wild, "B", "Credits"));
            Assert.Single(buffs.TryAddMeltingStickyWild(0, 0, wild, 3, "C", "Credits", 1));
            Assert.Empty(buffs.TryAddMeltingStickyWild(0, 0, wild, 3, "C", "Credits", 1));
        }

        [Fact]
        public void TheFreeSpinMultiplierPaysOnlyOnItsFreeSpinMachine()
        {
            const string cherries = "1|1|Cherry|1|1|Cherry|1|1|Cherry";
            SlotMachine freeSpins = new SlotMachine(Workbooks.Machine("BetResource|FreeSpin\nScalingBet|False", cherries));
            SlotMachine credits = new SlotMachine(Workbooks.Machine("", cherries));
            User user = new User();
            user.GetResource("FreeSpin").Count = 3;

            string picked = null;
            List<string> others = null;
            // Called twice, yet only one multiplier buff stays active.
            for (int i = 0; i < 2; i++)
                user.BuffManager.BuildBuffForMultiplierFreespins("M", out picked, out others);

            MultiplierBuff buff = Assert.IsType<MultiplierBuff>(user.BuffManager.ActiveBuffs.Single());
            Assert.Equal(picked, buff.ResourceMultiplier + "x");
            // The picked value and the two offered alternatives are 2x, 3x and 4x in some order.
            Assert.Equal(new[] { "2x", "3x", "4x" }, others.Append(picked).OrderBy(v => v));

            // On the FreeSpin machine the win of bet 10 × 5 is multiplied, and one free spin is
            // spent, taking 3 to 2.
            Assert.Equal(buff.ResourceMultiplier * 10 * 5, freeSpins.Spin(10, user).AllWinnings().Single().Count);
            Assert.Equal(2, user.GetResource("FreeSpin").Count);
            // The buff does not apply on the Credits machine, which pays the plain 10 × 5.
            Assert.Equal(10 * 5, credits.Spin(10, user).AllWinnings().Single().Count);
        }

        [Fact]
        public void DoubleExpDoublesTheExpScatterWinsUntilCleared()
        {
            SlotMachine machine = new SlotMachine(Workbooks.Machine("", "1|1|Gem|1|1|Gem|1|1|Gem", "Gem|IndependantScatter|1|Exp|1"));
            User user = new User();
            user.BuffManager.ApplyDoubleExpBuff();
            // Applied twice, but wins double only once: three Gems give three wins plus three
            // extra double-exp entries.
            user.BuffManager.ApplyDoubleExpBuff();

            List<WinningIndependantScatter> wins = machine.Spin(1, user).Result.Winnings.Cast<WinningIndependantScatter>().ToList();

            Assert.Equal(6, wins.Count);
            Assert.Equal(3, wins.Count(w => w.DoubleExpAdded));
            user.BuffManager.ClearDoubleExpBuff();
            // After clearing, only the three base wins remain.
            Assert.Equal(3, machine.Spin(1, user).Result.Winnings.Count);
        }

        [Fact]
        public void ABuffAppliesWhereEveryTargetItSetsMatches()
        {
            BuffManager buffs = new BuffManager();
            Buff any = new Buff(), machine = new Buff { TargetMachine = "M" }, both = new Buff { TargetMachine = "M", TargetMachineType = "FreeSpin" };
            buffs.ActiveBuffs.AddRange(new[] { any, machine, both });

            // Unset targets match anything; both fails on Credits, and only any fits machine N.
            Assert.Equal(new[] { any, machine }, buffs.GetValidActiveBuffs("M", "Credits"));
            Assert.Equal(new[] { any }, buffs.GetValidActiveBuffs("N", "FreeSpin"));

            // ClearBuffs removes the buffs valid for N and Credits, which is only any.
            buffs.ClearBuffs("N", "Credits");
            Assert.Equal(new[] { machine, both }, buffs.ActiveBuffs);
        }
    }
}
