/*
 * Holds a named throttle duration in seconds and builds a per-name key from it.
 */
namespace Engine
{
    public class AdThrottle // A.K.A. TimeGate
    {
        public string Name { get; set; }
        public int ThrottleTime { get; set; } // Seconds

        public string GetThrottleDateKey()
        {
            return "AdThrottle_" + Name;
        }
    }
}
