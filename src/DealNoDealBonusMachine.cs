/*
 * Produces offers for a deal-style bonus from the configured result list. Each offer picks one
 * result by weight, then a multiplier drawn uniformly inside that result's range, scales it by the
 * bet and floors it to a whole amount. MinOffer and MaxOffer scan the same list for the lowest
 * RangeMin and the highest RangeMax, giving the bet-scaled bounds of the configured ranges.
 */
using System;
using System.Collections.Generic;
using Engine;

namespace Engine
{
    public class DealNoDealBonusMachine : BonusMachine
    {
        private static Random RandSeed = new Random();
        private Random Rand;

        private DealNoDealConfig config;

        public DealNoDealBonusMachine(DealNoDealConfig pickConfig)
        {
            config = pickConfig;
            // Each instance draws from its own generator, which is seeded from the shared static
            // one.
            Rand = new Random(RandSeed.Next());
        }

        public DealNoDealConfig Config { get { return config; } }

        public double MinOffer(double betAmount)
        {
            double minOffer = double.MaxValue;
            foreach(DealNoDealResult result in config.PossibleResults)
            {
                if (result.RangeMin < minOffer)
                    minOffer = result.RangeMin;
            }

            return minOffer * betAmount;
        }

        public double MaxOffer(double betAmount)
        {
            double maxOffer = 0;
            foreach (DealNoDealResult result in config.PossibleResults)
            {
                if (result.RangeMax > maxOffer)
                    maxOffer = result.RangeMax;
            }

            return maxOffer * betAmount;
        }

        public double GetNextOffer(double betAmount)
        {
            List<DealNoDealResult> available = new List<DealNoDealResult>();
            foreach (DealNoDealResult possibleResult in config.PossibleResults)
                available.Add(possibleResult);

            float totalWeight = 0f;
            foreach (DealNoDealResult deal in available)
                totalWeight += deal.Weight;

            // Weighted pick: a draw in [0, total) is reduced by each weight until it falls below
            // one. With weights 1 and 3, a draw of 2.5 passes the first (2.5 ≥ 1), drops to 1.5
            // and lands on index 1. If float rounding leaves no match, index 0 stays selected.
            float randWeighted = (float)Rand.NextDouble() * totalWeight;
            int selectedIndex = 0;
            for (int i = 0; i < available.Count; i++)
            {
                if (randWeighted < available[i].Weight)
                {
                    selectedIndex = i;
                    break;
                }
                randWeighted -= available[i].Weight;
            }

            DealNoDealResult result = available[selectedIndex];
            double scaleMulti = (result.RangeMax - result.RangeMin) * Rand.NextDouble() + result.RangeMin;

            // Floor it and make sure its a whole number
            scaleMulti = Math.Floor(scaleMulti * betAmount);

            return scaleMulti;
        }
    }
}
