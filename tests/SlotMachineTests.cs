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
    }
}
