using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Stores information about individual wins in a spin.
    /// </summary>
    public class Winning
    {
        public Winning()
        {
            // Defaults to 1.0 so a win with no explicit multiplier pays its plain scaled amount.
            Multiplier = 1.0;
        }

        /// <summary>
        /// The payout awarded for this winning condition.
        /// </summary>
        public Payout Payout { get; set; }

        /// <summary>
        /// Passed to GetScaledPayout together with the bet when the spin's payouts are collected.
        /// </summary>
        public double Multiplier { get; set; }
    }

    /// <summary>
    /// Winning condition awarded through a BonusGame or Premiums.
    /// </summary>
    public class BonusWinning : Winning
    {
        public BonusWinning(double amount)
        {
            // Bonus payouts are fixed credit amounts with no symbol and a count of 0, tagged
            // "Bonus" so they are told apart from symbol wins.
            Payout = new Payout { Amount = amount, Count = 0, RewardType = "Credits", Symbol = null, Type = "Bonus" };
        }
    }

    /// <summary>
    /// Represents a payline win.
    /// 
    /// Contains a reference to the payline and the symbols that triggered the win.
    /// </summary>
    public class WinningLine : Winning
    {
        public WinningLine()
        {
        }

        /// <summary>
        /// The payline which the win occurred on.
        /// </summary>
        public Payline Payline { get; set; }

        /// <summary>
        /// Symbols that trigger the win and the position they were found at.
        /// </summary>
        public List<SymbolWithPosition> Symbols { get; set; }
    }

    /// <summary>
    /// Represents a scatter win.
    /// 
    /// Contains a list of all positions the scatter win occurs at.
    /// </summary>
    public class WinningScatter : Winning
    {
        public WinningScatter()
        {
            
        }

        /// <summary>
        /// Positions of the scatter win.
        /// </summary>
        public List<Point2> Matches { get; set; }
    }

    /// <summary>
    /// Represents an independant scatter win.
    /// 
    /// A single position symbol that triggers a payout.
    /// </summary>
    public class WinningIndependantScatter : Winning
    {
        public WinningIndependantScatter()
        {
            
        }

        /// <summary>
        /// Position of the scatter symbol.
        /// </summary>
        public Point2 Pos { get; set; }

        /// <summary>
        /// If double exp is enabled, we have to check this condition afterwards.
        /// </summary>
        public bool DoubleExpAdded { get; set; }
    }

    /// <summary>
    /// Flags the Payout as resource only grant.
    /// 
    /// Used for reward systems.
    /// </summary>
    public class ResourceGrant : Winning
    {
        /// <summary>
        /// Carries no data of its own; the subtype alone marks the payout as a resource grant.
        /// </summary>
        public ResourceGrant()
        {
            
        }
    }

    /// <summary>
    /// An atom in a Trade. This deducts from the source and gives to the result.
    /// </summary>
    public class TradeSource : Winning
    {
        /// <summary>
        /// Carries no data of its own; the subtype alone marks which side of a trade the payout
        /// belongs to.
        /// </summary>
        public TradeSource()
        {
            
        }
    }

    /// <summary>
    /// An atom in a Trade. This deducts from the result and gives to the source.
    /// </summary>
    public class TradeResult : Winning
    {
        public TradeResult()
        {
            
        }
    }
}
