using System;

using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.analytics.openusage.impl
{
	public class PMBImpl
	{
		public const string PMB_APPNAME = "UsageTracking";
		public const string PMB_GROUP = "openusage";
		public const string PMB_MSGTYPE = "BYTEARR";

		/// <summary>
		/// Shared by all instances and created lazily on the first send; the null check is not
		/// synchronized.
		/// </summary>
		private static IOKPmb PMB_APP = null;

		public PMBImpl()
		{
		}

		/// <summary>
		/// Send PMB event through application system.
		/// </summary>
		/// <param name="unicastIP">host IP address.</param>
		/// <param name="msg">the message being sent.</param>
		/// <param name="isUnicast">not used; the event message is always sent to the given host.</param>
		public virtual void sendEvent(string unicastIP, byte[] msg, bool isUnicast)
		{
			try
			{
				// initiate pmb app
				if (PMB_APP == null)
				{
					PMB_APP = OKPmbFactory1.getInstance();
				}
                string pmbServiceName = "//" + PMB_APPNAME + "@" + PMB_GROUP + "/" + unicastIP + "/" + PMB_MSGTYPE;
			    PMB_APP.SendTo(pmbServiceName, msg);
			}
			catch (Exception e)
			{
                // Failures are logged and swallowed, so the caller never learns whether the
                // message was sent.
                Logger.log(8, e.ToString());
			}

			return;
		}


	}
}
