/*
 * Each bonus-round machine runs against a small hand-built config. Zero weights pin down which
 * weighted result is chosen, so exact values can be asserted, and random draws repeat 20 or 30
 * times to check what must hold on every draw. Wins are unscaled amounts multiplied by the bet.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class BonusRoundTests
    {
        public BonusRoundTests()
        {
            // xUnit builds a new instance for every test, so this reset runs before each one.
            Workbooks.ResetGame();
        }

        [Fact]
        public void HiLoPicksItsStepsAndRewardsFromTheConfig()
        {
            // The zero weight on Step 3 means only the Step 5 result can be chosen, which fixes
            // the picks and reward checked next.
            HiLoBonusMachine hilo = new HiLoBonusMachine(new HiLoConfig { PossibleResults = new List<HiLoResult> {
                new HiLoResult { Step = 3, Weight = 0, Reward = 2 },
                new HiLoResult { Step = 5, Weight = 1, Reward = 6 },
            } });

            Assert.Equal(5, hilo.GetTotalPicks());
            // Reward 6 of the chosen result times the bet of 10 gives 60.
            Assert.Equal(60, hilo.GetReward(5, 10));
            // One reward per configured result, in list order and including the zero-weight one: 2
            // × 10 and 6 × 10.
            Assert.Equal(new double[] { 20, 60 }, hilo.GetRewards(10));
            // Values run 2 to 14: from 8 six lie above and six below and the tie gives Hi; from 12
            // only two lie above, so Low.
            Assert.Equal(HiLoChoice.Hi, hilo.GetLogicalChoice(5));
            Assert.Equal(HiLoChoice.Hi, hilo.GetLogicalChoice(8));
            Assert.Equal(HiLoChoice.Low, hilo.GetLogicalChoice(12));
        }

        [Fact]
        public void HiLoNextValueFollowsItsFilter()
        {
            HiLoBonusMachine hilo = new HiLoBonusMachine(new HiLoConfig());
            int next;

            for (int i = 0; i < 30; i++)
            {
                // Fail always loses, so the next value falls on the losing side: below 8 for Hi,
                // above 8 for Low.
                Assert.False(hilo.GetNextValue(8, HiLoChoice.Hi, HiLoNextFilter.Fail, out next));
                Assert.InRange(next, 2, 7);
                Assert.False(hilo.GetNextValue(8, HiLoChoice.Low, HiLoNextFilter.Fail, out next));
                Assert.InRange(next, 9, 14);
                // Nothing is above 14 or below 2, so only a tie loses
                Assert.False(hilo.GetNextValue(14, HiLoChoice.Low, HiLoNextFilter.Fail, out next));
                Assert.Equal(14, next);
                Assert.False(hilo.GetNextValue(2, HiLoChoice.Hi, HiLoNextFilter.Fail, out next));
                Assert.Equal(2, next);

                // From 5, Hi is logical (nine values above) and Low is not (three below)
                Assert.True(hilo.GetNextValue(5, HiLoChoice.Hi, HiLoNextFilter.LogicalOrRandom, out next));
                // LogicalOrRandom gives no sure result on the illogical choice, so the outcome
                // only has to agree with where the value landed.
                bool won = hilo.GetNextValue(5, HiLoChoice.Low, HiLoNextFilter.LogicalOrRandom, out next);
                Assert.Equal(next < 5, won);
                // The centred filter wins the logical call with a value from 6 to 12, short of the
                // top, and loses the illogical one.
                Assert.True(hilo.GetNextValue(5, HiLoChoice.Hi, HiLoNextFilter.LogicalOnlyCentered, out next));
                Assert.InRange(next, 6, 12);
                Assert.False(hilo.GetNextValue(5, HiLoChoice.Low, HiLoNextFilter.LogicalOnlyCentered, out next));

                // Random never repeats the current value and wins exactly when the value moves the
                // chosen way.
                won = hilo.GetNextValue(5, HiLoChoice.Hi, HiLoNextFilter.Random, out next);
                Assert.Equal(next > 5, won);
                Assert.NotEqual(5, next);
                Assert.InRange(next, 2, 14);
            }
        }

        [Fact]
        public void DealOrNoDealOffersAWholeAmountInTheWeightedRange()
        {
            DealNoDealBonusMachine deal = new DealNoDealBonusMachine(new DealNoDealConfig { PossibleResults = new List<DealNoDealResult> {
                new DealNoDealResult { RangeMin = 0.5, RangeMax = 1.5, Weight = 0 },
                new DealNoDealResult { RangeMin = 2, RangeMax = 3.05, Weight = 1 },
            } });

            // Offers scale by the bet: 0.5 × 10 = 5 from the lowest RangeMin, even at zero weight,
            // and 3.05 × 10 = 30.5 from the highest RangeMax.
            Assert.Equal(5, deal.MinOffer(10));
            Assert.Equal(30.5, deal.MaxOffer(10));
            for (int i = 0; i < 30; i++)
            {
                // Expected to be a whole number inside the weighted range 2 × 10 to 3.05 × 10,
                // which caps it at 30.
                double offer = deal.GetNextOffer(10);
                Assert.InRange(offer, 20, 30);
                Assert.Equal(System.Math.Floor(offer), offer);
            }
        }

        [Fact]
        public void FindAPairEndsOnTheWinningPairAndShowsEveryTileOnce()
        {
            // Graphics A to E win 1 to 5 credits by letter; only C has weight, so C is always the
            // winning pair.
            FindPairBonusMachine pairs = new FindPairBonusMachine(new FindPairConfig {
                MinimumPicks = 3,
                PossibleResults = "ABCDE".Select(g => new FindPairResult { Graphic = g.ToString(), Weight = g == 'C' ? 1 : 0, UnscaledWin = new Resource { Name = "Credits", Count = g - 'A' + 1 } }).ToList(),
            });

            for (int i = 0; i < 20; i++)
            {
                Queue<GraphicAndResource> others;
                List<string> picks = pairs.BuildWinnings(2, out others).Select(w => w.Graphic).ToList();

                // At least MinimumPicks of 3 picks, ending on the second C, with no other graphic
                // turning up twice.
                Assert.InRange(picks.Count, 3, 4);
                Assert.Equal("C", picks.Last());
                Assert.Equal(2, picks.Count(g => g == "C"));
                Assert.All(picks.Where(g => g != "C"), g => Assert.Equal(1, picks.Count(p => p == g)));
                Assert.Equal("AABBCCDDEE", string.Concat(picks.Concat(others.Select(o => o.Graphic)).OrderBy(g => g)));
                // Unrevealed tiles carry their win scaled by the bet of 2, so D shows 4 × 2 = 8.
                Assert.All(others, o => Assert.Equal((o.Graphic[0] - 'A' + 1) * 2, o.Count));
            }
        }

        [Fact]
        public void PachinkoPaysTheBucketLandedInOrTheSmallestCreditsBucket()
        {
            PachinkoBonusMachine pachinko = new PachinkoBonusMachine(new PachinkoConfig { BallCount = 4, Buckets = new List<PachinkoBucket> {
                new PachinkoBucket { BucketName = "BigWin", UnscaledWin = new Resource { Name = "Credits", Count = 10 } },
                new PachinkoBucket { BucketName = "Bottom1", UnscaledWin = new Resource { Name = "Credits", Count = 2 } },
                new PachinkoBucket { BucketName = "Bottom2", UnscaledWin = new Resource { Name = "Credits", Count = 1 } },
                new PachinkoBucket { BucketName = "Bottom3", UnscaledWin = new Resource { Name = "Exp", Count = 3 } },
            } });
            User user = new User { Exp = 150 };

            Assert.Equal("BigWin", pachinko.GetMovingBucket().BucketName);
            Assert.Equal("Bottom2", pachinko.GetBottomBucket(2).BucketName);
            Assert.Equal(4, pachinko.GetBallCount());

            // Landing scales by bet and multiplier: 10 × 100 × 3 = 3000, and the multiplier is
            // also reported.
            PachinkoReward big = pachinko.LandInBucket(100, 3, "BigWin", user);
            Assert.Equal(3000, big.Reward.Count);
            Assert.Equal(3, big.RewardMultiplied);
            // Exp is scaled by level 2's ExpSpinMultiplier of 2 as well
            Assert.Equal(1200, pachinko.LandInBucket(100, 2, "Bottom3", user).Reward.Count);

            // An expired ball pays the smallest Credits bucket, Bottom2's 1 × 100, skipping Exp;
            // the multiplier 3 is reported, not applied.
            PachinkoReward expired = pachinko.BallExpire(100, 3);
            Assert.Equal(new object[] { "Credits", 100.0, 3 }, new object[] { expired.Reward.Name, expired.Reward.Count, expired.RewardMultiplied });
        }

        [Fact]
        public void PickRandomEndsOnItsEndBonusPicksAfterEnoughPrizes()
        {
            // Two EndBonus results end the round after NumberFailPicksEndBonus of 2; the rest are
            // prizes, and only the Credits ones scale.
            PickRandomBonusMachine pick = new PickRandomBonusMachine(new PickRandomConfig {
                NumberFailPicksEndBonus = 2,
                MinimumPicks = 3,
                PossibleResults = new List<PickRandomResult> {
                    new PickRandomResult { UnscaledWin = new Resource { Name = "EndBonus" }, Weight = 5 },
                    new PickRandomResult { UnscaledWin = new Resource { Name = "EndBonus" }, Weight = 5 },
                    new PickRandomResult { UnscaledWin = new Resource { Name = "Credits", Count = 5 }, Weight = 1, ScaleResult = true },
                    new PickRandomResult { UnscaledWin = new Resource { Name = "Credits", Count = 10 }, Weight = 1, ScaleResult = true },
                    new PickRandomResult { UnscaledWin = new Resource { Name = "Gems", Count = 1 }, Weight = 1 },
                    new PickRandomResult { UnscaledWin = new Resource { Name = "Credits", Count = 20 }, Weight = 1, ScaleResult = true },
                },
            });

            for (int i = 0; i < 30; i++)
            {
                Queue<Resource> rest;
                // Picks run until the second EndBonus, with at least MinimumPicks of 3 prizes
                // first; rest holds what was not picked.
                List<Resource> picks = pick.BuildWinnings(3, out rest).ToList();

                Assert.Equal("EndBonus", picks.Last().Name);
                Assert.Equal(2, picks.Count(p => p.Name == "EndBonus"));
                Assert.True(picks.Count(p => p.Name != "EndBonus") >= 3);
                // Every result appears once across picks and rest: EndBonus 0, 0, Gems 1 unscaled,
                // and Credits 5, 10, 20 × bet 3 = 15, 30, 60.
                Assert.Equal(new double[] { 0, 0, 1, 15, 30, 60 }, picks.Concat(rest).Select(p => p.Count).OrderBy(c => c));
            }
        }

        [Fact]
        public void TheWheelPaysNewSlotsThenEndsOnAUsedOne()
        {
            // Slots 0 to 5 pay 10 to 60, and only the 3-step entry has weight.
            WheelBonusMachine wheel = new WheelBonusMachine(new WheelConfig {
                SpinMax = 3,
                Positions = Enumerable.Range(0, 6).Select(p => new WheelPosition { Position = p, Reward = (p + 1) * 10 }).ToList(),
                PossibleSteps = new List<WheelSteps> { new WheelSteps { Steps = 2, Weight = 0 }, new WheelSteps { Steps = 3, Weight = 1 } },
            });

            for (int i = 0; i < 30; i++)
            {
                List<WheelResult> moves = wheel.GetResults(1).ToList();
                List<int> landed = new List<int>();
                // Starts at -1 so a first move of 3 steps lands on slot 2, which pays (2 + 1) × 10
                // = 30.
                int position = -1;

                // Two standard moves, one next to a used slot, then the move onto it
                Assert.Equal(4, moves.Count);
                foreach (WheelResult move in moves)
                {
                    Assert.InRange(move.Steps, 1, 3);
                    position = (position + move.Steps) % 6;
                    // New slots pay their reward; only the final move lands on an already used
                    // slot, and it pays 0.
                    Assert.Equal(move == moves.Last() ? 0 : (position + 1) * 10, move.Winning);
                    Assert.Equal(move == moves.Last(), landed.Contains(position));
                    landed.Add(position);
                }
            }

            // One step ends at once, with no used slot to land on: a new slot that pays nothing
            wheel.Config.PossibleSteps[1].Steps = 1;
            WheelResult only = wheel.GetResults(1).Single();
            Assert.InRange(only.Steps, 1, 3);
            Assert.Equal(0, only.Winning);
        }
    }
}
