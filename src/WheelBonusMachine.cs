/*
 * Plans a whole wheel bonus in advance as a queue of moves, each with its step count and winning.
 * A weighted pick sets the step count. The marker then moves forward through unused slots within
 * SpinMax of its position, marking each slot it lands on as used. The run ends with a move back
 * onto a used slot, the death, which pays nothing. FindPositionWithinRange draws every move and
 * falls back to an early death when no slot fits, after which no further moves are queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Engine
{
    public class WheelBonusMachine : BonusMachine
    {
        private static Random RandSeed = new Random();
        private Random Rand;

        private WheelConfig config;

        public WheelBonusMachine(WheelConfig pickConfig)
        {
            config = pickConfig;
            Rand = new Random(RandSeed.Next());
        }

        public WheelConfig Config { get { return config; } }

        public List<WheelPosition> GetPositions()
        {
            return Config.Positions;
        }

        public Queue<WheelResult> GetResults(double betAmount)
        {
            Queue<WheelResult> results = new Queue<WheelResult>();

            List<WheelGamePosition> availablePositions = new List<WheelGamePosition>();
            foreach (WheelPosition position in Config.Positions)
                availablePositions.Add(new WheelGamePosition { Position = position, Active = true });

            List<WheelSteps> availableSteps = new List<WheelSteps>();
            foreach (WheelSteps step in config.PossibleSteps)
                availableSteps.Add(step);

            // Get the number of steps
            float totalWeight = 0f;
            foreach (WheelSteps step in availableSteps)
                totalWeight += step.Weight;

            // Same weighted pick as the other machines: the draw is reduced by each weight until
            // it falls below one, and index 0 remains if rounding leaves no match.
            float weightedRand = (float)Rand.NextDouble() * totalWeight;
            int selectedIndex = 0;
            for (int i = 0; i < availableSteps.Count; i++)
            {
                if (weightedRand < availableSteps[i].Weight)
                {
                    selectedIndex = i;
                    break;
                }
                weightedRand -= availableSteps[i].Weight;
            }

            WheelSteps selectedStep = availableSteps[selectedIndex];

            bool earlyDeath = false;
            // Starting at -1 lets the first move reach positions 0 to SpinMax - 1, and a landing
            // on 0 counts as one step.
            int curPos = -1;
            for (int i = 0; i < (selectedStep.Steps - 1); i++) // -1 for death
            {
                // After an early death the remaining iterations do nothing, because the death move
                // has already been queued with zero winning.
                if (earlyDeath)
                    continue;

                WheelGamePosition nextPos = FindPositionWithinRange(curPos, availablePositions, StepType.Standard, out earlyDeath);
                curPos = nextPos.Position.Position;
                if (!earlyDeath)
                    results.Enqueue(new WheelResult { Steps = nextPos.Steps, Winning = nextPos.Position.Reward });
                else
                    results.Enqueue(new WheelResult { Steps = nextPos.Steps, Winning = 0 });
            }

            if (!earlyDeath)
            {
                // This move must land on an unused slot that still has a used slot within reach,
                // so the following death move has a target.
                WheelGamePosition nextPos = FindPositionWithinRange(curPos, availablePositions, StepType.WithinDeath, out earlyDeath);
                curPos = nextPos.Position.Position;
                if (!earlyDeath)
                    results.Enqueue(new WheelResult { Steps = nextPos.Steps, Winning = nextPos.Position.Reward });
                else
                    results.Enqueue(new WheelResult { Steps = nextPos.Steps, Winning = 0 });
            }

            if (!earlyDeath)
            {
                WheelGamePosition nextPos = FindPositionWithinRange(curPos, availablePositions, StepType.Death, out earlyDeath);
                curPos = nextPos.Position.Position;
                results.Enqueue(new WheelResult { Steps = nextPos.Steps, Winning = 0 });
            }

            return results;
        }

        public WheelGamePosition FindPositionWithinRange(int curPos, List<WheelGamePosition> availablePositions, StepType stepType, out bool earlyDeath)
        {
            earlyDeath = false;
            List<WheelGamePosition> availableRange = new List<WheelGamePosition>();
            // +1 to avoid any death
            for (int i = 1; i <= config.SpinMax; i++)
            {
                // Positions wrap around the wheel by the slot count, and a number with no matching
                // slot is skipped.
                int checkPos = (curPos + i) % Config.Positions.Count;
                WheelGamePosition wheelPos = availablePositions.Find(p => p.Position.Position == checkPos);
                if (wheelPos != null)
                {
                    if (stepType == StepType.Death)
                    {
                        if (!wheelPos.Active)
                            availableRange.Add(wheelPos);
                    }
                    else if (stepType == StepType.WithinDeath)
                    {
                        if (wheelPos.Active)
                        {
                            // Check if any gaps away from death - if not, do not add
                            bool canAdd = false;
                            for (int j = 1; j <= config.SpinMax; j++)
                            {
                                int deathCheckPos = (checkPos + j) % Config.Positions.Count;
                                WheelGamePosition deathWheelPos = availablePositions.Find(p => p.Position.Position == deathCheckPos);
                                if (deathWheelPos != null && !deathWheelPos.Active)
                                {
                                    canAdd = true;
                                    break;
                                }
                            }
                            if (canAdd)
                                availableRange.Add(wheelPos);
                        }
                    }
                    else
                    {
                        if (wheelPos.Active)
                            availableRange.Add(wheelPos);
                    }
                }
            }
            if (availableRange.Count > 0)
            {
                WheelGamePosition selectedPos = availableRange[Rand.Next(availableRange.Count)];
                // Once the chosen slot is marked used, later standard moves skip it and it becomes
                // a possible death target.
                selectedPos.Active = false;
                int steps = 0;
                if (selectedPos.Position.Position > curPos)
                {
                    steps = selectedPos.Position.Position - curPos;
                }
                else
                {
                    // A wrapped move: with 12 slots, going from 10 to 2 takes 12 - 10 + 2 = 4
                    // steps.
                    steps = Config.Positions.Count - curPos + selectedPos.Position.Position;
                }
                selectedPos.Steps = steps;
                return selectedPos;
            }
            else
            {
                // With no valid slot, the move becomes a death move; a death move with no used
                // slot in range lands on a new one instead. The caller sees earlyDeath true,
                // whatever the inner call reports.
                earlyDeath = true;
                bool noEarlyDeath;
                return FindPositionWithinRange(curPos, availablePositions, stepType == StepType.Death ? StepType.Standard : StepType.Death, out noEarlyDeath);
            }
        }
    }

    /// <summary>
    /// Winning holds the landed slot's configured Reward as is, or zero for a death.
    /// </summary>
    public class WheelResult
    {
        public int Steps { get; set; }
        public double Winning { get; set; }
    }

    /// <summary>
    /// Tracks one slot during a game: Active turns false once the slot is landed on, and Steps
    /// records the length of the move that reached it.
    /// </summary>
    public class WheelGamePosition
    {
        public WheelPosition Position { get; set; }
        public bool Active { get; set; }
        public int Steps { get; set; }
    }
}
