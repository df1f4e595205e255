/*
 * Defines the buff hierarchy that BuffManager stores. A base class carries the active flag and
 * optional machine and machine-type targets. Resource-inflow buffs such as multipliers, and layout
 * buffs that pin a symbol to a grid cell, derive from it. SyncHiddenSymbolBuff and
 * MeltingStickySymbolBuff derive from StickySymbolBuff, so type checks against StickySymbolBuff
 * match all three.
 */
using System.Xml.Serialization;

namespace Engine
{
    public class Buff
    {
        public bool Active { get; set; }

        public string TargetMachine { get; set; }
        public string TargetMachineType { get; set; }

        public Buff()
        {
            Animated = false;
        }

        /// <summary>
        /// A null or empty TargetMachine means the buff is not tied to one machine, and
        /// GetValidActiveBuffs then skips the machine check.
        /// </summary>
        public bool IsMachineSpecific()
        {
            return (!string.IsNullOrEmpty(TargetMachine));
        }

        public bool IsMachineTypeSpecific()
        {
            return (!string.IsNullOrEmpty(TargetMachineType));
        }

       
        public bool DestroyWhenInactive { get; set; }

        public bool Animated { get; set; }
    }

    //Base class for any buff that affects the flow of resources or credits.
    public class ResourceInflowBuff : Buff
    {
        public ResourceInflowBuff()
        {

        }

        public string TargetResource { get; set; }
    }

    public class MultiplierBuff : ResourceInflowBuff
    {
        public MultiplierBuff()
        {

        }

        public double ResourceMultiplier { get; set; }
    }

    public class ResultLayoutAdjustmentBuff : Buff
    {
        public ResultLayoutAdjustmentBuff()
        {

        }
    }

    public class SyncHiddenSymbolBuff : StickySymbolBuff
    {
        public SyncHiddenSymbolBuff() { }
    }

    public class Coordinates
    {
        public int X {get; set;}
        public int Y { get; set; }
    }

    public class StickySymbolBuff : ResultLayoutAdjustmentBuff
    {
        public StickySymbolBuff()
        {

        }

        /// <summary>
        /// X and Y are the outer and inner indexes of the symbol grid, as in the loops of
        /// TryAddSyncHidden.
        /// </summary>
        public Symbol StuckSymbol { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class MeltingStickySymbolBuff : StickySymbolBuff
    {
        public MeltingStickySymbolBuff()
        {

        }

        /// <summary>
        /// Both start at the spin count passed to TryAddMeltingStickyWild.
        /// </summary>
        public int TotalTurns {get;set;}
        public int TurnsRemaining {get;set;}
    }

    public class DoubleExpBuff : Buff
    {
        public DoubleExpBuff() { }
    }
}
