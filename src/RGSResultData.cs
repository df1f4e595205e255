using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class SpinResult
    {
        public SpinResult()
        {
            // Starts empty so callers can add wins without a null check; the other lists stay null
            // until assigned.
            Winnings = new List<Winning>();
        }

        public List<int> FinalPositions { get; set; }

        public List<int> PositionShifts { get; set; }

        public List<Winning> Winnings { get; set; }

        public double SpinExp { get; set; }

        public List<int> AnticipationReels { get; set; }

        public List<Point2> AnticipatingSymbols { get; set; }
    }

    /// <summary>
    /// Represents a spin
    /// </summary>
    public class Spin
    {
        /// <summary>
        /// Machine being played on.
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// Bet amount.
        /// </summary>
        public double BetAmount { get; set; }

        /// <summary>
        /// Time the spin happened.
        /// </summary>
        public DateTime SpinTime { get; set; }

        /// <summary>
        /// Result of the spin.
        /// </summary>
        public SpinResult Result { get; set; }

        /// <summary>
        /// The player the spin is associated with.
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// All payouts from this spin.
        /// 
        /// Used for recording-keeping.
        /// </summary>
        /// <returns></returns>
        public List<Resource> AllWinnings()
        {
            // One payout per entry in Result.Winnings, in the same order; Result must be set or
            // this throws.
            List<Resource> payouts = new List<Resource>();
            foreach (Winning win in Result.Winnings)
            {
                if (win is BonusWinning)
                {
                    // Bonus wins are scaled with a bet of 1, so their amount does not grow with
                    // the stake; every other win is scaled by BetAmount.
                    payouts.Add(win.Payout.GetScaledPayout(1, this.User, win.Multiplier));
                }
                else
                {
                    payouts.Add(win.Payout.GetScaledPayout(this.BetAmount, this.User, win.Multiplier));
                }
                
            }

            return payouts;
        }
    }
}
