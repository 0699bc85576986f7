using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;

namespace com.dalrilia.openkernel.impl.config
{
	/// <summary>
	/// A typed group of Settings. The Component holds the subscriptions: its subscriber list names
	/// the Contexts that use it. Settings are kept in creation order (file order after a load),
	/// which the provider follows when it places new settings in a file.
	/// </summary>
	public class Component : MappedConfigElement, IOKComponent, IOKMappedPersistence
	{
		private System.String m_sType;
		private XPArrayList m_xpalSettings;
		private XPArrayList m_xpalSubscribers;

		private class COMPONENT
		{
			internal const System.String MSG_NOT_FOUND_DELETE_SETTING = "The Setting could not be deleted: ";
			internal const System.String MSG_ITEM_ALREADY_EXISTS_SETTING_REINDEX = "Could not reindex setting.  Setting already exists with name: ";
			internal const System.String MSG_NULL_SUBSCRIBER = "Cannot add or remove a null subscriber for Component ";

			internal const System.String MSG_LOG_CREATED_SETTING = "Setting {0} created in Component {1}.";
			internal const System.String MSG_LOG_DELETED_SETTING = "Setting {0} deleted from Component {1}.";
			internal const System.String MSG_LOG_REINDEX_SETTING = "Reindexed setting {0} to setting {1}";
		}

		public Component(ConfigLogger logger) : base(logger)
		{
			m_xpalSettings = new XPArrayList();
			m_xpalSubscribers = new XPArrayList();
		}

		public virtual System.String getType()
		{
			return m_sType;
		}

		public virtual void  setType(System.String sComponentTypeURN)
		{
			m_sType = sComponentTypeURN;
		}

		/// <summary>
		/// Moves the Component to its new key in the owning Config, as Context.setName does.
		/// </summary>
		public override void  setName(System.String sNameURN)
		{
			lock (this)
			{
				System.String sOld = m_sName;
				// The Config checks and moves the key first, so a name it refuses leaves this Component as it was.
				if (m_config != null && null != sOld)
				{
					m_config.reindexComponent(sOld, sNameURN);
				}
				base.setName(sNameURN);
			}
		}

		public virtual IOKContext[] getSubscribers()
		{
			lock (this)
			{
				IOKContext[] arr = new IOKContext[m_xpalSubscribers.GetSize()];
				for (int i = 0; i < arr.Length; i++)
				{
					arr[i] = (IOKContext) m_xpalSubscribers.GetElement(i);
				}
				return arr;
			}
		}

		public virtual void  addSubscriber(IOKContext aSubscriber)
		{
			if (null == aSubscriber)
			{
				throw new OKConfigNullValueException(COMPONENT.MSG_NULL_SUBSCRIBER + m_sName);
			}
			lock (this)
			{
				if (!m_xpalSubscribers.Contains(aSubscriber))
				{
					m_xpalSubscribers.Add(aSubscriber);
				}
			}
		}

		public virtual void  removeSubscriber(IOKContext aSubscriber)
		{
			if (null == aSubscriber)
			{
				throw new OKConfigNullValueException(COMPONENT.MSG_NULL_SUBSCRIBER + m_sName);
			}
			lock (this)
			{
				m_xpalSubscribers.Remove(aSubscriber);
			}
		}

		/// <summary>
		/// Returns null for a name this Component does not hold.
		/// </summary>
		public virtual IOKSetting getSetting(System.String sSettingURN)
		{
			lock (this)
			{
				for (int i = 0; i < m_xpalSettings.GetSize(); i++)
				{
					IOKSetting s = (IOKSetting) m_xpalSettings.GetElement(i);
					if (0 == XPStringUtility.Compare(s.getName(), sSettingURN))
					{
						return s;
					}
				}
				return null;
			}
		}

		public virtual IOKSetting[] querySettings()
		{
			lock (this)
			{
				IOKSetting[] arr = new IOKSetting[m_xpalSettings.GetSize()];
				for (int i = 0; i < arr.Length; i++)
				{
					arr[i] = (IOKSetting) m_xpalSettings.GetElement(i);
				}
				return arr;
			}
		}

		/// <summary>
		/// An existing setting of that name is returned as it is; a new one has no value until one
		/// is set.
		/// </summary>
		public virtual IOKSetting createSetting(System.String sSettingURN)
		{
			lock (this)
			{
				IOKSetting existing = getSetting(sSettingURN);
				if (null != existing)
				{
					return existing;
				}
				Setting s = new Setting(m_logger);
				// Named before it is attached, so no reindex runs for the first name.
				s.setName(sSettingURN);
				s.setConfig(m_config);
				s.setComponent(this);
				m_xpalSettings.Add(s);
				getLogger().Debug(COMPONENT.MSG_LOG_CREATED_SETTING, sSettingURN, m_sName);
				return s;
			}
		}

		public virtual void  deleteSetting(System.String sSettingURN)
		{
			lock (this)
			{
				IOKSetting s = getSetting(sSettingURN);
				if (null == s)
				{
					throw new OKConfigItemNotFoundException(COMPONENT.MSG_NOT_FOUND_DELETE_SETTING + sSettingURN);
				}
				m_xpalSettings.Remove(s);
				getLogger().Debug(COMPONENT.MSG_LOG_DELETED_SETTING, sSettingURN, m_sName);
			}
		}

		public virtual bool settingExists(System.String sSettingURN)
		{
			return null != getSetting(sSettingURN);
		}

		/// <summary>
		/// Called by Setting.setName after the setting took its new name. The list keeps the
		/// setting in place; a second setting already holding the new name is refused.
		/// </summary>
		public virtual void  reindexSetting(System.String sOldSettingURN, System.String sNewSettingURN)
		{
			lock (this)
			{
				int nCount = 0;
				for (int i = 0; i < m_xpalSettings.GetSize(); i++)
				{
					if (0 == XPStringUtility.Compare(((IOKSetting) m_xpalSettings.GetElement(i)).getName(), sNewSettingURN))
					{
						nCount++;
					}
				}
				if (nCount > 1)
				{
					throw new OKConfigInvalidNameException(COMPONENT.MSG_ITEM_ALREADY_EXISTS_SETTING_REINDEX + sNewSettingURN);
				}
				getLogger().Debug(COMPONENT.MSG_LOG_REINDEX_SETTING, sOldSettingURN, sNewSettingURN);
			}
		}

		// A missing setting gives the default; a setting of another type throws as its getter does.
		public virtual bool getSettingValue(System.String sSettingURN, bool bDefault)
		{
			IOKSetting s = getSetting(sSettingURN);
			return (null == s) ? bDefault : s.getBooleanValue();
		}

		public virtual int getSettingValue(System.String sSettingURN, int nDefault)
		{
			IOKSetting s = getSetting(sSettingURN);
			return (null == s) ? nDefault : s.getIntValue();
		}

		public virtual float getSettingValue(System.String sSettingURN, float fDefault)
		{
			IOKSetting s = getSetting(sSettingURN);
			return (null == s) ? fDefault : s.getFloatValue();
		}

		public virtual System.String getSettingValue(System.String sSettingURN, System.String sDefault)
		{
			IOKSetting s = getSetting(sSettingURN);
			return (null == s) ? sDefault : s.getStringValue();
		}

		public virtual XPDateTime getSettingValue(System.String sSettingURN, XPDateTime dtDefault)
		{
			IOKSetting s = getSetting(sSettingURN);
			return (null == s) ? dtDefault : s.getDateValue();
		}

		public virtual bool isContext()
		{
			return false;
		}
	}
}
