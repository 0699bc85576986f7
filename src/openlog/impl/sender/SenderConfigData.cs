/*
 * Holds an application name and a network-enabled flag that are fixed at construction and exposed
 * only through getters.
 */
namespace com.dalrilia.openlog.impl.sender
{
	public class SenderConfigData
	{
		private string m_applicationName;
		private bool m_networkEnabled;

		public SenderConfigData(string applicationName, bool networkEnabled)
		{
			m_applicationName = applicationName;
			m_networkEnabled = networkEnabled;
		}

		public virtual string getApplicationName()
		{
			return m_applicationName;
		}

		public virtual bool isNetworkEnabled()
		{
			return m_networkEnabled;
		}
	}
}
