/*
 * Returns the local machine's address as text by resolving its own host name through DNS and
 * taking the first address listed. A lookup failure or an empty address list is rethrown as
 * XPException.
 */
using System;
using System.Net;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache;

namespace com.dalrilia.openkernel.impl.sharedcache.util
{
	public class SharedCacheUtils
	{
	    public SharedCacheUtils()
	    {
	    }
	    
			public static String GetLocalHostIP()
			{
				try
				{
					String hostName	= Dns.GetHostName();
					IPHostEntry hostEntry	= Dns.GetHostByName( hostName );
					IPAddress[] addresses	= hostEntry.AddressList;
					return addresses[0].ToString();
				}
				catch( Exception e )
				{
					throw XPException.GetInstance( e );
				}
			}
	 	}
}
