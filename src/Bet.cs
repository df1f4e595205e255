/*
 * Pairs a bet amount with a minimum level number, as plain data.
 */
namespace Engine
{
    public class Bet // a.k.a. PlayCost
    {
        public int MinLevel { get; set; }
        public double BetAmount { get; set; }
    }
}
