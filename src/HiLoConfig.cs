/*
 * Lists the Hi-Lo bonus's possible results, each a weighted step count with its reward.
 */
using System.Collections.Generic;

namespace Engine
{
    public class HiLoConfig
    {
        public List<HiLoResult> PossibleResults { get; set; }
    }

    public class HiLoResult
    {
        public int Step { get; set; }
        public float Weight { get; set; }
        public double Reward { get; set; }
    }
}
