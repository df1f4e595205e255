/*
 * Runs two gambles: a colour double-or-nothing and a four-suit quadruple. Each decides the win
 * first, then chooses a card that matches that outcome. Double and Quad set the win chance by
 * variant, reading and then updating a per-user DoubleOrNothingData. Its recent cards steer which
 * card is shown and which pick counts as logical, and its win/loss lists drive variant 3. A win
 * returns two or four times the amount and a loss returns zero. In variants 1 and 2 the first
 * three low-stake first doubles win outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Engine
{
    public class DoubleOrNothingMachine : BonusMachine
    {
        private static Random RandSeed = new Random();
        private Random Rand;

        public DoubleOrNothingMachine()
        {
            Rand = new Random(RandSeed.Next());
        }

        public DoubleOrNothingCard Double(DoubleOrNothingData userData, DoubleOrNothingColor selection, double betAmount, double spinBetAmount, bool first, int variant, out double newBetAmount)
        {
            // Stakes under 50000 count as below threshold. Only a first double below it can get
            // the guaranteed win and add to TotalTries.
            bool belowThreshold = spinBetAmount < 50000;

            bool isWin = false;
            if (variant == 1)
            {
                if (first && belowThreshold && userData.TotalTries < 3)
                    isWin = true;
                else
                    isWin = Rand.NextDouble() < 0.5;
            }
            else
           

            if (variant == 2)
            {
                if (first && belowThreshold && userData.TotalTries < 3)
                    isWin = true;
                else
                {
                    // Logical Check
                    bool logical = LogicalColor(userData.History, selection);
                    if (logical)
                        isWin = Rand.NextDouble() < 0.55;
                    else
                        isWin = Rand.NextDouble() < 0.45;
                }
            }
            else
            {
                if (variant == 3)
                {
                    // Variant 3 works like drawing from a deck of 10 wins and 10 losses, where
                    // each recorded result removes one card: 3 wins and 2 losses give 7 chances in
                    // 15. The list clears at 20 entries, so the total weight stays at least 1.
                    int wins, losses;
                    CountWinLoss(userData.DoubleWinHistory, out wins, out losses);

                    int winWeight = 10 - wins;
                    int lossWeight = 10 - losses;

                    isWin = (Rand.Next(winWeight + lossWeight) < winWeight);
                }
                else
                {
                    isWin = Rand.NextDouble() < 0.5;
                }
            }

            DoubleOrNothingCard selectedCard;
            // Red means Diamond or Heart. A red card is shown when the player picked Red and won
            // or picked Black and lost, and a black one otherwise, so the shown colour always
            // agrees with isWin.
            if ((isWin && selection == DoubleOrNothingColor.Red) || (!isWin && selection == DoubleOrNothingColor.Black))
                selectedCard = SelectCard(new List<DoubleOrNothingCard>() { DoubleOrNothingCard.Diamond, DoubleOrNothingCard.Heart }, userData.History);
            else
                selectedCard = SelectCard(new List<DoubleOrNothingCard>() { DoubleOrNothingCard.Spade, DoubleOrNothingCard.Club }, userData.History);

            userData.AddHistory(selectedCard, isWin, true, first && belowThreshold);

            if (isWin)
                newBetAmount = betAmount * 2;
            else
                newBetAmount = 0;
            return selectedCard;
        }

        public DoubleOrNothingCard Quad(DoubleOrNothingData userData, DoubleOrNothingCard selection, double betAmount, double spinBetAmount, bool first, int variant, out double newBetAmount)
        {
            bool belowThreshold = spinBetAmount < 50000;

            bool isWin = false;
            // Quad has no guaranteed-win case. Variant 1 gets the plain 25% chance like any
            // unlisted variant, and variant 2 shifts it to 27.5% or 22.5%.
            if (variant == 2)
            {
                // Logical Check
                bool logical = LogicalCard(userData.History, selection);
                if (logical)
                    isWin = Rand.NextDouble() < 0.275;
                else
                    isWin = Rand.NextDouble() < 0.225;
            }
            else
            {
                if (variant == 3)
                {
                    int wins, losses;
                    CountWinLoss(userData.QuadWinHistory, out wins, out losses);

                    // Here the deck holds 5 wins and 15 losses, for a 25% base chance. After 1 win
                    // and 6 losses it is 4 chances in 13.
                    int winWeight = 5 - wins;
                    int lossWeight = 15 - losses;

                    isWin = (Rand.Next(winWeight + lossWeight) < winWeight);
                }
                else
                {
                    isWin = Rand.NextDouble() < 0.25;
                }
            }

            DoubleOrNothingCard selectedCard;
            if (isWin)
                selectedCard = selection;
            else
            {
                // On a loss the shown card is one of the three suits other than the selection,
                // again favouring the least recently seen.
                List<DoubleOrNothingCard> remainingCards = new List<DoubleOrNothingCard>();
                if (selection != DoubleOrNothingCard.Club)
                    remainingCards.Add(DoubleOrNothingCard.Club);
                if (selection != DoubleOrNothingCard.Diamond)
                    remainingCards.Add(DoubleOrNothingCard.Diamond);
                if (selection != DoubleOrNothingCard.Heart)
                    remainingCards.Add(DoubleOrNothingCard.Heart);
                if (selection != DoubleOrNothingCard.Spade)
                    remainingCards.Add(DoubleOrNothingCard.Spade);

                selectedCard = SelectCard(remainingCards, userData.History);
            }

            userData.AddHistory(selectedCard, isWin, false, false);

            if (isWin)
                newBetAmount = betAmount * 4;
            else
                newBetAmount = 0;

            return selectedCard;
        }

        /// <summary>
        /// True entries count as wins and false ones as losses; an empty list gives zero for both.
        /// </summary>
        public void CountWinLoss(List<bool> history, out int wins, out int losses)
        {
            wins = 0;
            losses = 0;
            foreach (bool h in history)
            {
                if (h)
                    wins++;
                else
                    losses++;
            }
        }

        /// <summary>
        /// Returns a random option among those seen least often in the recent history; history
        /// cards outside the options are ignored. With the starting history, Diamond and Heart tie
        /// at 1 and Spade and Club tie at 2, so each card of a pair is equally likely. options must
        /// hold at least one card.
        /// </summary>
        public DoubleOrNothingCard SelectCard(List<DoubleOrNothingCard> options, List<DoubleOrNothingCard> history)
        {
            Dictionary<DoubleOrNothingCard, int> counter = new Dictionary<DoubleOrNothingCard, int>();
            foreach (DoubleOrNothingCard card in options)
                counter.Add(card, 0);

            foreach (DoubleOrNothingCard card in history)
            {
                if (counter.ContainsKey(card))
                    counter[card]++;
            }

            int min = 1000;
            foreach (int c in counter.Values)
            {
                if (c < min)
                    min = c;
            }

            List<DoubleOrNothingCard> filtered = new List<DoubleOrNothingCard>();
            foreach (DoubleOrNothingCard card in options)
            {
                if (counter[card] == min)
                    filtered.Add(card);
            }

            // Pick a random from these
            return filtered[Rand.Next(filtered.Count)];
        }

        /// <summary>
        /// A colour choice is logical when both colours appear equally often in the recent cards,
        /// or when it is the colour shown less often. The starting history has 2 red and 4 black
        /// cards, so Red is logical there.
        /// </summary>
        public bool LogicalColor(List<DoubleOrNothingCard> history, DoubleOrNothingColor selection)
        {
            int red = 0;
            int black = 0;

            foreach (DoubleOrNothingCard card in history)
            {
                // To be logical, we want to help out the least won color
                if (card == DoubleOrNothingCard.Diamond || card == DoubleOrNothingCard.Heart)
                    red++;
                else
                    black++;
            }

            if (black == red)
                return true;

            if (black < red)
                return selection == DoubleOrNothingColor.Black;
            else
                return selection == DoubleOrNothingColor.Red;
        }

        /// <summary>
        /// A suit is logical when its count in the recent cards equals the lowest of the four, so a
        /// tie makes several suits logical. Any card that is not Club, Diamond or Heart is counted
        /// as a spade.
        /// </summary>
        public bool LogicalCard(List<DoubleOrNothingCard> history, DoubleOrNothingCard selection)
        {
            int spade = 0;
            int heart = 0;
            int diamond = 0;
            int club = 0;

            foreach (DoubleOrNothingCard card in history)
            {
                if (card == DoubleOrNothingCard.Club)
                    club++;
                else if (card == DoubleOrNothingCard.Diamond)
                    diamond++;
                else if (card == DoubleOrNothingCard.Heart)
                    heart++;
                else
                    spade++;
            }

            int min = spade;
            if (heart < min)
                min = heart;
            if (diamond < min)
                min = diamond;
            if (club < min)
                min = club;

            if (selection == DoubleOrNothingCard.Club && club == min)
                return true;
            else if (selection == DoubleOrNothingCard.Diamond && diamond == min)
                return true;
            else if (selection == DoubleOrNothingCard.Heart && heart == min)
                return true;
            else if (selection == DoubleOrNothingCard.Spade && spade == min)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Per-user gamble state: the last six cards shown, separate win/loss lists for doubles and
    /// quads, and the count of low-stake first doubles.
    /// </summary>
    public class DoubleOrNothingData
    {
        public List<DoubleOrNothingCard> History;
        public List<bool> DoubleWinHistory;
        public List<bool> QuadWinHistory;

        public int TotalTries;

        public DoubleOrNothingData()
        {
            // Because History starts with six cards, SelectCard and the logical checks already see
            // uneven counts on the first gamble.
            History = new List<DoubleOrNothingCard> { DoubleOrNothingCard.Spade, DoubleOrNothingCard.Club, DoubleOrNothingCard.Spade, DoubleOrNothingCard.Heart, DoubleOrNothingCard.Diamond, DoubleOrNothingCard.Club };
            DoubleWinHistory = new List<bool>();
            QuadWinHistory = new List<bool>();
            TotalTries = 0;
        }

        public void AddHistory(DoubleOrNothingCard card, bool winning, bool doubling, bool belowThreshold)
        {
            History.Add(card);
            // Only the six most recent cards are kept, and the oldest is removed first.
            while (History.Count > 6)
                History.RemoveAt(0);

            if (doubling)
            {
                DoubleWinHistory.Add(winning);
                // Reaching 20 entries clears the list, which restarts the 10/10 or 5/15 deck used
                // by variant 3.
                if (DoubleWinHistory.Count >= 20)
                    DoubleWinHistory.Clear();
            }
            else
            {
                QuadWinHistory.Add(winning);
                if (QuadWinHistory.Count >= 20)
                    QuadWinHistory.Clear();
            }

            if (belowThreshold)
                TotalTries++;
        }
    }
}
