/*
 * Runs whole spins and position checks on small in-memory machines. It checks bet charging and
 * payouts, non-scaling bets, Exp multipliers and sticky-Wild cleanup on a retry. It also checks
 * the AnyWin counter, exact-count line and scatter matching, Longest pruning, anticipation, and
 * resource grants with trades. Each test resets GameConfig.Instance in the constructor, so level
 * and threshold values always start from Workbooks.ResetGame.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class SlotMachineTests
    {
        /// <summary>
        /// Three one-stop Cherry reels, so every spin stops at 0,0,0 on a Cherry line.
        /// </summary>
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

            // With a bet of 2, credits end at 100 − 2 + 2·5 = 108, as the 5-credit payout scales
            // with the bet.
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
            // ScalingBet is False and Tokens is the bet resource. The Bell reward never pays on
            // Cherries, so balances move only by the bet.
            SlotMachine machine = new SlotMachine(Workbooks.Machine("ScalingBet|False\nBetResource|Tokens", Cherries, "Bell|Line|3|Credits|5"));
            User user = new User();
            user.GetResource("Tokens").Count = 1;

            // One token is enough for a bet of 50, and the spin takes only that token. The second
            // machine bets Credits, and 101 is more than the user's 100.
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

            // The expected Exp is the spin's 2 plus three Gem wins of 1 Exp each, doubled: 2 + 6 =
            // 8.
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

            // An empty ActiveBuffs shows that every sticky Wild from the discarded spin was
            // removed. The stops 1,1,1 are the all-Bell retry.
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

            // Neutral picks UtterLoss, a loss, so SpinsSinceAnyWin goes from 0 to 1. Up picks
            // StandardWin, which resets it to 0.
            Assert.Equal(ResultType.UtterLoss, machine.GetManagedResultType(user, true, false));
            Assert.Equal(1, user.GetResource("SpinsSinceAnyWin").Count);

            user.ResultMode = SpinResultMode.Up;
            Assert.Equal(ResultType.StandardWin, machine.GetManagedResultType(user, true, false));
            Assert.Equal(0, user.GetResource("SpinsSinceAnyWin").Count);
        }

        [Fact]
        public void ALinePaysItsBestExactMatchAndScattersCountReels()
        {
            // Reels 0 and 1 each hold Wild at stop 0 and Gem at stop 1, and reel 2 holds only
            // Cherry.
            SlotMachine machine = new SlotMachine(Workbooks.Machine("", "1|1|Wild|1|1|Wild|1|1|Cherry\n1|1|Gem|1|1|Gem",
                "Cherry|Line|3|Credits|5\nCherry|Line|2|Credits|50\nBell|Line|2|Credits|1\nGem|Scatter|2|Credits|7\nGem|Scatter|1|Credits|70"));
            // Wild Wild Cherry: Cherry 2 misses (the third matches too), Bell 2 loses to Cherry 3
            SpinResult line = machine.CalculateResultsForPosition(0, new User());
            WinningLine win = Assert.IsType<WinningLine>(line.Winnings.Single());
            // The 2.0 multiplier comes from Wild's Multiplier of 2 in the Symbols sheet.
            Assert.Equal(new object[] { "Cherry", 3, 2.0 }, new object[] { win.Payout.Symbol.Name, win.Payout.Count, win.Multiplier });

            // Gem Gem Cherry: two reels show Gem, so only the Count 2 scatter pays
            SpinResult scatter = machine.CalculateResultsForPosition(3, new User());
            Assert.Equal(7, Assert.IsType<WinningScatter>(scatter.Winnings.Single()).Payout.Amount);
        }

        [Fact]
        public void UnderLongestAShorterWinOfTheSameCellsIsDropped()
        {
            // Empty cells are left out, so the second row adds only a Bell stop to reel 2. Reels 0
            // and 1 have one Cherry stop each; reel 2 has Cherry and Bell.
            const string reels = "1|1|Cherry|1|1|Cherry|1|1|Cherry\n||||||1|1|Bell";
            const string rewards = "Cherry|Line|2|Credits|1\nCherry|Line|3|Credits|5";
            SlotMachine longest = new SlotMachine(Workbooks.Machine("VisibleSymbolsPerReel|2\nPayoutType|Longest", reels, rewards));
            SlotMachine every = new SlotMachine(Workbooks.Machine("VisibleSymbolsPerReel|2", reels, rewards));

            // Five spins vary reel 2's stop. Of the 8 lines, 4 run through reel 2's Cherry (Cherry
            // 3) and 4 through its Bell (Cherry 2). Longest drops the 4 shorter wins, while the
            // default keeps all 8.
            for (int i = 0; i < 5; i++)
            {
                List<Winning> wins = longest.Spin(1, new User()).Result.Winnings;
                Assert.Equal(4, wins.Count);
                Assert.All(wins, w => Assert.Equal(3, w.Payout.Count));
                Assert.Equal(8, every.Spin(1, new User()).Result.Winnings.Count);
            }
        }

        [Fact]
        public void LineAndScatterAnticipationNameTheReelsStillToStop()
        {
            SlotMachine machine = new SlotMachine(Workbooks.Machine("", "1|1|Seven|1|1|Wild|1|1|Cherry", "Bell|Line|3|Credits|5",
                "Anticipation", "Symbol|Type|Count\nSeven|Line|2\nBell|Line|2\nSeven|Scatter|1\nCherry|Scatter|2"));

            SpinResult result = machine.Spin(1, new User()).Result;

            // Reel 2 is expected before reel 1. The cells listed are the Seven at 0,0 and the
            // Cherry at 2,0.
            Assert.Equal(new[] { 2, 1 }, result.AnticipationReels);
            // The Cherry scatter anticipates nothing, yet its cell is listed
            Assert.Equal(new[] { "0,0", "2,0" }, result.AnticipatingSymbols.Select(p => p.x + "," + p.y));
        }

        [Fact]
        public void GrantedResourcesArePaidAndATradeFiresOnceASpin()
        {
            // The grant sheet always picks Count 2, because the 0 row weighs 0. The loot table
            // always picks 5 Gems, because Tickets weighs 0.
            SlotMachine machine = new SlotMachine(Workbooks.Machine("", Cherries, "Bell|Line|3|Credits|5",
                "ChanceOfResourceGrant", "Count|Weight\n2|1\n0|0",
                "ResourceGrantLootTable", "Name|Count|Weight\nTickets|1|0\nGems|5|1",
                "ResourceTrades", "Source|Count|Result|Count\nGems|5|Credits|100"));
            User user = new User();

            List<Winning> wins = machine.Spin(1, user).Result.Winnings;

            // Each of the two grants shows as a Gems ResourceGrant and a GemsGranted winning.
            Assert.Equal(2, wins.OfType<ResourceGrant>().Count(w => w.Payout.RewardType == "Gems"));
            Assert.Equal(2, wins.Count(w => w.Payout.RewardType == "GemsGranted"));
            // 10 Gems are granted and the 5-for-100 trade fires only once, leaving 5 Gems. Credits
            // end at 100 − 1 + 100 = 199.
            Assert.Equal(-5, wins.OfType<TradeSource>().Single().Payout.Amount);
            Assert.Equal(100, wins.OfType<TradeResult>().Single().Payout.Amount);
            Assert.Equal(5, user.GetResource("Gems").Count);
            Assert.Equal(100 - 1 + 100, user.Credits);
        }
    }
}
