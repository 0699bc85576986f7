/*
 * Chooses one address from a set of candidates, weighting the choice by per-address weights and
 * skipping addresses marked down. Per-address state (weight, usage, failure count and up flag)
 * lives in one table keyed by the address string. That table is filled from configured weights at
 * construction, and most public methods create entries on demand. Failures registered past the
 * configured limit mark an address down, and MarkIPAsUP or ResetFailures brings it back. Each pick
 * first asks the picked address's stats to reset failures older than the configured clearing time.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.http;

using com.dalrilia.openkernel.impl.openhttp.core.network;
using com.dalrilia.openkernel.impl.openhttp.interfaces;
using com.dalrilia.openkernel.impl.openhttp.util;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	public class OKIPLoadBalancer : PTOpenHttpBaseObject, IOKIPLoadBalancer
	{
		private const long DEFAULT_WEIGHT = 1;
		private const string IPADDRESSES_SETTING_NAME_PREFIX = "openhttp:LoadBalancedIPs";

		private XPHashtable m_htHostStats = new XPHashtable();
		private long m_local_random = 4892568435L;
        
		private void ProcessConfigData(IOKComponent component)
		{
			IOKSetting[] settings = component.querySettings();
			if (null == settings) return;
			PTDNS theDNSResolver = new PTDNS(GetParentService());
			for (int i = 0; i < settings.Length; i++)
			{
				string strSetting = settings[i].getName();
				if (XPStringUtility.StartsWith(strSetting, IPADDRESSES_SETTING_NAME_PREFIX))
				{
					string strIPAddresses = settings[i].getStringValue();
					OKIPAddress[] ips = PTHttpUtils.ConfigStringToIPAddresses(strIPAddresses, theDNSResolver);
					int[] weights = PTHttpUtils.ConfigStringToIPWeights(strIPAddresses);
					// Addresses and weights are paired by position, and extra entries in the
					// longer list are ignored.
					for (int index = 0; index < ips.Length && index < weights.Length; index++)
					{
						// A host that resolved to no address has a null entry and no weight to set.
						if (null != ips[index])
						{
							SetIPWeight(ips[index], weights[index]);
						}
					}
				}
			}
		}

		private long ComputeRand()
		{
			// This is a 48-bit linear congruential step with the multiplier and increment used by
			// java.util.Random; the mask keeps the state in 0..2^48-1.
			m_local_random = ((m_local_random * 0x5DEECE66DL + 0xBL) & ((1L << 48) - 1L));
			//throw away first word - has bad randomness
			long returnValue = m_local_random >> 16;
			// The masked state is never negative, so the shifted value already lies in 0..2^32-1
			// and the negation only ever sees zero.
			if (returnValue > 0L)
			{
				return returnValue;
			}
			else
			{
				return (-returnValue);
			}
		}

		private PTLBHostStats GetHostStats(OKIPAddress ip, bool bCreate)
		{
			return GetHostStats(ip, DEFAULT_WEIGHT, bCreate);
		}

		private PTLBHostStats GetHostStats(OKIPAddress ip, long lWeight, bool bCreate)
		{
			PTLBHostStats hostStatsRet = null;
			lock(m_htHostStats)
			{
				hostStatsRet = (PTLBHostStats)m_htHostStats.GetElement(ip.ToString());
				// The weight is used only when a new entry is made; an existing entry is returned
				// as it is, keeping its weight.
				if (hostStatsRet == null && bCreate == true)
				{
					hostStatsRet = new PTLBHostStats(ip, lWeight);
					m_htHostStats.PutElement(ip.ToString(), hostStatsRet);
				}
			}
			return hostStatsRet;
		}

		public virtual bool IsUp(OKIPAddress ip)
		{
			if (null == ip)
			{
				return false;
			}
			// Passing false means an unknown address counts as not up and gets no new entry.
			PTLBHostStats hostStats = GetHostStats(ip, false);
			return hostStats != null && hostStats.Up();
		}
        
		public OKIPLoadBalancer(PTOpenHttpService parentService):base(parentService)
		{
			// Configured weights are loaded here, before any other call can create an entry with
			// the default weight of 1.
			ProcessConfigData(RawConfig);
		}

		public virtual OKIPAddress GetLoadBalancedIP(OKIPAddress[] ips, OKIPAddress preferred)
		{
			if(IsUp(preferred))
			{
				return preferred;
			}
			if (ips.Length == 1)
			{
				return ips[0];
			}
			Logger.Debug("GetLoadBalancedIP() - Going through the list of [{0}] IPs.", (long)ips.Length);

			// start looping through the ips
			long lTotalWeight = 0;
			long lMaxWeight = GetIPWeight(ips[0]);
			long lMinWeight = lMaxWeight;
			lTotalWeight = lMaxWeight;
			for (int i=1;i<ips.Length;i++)
			{
				lTotalWeight += GetIPWeight(ips[i]);
				if (GetIPWeight(ips[i]) > lMaxWeight)
				{
					lMaxWeight = GetIPWeight(ips[i]);
				}
				if (GetIPWeight(ips[i]) < lMinWeight)
				{
					lMinWeight = GetIPWeight(ips[i]);
				}
			}
			// The factor is the smallest weight (at least 1), or total/1024 if dividing by the
			// smallest would still leave more than 1024. For weights 1 and 2047 the total is 2048,
			// and 2048/1 exceeds 1024, so the factor becomes 2.
			if (lTotalWeight > 1024)
			{
				Logger.Warn("GetLoadBalancedIP() - sum of weights for load balanced host too high (> 1024) - please normalize weights!");
				long lNormFactor = Math.Max(lMinWeight, 1L);
				if (lTotalWeight/lNormFactor > 1024)
				{
					lNormFactor = (lTotalWeight/1024);
				}
				for (int i=0;i<ips.Length;i++)
				{
					SetIPWeight(ips[i],(GetIPWeight(ips[i])/lNormFactor)+1);
				}
			}

			// create the new array based on weights
			XPArrayList vipTemp = new XPArrayList(256);
			// Each address appears as many times as its weight, so a uniform index picks by
			// weight: weights 1 and 3 give [A, B, B, B], and B is picked three times in four.
			for (int i=0;i<ips.Length;i++)
			{
				for (int j=0;j<GetIPWeight(ips[i]);j++)
				{
					vipTemp.Add(ips[i]);
				}
			}

			// copy the items of the list into an array
			OKIPAddress[] newips = new OKIPAddress[vipTemp.GetSize()];
			object[] tempItems = vipTemp.ToArray();
			for (int i=0;i<vipTemp.GetSize();i++)
			{
				newips[i] = (OKIPAddress)tempItems[i];
			}

			// locate host that is up, don't take more than 32 tries per array entry to do it
			PTLBHostStats retip = GetHostStats(newips[(int)(ComputeRand()%(long)newips.Length)], true);
			retip.ResetFailuresOlderThan(Config.LBFailureClearTimeSec());
			// At most 32 picks per array entry follow the first one. If all of them land on down
			// addresses, the last pick is returned anyway.
			for (int i = 0; ! retip.Up() && i < (int)(newips.Length)*32; i++)
			{
				retip = GetHostStats(newips[(int)(ComputeRand()%(long)newips.Length)], true);
				retip.ResetFailuresOlderThan(Config.LBFailureClearTimeSec());
			}

			Logger.Debug("GetLoadBalancedIP() - returning IP [{0}].", (object)retip.GetAddress().ToString());
			return retip.GetAddress();
		}

		public virtual OKIPAddress GetLoadBalancedIP(OKIPAddress[] ips)
		{
			return GetLoadBalancedIP(ips, null);
		}

		public virtual bool MarkIPAsDOWN(OKIPAddress ip)
		{
			GetHostStats(ip, true).Up(false);
			return true;
		}
		public virtual bool MarkIPAsUP(OKIPAddress ip)
		{
			GetHostStats(ip, true).Up(true);
			GetHostStats(ip, true).ResetFailures();
			return true;
		}

		public virtual bool SetIPWeight(OKIPAddress ip, long lWeight)
		{
			return (GetHostStats(ip, lWeight, true) != null);
		}
    
		public virtual long GetIPWeight(OKIPAddress ip)
		{
			return (GetHostStats(ip, true)).GetWeight();
		}
		
		public virtual long GetUsage(OKIPAddress ip)
		{
			return (GetHostStats(ip, true)).GetUsage();
		}

		public virtual long IncrementUsage(OKIPAddress ip)
		{
			return (GetHostStats(ip, true)).IncrementUsage();
		}

		public virtual long DecrementUsage(OKIPAddress ip)
		{
			return (GetHostStats(ip, true)).IncrementUsage(-1);
		}

		public virtual long RegisterFailure(OKIPAddress ip)
		{
			Logger.Info("Registering failure for ip address [{0}]", (object)ip);
			long lFailCount = GetHostStats(ip, true).RegisterFailure();
			// The address goes down only when the count exceeds the limit: with a limit of 3, the
			// fourth registered failure marks it down.
			if (lFailCount > Config.LBFailureLimit())
			{
				Logger.Warn("Marking ip address [{0}] down because there were [{1}] consecutive failures registered for it.", 
					(object)ip, lFailCount);
				MarkIPAsDOWN(ip);
			}
			return lFailCount;
		}

		public virtual void ResetFailures(OKIPAddress ip)
		{
			Logger.Info("Resetting failures for ip address [{0}]", (object)ip);
			// MarkIPAsUP both sets the up flag and clears the failure count, so this call also
			// revives an address that was marked down.
			MarkIPAsUP(ip);
		}	
	}
}
