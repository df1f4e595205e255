/*
 * Tracks the buffs in effect for slot machines and creates new ones from spin results. All buffs
 * live in ActiveBuffs. Methods that change it raise OnBuffAdded or OnBuffRemoved after the change,
 * except the double-experience pair, which raise nothing. Which buffs apply to a machine is
 * decided in GetValidActiveBuffs, which ClearBuffs and the sticky-wild methods reuse to avoid
 * duplicates. The sync-hidden draw uses the shared Rand, while the free-spin multiplier makes a
 * new Random on each call.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Engine
{
    public class BuffManager
    {
        /// <summary>
        /// Holds buffs for every machine; a buff with empty TargetMachine and TargetMachineType
        /// applies to all machines.
        /// </summary>
        public List<Buff> ActiveBuffs;

        /// <summary>
        /// Raised after the list change with the affected buff, and only when a handler is
        /// attached.
        /// </summary>
        public event Action<Buff> OnBuffAdded;
        public event Action<Buff> OnBuffRemoved;

        private Random Rand = new Random();

        public BuffManager()
        {
            ActiveBuffs = new List<Buff>();
        }

        /// <summary>
        /// Also removes global buffs that have no target. GetValidActiveBuffs returns a new list,
        /// so removing from ActiveBuffs inside this loop does not break the enumeration.
        /// </summary>
        public void ClearBuffs(string machine, string machineType)
        {
            List<Buff> buffList = GetValidActiveBuffs(machine, machineType);

            foreach (Buff buff in buffList)
            {
                ActiveBuffs.Remove(buff);
                if (OnBuffRemoved != null) OnBuffRemoved(buff);
            }
        }

        /// <summary>
        /// A buff is left out only when it names a machine or type different from the arguments.
        /// Example: a buff for machine A with empty type is returned for (A, any type) but not for
        /// (B, any type).
        /// </summary>
        public List<Buff> GetValidActiveBuffs(string machine, string machineType)
        {
            List<Buff> buffList = new List<Buff>();

            foreach (Buff buff in ActiveBuffs)
            {
                bool isValid = true;

                if (buff.IsMachineSpecific() && buff.TargetMachine != machine) isValid = false;
                if (buff.IsMachineTypeSpecific() && buff.TargetMachineType != machineType) isValid = false;

                if (isValid) buffList.Add(buff);
            }
            return buffList;
        }

        /// <summary>
        /// Replaces this machine's free-spin multiplier. Matching is by exact TargetMachine and
        /// "FreeSpin", not through GetValidActiveBuffs, so untargeted multipliers stay in place.
        /// </summary>
        public void BuildBuffForMultiplierFreespins(string machineName, out string pickedValue, out List<string> nonPickedValues)
        {
            // Events are raised in a first pass, then RemoveAll deletes the same matches; removing
            // inside the foreach would throw.
            foreach (Buff b in ActiveBuffs)
                if (b is MultiplierBuff && b.TargetMachine == machineName && b.TargetMachineType == "FreeSpin")
                    if (OnBuffRemoved != null) OnBuffRemoved(b);
            ActiveBuffs.RemoveAll(b => b is MultiplierBuff && b.TargetMachine == machineName && b.TargetMachineType == "FreeSpin");
            
            Random r = new Random();
            // v is 0 to 99: below 45 gives 2x (45%), 45 to 84 gives 3x (40%), and 85 to 99 gives
            // 4x (15%). The out list names the two values not chosen.
            int v = r.Next(100);

            MultiplierBuff m = new MultiplierBuff() {Active = true, ResourceMultiplier = 2, TargetMachine = machineName, TargetMachineType = "FreeSpin", TargetResource = "Credits" };
            if (v < 45)
            {
                m.ResourceMultiplier = 2;
                pickedValue = "2x";
                nonPickedValues = new List<string> { "3x", "4x" };
            }
            else if(v < 85)
            {
                m.ResourceMultiplier = 3;
                pickedValue = "3x";
                nonPickedValues = new List<string> { "2x", "4x" };
            }
            else
            {
                m.ResourceMultiplier = 4;
                pickedValue = "4x";
                nonPickedValues = new List<string> { "3x", "2x" };
            }
            ActiveBuffs.Add(m);
            if (OnBuffAdded != null) OnBuffAdded(m);
        }

        /// <summary>
        /// Turns every SyncHidden cell into the same symbol, drawn once by SyncHiddenWeight, and
        /// adds one sticky buff per cell. A grid without SyncHidden cells returns an empty list.
        /// </summary>
        public List<Buff> TryAddSyncHidden(MachineSymbols symbols, List<Symbol> allSymbols, string targetMachine, string targetMachineType)
        {
            List<Buff> ret = new List<Buff>();
            List<Coordinates> coords = new List<Coordinates>();
            for (int x = 0; x < symbols.Count; ++x)
            {
                for (int y = 0; y < symbols[x].Count; ++y)
                {
                    if (symbols[x][y].Type == "SyncHidden")
                        coords.Add(new Coordinates { X = x, Y = y });
                }
            }

            if (coords.Count > 0)
            {
                List<Symbol> resultSymbols = new List<Symbol>();

                // The draw needs at least one symbol with positive weight; otherwise indexing the
                // empty list throws.
                foreach (Symbol s in allSymbols)
                    if (s.SyncHiddenWeight > 0) resultSymbols.Add(s);

                double wheel = 0;
                foreach (Symbol s in resultSymbols) wheel += s.SyncHiddenWeight;

                // choice falls in [0, total weight), and each weight is subtracted until choice
                // lies below one. Example: weights 1 and 3 give a wheel of 4; a choice of 2.5 is
                // not below 1, becomes 1.5, which is below 3, so index 1 wins.
                double choice = Rand.NextDouble() * wheel;
                int selectionIndex = 0;
                for (int i = 0; i < resultSymbols.Count; ++i)
                {
                    if (choice < resultSymbols[i].SyncHiddenWeight)
                    {
                        selectionIndex = i;
                        break;
                    }

                    choice -= resultSymbols[i].SyncHiddenWeight;
                }
                Symbol result = resultSymbols[selectionIndex];
                foreach (Coordinates c in coords)
                {
                    SyncHiddenSymbolBuff buff = new SyncHiddenSymbolBuff()
                    {
                        Active = true,
                        TargetMachine = targetMachine,
                        TargetMachineType = targetMachineType,
                        X = c.X,
                        Y = c.Y,
                        StuckSymbol = result
                    };
                    ret.Add(buff);
                    ActiveBuffs.Add(buff);
                    if (OnBuffAdded != null) OnBuffAdded(buff);
                }
            }
            return ret;
        }

        /// <summary>
        /// Fills cells (x, 0) to (x, rows - 1) with melting wilds that last spins turns; the loop
        /// overwrites y. Occupied cells are skipped, so fewer than rows buffs may be returned.
        /// </summary>
        public List<Buff> TryAddMeltingStickyWild(int x, int y, Symbol symbol, int spins, string targetMachine, string targetMachineType, int rows)
        {
            List<Buff> ret = new List<Buff>();
            if (symbol.IsWild())
            {
                for (int i = 0; i < rows; ++i)
                {
                    y = i;
                    // Any StickySymbolBuff subclass that applies to this machine and already
                    // sits on the cell blocks a new one, so melting, plain and hidden buffs never
                    // stack on one position.
                    if (GetValidActiveBuffs(targetMachine, targetMachineType).Find(b => b is StickySymbolBuff && (b as StickySymbolBuff).X == x && (b as StickySymbolBuff).Y == y) == null)
                    {
                        MeltingStickySymbolBuff buff = new MeltingStickySymbolBuff()
                        {
                            Active = true,
                            TargetMachine = targetMachine,
                            TargetMachineType = targetMachineType,
                            X = x,
                            Y = y,
                            StuckSymbol = symbol,
                            TurnsRemaining = spins,
                            TotalTurns = spins
                        };
                        ret.Add(buff);
                        ActiveBuffs.Add(buff);
                        if (OnBuffAdded != null) OnBuffAdded(buff);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns an empty list for a non-wild symbol or an occupied cell, otherwise the one new
        /// buff.
        /// </summary>
        public List<Buff> TryAddStickyWild(int x, int y, Symbol symbol, string targetMachine, string targetMachineType)
        {
            List<Buff> ret = new List<Buff>();
            if (symbol.IsWild())
            {
                // Skips a cell that already holds a sticky buff applying to this machine, so
                // calling again for the same cell adds nothing.
                if (GetValidActiveBuffs(targetMachine, targetMachineType).Find(b => b is StickySymbolBuff && (b as StickySymbolBuff).X == x && (b as StickySymbolBuff).Y == y) == null)
                {
                    StickySymbolBuff buff = new StickySymbolBuff() 
                    { 
                        Active = true,
                        TargetMachine = targetMachine, 
                        TargetMachineType = targetMachineType, 
                        X = x, 
                        Y = y, 
                        StuckSymbol = symbol 
                    };
                    ret.Add(buff);
                    ActiveBuffs.Add(buff);
                    if (OnBuffAdded != null) OnBuffAdded(buff);
                }
            }
            return ret;
        }

        /// <summary>
        /// Keeps at most one DoubleExpBuff; since it has no target, it applies to every machine.
        /// </summary>
        public void ApplyDoubleExpBuff()
        {
            Buff existing = ActiveBuffs.Find(b => b is DoubleExpBuff);
            if (existing == null)
            {
                ActiveBuffs.Add(new DoubleExpBuff());
            }
        }

        public void ClearDoubleExpBuff()
        {
            ActiveBuffs.RemoveAll(b => b is DoubleExpBuff);
        }
    }
}
