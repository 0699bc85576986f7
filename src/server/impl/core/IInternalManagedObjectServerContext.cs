/*
 * A server context for managed objects that also carries the storable and persist contracts, and
 * adds storing a given base object.
 */
using com.dalrilia.server.impl.portlet;

namespace com.dalrilia.server.impl.core
{
	public interface IInternalManagedObjectServerContext : IPTServerContext, IPTStorable, IPTPersist
	{
		#region ${METHODS}
		#region IInternalManagedObjectServerContext.Store
        void Store(PTBaseObject baseObject);

		#endregion
		#endregion
	}
}
