/*
 * Pairs a level with a float percentage whose range is never checked.
 */
namespace Engine
{
    public class LevelWithPercentage // Level with completion %
    {
        public Level Level { get; set; }
        public float Percent { get; set; }
    }
}
