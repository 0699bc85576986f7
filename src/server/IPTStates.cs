/*
 * Holds one IPTState per integer mode, added, fetched and removed by that mode.
 */
namespace com.dalrilia.server
{
	public interface IPTStates
	{
		// methods
		void Add(int lMode, IPTState pState);
		void Remove(int lMode);
		IPTState Get(int lMode);
	}
}
