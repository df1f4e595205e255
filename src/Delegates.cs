/*
 * Declares the credits-changed callback, taking old and new values, and a card-suit enum.
 */
namespace Engine {
	public delegate void CreditsChangedDelegate(double oldValue,double newValue);	
	public enum DoubleOrNothingCard { Heart, Club, Spade, Diamond, None };
}
