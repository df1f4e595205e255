/*
 * Holds the Deal or No Deal bonus's possible results, each a weighted min–max range.
 */
using System.Collections.Generic;

namespace Engine
{
    public class DealNoDealConfig
    {
        public List<DealNoDealResult> PossibleResults { get; set; }
    }

    public class DealNoDealResult
    {
        public double RangeMin { get; set; }
        public double RangeMax { get; set; }
        public float Weight { get; set; }
    }
}
