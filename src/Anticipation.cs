using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Count of Symbol that makes the reels after it spin longer.
    /// </summary>
    public class Anticipation
    {
        public Symbol Symbol { get; set; }
        public int Count { get; set; }
    }

    public class LineAnticipation : Anticipation
    {
        /// <summary>
        /// True when the line's first Count symbols match Symbol (a wild matches) and the line goes
        /// on to a further reel, which is the reel anticipated.
        /// </summary>
        public bool IsAnticipated(PaylineSymbols line, out int reel, out List<Point2> positions)
        {
            reel = Count;
            positions = new List<Point2>();

            if (line.Count <= Count)
                return false;

            for (int i = 0; i < Count; i++)
            {
                if (line[i].Symbol.Name != Symbol.Name && !line[i].Symbol.IsWild())
                    return false;

                positions.Add(new Point2(line[i].x, line[i].y));
            }
            return true;
        }
    }

    public class ScatterAnticipation : Anticipation
    {
        /// <summary>
        /// Once Count reels, from the left, have shown Symbol, every later reel is anticipated.
        /// Positions hold every cell showing Symbol, whatever the result.
        /// </summary>
        public bool IsAnticipated(MachineSymbols symbols, SlotConfig config, out List<int> reels, out List<Point2> positions)
        {
            reels = new List<int>();
            positions = new List<Point2>();

            int reelsShown = 0;
            for (int x = 0; x < config.ReelCount; x++)
            {
                if (reelsShown >= Count)
                    reels.Add(x);

                bool shown = false;
                for (int y = 0; y < symbols[x].Count; y++)
                {
                    if (symbols[x][y].Name == Symbol.Name)
                    {
                        positions.Add(new Point2(x, y));
                        shown = true;
                    }
                }

                if (shown)
                    reelsShown++;
            }
            return reels.Count > 0;
        }
    }
}
