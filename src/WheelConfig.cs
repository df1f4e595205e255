/*
 * Configures the wheel bonus: a spin cap, the reward at each position, and the weighted step
 * counts a move may take.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WheelConfig
    {
        public int SpinMax { get; set; }
        public List<WheelPosition> Positions { get; set; }
        public List<WheelSteps> PossibleSteps { get; set; }
    }

    public class WheelPosition
    {
        public int Position { get; set; }
        public double Reward { get; set; }
    }

    public class WheelSteps
    {
        public int Steps { get; set; }
        public float Weight { get; set; }
    }
}
