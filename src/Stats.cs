/*
 * Accumulates analytics about one player: install, play and purchase dates, purchase totals, spin
 * and bet counts, and session flags. TrackInflow and TrackOutflow sum credits gained and spent per
 * source name in two dictionaries.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Stats
    {
        public DateTime? InstallDate { get; set; }

        public bool PayerStatus { get; set; }
        public DateTime? LastPlayed { get; set; }
        public DateTime? LastPlayedDay { get; set; }
        public double SumPurchases { get; set; }
        public DateTime? LastPurchase { get; set; }

        public double FirstPurchasePrice { get; set; }
        public int TotalTransactions { get; set; }
        public int? FirstPurchaseLevel { get; set; }
        public int? FirstPurchaseTenure { get; set; }
        public DateTime? LastPossibleSessionEnd { get; set; }

        public int SpinCount { get; set; }
        public double SumBets { get; set; }
        public int BetCount { get; set; }

        public Dictionary<string, double> CreditInflow { get; set; }
        public Dictionary<string, double> CreditOutflow { get; set; }

        public bool HasSpunOnceThisSession { get; set; }
        public bool SessionDataFlushed { get; set; }

        /// <summary>
        /// Starts with no dates, zero counts and empty flow tables; SessionDataFlushed starts true
        /// while HasSpunOnceThisSession starts false.
        /// </summary>
        public Stats() 
        {
            CreditInflow = new Dictionary<string, double>();
            CreditOutflow = new Dictionary<string, double>();
            InstallDate = LastPurchase = LastPlayed = LastPlayedDay = null;
            PayerStatus = false;
            SpinCount = BetCount = TotalTransactions = 0;
            FirstPurchasePrice = SumPurchases = SumBets = 0f;
            HasSpunOnceThisSession = false;
            SessionDataFlushed = true;
        }

        /// <summary>
        /// Adds amount to the running total for source, starting a new source at zero, so
        /// TrackInflow("x", 5) twice gives 10; a negative amount lowers the total, and a null
        /// source throws ArgumentNullException.
        /// </summary>
        public void TrackInflow(string source, double amount)
        {
            if (!CreditInflow.ContainsKey(source))
            {
                CreditInflow.Add(source, 0);
            }

            CreditInflow[source] += amount;
        }

        /// <summary>
        /// Mirrors TrackInflow for the outflow table.
        /// </summary>
        public void TrackOutflow(string source, double amount)
        {
            if (!CreditOutflow.ContainsKey(source))
            {
                CreditOutflow.Add(source, 0);
            }

            CreditOutflow[source] += amount;
        }
    }
}
