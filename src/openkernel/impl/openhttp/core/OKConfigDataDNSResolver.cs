/*
 * Maps configured load-balanced hostnames to fixed IP address lists and answers lookups from that
 * map, passing any name it does not hold to a chained resolver. The constructor stores the chained
 * resolver and then reads the raw configuration once, so the map starts filled from settings.
 * AddHostMapping and RemoveHostMapping can change the map afterwards. Keys are host:port strings,
 * so callers must look names up in that same form.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.http;

using com.dalrilia.openkernel.impl.openhttp.interfaces;
using com.dalrilia.openkernel.impl.openhttp.core.network;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	public class OKConfigDataDNSResolver 
		: PTOpenHttpBaseObject
		, IOKDNSResolver
	{
		private XPHashtable m_htNameToAddresses = new XPHashtable();
		private IOKDNSResolver m_dnsresolverChained = null;

		private const string HOST_SETTING_NAME_PREFIX = "openhttp:LoadBalancedHost";
		private static readonly int HOST_SETTING_NAME_PREFIX_LENGTH = HOST_SETTING_NAME_PREFIX.Length;
		private const string IPADDRESSES_SETTING_NAME_PREFIX = "openhttp:LoadBalancedIPs";

		private void ProcessConfigData(IOKComponent component)
		{
			IOKSetting[] settings = component.querySettings();
			if (null == settings) return;
			PTDNS theDNSResolver = new PTDNS(GetParentService());
			for (int i = 0; i < settings.Length; i++)
			{
				string strSetting = settings[i].getName();
				if (XPStringUtility.StartsWith(strSetting, HOST_SETTING_NAME_PREFIX))
				{
					// The text after the prefix is the pairing index: a setting named
					// openhttp:LoadBalancedHost3 is matched with openhttp:LoadBalancedIPs3.
					int index = XPConvert.ToInteger(XPStringUtility.Substring(strSetting, HOST_SETTING_NAME_PREFIX_LENGTH));
					string strHostname = settings[i].getStringValue();
					string strIPAddresses = component.getSetting(IPADDRESSES_SETTING_NAME_PREFIX + index).getStringValue();
					// A hostname without a port gets :80 appended, so host is stored as host:80.
					if (XPStringUtility.IndexOf(strHostname, ":") == -1)
					{
						strHostname += ":80";
					}
					AddHostMapping(strHostname, PTHttpUtils.ConfigStringToIPAddresses(strIPAddresses, theDNSResolver));
				}
			}
		}

		public OKConfigDataDNSResolver(PTOpenHttpService parentService, IOKDNSResolver resolverChained) : base(parentService)
		{
			m_dnsresolverChained = resolverChained;
			ProcessConfigData(RawConfig);
		}

		public virtual OKIPAddress[] GetIPAddresses(string strHostname)
		{
			OKIPAddress[] addressRet = (OKIPAddress[])(m_htNameToAddresses.GetElement(strHostname));
			// Only names absent from the map reach the chained resolver; a configured name never
			// does.
			if (addressRet == null)
			{
				return m_dnsresolverChained.GetIPAddresses(strHostname);
			}
			else
			{
				return addressRet;
			}
		}

		public virtual bool AddHostMapping(string strHostname, OKIPAddress[] ips)
		{
			return (m_htNameToAddresses.PutElement(strHostname, ips) != null);
		}
		
		public virtual bool RemoveHostMapping(string strHostname)
		{
			return (m_htNameToAddresses.RemoveElement(strHostname) != null);
		}
	}
}
