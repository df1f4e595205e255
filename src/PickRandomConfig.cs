/*
 * Configures the pick bonus: how many fail picks end it, the minimum picks, and weighted results
 * whose win may be scaled.
 */
using System.Collections.Generic;

namespace Engine
{
    public class PickRandomConfig
    {
        public int NumberFailPicksEndBonus { get; set; }
        public int MinimumPicks { get; set; }
        public List<PickRandomResult> PossibleResults { get; set; }
    }

    public class PickRandomResult
    {
        public Resource UnscaledWin { get; set; }
        public float Weight { get; set; }
        public bool ScaleResult { get; set; }
    }
}
