using System;
using System.Linq;

namespace Engine
{
    // Tracking what happens when a symbol matches
    public class Payout
    {
        public Symbol Symbol { get; set; }
        public string Type { get; set; }
        public int Count { get; set; }
        public string RewardType { get; set; }
        public double Amount { get; set; }

        // Reward calculation depends on reward type
        public virtual Resource GetScaledPayout(double bet, User user, double multiplier)
        {
            // The amount is scaled by multiplier and bet, so with bet 2, multiplier 3 and Amount 5
            // the reward is 30.
            double reward = Amount;
            if (RewardType == "Exp")
                reward = multiplier * bet * Amount * user.Level.ExpSpinMultiplier;
            else if (RewardType == "FreeSpin")
            {
                // Free spins keep the unscaled amount
            }
            else
                reward = multiplier * bet * Amount;
            return new Resource {Name = RewardType, Count = reward};
        }
    }

    public class LinePayout : Payout
    {
        // Return true if candidate matches
        public bool LineMatches(PaylineSymbols candidate)
        {
            // Check count items
            for (int i = 0; i < Count; i++)
            {
                // The candidate needs at least Count symbols, or the index goes out of range.
                if (SymbolMatch(candidate[i].Symbol, i) == false)
                    return false;
            }
            // Check #Count+1 if whole line wasn't matched
            if ((Count < candidate.Count))
            {
                // A longer run is left to the payout with the higher Count, so one line pays only
                // its exact length.
                if (SymbolMatch(candidate[Count].Symbol, Count) == true)
                    return false;
            }
            return true;
        }

        // Check if candidate symbol matches this payout
        public bool SymbolMatch(Symbol candidate, int reel)
        {
            // A wild symbol matches any payout symbol; the reel argument is ignored.
            return ((candidate.Name == this.Symbol.Name) || candidate.IsWild());
        }
    }

    public class ScatterPayout : Payout
    {
        // Count the reels holding the symbol, returns true when that equals Count
        public bool ScatterMatches(MachineSymbols symbols)
        {
            int match = 0;
            foreach (ReelSymbols reel in symbols)
            {
                // This counts reels holding the symbol, not symbols, so two on one reel count
                // once.
                if (reel.Find(s => s.Name == this.Symbol.Name) != null)
                    match++;
            }
            // The count must be exact, so four reels do not trigger a Count of three.
            return match == Count;
        }
    }

    public class IndependantScatterPayout : Payout
    {
        // Returns true if the given symbol is this payout's symbol
        public bool ScatterMatch(Symbol symbol)
        {
            if (symbol.Name == this.Symbol.Name)
            {
                return true;
            }
            return false;
        }
    }

    public class ResourceGrantPayout : Payout
    {
        // Return a resource grant
        public override Resource GetScaledPayout(double bet, User user, double multiplier)
        {
            // A fixed grant ignores bet, user and multiplier.
            return new Resource { Name = RewardType, Count = Amount };
        }
    }
}
