/*
 * An entry a connection cache holds for an idle connection. It records the selector that owns the
 * socket and keeps its own attachment table. Every other event-processor member throws, because no
 * network IO is routed to it. PTMainSelector reads _selector back to give the next request to the
 * same endpoint the selector that still holds the socket.
 */
using System;

using com.dalrilia.openfoundation;
using com.dalrilia.openkernel.http;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTSelectorCacheInfo : PTOpenHttpBaseObject, IPTConnectionCacheItem, IOKNetworkEventProcessor
	{
		public PTSelectorCacheInfo(PTOpenHttpService service, IOKSelector selector) : base(service)
		{
			_selector = selector;
		}

		/// <summary>
		/// Attaches itself as its own cache info, so the selector's RemoveRequest does not take its
		/// early return for a missing attachment. Passing true makes that selector close the
		/// socket.
		/// </summary>
		public virtual void RemoveFromCache()
		{
			SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, this);
			_selector.RemoveRequest(this, true);
		}

		public virtual bool OnReadData(OKBuffer byteBuffer)
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual OKBuffer OnWriteData()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual int OnDataWritten(OKBuffer byteBuffer, int iBytesWritten)
		{
			throw new XPException("Shoud not be called.");
		} 

		public virtual int OnConnect(bool bSuccessful)
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual OKBuffer GetByteBuffer(bool bForReading)
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual OKIPAddress GetRemoteIPAddress()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual int GetRemotePort()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual int GetURLPort()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual String GetRemoteHostName()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual void SetAttachment(Object key, Object sc)
		{
			_hash.PutElement(key, sc);
		}

		public virtual Object GetAttachment(Object key)
		{
			return _hash.GetElement(key);
		}

		public virtual bool IsSettingUpTunnel()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual bool ShouldBeTunnelled()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual Object GetTunnelData()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual void SetTunnelData(Object data)
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual bool IsSecure()
		{
			throw new XPException("Shoud not be called.");
		}

		public virtual void OnError(XPException e)
		{
			throw new XPException("Shoud not be called.");
		}
		
		public virtual void OnClose() 
		{ 
			throw new XPException("Shoud not be called.");
		}

		/// <summary>
		/// The selector that owns this connection's socket; PTMainSelector reads it directly.
		/// </summary>
		internal IOKSelector _selector;
		internal XPHashtable _hash = new XPHashtable();
	}
}
