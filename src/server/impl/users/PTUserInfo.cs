/*
 * Holds per-user info as string name/value pairs in a hashtable, with typed setters and named
 * getters for fields such as email, phone and department. Every write goes through
 * AddUserInfoSetting, Merge or InternalAddMVPropUserInfoSetting, which update the map and then
 * rebuild a cached two-row array, names sorted and values beside them, under the shared
 * synchronize lock. Reads go through LookupUserInfoSettings, which hands back that cached array
 * for a null request or builds a fresh array for one name or a list of names. Public methods log a
 * warning on any exception and rethrow it wrapped in an XPException, so a failure in a nested call
 * is wrapped once per level.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.users
{
	public class PTUserInfo : PTBase, IPTUserInfo
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTUserInfo));
		/// <summary>
		/// Separator placed between the old and new value when InternalAddMVPropUserInfoSetting
		/// appends to an existing name.
		/// </summary>
		private const string STR_COMMA_SPACE = ", ";

		/// <summary>
		/// Cache built by GenerateArrayFromMap: row 0 holds the names in sorted order, row 1 the
		/// value at the same index. It stays null until the first setting is added.
		/// </summary>
		private object[][] m_arrUserInfoSettings;
		/// <summary>
		/// The source the cache is built from: setting name to string value; a second write to the
		/// same name replaces the earlier value.
		/// </summary>
		private XPHashtable m_mapUserInfoSettings;

		public PTUserInfo()
		{
			m_mapUserInfoSettings = new XPHashtable();
		}

		/// <summary>
		/// Stores the date as its ToString() text; a null vValue throws here and is wrapped like
		/// any other error.
		/// </summary>
		public virtual void AddUserInfoSetting(string bstrName, XPDateTime vValue)
		{
			try
			{
				AddUserInfoSetting(bstrName, vValue.ToString());

			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.AddUserInfoSetting", "bstrName", bstrName, "vValue", "[NOT TRACED]");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		/// <summary>
		/// Central write path: the map update and the cache rebuild happen under one lock, so
		/// GenerateArrayFromMap reads a map no other writer is changing. A null key is rejected by
		/// the assertion, while a null value is passed to PutElement unchanged.
		/// </summary>
		public virtual void AddUserInfoSetting(string bstrUserInfoSetting, string vValue)
		{
			string Desc;
			try
			{
				XPAssert.AssertArgumentNotNull("null setting key is not allowed", bstrUserInfoSetting);
				// We need to own the actual settings.
				lock (GetSynchronizeLock())
				{
					m_mapUserInfoSettings.PutElement(bstrUserInfoSetting, vValue);
					GenerateArrayFromMap();
				}
			}
			catch (Exception e)
			{
				Desc = Global.DescribeFuncForError(e, "PTUserInfo.AddUserInfoSetting", "bstrUserInfoSetting", bstrUserInfoSetting, "vValue", "[NOT TRACED]");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

        /// <summary>
        /// Number overloads store the text from XPConvert.ToString, so later reads return strings
        /// and callers must convert them back, as GetProfileUserID does.
        /// </summary>
        public virtual void AddUserInfoSetting(string bstrName, double vValue)
        {
            try
            {
                AddUserInfoSetting(bstrName, XPConvert.ToString(vValue));

            }
            catch (Exception e)
            {
                string Desc = Global.DescribeFuncForError(e, "PTUserInfo.AddUserInfoSetting", "bstrName", bstrName, "vValue", "[NOT TRACED]");
                logger.Warn(e, Desc);
                throw XPException.GetInstance(Desc, e);
            }
        }

        public virtual void AddUserInfoSetting(string bstrName, int vValue)
        {
            try
            {
                AddUserInfoSetting(bstrName, XPConvert.ToString(vValue));

            }
            catch (Exception e)
            {
                string Desc = Global.DescribeFuncForError(e, "PTUserInfo.AddUserInfoSetting", "bstrName", bstrName, "vValue", "[NOT TRACED]");
                logger.Warn(e, Desc);
                throw XPException.GetInstance(Desc, e);
            }
        }

        /// <summary>
        /// Rebuilds the cache from scratch: collect the keys, sort them, then fill row 0 with names
        /// and row 1 with the matching values. With keys Phone and Email the names row becomes
        /// Email, Phone and the values follow in that order. Every caller in this class holds the
        /// synchronize lock, and an empty map leaves the old cache as it was.
        /// </summary>
        private void GenerateArrayFromMap()
        {
            if (m_mapUserInfoSettings.GetSize() > 0)
            {
                object[] keys = new object[m_mapUserInfoSettings.GetSize()];
                int i = 0;
                for (IXPEnumerator enum1 = m_mapUserInfoSettings.GetKeys(); enum1.MoveNext(); i++)
                {
                    Object obj = enum1.GetCurrent();
                    keys[i] = obj;
                }
                XPArray.Sort(keys);

                m_arrUserInfoSettings = new string[2][];
                for (int j = 0; j < 2; j++)
                {
                    m_arrUserInfoSettings[j] = new string[keys.Length];
                }

                for (int k = 0; k < keys.Length; k++)
                {
                    string sName = (string)keys[k];
                    m_arrUserInfoSettings[0][k] = sName;
                    // The cast holds because every write path in this class puts a string, or the
                    // caller's null, into the map.
                    m_arrUserInfoSettings[1][k] = (string)m_mapUserInfoSettings.GetElement(sName);
                }
            }
        }

		/// <summary>
		/// Each named getter reads one fixed setting name through GetSetting and adds its own
		/// wrapping layer, so an error arrives wrapped by both GetSetting and the getter.
		/// </summary>
		public virtual string GetAccessingFromIntranet()
		{
			try
			{
				return GetSetting("AccessingFromIntranet");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetAccessingFromIntranet");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetDepartment()
		{
			try
			{
				return GetSetting("Department");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetDepartment");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetEmail()
		{
			try
			{
				return GetSetting("Email");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetEmail");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetEmployeeID()
		{
			try
			{
				return GetSetting("EmployeeID");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetEmployeeID");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetFullName()
		{
			try
			{
				return GetSetting("FullName");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetFullName");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetManager()
		{
			try
			{
				return GetSetting("Manager");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetManager");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetPhone()
		{
			try
			{
				return GetSetting("Phone");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetPhone");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual int GetProfileUserID()
		{
			try
			{
				// An absent setting yields 0; otherwise the stored text is converted with
				// XPConvert.ToInteger, so a stored "42" gives 42.
				string setting = GetSetting("_ProfileUserID");
				return (setting != null) ? XPConvert.ToInteger(setting) : 0;
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetProfileUserID");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetTitle()
		{
			try
			{
				return GetSetting("Title");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetTitle");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetZipCode()
		{
			try
			{
				return GetSetting("ZipCode");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetZipCode");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual string GetHostPageQueryString()
		{
			try
			{
				return GetSetting("HostPageQueryString");
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetHostPageQueryString");
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		/// <summary>
		/// Looks up one name and returns row 1, entry 0. A string lookup always yields one column,
		/// so the length test only matters for a null name: then the whole cache comes back and the
		/// result is the value of the first name in sorted order, or a wrapped error if nothing was
		/// ever set.
		/// </summary>
		public virtual string GetSetting(string name)
		{
			try
			{
				object[][] objs = LookupUserInfoSettings(name);
				return (objs[0].Length > 0) ? (string) objs[1][0] : null;
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.GetSetting", "name", name);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		/// <summary>
		/// Accepts null, a single string or a string array; any other type raises PT_E_INVALIDARG,
		/// which the catch below wraps again.
		/// </summary>
		public virtual Object[][] LookupUserInfoSettings(Object vsaUserInfoSettings)
		{
			try
			{
				// Quick return if this is all the settings
				if (vsaUserInfoSettings == null) {
					// If this is ever a problem, we can generate a copy of this array
					// here given that we have ownership over this data structure.
					return m_arrUserInfoSettings;
				}
			
				string[] arrayToLookup = null;
			
				if (vsaUserInfoSettings is string)
				{
					arrayToLookup = new string[1];
					arrayToLookup[0] = (string) (vsaUserInfoSettings);
				} else if (vsaUserInfoSettings is string[])
				{
					arrayToLookup = (string[]) (vsaUserInfoSettings);
					// The caller's own array is sorted, not a copy of it, so the result columns
					// follow the sorted order.
					XPArray.Sort(arrayToLookup);
				}
				else
				{
					ThrowException("Invalid requested settings data. " + vsaUserInfoSettings.GetType(), PT_RESULTCODES.PT_E_INVALIDARG);
				}
			
				// Lets go ahead and make our copy
				lock (GetSynchronizeLock())
				{
					// A new array on each call: column k holds the requested name and its current
					// map value, read under the lock so all pairs come from one state of the map.
					string[][] newArray = new string[2][];
					for (int j = 0; j < 2; j++)
					{
						newArray[j] = new string [ arrayToLookup.Length ];
					}
				
					for (int k = 0; k < arrayToLookup.Length; k++)
					{
						newArray[0][k] = arrayToLookup[k];
						newArray[1][k] = (string) m_mapUserInfoSettings.GetElement(arrayToLookup[k]);
					}
					return newArray;
				}
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.LookupUserInfoSettings", "vsaUserInfoSettings", vsaUserInfoSettings);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual Object[][] LookupUserInfoSettings(String vsaUserInfoSettings)
		{
			try
			{
				return LookupUserInfoSettings((object) vsaUserInfoSettings);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.LookupUserInfoSettings", "vsaUserInfoSettings", vsaUserInfoSettings);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual Object[][] LookupUserInfoSettings(string[] vsaUserInfoSettings)
		{
			try
			{
				return LookupUserInfoSettings((object) vsaUserInfoSettings);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.LookupUserInfoSettings", "vsaUserInfoSettings", vsaUserInfoSettings);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void Merge(IPTUserInfo pUserInfo)
		{
			string Desc;
			try
			{
				XPAssert.AssertArgumentNotNull("Invalid user info object passed in to Merge", pUserInfo);
				// The cast picks one overload for the null argument; null asks the other object
				// for its whole cache, which can be null when it holds no settings.
				Object[][] tBaseSettings = pUserInfo.LookupUserInfoSettings((string[]) null);
				if (tBaseSettings == null || tBaseSettings[0].Length < 1)
					return;

				lock (GetSynchronizeLock())
				{
					// Incoming pairs overwrite local values with the same name, and names found
					// only in this object are kept. The cache is rebuilt once after the loop
					// rather than per entry.
					for (int i = 0; i < tBaseSettings[0].Length; i++)
					{
						m_mapUserInfoSettings.PutElement((string) tBaseSettings[0][i],
							(string) tBaseSettings[1][i]);
					}
					GenerateArrayFromMap();
				}
			}
			catch (Exception e)
			{
				Desc = Global.DescribeFuncForError(e, "PTUserInfo.Merge", "pUserInfo", pUserInfo);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}


		/// <summary>
		/// Each setter writes under the fixed name its getter reads, so SetEmail and GetEmail both
		/// use "Email".
		/// </summary>
		public virtual void SetAccessingFromIntranet(string Value)
		{
			try
			{
				AddUserInfoSetting("AccessingFromIntranet", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetAccessingFromIntranet", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetDepartment(string Value)
		{
			try {
				AddUserInfoSetting("Department", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetDepartment", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetEmail(string Value)
		{
			try {
				AddUserInfoSetting("Email", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetEmail", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetEmployeeID(string Value)
		{
			try
			{
				AddUserInfoSetting("EmployeeID", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetEmployeeID", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetFullName(string Value)
		{
			try
			{
				AddUserInfoSetting("FullName", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetFullName", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetManager(string Value)
		{
			try
			{
				AddUserInfoSetting("Manager", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetManager", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetPhone(string Value)
		{
			try
			{
				AddUserInfoSetting("Phone", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetPhone", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		/// <summary>
		/// Goes through the int overload, so the ID is kept as text under the underscore-prefixed
		/// name that GetProfileUserID reads.
		/// </summary>
		public virtual void SetProfileUserID(int Value)
		{
			try
			{
				AddUserInfoSetting("_ProfileUserID", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetProfileUserID", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetTitle(string Value)
		{
			try
			{
				AddUserInfoSetting("Title", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetTitle", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetZipCode(string Value)
		{
			try
			{
				AddUserInfoSetting("ZipCode", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetZipCode", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		public virtual void SetHostPageQueryString(string Value)
		{
			try
			{
				AddUserInfoSetting("HostPageQueryString", Value);
			}
			catch (Exception e)
			{
				string Desc = Global.DescribeFuncForError(e, "PTUserInfo.SetHostPageQueryString", "Value", Value);
				logger.Warn(e, Desc);
				throw XPException.GetInstance(Desc, e);
			}
		}

		/// <summary>
		/// Copies by merging this object's cache into an empty instance; the new object gets its
		/// own map, and the values it shares are strings, which cannot be changed in place.
		/// </summary>
		public virtual PTUserInfo InternalCloneUserInfo()
		{
			PTUserInfo newUserInfo = new PTUserInfo();
			newUserInfo.Merge(this);
			return newUserInfo;
		}

        /// <summary>
        /// Appends instead of replacing: with "Sales" stored, adding "Support" leaves "Sales,
        /// Support". A null sValue on an existing name adds just the separator, since C# string
        /// concatenation treats null as empty. Unlike the public methods it has no catch, so errors
        /// reach the caller unwrapped.
        /// </summary>
        public virtual void InternalAddMVPropUserInfoSetting(string sName, string sValue)
        {
            XPAssert.AssertArgumentNotNull("null setting key is not allowed", sName);

            // We need to own the actual settings.
            lock (GetSynchronizeLock())
            {
                if(m_mapUserInfoSettings.ContainsKey(sName))
                {
                    string sExistingValue = (string) m_mapUserInfoSettings.GetElement(sName);
                    m_mapUserInfoSettings.PutElement(sName, sExistingValue + STR_COMMA_SPACE + sValue);
                }
                else
                {
                    m_mapUserInfoSettings.PutElement(sName, sValue);
                }

                GenerateArrayFromMap();
            }
        }
	}
}
