using System.Collections.Generic;

namespace Engine
{
    public static class PaylineEx
    {
        // Returns TRUE if our list overrules the other
        //------------------------------------------------------------------------------------------------------------
        // Symbol             Left                Right               Returns
        // --------------------------------------------------------------------------------
        // W              MW--W--L            MW--S--S            !TRUE
        // W              MW--W--W            MW--W--L            TRUE 
        // W              MW--W--W            MW--S--L            TRUE 
        // W              MW--W--W            MW--S--S            TRUE
        // W              MW--W--W            MW--P--L            TRUE
        // W              MW--W--S            MW--S--L            TRUE
        // W              MW--W--L            MW--S--L            TRUE
        //--------------------------------------------------------------------------------
        // P              MS--P--L            MS--P--S            !TRUE

        public static bool Overrules(this List<SymbolWithPosition> left, List<SymbolWithPosition> right, Symbol symbol)
        {
            // Each list is scanned from its first entry. The count stops at the first symbol that
            // is neither the target nor a wild, so only the leading run counts.
            bool overrules = false;

            int leftOfSymbol = 0, rightOfSymbol = 0;

            // Left of symbol
            foreach (SymbolWithPosition sweep in left)
            {
                if (sweep.Symbol == symbol || sweep.Symbol.IsWild())
                    leftOfSymbol++;
                else
                    break;
            }

            //Right of symbol
            foreach (SymbolWithPosition sweep in right)
            {
                if (sweep.Symbol == symbol || sweep.Symbol.IsWild())
                    rightOfSymbol++;
                else
                    break;
            }

            // A shorter leading run can never overrule a longer one.
            if (leftOfSymbol < rightOfSymbol)
                return false;

            //Here, we now know that leftOfSymbol >= rightOfSymbol; meaning left either has same number,
            //or one or more than right.

            // If the left payline has the same symbol combination, we know that left-most symbol has
            // to be the same.
            overrules = true;
            // Since leftOfSymbol >= rightOfSymbol, left has at least rightOfSymbol entries, so
            // left[i] is in range. The shared run must sit on the same cells. If right has no
            // matching run, the loop is skipped and left overrules.
            for (int i = 0; i < rightOfSymbol; i++)
            {
                // For example, left W-W-W against right W-W-L on the same first two cells gives
                // TRUE.
                if (left[i].x != right[i].x || left[i].y != right[i].y)
                {
                    overrules = false;
                    break;
                }
            }

            return overrules;
        }
    }
}
