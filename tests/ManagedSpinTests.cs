/*
 * Tests how the machine picks and plays managed results. The balance bands, the spins-since
 * counters and the overdue thresholds of GameConfig.Instance each steer the choice. The Down,
 * Neutral and Up modes are read back from the type returned, because ByMode gives each mode
 * exactly one type. Every test starts from Workbooks.ResetGame, whose thresholds of 1000 keep
 * counters quiet unless a test lowers them. The tests then change the shared settings in place.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class ManagedSpinTests
    {
        // Each mode picks one type: Down gives UtterLoss, Neutral LossWin, Up StandardWin.
        const string ByMode = "Type|Down|Neutral|Up\nUtterLoss|1|0|0\nLossWin|0|1|0\nStandardWin|0|0|1";
        readonly GameConfig game = GameConfig.Instance;
        /// <summary>
        /// Each of the three types holds only the stops 2,0,1 at multiple 0, so any managed pick
        /// lands on the same stops and only the chosen type differs.
        /// </summary>
        readonly MachineResultCollection results = new MachineResultCollection();

        public ManagedSpinTests()
        {
            Workbooks.ResetGame();
            foreach (ResultType type in new[] { ResultType.UtterLoss, ResultType.LossWin, ResultType.StandardWin })
                results.AddResult(type, new List<int> { 2, 0, 1 }, 0);
        }

        /// <summary>
        /// Three reels, each with one Cherry, one Bell and one Gem stop at weight 1. It pays only
        /// three Cherries unless rewards is replaced, and runs from the Managed sheet built from
        /// ByMode with the shared results.
        /// </summary>
        SlotMachine Machine(string rewards = "Cherry|Line|3|Credits|5")
        {
            return new SlotMachine(Workbooks.Machine("", "1|1|Cherry|1|1|Cherry|1|1|Cherry\n1|1|Bell|1|1|Bell|1|1|Bell\n1|1|Gem|1|1|Gem|1|1|Gem",
                rewards, "Managed", ByMode), results);
        }

        [Fact]
        public void AManagedSpinPlaysARecordedResultThenLeavesDownModeAtTheLowerBand()
        {
            User user = new User { ResultMode = SpinResultMode.Down };
            user.Credits = 51;

            // The bet of 1 takes the balance from 51 to 50, Level 1's lower band, so Down gives
            // way to Neutral after the spin.
            Spin spin = Machine().Spin(1, user, managedMode: true, ignoreManagedBands: true);

            Assert.Equal(new[] { 2, 0, 1 }, spin.Result.FinalPositions);
            Assert.Equal(SpinResultMode.Neutral, user.ResultMode);

            user.ResultMode = SpinResultMode.Down;
            user.Credits = 51;
            // At 51, above the band, the same check leaves Down in place.
            Machine().PostSpinManagedWeightCheck(user);
            Assert.Equal(SpinResultMode.Down, user.ResultMode);
        }

        [Fact]
        public void AnOverdueCounterForcesItsResultAndHalvesTheOthers()
        {
            // With all four thresholds at 10, BigWin (11) and Bonus (12) are past them, while
            // FreeSpin (8) and AnyWin (6) are not.
            game.ManagedBigWinThreshold = game.ManagedFreeSpinThreshold = game.ManagedBonusThreshold = game.ManagedAnyWinThreshold = 10;
            User user = new User();
            user.GetResource("SpinsSinceBigWin").Count = 11;
            user.GetResource("SpinsSinceFreeSpin").Count = 8;
            user.GetResource("SpinsSinceBonus").Count = 12;
            user.GetResource("SpinsSinceAnyWin").Count = 6;
            SlotMachine machine = Machine();

            // BigWin is picked over the overdue Bonus counter because this machine has no Bonus
            // payout. Its counter resets, and FreeSpin 8 and AnyWin 6 halve to 4 and 3.
            Assert.Equal(ResultType.BigWin, machine.GetManagedResultType(user, true, false));
            Assert.Equal(new double[] { 0, 4, 12, 3 }, Counters(user));

            // Without a Bonus payout the bonus counter is left alone
            user.GetResource("SpinsSinceFreeSpin").Count = 11;
            Assert.Equal(ResultType.Freespin3, machine.GetManagedResultType(user, true, false));
            user.GetResource("SpinsSinceAnyWin").Count = 11;
            Assert.Equal(ResultType.StandardWin, machine.GetManagedResultType(user, true, false));
            Assert.Equal(new double[] { 0, 0, 12, 0 }, Counters(user));

            Assert.Equal(ResultType.Bonus, Machine("Cherry|Line|3|Bonus|1").GetManagedResultType(user, true, false));
            Assert.Equal(0, user.GetResource("SpinsSinceBonus").Count);

            // Machines on another bet resource skip the counters
            user.GetResource("SpinsSinceBigWin").Count = 11;
            // LossWin is ByMode's Neutral pick, so the overdue BigWin counter is not consulted.
            Assert.Equal(ResultType.LossWin, machine.GetManagedResultType(user, true, true));
        }

        static double[] Counters(User user)
        {
            return new[] { "SpinsSinceBigWin", "SpinsSinceFreeSpin", "SpinsSinceBonus", "SpinsSinceAnyWin" }.Select(n => user.GetResource(n).Count).ToArray();
        }

        /// <summary>
        /// Builds a fresh user from the given balance, mode, band counters and grace days, and
        /// returns what GetManagedResultType picks on the default machine.
        /// </summary>
        ResultType Pick(double credits, SpinResultMode mode, double sinceLower = 0, double sinceUpper = 0, bool ignoreBands = false, double graceDays = 0)
        {
            User user = new User { ResultMode = mode };
            user.Credits = credits;
            user.GetResource("SpinsSinceLowerBand").Count = sinceLower;
            user.GetResource("SpinsSinceUpperBand").Count = sinceUpper;
            user.GetResource("ManagedGraceDays").Count = graceDays;
            return Machine().GetManagedResultType(user, ignoreBands, false);
        }

        [Fact]
        public void TheBalanceBandsAndGraceDaysSetTheMode()
        {
            // With both band thresholds at 2, a counter of 2 is enough to switch the mode.
            game.ManagedLowerBandThreshold = game.ManagedUpperBandThreshold = 2;

            // Level 1's bands: lower 50, upper 1000, outer 5000
            Assert.Equal(ResultType.UtterLoss, Pick(6000, SpinResultMode.Neutral));
            // 6000, past the outer band, forces Down from Neutral. 2000 is past the upper band
            // (1000) but under the outer one, so Up drops to Neutral. 40 is under the lower band,
            // so Down rises to Neutral.
            Assert.Equal(ResultType.LossWin, Pick(2000, SpinResultMode.Up));
            Assert.Equal(ResultType.LossWin, Pick(40, SpinResultMode.Down));
            // A lower-band counter at its threshold gives Down and an upper-band one gives Up;
            // with both at threshold, the lower one wins.
            Assert.Equal(ResultType.UtterLoss, Pick(500, SpinResultMode.Neutral, sinceLower: 2));
            Assert.Equal(ResultType.StandardWin, Pick(500, SpinResultMode.Neutral, sinceUpper: 2));
            Assert.Equal(ResultType.UtterLoss, Pick(500, SpinResultMode.Neutral, sinceLower: 2, sinceUpper: 2));
            // With a grace day the test expects Neutral, not the Down that 6000 or the lower-band
            // counter gives alone. With bands ignored, Up is kept.
            Assert.Equal(ResultType.LossWin, Pick(6000, SpinResultMode.Up, sinceLower: 2, graceDays: 1));
            Assert.Equal(ResultType.StandardWin, Pick(6000, SpinResultMode.Up, ignoreBands: true));
        }
    }
}
