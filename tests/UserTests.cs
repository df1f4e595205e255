/*
 * Tests the User side of progress: levels reached from Exp, resource changes and the credits
 * event, level-up grants, the timed bonus, WinPoints draining, setup of new and loaded users, and
 * Stats flow totals. Level numbers and grants come from the three levels Workbooks.ResetGame puts
 * in GameConfig.Instance before each test.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Engine.Tests
{
    public class UserTests
    {
        public UserTests()
        {
            Workbooks.ResetGame();
        }

        [Fact]
        public void ExpSetsTheLevelAndStopsAtTheHighestLevel()
        {
            User user = new User();
            Assert.Equal(1, user.Level.LevelNum);

            // 150 Exp passes Level 2's 100.
            user.UpdateResource(new Resource { Name = "Exp", Count = 150 });
            Assert.Equal(2, user.Level.LevelNum);

            // Exp stops at 1000, Level 3's requirement, not at 5150.
            user.UpdateResource(new Resource { Name = "Exp", Count = 5000 });
            Assert.Equal(1000, user.Exp);
            Assert.Equal(3, user.Level.LevelNum);
        }

        [Fact]
        public void ResourceChangesAddUpAndACreditsChangeIsAnnounced()
        {
            User user = new User();
            List<string> changes = new List<string>();
            user.OnCreditsChanged += (oldValue, newValue) => changes.Add(oldValue + ">" + newValue);

            // Entries add to the current count: Credits 100 + 50 = 150 and Gems 3 − 1 = 2. The
            // zero Credits entry fires no event.
            user.UpdateResources(new List<Resource> {
                new Resource { Name = "Credits", Count = 50 },
                new Resource { Name = "Gems", Count = 3 },
                new Resource { Name = "Gems", Count = -1 },
                new Resource { Name = "Credits", Count = 0 },
            });
            user.Credits = 120;
            // Setting the same 120 again is not announced.
            user.Credits = 120;

            Assert.Equal(new[] { "100>150", "150>120" }, changes);
            Assert.Equal(2, user.GetResource("Gems").Count);
        }

        [Fact]
        public void ALevelUpGrantsTheNewLevelOnceAndAMigrationGrantsNothing()
        {
            User user = new User();
            user.Exp = 150;

            // Level 2 pays its 500 credits and 20 WinPoints once. The second check finds nothing
            // new.
            Assert.True(user.CheckLevelUp());
            Assert.False(user.CheckLevelUp());
            Assert.Equal(100 + 500, user.Credits);
            Assert.Equal(20, user.GetResource("WinPoints").Count);
            Assert.Equal(2, user.HighestGrantedLevel);

            user.Exp = 1000;
            // Passed true, the call records Level 3 as granted but does not pay its 900 credits,
            // so credits stay at 600.
            Assert.True(user.CheckLevelUp(true));
            Assert.Equal(3, user.HighestGrantedLevel);
            Assert.Equal(600, user.Credits);
        }

        [Fact]
        public void TheDailyBonusIsCollectedOnceInFourHours()
        {
            User user = new User();
            user.Exp = 150;

            // Exp is set without CheckLevelUp, so Level 2's 500 is not paid. Its DailyBonus of 80
            // takes 100 credits to 180.
            Assert.Equal(80, user.CollectBonus().Count);
            Assert.Null(user.CollectBonus());
            Assert.Equal(180, user.Credits);

            // Moving LastCollection five hours back allows the next collection.
            user.LastCollection = DateTime.Now.AddHours(-5);
            Assert.NotNull(user.CollectBonus());
        }

        [Fact]
        public void PositiveCreditWinsDrainWinPointsDownToZero()
        {
            User user = new User();
            user.GrantWinPoints(30);

            // Only positive Credits amounts drain: +10 takes 30 to 20, while −5 and Gems are
            // ignored. Draining 50 then stops at 0.
            user.DrainWinPoints(new List<Resource> {
                new Resource { Name = "Credits", Count = 10 },
                new Resource { Name = "Credits", Count = -5 },
                new Resource { Name = "Gems", Count = 100 },
            });
            Assert.Equal(20, user.GetResource("WinPoints").Count);

            user.DrainWinPoints(new List<Resource> { new Resource { Name = "Credits", Count = 50 } });
            Assert.Equal(0, user.GetResource("WinPoints").Count);
        }

        [Fact]
        public void ANewUserIsSetUpAndALoadedOneIsFilledIn()
        {
            // Dates starts null, yet GetDate and SetDate below work after setup.
            User user = new User { UserID = "kept", Dates = null };
            user.BuffManager.ApplyDoubleExpBuff();

            user.SetupNewUser();
            user.EnsureSetup();

            Assert.Equal(SpinResultMode.Up, user.ResultMode);
            Assert.Equal(new double[] { 500, 400, 970 }, new[] { user.GetResource("SpinsSinceBonus").Count, user.GetResource("SpinsSinceFreeSpin").Count, user.GetResource("SpinsSinceBigWin").Count });
            Assert.Equal("kept", user.UserID);
            User loaded = new User();
            // A user given only EnsureSetup gets a UserID, while the set-up user keeps "kept".
            loaded.EnsureSetup();
            Assert.NotNull(loaded.UserID);
            Assert.Equal(1, user.CurrentLobby);
            Assert.NotNull(user.PendingIncentives);
            Assert.NotNull(user.FBFriends);
            Assert.Equal(6, user.DoubleOrNothingData.History.Count);
            // The double Exp buff applied before setup is gone.
            Assert.Empty(user.BuffManager.ActiveBuffs);

            Assert.Null(user.GetDate("LastSpin"));
            user.SetDate("LastSpin", new DateTime(2026, 1, 2));
            Assert.Equal(new DateTime(2026, 1, 2), user.GetDate("LastSpin"));
        }

        [Fact]
        public void StatsSumCreditFlowsBySource()
        {
            Stats stats = new Stats();

            // Flows add up per source, and a source enters only the dictionary it was tracked in.
            stats.TrackInflow("Spin", 10);
            stats.TrackInflow("Spin", 5);
            stats.TrackInflow("Bonus", 7);
            stats.TrackOutflow("Spin", 3);

            Assert.Equal(15, stats.CreditInflow["Spin"]);
            Assert.Equal(7, stats.CreditInflow["Bonus"]);
            Assert.Equal(3, stats.CreditOutflow["Spin"]);
            Assert.False(stats.CreditOutflow.ContainsKey("Bonus"));
        }
    }
}
