/*
 * Builds and owns the network selector stack: a connection cache, a configured number of socket
 * selectors, and two chained main selectors. The plain socket main selector passes requests it
 * does not handle on to the SSL one. Start and Stop run under the object lock and are idempotent,
 * keyed on _first. GetSelector starts the stack on first use and returns the head of the chain.
 */
using com.dalrilia.openfoundation;
using com.dalrilia.openkernel.http;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTSelectorFactory : PTOpenHttpBaseObject
	{
		public PTSelectorFactory(PTOpenHttpService service) : base(service)
		{
		}

		public virtual void  Start()
		{
			lock (this)
			{
				if (_first != null)
					return ;

				_connCache = new PTConnectionCache(GetParentService());
				_connCache.Start();

				// Create selectors
				int numSelectors = Config.SelectorThreads();
				Logger.Info("selector thread pool count {0}", (long)numSelectors);

				_selectors = new PTSocketSelector[numSelectors];
				for (int i = 0; i < _selectors.Length; i++)
				{
					PTSocketSelector socketSelector = new PTSocketSelector(GetParentService());
					socketSelector.Start();
					_selectors[i] = socketSelector;
				}               

				// First create all main selectors and a possible main chain
				PTSSLMainSelector sslMainSelector = new PTSSLMainSelector(GetParentService(), null, _connCache);
				sslMainSelector.Start(_selectors);
				_mainSelectors.Insert(0, sslMainSelector);

				PTSocketMainSelector socketMainSelector = new PTSocketMainSelector(GetParentService(), sslMainSelector, _connCache);
				socketMainSelector.Start(_selectors);
				// Inserting at index zero leaves the socket main selector at index 0 and the SSL
				// one at 1, which is the order Stop uses.
				_mainSelectors.Insert(0, socketMainSelector);
				
				_first = socketMainSelector;
                
			}
		}

		public virtual void  Stop()
		{
			lock (this)
			{
				if (_first == null)
					return ;

				// Stops the cache first, then the main selectors, then the socket selectors they
				// draw on.
				_connCache.Stop();

				int i;
				for (i = 0; i < _mainSelectors.GetSize(); i++)
				{
					PTMainSelector curMainSelector = (PTMainSelector)_mainSelectors.GetElement(i);
					curMainSelector.Stop();
				}

				for (i = 0; i < _selectors.Length; i++)
				{
					_selectors[i].Stop();
				}

				_selectors = null;
				_connCache = null;
				_mainSelectors = new XPArrayList();

				_first = null;
			}
		}
        
		public virtual IOKSelector GetSelector()
		{
			lock (this)
			{
				// The lock is reentrant, so Start can take it again from inside this block.
				if (_first == null)
					Start();

				return _first;
			}
		}
        
		public virtual int GetCachedConnectionCount(PTIPEndPoint ep)
		{
			return _connCache.GetCachedConnectionCount(ep);
		}

		private IOKSelector _first;
		private PTConnectionCache _connCache;
		private PTSocketSelector[] _selectors;
		private XPArrayList _mainSelectors = new XPArrayList();
	}
}
