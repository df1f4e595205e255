/*
 * Configures the find-a-pair bonus: a minimum pick count and weighted results, each a graphic with
 * its unscaled win.
 */
using System.Collections.Generic;

namespace Engine
{
    public class FindPairConfig
    {
        public int MinimumPicks { get; set; }
        public List<FindPairResult> PossibleResults { get; set; }
    }

    public class FindPairResult
    {
        public string Graphic { get; set; }
        public Resource UnscaledWin { get; set; }
        public float Weight { get; set; }
    }
}
