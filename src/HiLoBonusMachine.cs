/*
 * Drives a higher-or-lower card bonus over the values 2 to 14. GetTotalPicks draws one configured
 * Step by weight, and GetReward and GetRewards scale the configured rewards by the bet.
 * GetNextValue draws the next value under a filter that can force a loss, favour a sensible call
 * or stay random, then reports whether the user's Hi or Low call won. GetLogicalChoice names the
 * call that has more values on its side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Engine
{
    public class HiLoBonusMachine : BonusMachine
    {
        private static Random RandSeed = new Random();
        private Random Rand;

        private HiLoConfig config;

        public HiLoBonusMachine(HiLoConfig hiloConfig)
        {
            config = hiloConfig;
            Rand = new Random(RandSeed.Next());
        }

        public HiLoConfig Config { get { return config; } }

        public int GetTotalPicks()
        {
            float totalWeight = 0;
            foreach (HiLoResult result in config.PossibleResults)
                totalWeight += result.Weight;

            // The draw is reduced by each weight until it falls below one. If float rounding
            // leaves no match, the first entry is returned.
            float selection = (float)Rand.NextDouble() * totalWeight;
            int selectionIndex = 0;
            for (int i = 0; i < config.PossibleResults.Count; i++)
            {
                if (selection < config.PossibleResults[i].Weight)
                {
                    selectionIndex = i;
                    break;
                }
                selection -= config.PossibleResults[i].Weight;
            }
            return config.PossibleResults[selectionIndex].Step;
        }

        public double GetReward(int steps, double betAmount)
        {
            // Uses the first configured entry whose Step equals steps.
            return config.PossibleResults.Find(r => r.Step == steps).Reward * betAmount;
        }

        public List<double> GetRewards(double betAmount)
        {
            List<double> rewards = new List<double>();
            foreach (HiLoResult result in config.PossibleResults)
                rewards.Add(result.Reward * betAmount);
            return rewards;
        }

        public HiLoChoice GetLogicalChoice(int currentValue)
        {
            List<int> less = new List<int>();
            List<int> more = new List<int>();

            for(int value = 2; value < 15; value++)
            {
                if(value < currentValue)
                    less.Add(value);
                else if (value > currentValue)
                    more.Add (value);
            }

            // Ties go to Hi. From 8 there are six values on each side, so the call is Hi; from 9
            // there are seven below and five above, so it is Low.
            if (less.Count > more.Count)
                return HiLoChoice.Low;
            else
                return HiLoChoice.Hi;
        }

        public bool GetNextValue(int currentValue, HiLoChoice userChoice, HiLoNextFilter filter, out int nextValue)
        {
            List<int> less = new List<int>();
            List<int> more = new List<int>();
            // both holds every value except the current one, so a random draw from it never ties.
            List<int> both = new List<int>();

            for (int value = 2; value < 15; value++)
            {
                if (value < currentValue)
                {
                    less.Add(value);
                    both.Add(value);
                }
                else if (value > currentValue)
                {
                    more.Add(value);
                    both.Add(value);
                }
            }

            // Fail always draws a value that loses for the user's choice. With no value on the
            // losing side, as for Low from 14, it draws the current value, since a tie loses.
            if (filter == HiLoNextFilter.Fail)
            {
                if (userChoice == HiLoChoice.Low)
                    nextValue = more.Count > 0 ? PickFrom(more) : currentValue;
                else
                    nextValue = less.Count > 0 ? PickFrom(less) : currentValue;
            }
            else if (filter == HiLoNextFilter.LogicalOrRandom || filter == HiLoNextFilter.LogicalOnlyCentered)
            {
                // A call is logical when its side holds more than three values: Low from 6 (values
                // 2 to 5) qualifies, but Low from 5 does not.
                bool isLogical = userChoice == HiLoChoice.Low && less.Count > 3 || userChoice == HiLoChoice.Hi && more.Count > 3;
                if (filter == HiLoNextFilter.LogicalOrRandom)
                {
                    if (isLogical)
                    {
                        if (userChoice == HiLoChoice.Low)
                            nextValue = PickFrom(less);
                        else
                            nextValue = PickFrom(more);
                    }
                    else
                        nextValue = PickFrom(both);
                }
                else
                {
                    // Under LogicalOnlyCentered a logical call wins with a value from 4 to 12 on
                    // its side. That set is never empty, since a logical Low needs a current value
                    // of at least 6 and a logical Hi at most 10. Any other call gets a value from
                    // the opposite side and loses.
                    if (isLogical)
                    {
                        if (userChoice == HiLoChoice.Low)
                            nextValue = PickFrom(less, true);
                        else
                            nextValue = PickFrom(more, true);
                    }
                    else
                    {
                        if (userChoice == HiLoChoice.Low)
                            nextValue = PickFrom(more);
                        else
                            nextValue = PickFrom(less);
                    }
                }
            }
            else
                nextValue = PickFrom(both);

            // A win needs a strict move in the called direction; a choice that is neither Hi nor
            // Low counts as a win.
            if (userChoice == HiLoChoice.Hi)
                return nextValue > currentValue;
            else if (userChoice == HiLoChoice.Low)
                return nextValue < currentValue;
            return true;
        }

        /// <summary>
        /// Returns a uniform random entry. With centered set, only values above 3 and below 13 are
        /// kept before picking, and the list in use must not be empty.
        /// </summary>
        public int PickFrom(List<int> values, bool centered = false)
        {
            if (centered)
            {
                List<int> centeredValues = new List<int>();
                foreach (int value in values)
                {
                    if (value > 3 && value < 13)
                        centeredValues.Add(value);
                }

                return centeredValues[Rand.Next(centeredValues.Count)];
            }

            return values[Rand.Next(values.Count)];
        }
    }
}
