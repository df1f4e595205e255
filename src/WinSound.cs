/*
 * Matches a win to a sound band by its win-to-bet ratio, which must fall in [MinWin, MaxWin); 250
 * won on a bet of 50 gives 5. Each read picks a random sound name, or null when there are none.
 */
using System;

namespace Engine
{
    public class WinSound
    {
        public static Random rand = new Random();
        public double MinWin;
        public double MaxWin;

        public string[] SoundNames;

        public bool WithinRange(double win, double betAmount)
        {
            double proportion = win / betAmount;
            return proportion >= MinWin && proportion < MaxWin;
        }

        public string SoundName
        {
            get
            {
                if (SoundNames.Length == 0)
                    return null;
                int index = rand.Next(SoundNames.Length);
                return SoundNames[index];
            }
        }
    }
}
