/*
 * Defines slot symbols and their helpers: a symbol's display and sound data with wild detection,
 * its grid position, its luck-dependent reel weight, and up, neutral and down weights per result
 * type.
 */
using System;

namespace Engine
{
    public class SpinResultWeights
    {
        public ResultType Type;

        public float UpWeight;

        public float NeutralWeight;

        public float DownWeight;
    }

    public class SymbolWithPosition
    {
        public Symbol Symbol { get; set; }

        public int x { get; set; }

        public int y { get; set; }
    }

    public class Symbol
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string ArtAsset { get; set; }

        public string MatchSound { get; set; }

        public string MatchAnimation { get; set; }

        public string MatchAnimationType { get; set; }

        public string AnticipationSound { get; set; }

        public string AnticipationAnimation { get; set; }

        public double Multiplier { get; set; }

        public double SyncHiddenWeight { get; set; }

        private string hitSound;
        public string HitSound
        {
            get
            {
                // A value containing multi: is a colon-separated list played in turn. For
                // multi:a:b, successive reads return a, then b, then null until ResetHitCount is
                // called, so each read changes state.
                if (!string.IsNullOrEmpty(hitSound) && hitSound.Contains("multi:"))
                {
                    string[] split = hitSound.Split(':');
                    if (split.Length > hitCount + 1)
                    {
                        hitCount++;
                        return split[hitCount];
                    }
                    else
                        return null;
                }
                else
                    return hitSound;
            }
            set { hitSound = value; }
        }
        private int hitCount = 0;

        public void ResetHitCount()
        {
            hitCount = 0;
        }

        public bool IsWild()
        {
            // Both Wild and HiddenWild count as wild, which lets them stand in for any symbol in
            // payline comparisons.
            return Type == "Wild" || Type == "HiddenWild";
        }
    }

    public class WeightedSymbol
    {
        public Symbol Symbol { get; set; }

        public int BaseWeight { get; set; }

        public int LuckyWeight { get; set; }

        public int SubPiecePosition { get; set; }

        public int TotalPieces { get; set; }

        public string ShiftType { get; set; }

        public int GetWeight(double luckFactor)
        {
            // Interpolates linearly from BaseWeight at luck 0 to LuckyWeight at luck 1, rounding
            // to the nearest integer with halves going to even. Base 10, lucky 20 and luck 0.25
            // give 12.5, which is returned as 12.
            return Convert.ToInt32(BaseWeight + (LuckyWeight-BaseWeight) * luckFactor);
        }
    }
}
