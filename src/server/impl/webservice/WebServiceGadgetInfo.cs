using System;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
namespace com.dalrilia.server.impl.webservice
{
	/// <summary>
	/// This class exposes user, community and session preferences, plus read-only admin gadget
	/// settings, to web service gadgets. Operations on gadget-level and community-gadget settings
	/// either throw or return null.
	/// </summary>
	public class WebServiceGadgetInfo:PTBase, IPTGadgetInfo
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(WebServiceGadgetInfo));

		/// <summary>
		/// The class ID that marks a page container as a community. Community lookups and writes
		/// are allowed only when the container's class ID equals this value.
		/// </summary>
		private const int CLASSID_COMMUNITY = 512;
		/// <summary>
		/// Attribute-type codes passed to PrefsCache along with each value's string form. They tell
		/// the cache how to interpret the stored string.
		/// </summary>
		private const int ATTRTYPE_INTEGER = 3;
		private const int ATTRTYPE_FLOAT = 5;
		private const int ATTRTYPE_TIMESTAMP = 7;
		private const int ATTRTYPE_STRING = 8;

		private int m_nUserID;
		private int m_nPageID;
		private int m_nPageContainerClassID;
		private int m_nPageContainerObjectID;
		private IXPPropertyBag m_pAdminSettings;
		private int m_nObjectID;
		private int m_nClassID;
		private InternalSession m_InternalSession = null;

		/// <summary>
		/// The caller owns the session and the admin settings bag. They are held by reference, and
		/// every later call reads through them.
		/// </summary>
		public WebServiceGadgetInfo(InternalSession internalSession, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, IXPPropertyBag pAdminSettings, int nObjectID, int nClassID)
		{
			// The current user is read once, here, and is used as the key for every
			// personal-setting call made on this instance.
			m_nUserID = internalSession.GetSessionInfo().GetCurrentUserID();
			m_nPageID = nPageID;
			m_nPageContainerClassID = nPageContainerClassID;
			m_nPageContainerObjectID = nPageContainerObjectID;
			m_pAdminSettings = pAdminSettings;
			m_nObjectID = nObjectID;
			m_nClassID = nClassID;
			m_InternalSession = internalSession;
		}

		/// <summary>Adds the specified community setting.</summary>
		/// <param name="strCommunitySetting">the name of the Community Setting
		///               to add.</param>
		/// <param name="objValue">the value of the Community Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or
		/// in the underlying web communications.
		/// </exception>
		public virtual void AddCommunitySetting(string strCommunitySetting, object objValue)
		{
			try
			{
				// The community check runs before the type dispatch. A page outside a community
				// therefore fails with "not implemented" even when the value type is invalid.
				CheckIsContainedByCommunity();
				// The boxed value is dispatched by its runtime type to the typed overload. That
				// overload stores the attribute-type code that matches the value: integer, float,
				// string or timestamp. Only int and double are matched as numbers, so a long,
				// float or decimal falls into the "Invalid argument type" branch.
				if (objValue is int)
				{
					AddCommunitySetting(strCommunitySetting, XPConvert.ToInteger(objValue));
				}
				else if (objValue is double)
				{
					AddCommunitySetting(strCommunitySetting, XPConvert.ToDouble(objValue));
				}
				else if ((objValue == null) || objValue is System.String)
				{
					AddCommunitySetting(strCommunitySetting, XPConvert.ToString(objValue));
				}
				else if (objValue is XPDateTime)
				{
					AddCommunitySetting(strCommunitySetting, (XPDateTime) objValue);
				}
				else
				{
					// The error from here is caught by the catch block below and wrapped, so
					// callers always see an XPException.
					ThrowException("WebServiceGadgetInfo.AddCommunitySetting: Invalid argument type.", unchecked((int) 0x80070057));
				}
			}
			catch (System.Exception exc)
			{
				// The value is logged as "[NOT TRACED]" so that setting contents never reach the
				// warning log. Only the setting name is recorded.
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "objValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified community setting.</summary>
		/// <param name="strCommunitySetting">the name of the Community Setting to add.</param>
		/// <param name="dtValue">DATE TIME value of the Community Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddCommunitySetting(System.String strCommunitySetting, XPDateTime dtValue)
		{
			System.String exMsg;
			try
			{
				CheckIsContainedByCommunity();
				// All writes to the shared preference cache run under the same lock from
				// GetSynchronizeLock, so concurrent add, delete and lookup calls on this object
				// are serialized.
				lock (GetSynchronizeLock())
				{
					// The community preference is keyed by the page container's object ID.
					// CheckIsContainedByCommunity above ensures that this ID is a community. The
					// date is stored as its string form with the timestamp type code.
					PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting, XPConvert.ToString(dtValue), ATTRTYPE_TIMESTAMP, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "dtValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified community setting.</summary>
		/// <param name="strCommunitySetting">the name of the Community Setting to add.</param>
		/// <param name="strValue">STRING value of the Community Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddCommunitySetting(System.String strCommunitySetting, System.String strValue)
		{
			System.String exMsg;
			try
			{
				CheckIsContainedByCommunity();
				lock (GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting, strValue, ATTRTYPE_STRING, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "strValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified community setting.</summary>
		/// <param name="strCommunitySetting">the name of the Community Setting to add.</param>
		/// <param name="dblValue">DOUBLE value of the Community Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddCommunitySetting(System.String strCommunitySetting, double dblValue)
		{
			System.String exMsg;
			try
			{
				CheckIsContainedByCommunity();
				lock (GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting, XPConvert.ToString(dblValue), ATTRTYPE_FLOAT, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "dblValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified community setting.</summary>
		/// <param name="strCommunitySetting">the name of the Community Setting to add.</param>
		/// <param name="nValue">INTEGER value of the Community Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddCommunitySetting(System.String strCommunitySetting, int nValue)
		{
			System.String exMsg;
			try
			{
				CheckIsContainedByCommunity();
				lock (GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting, XPConvert.ToString(nValue), ATTRTYPE_INTEGER, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "nValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified personal setting.</summary>
		/// <param name="strPersonalSetting">The name of the Personal Setting to add.</param>
		/// <param name="objValue">The value of the Personal Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddPersonalSetting(System.String strPersonalSetting, System.Object objValue)
		{
			try
			{
				// Personal settings take the same type dispatch as community settings, but no
				// container check is made. They are keyed by the current user, not by the page
				// container.
				if (objValue is int)
				{
					AddPersonalSetting(strPersonalSetting, XPConvert.ToInteger(objValue));
				}
				else if (objValue is double)
				{
					AddPersonalSetting(strPersonalSetting, XPConvert.ToDouble(objValue));
				}
				else if ((objValue == null) || objValue is System.String)
				{
					AddPersonalSetting(strPersonalSetting, XPConvert.ToString(objValue));
				}
				else if (objValue is XPDateTime)
				{
					AddPersonalSetting(strPersonalSetting, (XPDateTime) objValue);
				}
				else
				{
					ThrowException("WebServiceGadgetInfo.AddPersonalSetting: Invalid argument type.", unchecked((int) 0x80070057));
				}
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "objValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified personal setting.</summary>
		/// <param name="strPersonalSetting">The name of the Personal Setting to add.</param>
		/// <param name="dtValue">DATE TIME value of the Personal Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddPersonalSetting(System.String strPersonalSetting, XPDateTime dtValue)
		{
			System.String exMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// The user ID was taken from the session when this object was constructed. A
					// later change of user in the session is not reflected here.
					PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(dtValue), ATTRTYPE_TIMESTAMP, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "dtValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified personal setting.</summary>
		/// <param name="strPersonalSetting">the name of the Personal Setting to add.</param>
		/// <param name="strValue">STRING value of the Personal Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddPersonalSetting(System.String strPersonalSetting, System.String strValue)
		{
			System.String exMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, strValue, ATTRTYPE_STRING, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "strValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified personal setting.</summary>
		/// <param name="strPersonalSetting">the name of the Personal Setting to add.</param>
		/// <param name="dblValue">DOUBLE value of the Personal Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddPersonalSetting(System.String strPersonalSetting, double dblValue)
		{
			System.String exMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(dblValue), ATTRTYPE_FLOAT, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "dblValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Adds the specified personal setting.</summary>
		/// <param name="strPersonalSetting">the name of the Personal Setting to add.</param>
		/// <param name="nValue">INTEGER value of the Personal Setting.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void AddPersonalSetting(System.String strPersonalSetting, int nValue)
		{
			System.String exMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(nValue), ATTRTYPE_INTEGER, true, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "nValue", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Not supported outside of a portlet; always fails.</summary>
		/// <param name="arrSettings">A list of Community Gadget settings.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// Always, since community gadget settings cannot be set here.
		/// </exception>
		public virtual void AssignCommunityGadgetSettings(System.Object[][] arrSettings)
		{
			try
			{
				// The method always throws. The surrounding catch then logs a warning and rethrows
				// it as an XPException, so the failure reaches callers in the same form as server
				// errors.
				throw ThrowException("WebServiceGadgetInfo.AssignCommunityGadgetSettings: cannot set CommunityGadget settings outside of a portlet.", unchecked((int) 0x80004001));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AssignCommunityGadgetSettings", "arrSettings", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Not supported outside of a portlet; always fails.</summary>
		/// <param name="arrSettings">A list of community gadget settings.</param>
		/// <param name="bDeleteOldPrefs">Should previous prefs be deleted before adding these new ones?</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// Always, since community gadget settings cannot be set here.
		/// </exception>
		public virtual void AssignCommunityGadgetSettingsEx(System.Object[][] arrSettings, bool bDeleteOldPrefs)
		{
			try
			{
				throw ThrowException("WebServiceGadgetInfo.AssignCommunityGadgetSettingsEx: cannot set CommunityGadget settings outside of a portlet.", unchecked((int) 0x80004001));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AssignCommunityGadgetSettingsEx", "arrSettings", "[NOT TRACED]", "bDeleteOldPrefs", bDeleteOldPrefs);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Not supported outside of a portlet; always fails.</summary>
		/// <param name="arrSettings">A list of gadget settings.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// Always, since gadget settings cannot be set here.
		/// </exception>
		public virtual void AssignGadgetSettings(System.Object[][] arrSettings)
		{
			try
			{
				throw ThrowException("WebServiceGadgetInfo.AssignGadgetSettings: cannot set Gadget settings outside of a portlet.", unchecked((int) 0x80004001));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AssignGadgetSettings", "arrSettings", "[NOT TRACED]");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Not supported outside of a portlet; always fails.</summary>
		/// <param name="arrSettings">A list of gadget settings.</param>
		/// <param name="bDeleteOldPrefs">Should previous prefs be deleted before adding these new ones?</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// Always, since gadget settings cannot be set here.
		/// </exception>
		public virtual void AssignGadgetSettingsEx(System.Object[][] arrSettings, bool bDeleteOldPrefs)
		{
			try
			{
				throw ThrowException("WebServiceGadgetInfo.AssignGadgetSettingsEx: cannot set Gadget settings outside of a portlet.", unchecked((int) 0x80004001));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AssignGadgetSettingsEx", "arrSettings", "[NOT TRACED]", "bDeleteOldPrefs", bDeleteOldPrefs);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the class ID of the gadget being represented.</summary>
		public virtual int GetClassID()
		{
			try
			{
				// The try/catch on these plain getters matches the rest of the class. A field read
				// does not throw, so these return the stored value directly.
				return m_nClassID;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetClassID");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual int GetCommunityID()
		{
			try
			{
				// A nonzero ID is returned only when the page container is a community. Any other
				// container class gives 0.
				if (CLASSID_COMMUNITY == m_nPageContainerClassID)
				{
					return m_nPageContainerObjectID;
				}
				return 0;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetCommunityID");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the class ID of the page container being represented.</summary>
		public virtual int GetPageContainerClassID()
		{
			try
			{
				return m_nPageContainerClassID;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetPageContainerClassID");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual int GetPageContainerObjectID()
		{
			try
			{
				return m_nPageContainerObjectID;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetPageContainerObjectID");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the ID of the gadget being represented.</summary>
		public virtual int GetObjectID()
		{
			try
			{
				return m_nObjectID;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetObjectID");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the page id of the gadget being represented.</summary>
		public virtual int GetPageID()
		{
			try
			{
				return m_nPageID;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetPageID");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>
		/// An object argument may be null, a string, a string array or an object array. Null
		/// returns all admin settings.
		/// </summary>
		public virtual System.Object[][] LookupAdminGadgetSettings(System.Object objSetting)
		{
			try
			{
				return LookupPrefs(objSetting);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupAdminGadgetSettings", "objSetting", objSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.Object[][] LookupAdminGadgetSettings(System.String strSetting)
		{
			try
			{
				return LookupPrefs(strSetting);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupAdminGadgetSettings", "strSetting", strSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.Object[][] LookupAdminGadgetSettings(System.String[] arrSettings)
		{
			try
			{
				return LookupPrefs(arrSettings);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupAdminGadgetSettings", "arrSettings", arrSettings);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>
		/// This is the shared worker behind all three LookupAdminGadgetSettings overloads. It
		/// accepts a single name, a string array, an object array or null, and reads only from the
		/// admin settings bag captured at construction.
		/// </summary>
		private System.String[][] LookupPrefs(System.Object vsaSettings)
		{
			// A null argument means "return every admin setting". Any non-null argument, including
			// an empty array, switches to an explicit lookup of only the named keys.
			bool returnAll = true;
			XPArrayList settings = new XPArrayList();
			if (vsaSettings != null)
			{
				if (vsaSettings is System.String)
				{
					settings.Add(vsaSettings);
				}
				else if (vsaSettings is System.String[])
				{
					System.String[] objArray = (System.String[]) vsaSettings;
					for (int i = 0; i < objArray.Length; i++)
						settings.Add(objArray[i]);
				}
				else if (vsaSettings is System.Object[])
				{
					System.Object[] objArray = (System.Object[]) vsaSettings;
					for (int i = 0; i < objArray.Length; i++)
						settings.Add(XPConvert.ToString(objArray[i]));
				}
				else
				{
					// Any other argument type is rejected before any lookup runs, so a partial
					// result is never returned for bad input.
					ThrowException("Invalid requested settings data. " + vsaSettings.GetType(), unchecked((int) 0x80070057));
				}
				// An empty string array or empty object array gets here too. It produces a 2 x 0
				// result rather than the full list.
				returnAll = false;
			}
			System.String[][] retVal = null;
			// When all settings are requested and the admin bag is null or has no entries, retVal
			// stays null. Callers get null here rather than an empty 2 x 0 array.
			if (returnAll)
			{
				if (m_pAdminSettings != null && m_pAdminSettings.GetCount() > 0)
				{
					// The array is sized from GetCount, and the enumerator is expected to yield
					// exactly that many keys.
					System.Object[] settingArray = new System.Object[m_pAdminSettings.GetCount()];
					int i = 0;
					IXPEnumerator iter = m_pAdminSettings.GetEnumerator();
					while (iter.MoveNext())
					{
						System.Object oKey = iter.GetCurrent();
						settingArray[i++] = oKey;
					}
					// The keys are sorted so that an "all settings" result comes back in a stable
					// order that does not depend on the property bag's enumeration order. Row 0
					// and row 1 are filled in the same loop, so index i in each row always refers
					// to the same setting.
					XPArray.Sort(settingArray);
					// The result is two parallel rows: row 0 holds the setting names and row 1
					// holds their values. For example, admin keys {"b","a"} give [["a","b"],[value
					// of a, value of b]].
					retVal = new System.String[2][];
					for (i = 0; i < 2; i++)
						retVal[i] = new System.String[settingArray.Length];
					for (i = 0; i < settingArray.Length; i++)
					{
						System.String sKey = XPConvert.ToString(settingArray[i]);
						retVal[0][i] = sKey;
						// Values are passed through CharsetConverter.WSTR2PercentU before they are
						// returned, so callers receive the encoded form and must decode it
						// themselves. The keys in row 0 are returned as they are, not encoded.
						System.String sValue = CharsetConverter.WSTR2PercentU(XPConvert.ToString(m_pAdminSettings.ReadAsObject(sKey)));
						retVal[1][i] = sValue;
					}
				}
			}
			else
			{
				retVal = new System.String[2][];
				for (int i = 0; i < 2; i++)
					retVal[i] = new System.String[settings.GetSize()];
				for (int i = 0; i < settings.GetSize(); i++)
				{
					// In the explicit path, names are returned in the order the caller gave them,
					// with no sorting. Duplicate names produce duplicate entries.
					System.String sKey = XPConvert.ToString(settings.GetElement(i));
					retVal[0][i] = sKey;
					System.String sValue = CharsetConverter.WSTR2PercentU(XPConvert.ToString(m_pAdminSettings.ReadAsObject(sKey)));
					retVal[1][i] = sValue;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Community gadget settings are not available here. Every overload returns null and never
		/// throws.
		/// </summary>
		public virtual System.Object[][] LookupCommunityGadgetSettings(System.Object objSetting)
		{
			try
			{
				return null;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupCommunityGadgetSettings", "objSetting", objSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.Object[][] LookupCommunityGadgetSettings(System.String strSetting)
		{
			try
			{
				return null;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupCommunityGadgetSettings", "strSetting", strSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.Object[][] LookupCommunityGadgetSettings(System.String[] arrSettings)
		{
			try
			{
				return null;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupCommunityGadgetSettings", "arrSettings", arrSettings);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the specified community settings.</summary>
		/// <param name="objSetting">
		/// the value(s) of the Community Setting(s).
		/// A '*' will return all.
		/// IF input value is a single string, all the settings starting with that string is returned
		/// IF input value is an array, each string in it is matched exactly.
		/// </param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual System.Object[][] LookupCommunitySettings(System.Object objSetting)
		{
			try
			{
				CheckIsContainedByCommunity();
				// The object form is turned into a string array first, then handled by the array
				// overload. The community check therefore runs twice on this path.
				return LookupCommunitySettings(PrefsCache.GetStringArrayFromObject(objSetting));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupCommunitySettings", "objSetting", objSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the specified community settings.</summary>
		/// <param name="strSetting">the value(s) of the Community Setting(s).
		/// A '*' will return all.
		/// IF input value is a single string, all the settings starting with that string is returned
		/// IF input value is an array, each string in it is matched exactly.
		/// </param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or
		/// in the underlying web communications.
		/// </exception>
		public virtual System.Object[][] LookupCommunitySettings(System.String strSetting)
		{
			try
			{
				CheckIsContainedByCommunity();
				return LookupCommunitySettings(PrefsCache.GetStringArrayFromObject(strSetting));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupCommunitySettings", "strSetting", strSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the specified community settings.</summary>
		/// <param name="arrSettings">the value(s) of the Community Setting(s).
		/// A '*' will return all.
		/// IF input value is a single string, all the settings starting with that string is returned
		/// IF input value is an array, each string in it is matched exactly.
		/// </param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual System.Object[][] LookupCommunitySettings(System.String[] arrSettings)
		{
			try
			{
				// The community lookup is not wrapped in the synchronize lock, unlike the personal
				// lookup below.
				CheckIsContainedByCommunity();
				// Community preferences come from the shared PrefsCache entry for this container.
				// The requested names are then filtered by GetSelectedPrefsFromArray.
				PrefsCache.PrefsCacheObj cachedObj = PrefsCache.INSTANCE.FindCommPrefs(m_nPageContainerObjectID, m_InternalSession);
				return PrefsCache.GetSelectedPrefsFromArray(cachedObj.arrPrefs, arrSettings);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupCommunitySettings", "arrSettings", arrSettings);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>
		/// Gadget settings are not available here. Every overload returns null rather than an empty
		/// result, so callers must check for null.
		/// </summary>
		public virtual System.Object[][] LookupGadgetSettings(System.Object objSetting)
		{
			try
			{
				return null;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupGadgetSettings", "objSetting", objSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.Object[][] LookupGadgetSettings(System.String strSetting)
		{
			try
			{
				return null;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupGadgetSettings", "strSetting", strSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.Object[][] LookupGadgetSettings(System.String[] arrSettings)
		{
			try
			{
				return null;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupGadgetSettings", "arrSettings", arrSettings);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the specified personal settings.</summary>
		/// <remarks>Returns the specified personal settings.
		/// Uses a lot of memory. Should not be used with '*'. Try to request for specific settings.
		/// '*': will return all settings.
		/// '.e.g' param1: "abc*" : will return all prefs starting with "abc".
		/// '.e.g' param2: ["abcef*","abc?d"] --> will return prefs starting with "abcef" and of pattern abc?d where ? is a single char wildcard</remarks>
		/// <param name="objSetting">the value(s) of the Personal Setting(s).</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or
		/// in the underlying web communications.
		/// </exception>
		public virtual System.Object[][] LookupPersonalSettings(System.Object objSetting)
		{
			try
			{
				// The argument is normalised to a string array, and all filtering and wildcard
				// matching happen in the array overload.
				return LookupPersonalSettings(PrefsCache.GetStringArrayFromObject(objSetting));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupPersonalSettings", "objSetting", objSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the specified personal settings, named by a string.</summary>
		/// <param name="strSetting">the value of the Personal Setting. A '*' will return all.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual System.Object[][] LookupPersonalSettings(System.String strSetting)
		{
			try
			{
				return LookupPersonalSettings(PrefsCache.GetStringArrayFromObject(strSetting));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupPersonalSettings", "strSetting", strSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Returns the specified personal settings.</summary>
		/// <remarks>Returns the specified personal settings.
		/// Uses a lot of memory. Should not be used with '*'. Try to request for specific settings.
		/// </remarks>
		/// <param name="arrSettings">the value(s) of the Personal Setting(s).
		///                   '*': will return all settings.
		///                   '.e.g' param1: "abc*" : will return all prefs starting with "abc".
		///                   '.e.g' param2: ["abcef*","abc?d"] --> will return prefs starting with "abcef" and of pattern abc?d where ? is a single char wildcard
		/// </param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual System.Object[][] LookupPersonalSettings(System.String[] arrSettings)
		{
			try
			{
				// The lookup runs under the same lock as the personal add and remove calls, so a
				// reader never sees a half-applied change made through this object.
				lock (GetSynchronizeLock())
				{
					PrefsCache.PrefsCacheObj cachedObj = PrefsCache.INSTANCE.FindUserPrefs(m_nUserID, m_InternalSession);
					return PrefsCache.GetSelectedPrefsFromArray(cachedObj.arrPrefs, arrSettings);
				}
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupPersonalSettings", "arrSettings", arrSettings);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Not supported outside of a portlet; always fails.</summary>
		/// <param name="strCommunityGadgetSetting">the name of the Community Gadget Setting to remove.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// Always, since community gadget settings cannot be removed here.
		/// </exception>
		public virtual void RemoveCommunityGadgetSetting(System.String strCommunityGadgetSetting)
		{
			try
			{
				throw ThrowException("WebServiceGadgetInfo.RemoveCommunityGadgetSetting: cannot remove CommunityGadget settings outside of a portlet.", unchecked((int) 0x80004001));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.RemoveCommunityGadgetSetting", "strCommunityGadgetSetting", strCommunityGadgetSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Removes the specified community setting.</summary>
		/// <param name="strCommunitySetting">the name of the community Setting to remove.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void RemoveCommunitySetting(System.String strCommunitySetting)
		{
			System.String exMsg;
			try
			{
				CheckIsContainedByCommunity();
				lock (GetSynchronizeLock())
				{
					// The community setting is deleted by name for this container and goes through
					// the same lock as additions.
					PrefsCache.INSTANCE.DeleteCommPref(m_nPageContainerObjectID, strCommunitySetting, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.RemoveCommunitySetting", "strCommunitySetting", strCommunitySetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Not supported outside of a portlet; always fails.</summary>
		/// <param name="strGadgetSetting">the name of the Gadget Setting to remove.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// Always, since gadget settings cannot be removed here.
		/// </exception>
		public virtual void RemoveGadgetSetting(System.String strGadgetSetting)
		{
			try
			{
				throw ThrowException("WebServiceGadgetInfo.RemoveGadgetSetting: cannot remove Gadget settings outside of a portlet.", unchecked((int) 0x80004001));
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.RemoveGadgetSetting", "strGadgetSetting", strGadgetSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>Removes the specified personal setting.</summary>
		/// <param name="strPersonalSetting">the name of the Personal Setting to remove.</param>
		/// <exception cref="com.dalrilia.openfoundation.util.XPException">
		/// If an error occurs on the server or in the underlying web communications.
		/// </exception>
		public virtual void RemovePersonalSetting(System.String strPersonalSetting)
		{
			System.String exMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// The personal setting is deleted by name for the current user. The behaviour
					// when the name does not exist is decided by PrefsCache.
					PrefsCache.INSTANCE.DeleteUserPref(m_nUserID, strPersonalSetting, m_InternalSession, null);
				}
			}
			catch (System.Exception exc)
			{
				exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.RemovePersonalSetting", "strPersonalSetting", strPersonalSetting);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		/// <summary>
		/// This is the guard for every community-setting operation. It throws unless the page
		/// container's class ID equals CLASSID_COMMUNITY, so community calls fail for pages held by
		/// any other container.
		/// </summary>
		private void CheckIsContainedByCommunity()
		{
			if (CLASSID_COMMUNITY != m_nPageContainerClassID)
			{
				// This throw is caught by the calling method's catch block and rewrapped as an
				// XPException carrying the caller's method name.
				throw ThrowException("Not implemented for pages not in communities.", unchecked((int) 0x80004001));
			}
		}

		/// <summary>
		/// Session preferences go straight to the session info object. No lock and no community
		/// check apply, and the value is left out of the error log.
		/// </summary>
		public virtual void AddSessionPreference(System.String strSessionPreference, System.String strValue)
		{
			try
			{
				m_InternalSession.GetSessionInfo().AddSessionPreference(strSessionPreference, strValue);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.AddSessionPreference", "strSessionPreference", strSessionPreference);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual void RemoveSessionPreference(System.String strSessionPreference)
		{
			try
			{
				m_InternalSession.GetSessionInfo().RemoveSessionPreference(strSessionPreference);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.RemoveSessionPreference", "strSessionPreference", strSessionPreference);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.String[][] LookupSessionPreferences(System.String[] astrPreferenceNames)
		{
			try
			{
				// The result comes from the session info object as it is. Its shape and its
				// behaviour for unknown names are set there.
				return m_InternalSession.GetSessionInfo().LookupSessionPreferences(astrPreferenceNames);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupSessionPreferences", "astrPreferenceNames", astrPreferenceNames);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.String[][] LookupSessionPreference(System.String strSessionPreferenceName)
		{
			try
			{
				return m_InternalSession.GetSessionInfo().LookupSessionPreference(strSessionPreferenceName);
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.LookupSessionPreference", "strSessionPreferenceName", strSessionPreferenceName);
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual System.String GetLocalizedPortletName()
		{
			try
			{
				// No localized portlet name exists outside a portlet, so null is returned.
				return null;
			}
			catch (System.Exception exc)
			{
				// The logged function name differs from this method's name, so warnings from here
				// show up under GetPortletName.
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetPortletName");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}

		public virtual int GetAlignment()
		{
			try
			{
				// A fixed alignment of 0 is always returned.
				return 0;
			}
			catch (System.Exception exc)
			{
				System.String exMsg = Global.DescribeFuncForError(exc, "WebServiceGadgetInfo.GetAlignment");
				logger.Warn(exc, exMsg);
				throw XPException.GetInstance(exMsg, exc);
			}
		}
	}
}
