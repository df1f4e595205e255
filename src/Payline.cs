namespace Engine
{
    // A single line of payout across the screen.
    // The mask holds one flag per cell; the first set cell of each reel
    // is the symbol taken for the line.
    public class Payline
    {
        public Payline(int columns, int rows)
        {
            // Every cell starts unset, so GetMaskedLine returns an empty line until cells are
            // flagged.
            Mask = new MachineMask();
            for (int j = 0; j < columns; j++)
            {
                ReelMask reel = new ReelMask();
                for (int i = 0; i < rows; i++)
                {
                    reel.Add(false);
                }
                Mask.Add(reel);
            }
        }

        public MachineMask Mask { get; set; }

        // Apply Mask to a MachineLayout to extract the payline used
        public PaylineSymbols GetMaskedLine(MachineSymbols layout)
        {
            PaylineSymbols symbols = new PaylineSymbols { Payline = this };
            // A reel with no flagged cell adds nothing, so the result can be shorter than the reel
            // count.
            for (int i = 0; i < Mask.Count; i++)
            {
                for (int j = 0; j < Mask[i].Count; j++)
                {
                    if (Mask[i][j] == true)
                    {
                        // x is the reel index and y the row; layout must be at least as large as
                        // the mask.
                        symbols.Add(new SymbolWithPosition {Symbol = layout[i][j], x = i, y = j});
                        break;
                    }
                }
            }
            return symbols;
        }
    }
}
