using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Settings for one ad slot; Networks is not created here, so it stays null until assigned.
    /// </summary>
    public class AdPlacement
    {
        public string Name { get; set; }

        public bool ShowToPayers { get; set; }
        public bool UseNetworkThrottle { get; set; }

        public bool IsActive { get; set; } // A convenient on/off switch
        public bool IsSale { get; set; }
        public string SaleCheck { get; set; }

        // Placement can be mediated by multiple networks
        public List<string> Networks { get; set; }

        public string Group { get; set; }
    }
}
