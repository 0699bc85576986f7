/*
 * Hands out entries of a caller-supplied array in rotating order, with the position kept in one
 * field shared by all callers.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	/// <summary>
	/// Round Robin Load Balancer
	/// </summary>	
	public class RoundRobinLoadBalancer : PTOpenHttpBaseObject, IOKLoadBalancer
	{
		private int _currentIndex;

		public RoundRobinLoadBalancer(PTOpenHttpService service)
			: base(service)
		{

		}	
		#region IOKLoadBalancer Members

		/// <summary>
		/// The lock serializes callers, and the index wraps to 0 at the array length, so three
		/// entries give 0, 1, 2, 0; the array must be non-empty.
		/// </summary>
		public virtual object loadBalance(object[] entities)
		{
			lock (this)
			{
				if (_currentIndex >= entities.Length)
				{
					_currentIndex = 0;
				}
				return entities[_currentIndex++];
			}
		}

		#endregion
	}

}
