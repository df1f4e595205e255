/*
 * Holds game-wide settings in one static instance: the level table, plus double-valued Managed
 * thresholds and increments that this type only stores.
 */
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Game-wide settings shared by every machine; the game fills in the one Instance.
    /// </summary>
    public class GameConfig
    {
        /// <summary>
        /// Created once, when the type is first used, and never reassigned, so Instance is never
        /// null.
        /// </summary>
        static GameConfig instance = new GameConfig();
        public static GameConfig Instance { get { return instance; } }

        public GameConfig()
        {
            Levels = new List<Level>();
        }

        /// <summary>
        /// Kept in RequiredExp order.
        /// </summary>
        public List<Level> Levels { get; set; }

        public Level HighestLevel()
        {
            // Relies on the RequiredExp order to return the top level, and throws when Levels is
            // empty.
            return Levels[Levels.Count - 1];
        }

        public double ManagedBigWinThreshold { get; set; }
        public double ManagedFreeSpinThreshold { get; set; }
        public double ManagedBonusThreshold { get; set; }
        public double ManagedAnyWinThreshold { get; set; }
        public double ManagedLowerBandThreshold { get; set; }
        public double ManagedUpperBandThreshold { get; set; }
        public double ManagedUpIncrement { get; set; }
        public double ManagedDownIncrement { get; set; }
        public double ManagedNeutralIncrement { get; set; }
    }
}
