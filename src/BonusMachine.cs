/*
 * Empty base type that the find-pair and pick-random bonus machines derive from.
 */
namespace Engine
{
	public class BonusMachine
	{
		public BonusMachine ()
		{
		}
	}
}
