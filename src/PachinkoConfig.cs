/*
 * Configures the pachinko bonus: how many balls drop and the named buckets, each with its unscaled
 * win.
 */
using System.Collections.Generic;

namespace Engine
{
    public class PachinkoConfig
    {
        public int BallCount { get; set; }
        public List<PachinkoBucket> Buckets { get; set; }
    }

    public class PachinkoBucket
    {
        public string BucketName { get; set; }
        public Resource UnscaledWin { get; set; }
    }
}
