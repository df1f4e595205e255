/*
 * Checks the double-or-nothing card game: the sure small first doubles in variants 1 and 2 and the
 * history-weighted odds of variant 3. It also covers how DoubleOrNothingData caps and restarts its
 * history, and how the machine picks the shown card and the logical choice from past cards.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class DoubleOrNothingTests
    {
        readonly DoubleOrNothingMachine machine = new DoubleOrNothingMachine();
        static readonly DoubleOrNothingCard[] Red = { DoubleOrNothingCard.Diamond, DoubleOrNothingCard.Heart };

        [Fact]
        public void TheFirstThreeSmallFirstDoublesWinInVariantsOneAndTwo()
        {
            foreach (int variant in new[] { 1, 2 })
            {
                DoubleOrNothingData data = new DoubleOrNothingData();
                double newBet;

                // A big spin bet or a later double neither wins for sure nor counts
                machine.Double(data, DoubleOrNothingColor.Red, 10, 50000, true, variant, out newBet);
                machine.Double(data, DoubleOrNothingColor.Red, 10, 100, false, variant, out newBet);
                Assert.Equal(0, data.TotalTries);

                for (int i = 0; i < 3; i++)
                {
                    // Each of the three counting doubles shows a red card and doubles 10 to 20.
                    Assert.Contains(machine.Double(data, DoubleOrNothingColor.Red, 10, 100, true, variant, out newBet), Red);
                    Assert.Equal(20, newBet);
                }
                Assert.Equal(3, data.TotalTries);
                // History is held at six cards, while all five doubles went into DoubleWinHistory.
                Assert.Equal(6, data.History.Count);
                Assert.Equal(5, data.DoubleWinHistory.Count);
            }
        }

        [Fact]
        public void VariantThreeWeighsAgainstTheRecordedResults()
        {
            DoubleOrNothingData data = new DoubleOrNothingData();
            double newBet;

            // Ten recorded double wins leave no weight to win; a loss shows the other colour
            data.DoubleWinHistory.AddRange(Enumerable.Repeat(true, 10));
            Assert.DoesNotContain(machine.Double(data, DoubleOrNothingColor.Red, 10, 100, true, 3, out newBet), Red);
            Assert.Equal(0, newBet);

            // Five recorded quad wins: always lose, never on the chosen suit
            data.QuadWinHistory.AddRange(Enumerable.Repeat(true, 5));
            Assert.NotEqual(DoubleOrNothingCard.Club, machine.Quad(data, DoubleOrNothingCard.Club, 10, 100, true, 3, out newBet));
            Assert.Equal(0, newBet);

            // Fifteen recorded quad losses: always win, on the chosen suit
            data.QuadWinHistory.Clear();
            data.QuadWinHistory.AddRange(Enumerable.Repeat(false, 15));
            Assert.Equal(DoubleOrNothingCard.Club, machine.Quad(data, DoubleOrNothingCard.Club, 10, 100, true, 3, out newBet));
            // A quad win pays four times the bet: 10 × 4 = 40.
            Assert.Equal(40, newBet);
            // The winning card is the last one added to History.
            Assert.Equal(DoubleOrNothingCard.Club, data.History.Last());
        }

        [Fact]
        public void TheHistoryKeepsSixCardsAndTwentyResultsStartItOver()
        {
            DoubleOrNothingData data = new DoubleOrNothingData();

            for (int i = 0; i < 19; i++)
                data.AddHistory(DoubleOrNothingCard.Heart, true, true, false);
            Assert.Equal(19, data.DoubleWinHistory.Count);
            Assert.All(data.History, card => Assert.Equal(DoubleOrNothingCard.Heart, card));

            data.AddHistory(DoubleOrNothingCard.Club, false, true, true);
            Assert.Empty(data.DoubleWinHistory);
            // Expects TotalTries of 1 and History still capped at six after the restart.
            Assert.Equal(1, data.TotalTries);
            Assert.Equal(6, data.History.Count);
        }

        [Fact]
        public void TheShownCardAndTheLogicalChoiceFavourWhatHistoryLacks()
        {
            List<DoubleOrNothingCard> history = new List<DoubleOrNothingCard> { DoubleOrNothingCard.Spade, DoubleOrNothingCard.Spade, DoubleOrNothingCard.Club, DoubleOrNothingCard.Heart };

            // Club appears once in history and Spade twice, so the scarcer Club is shown.
            Assert.Equal(DoubleOrNothingCard.Club, machine.SelectCard(new List<DoubleOrNothingCard> { DoubleOrNothingCard.Spade, DoubleOrNothingCard.Club }, history));
            // History has one red card, Heart, against three black, so Red is the logical colour
            // and Black is not.
            Assert.True(machine.LogicalColor(history, DoubleOrNothingColor.Red));
            Assert.False(machine.LogicalColor(history, DoubleOrNothingColor.Black));
            // With no history, Black counts as logical.
            Assert.True(machine.LogicalColor(new List<DoubleOrNothingCard>(), DoubleOrNothingColor.Black));
            // Diamond never appears in history, so it is logical; Heart has appeared, so it is
            // not.
            Assert.True(machine.LogicalCard(history, DoubleOrNothingCard.Diamond));
            Assert.False(machine.LogicalCard(history, DoubleOrNothingCard.Heart));
        }
    }
}
