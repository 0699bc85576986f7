/*
 * Holds a connection reference, and no member uses it.
 */
using com.dalrilia.openkernel.impl.search;

namespace com.dalrilia.openkernel.impl.search.searchinternal
{
	public class PRFRfxSender
	{
		private PRFConnection _con;
	}
}
