using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.users
{
	/// <summary>This class is used to do webapp level scripted authentication against back-end services</summary>
	/// <seealso cref="PTServerObjectInitConstants"></seealso>
	public class LockBox:PTBase
	{
		/// <summary>
		/// Stored as UUIDs because GetSetting looks up profile settings by UUID, not by object id.
		/// </summary>
		private string m_strUserNamePropertyUUID;
		private string m_strPasswordPropertyUUID;

		/// <summary>Initializes a new instance of the LockBox class</summary>
		/// <param name="nLockBoxID">The ID of the Profile Section containing the username and password property</param>
		/// <param name="ptSession">Used to get at the username and password properties</param>
		/// <see cref="IPTSession.OpenGlobalObject">OpenGlobalObject</see>
		/// <see cref="IPTObjectManager.Open(int, bool)">IPTObjectManager.open</see>
		public LockBox(int nLockBoxID, IPTSession ptSession)
		{
			IPTProfileSection ptLockBox = (IPTProfileSection)ptSession.GetProfileSections().Open(nLockBoxID, false);
			Object[] rgProperties = ptLockBox.GetChildProperties();
			int nNumProperties = rgProperties.Length;
			// Any other count throws here. Property order is relied on below, so the first
			// property is taken as the user name and the second as the password.
			if (2 != nNumProperties)
			{
				ThrowException("Error in LockBox constructor, expected 2 properties but found " + nNumProperties + 
					" in Profile Section ID " + nLockBoxID, -2147467259);
			}
			// Global object 56 is cast to the migration manager, which maps object ids to the
			// UUIDs used as setting keys.
			IPTMigrationManager migration = (IPTMigrationManager)ptSession.OpenGlobalObject(56, false);
			// Properties come back as untyped objects. Each is converted to an int id before being
			// mapped to a UUID.
			m_strUserNamePropertyUUID = migration.ObjectIDToUUID(36, XPConvert.ToInteger(rgProperties[0]));
			m_strPasswordPropertyUUID = migration.ObjectIDToUUID(36, XPConvert.ToInteger(rgProperties[1]));
		}

		/// <summary>Get the password out of the property</summary>
		/// <param name="ptUserInfo">for getting at the user profile</param>
		/// <returns>The user's password in clear text</returns>
		public virtual string GetPassword(IPTUserInfo ptUserInfo)
		{
			// The value comes back exactly as stored in the profile setting for the password
			// property. No decoding happens here.
			return ptUserInfo.GetSetting(m_strPasswordPropertyUUID);
		}

		/// <summary>Get the username out of the property</summary>
		/// <param name="ptUserInfo">used to get at the user profile</param>
		/// <returns>The user's username in clear text</returns>
		public virtual string GetUserName(IPTUserInfo ptUserInfo)
		{
			return ptUserInfo.GetSetting(m_strUserNamePropertyUUID);
		}
	}
}
