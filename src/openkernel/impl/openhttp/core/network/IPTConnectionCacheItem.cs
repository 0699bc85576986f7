/*
 * Declares one parameterless operation, RemoveFromCache, that implementers supply.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public interface IPTConnectionCacheItem
	{
		void RemoveFromCache();
	}
}
