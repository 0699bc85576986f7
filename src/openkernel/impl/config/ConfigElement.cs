using System;

using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.impl.config
{
	/// <summary>
	/// Base of every element a Config holds (Context, Component, Setting): its name, its owning
	/// Config and the ConfigLogger it logs through.
	/// </summary>
	public class ConfigElement
	{
		protected System.String m_sName;
		/// <summary>
		/// The owning Config, or null for a Component made by createComponentLocal.
		/// </summary>
		protected Config m_config;
		protected ConfigLogger m_logger;

		public ConfigElement(ConfigLogger logger)
		{
			m_logger = logger;
		}

		protected virtual IOKLogger getLogger()
		{
			return m_logger.getLogger(GetType());
		}

		public virtual System.String getName()
		{
			return m_sName;
		}

		public virtual void  setName(System.String sNameURN)
		{
			m_sName = sNameURN;
		}

		public virtual IOKConfig getConfig()
		{
			return m_config;
		}

		public virtual void  setConfig(IOKConfig cOwner)
		{
			m_config = (Config) cOwner;
		}
	}
}
