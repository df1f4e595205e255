using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class SlotMachineTests
    {
        const string Cherries = "1|1|Cherry|1|1|Cherry|1|1|Cherry";

        public SlotMachineTests()
        {
            Workbooks.ResetGame();
        }

        [Fact]
        public void ASpinChargesTheBetAndPaysItsWins()
        {
            SlotMachine machine = new SlotMachine(Workbooks.Machine("", Cherries));
            User user = new User();

            Spin spin = machine.Spin(2, user);

            WinningLine win = Assert.IsType<WinningLine>(spin.Result.Winnings.Single());
            Assert.Equal(3, win.Payout.Count);
            Assert.Equal(100 - 2 + 2 * 5, user.Credits);
            Assert.Equal(2, user.Exp);
            Assert.Equal(new[] { 0, 0, 0 }, spin.Result.FinalPositions);
        }

        [Fact]
        public void WithoutScalingBetASpinCostsOneUnitOfTheBetResource()
        {
            SlotMachine machine = new SlotMachine(Workbooks.Machine("ScalingBet|False\nBetResource|Tokens", Cherries, "Bell|Line|3|Credits|5"));
            User user = new User();
            user.GetResource("Tokens").Count = 1;

            Assert.True(machine.CanSpin(50, user));
            machine.Spin(50, user);

            Assert.Equal(0, user.GetResource("Tokens").Count);
            Assert.False(machine.CanSpin(50, user));
            Assert.False(new SlotMachine(Workbooks.Machine("", Cherries)).CanSpin(101, user));
        }

        [Fact]
        public void TheExpMultiplierScalesTheExpWinsThatAreCredited()
        {
            SlotMachine machine = new SlotMachine(Workbooks.Machine("", "1|1|Gem|1|1|Gem|1|1|Gem", "Gem|IndependantScatter|1|Exp|1"));
            User user = new User();

            machine.Spin(1, user, expMultiplier: 2);

            // 2 for the spin itself, then three Gem wins of 1 Exp each, doubled
            Assert.Equal(2 + 3 * 2, user.Exp);
        }

        [Fact]
        public void ARetryRemovesEveryStickyWildTheDiscardedSpinAdded()
        {
            // The managed first spin stops on Wild, Wild, Bell: no Credits win, so it is retried
            // unmanaged, where at luck 1 the Wilds weigh 0 and every reel shows Bell.
            SlotConfig config = Workbooks.Machine("StickyPattern|Wilds",
                "1|0|Wild|1|0|Wild|1|0|Wild\n1|1|Bell|1|1|Bell|1|1|Bell", "Cherry|Line|3|Credits|5",
                "Managed", "Type|Down|Neutral|Up\nStandardWin|1|1|1");
            MachineResultCollection results = new MachineResultCollection();
            results.AddResult(ResultType.StandardWin, new List<int> { 0, 0, 1 }, 0);
            User user = new User();

            Spin spin = new SlotMachine(config, results).Spin(1, user, luckFactor: 1, retryCount: 1, managedMode: true, ignoreManagedBands: true);

            Assert.Empty(user.BuffManager.ActiveBuffs);
            Assert.Equal(new[] { 1, 1, 1 }, spin.Result.FinalPositions);
        }

        [Fact]
        public void OnlyLossResultsLeaveTheSpinsSinceAnyWinCounterRunning()
        {
            SlotConfig config = Workbooks.Machine("", Cherries, "Cherry|Line|3|Credits|5",
                "Managed", "Type|Down|Neutral|Up\nUtterLoss|0|1|0\nStandardWin|0|0|1");
            MachineResultCollection results = new MachineResultCollection();
            results.AddResult(ResultType.UtterLoss, new List<int> { 0, 0, 0 }, 0);
            results.AddResult(ResultType.StandardWin, new List<int> { 0, 0, 0 }, 1);
            SlotMachine machine = new SlotMachine(config, results);
            User user = new User { ResultMode = SpinResultMode.Neutral };

            Assert.Equal(ResultType.UtterLoss, machine.GetManagedResultType(user, true, false));
            Assert.Equal(1, user.GetResource("SpinsSinceAnyWin").Count);

            user.ResultMode = SpinResultMode.Up;
            Assert.Equal(ResultType.StandardWin, machine.GetManagedResultType(user, true, false));
            Assert.Equal(0, user.GetResource("SpinsSinceAnyWin").Count);
        }
    }
}
