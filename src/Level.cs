/*
 * Holds one level's settings as plain properties with no logic, so nothing here checks ranges or
 * ordering.
 */
namespace Engine
{
    // One line of the level list

    public class Level
    {
        public int LevelNum { get; set; }
        public double RequiredExp { get; set; }
        /// <summary>
        /// Payout.GetScaledPayout reads this through user.Level to scale Exp rewards by multiplier
        /// times bet times Amount times this value; for example, 2 × 100 × 5 × 0.5 gives 500, while
        /// other reward types skip this factor.
        /// </summary>
        public double ExpSpinMultiplier { get; set; }
        public double CreditGrant { get; set; }
        public double WinPointsGrant { get; set; }
        public double DailyBonus { get; set; }
        public string DialogType { get; set; }
        public double LevelLuckFactor { get; set; }
        public double LevelLuckFactor1 { get; set; }
        public double LowBalanceThreshold0 { get; set; }
        public double LowBalanceThreshold1 { get; set; }
        public double LowBalanceThreshold2 { get; set; }
        public double WinPointsOnCollect { get; set; }
        public double QuestSmallReward { get; set; }
        public double QuestMediumReward { get; set; }
        public double QuestLargeReward { get; set; }
        public double ExpMultiplier0 { get; set; }
        public double ExpMultiplier1 { get; set; }
        public double ExpMultiplier2 { get; set; }
        public double ExpMultiplier3 { get; set; }
        public double LowerBand { get; set; }
        public double UpperBand { get; set; }
        public double UpperBandOuter { get; set; }
    }
}
