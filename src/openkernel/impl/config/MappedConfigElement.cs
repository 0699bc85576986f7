using System;

namespace com.dalrilia.openkernel.impl.config
{
	/// <summary>
	/// A ConfigElement that the provider writes back: the source (logical path of its file, e.g.
	/// "/a/b") or the default source, and whether it is saved at all.
	/// </summary>
	public class MappedConfigElement : ConfigElement
	{
		protected System.String m_sSource;
		protected bool m_bUseDefaultSource;
		/// <summary>
		/// Elements are saved unless created with bPersist false or switched off.
		/// </summary>
		protected bool m_bPersist = true;

		public MappedConfigElement(ConfigLogger logger) : base(logger)
		{
		}

		public virtual System.String getSource()
		{
			return m_sSource;
		}

		/// <summary>
		/// An explicit source replaces the default.
		/// </summary>
		public virtual void  setSource(System.String sURI)
		{
			m_sSource = sURI;
			m_bUseDefaultSource = false;
		}

		public virtual void  setSourceToDefault()
		{
			m_bUseDefaultSource = true;
		}

		public virtual bool getUseDefaultSource()
		{
			return m_bUseDefaultSource;
		}

		public virtual void  setPersist(bool bPersist)
		{
			m_bPersist = bPersist;
		}

		public virtual bool getPersist()
		{
			return m_bPersist;
		}
	}
}
