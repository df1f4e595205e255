/*
 * Names list shapes for reels, paylines and masks, plus weighted layouts that count their stops
 * under a luck factor. A reel layout sums each symbol's weight, and a machine layout multiplies
 * those sums into a count of every stop combination.
 */
using System.Collections.Generic;

namespace Engine
{
    public class ReelSymbols : List<Symbol>
    {

    }

    public class PaylineSymbols : List<SymbolWithPosition>
    {
        public Payline Payline { get; set; }
    }

    public class MachineSymbols : List<ReelSymbols>
    {

    }

    public class ReelMask : List<bool>
    {

    }
    public class MachineMask : List<ReelMask>
    {

    }
    public class WeightedReelLayout : List<WeightedSymbol>
    {
        public int GetTotalStops(double luckFactor)
        {
            int totalStops = 0;
            foreach (WeightedSymbol symbol in this)
                totalStops += symbol.GetWeight(luckFactor);
            return totalStops;
        }
    }
    public class WeightedMachineLayout : List<WeightedReelLayout>
    {
        public long GetTotalStops(double luckFactor)
        {
            // Starting at 1 makes the product count combinations: reels totalling 3 and 4 stops
            // give 12, and an empty layout gives 1.
            long stops = 1;
            foreach (WeightedReelLayout layout in this)
                stops *= layout.GetTotalStops(luckFactor);
            return stops;
        }
    }


}
