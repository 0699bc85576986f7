namespace com.dalrilia.server.impl.users.providers
{
	using System;
	using IOKDBRow = com.dalrilia.openkernel.db.IOKDBRow;
	using PTException = com.dalrilia.server.marshalers.PTException;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using Global = com.dalrilia.server.impl.core.Global;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;

	/// <summary>
	/// 
	/// 			Provider for Security checks against the local framework database.
	/// 			This provider was designed to deal with legacy code.  New services are
	/// 			recommended to follow a delegation model like this.
	/// </summary>
	public class IntrinsicAuthProvider : PTBase, IAuthProvider
	{
		/// <summary>
		/// Returns true if the user has been successfully authenticated.
		/// 
		/// </summary>
		/// <param name="userRow">The user row object from the database
		/// representing all info about this user
		/// </param>
		/// <param name="sPassword">The password the user presented to this
		/// provider.
		/// </param>
		/// <param name="oSecurityToken">A security token; not used by this provider.
		/// </param>
		/// <param name="ptUserInfo">User info; not used by this provider.
		/// </param>
		/// <param name="session">The session object; not used by this provider.
		/// </param>
		/// <returns>
		/// 'true' if the user has been successfully authenticated,
		/// or 'false' if the user has not been successfully
		/// authenticated.
		/// </returns>
		virtual public bool Authenticate(IOKDBRow userRow, System.String sPassword, System.Object oSecurityToken, IPTUserInfo ptUserInfo, InternalSession session)
		{
			// In this standard DB provider, there is not explicit username; the
			// objectId is used to as the username.  The loginname/challenge
			// properties can also work as an implicit username, however.
			
			int nUserID = userRow.GetInt("ObjectID");
			// Only the folder ID is checked here. Any row with FOLDERID 3 is accepted without
			// comparing passwords, and nUserID is used only for this log line.
			int nFolderID = userRow.GetInt("FOLDERID");
			
			// let the public guest user through
			if (3 == nFolderID)
			{
				logger.Info("Bypassing password check for guest user id {0}", (long) nUserID);
				return true;
			}
			
			// get the encrypted password
			System.String encryptedPasswordInDBTable = userRow.GetString("Password");
			System.String loginName = userRow.GetString("LoginName");
			// The login name is an input to decryption, so the stored password is tied to the
			// row's LoginName.
			System.String finalDBPassword = PTUser.DecryptPassword(encryptedPasswordInDBTable, loginName);
			
			// check with unencrypted password from db
			if (!finalDBPassword.Equals(sPassword))
			{
				//The user isn't authenticated
				return false;
			}
			
			// If we got this far, then the database authenticated the user successfully:
			return true;
		}
		
		/// <summary>
		/// nUserID is not passed on. PTUser.ChangePassword works from the session and the old and
		/// new passwords only.
		/// </summary>
		virtual public void  ChangePassword(int nUserID, System.String sOldPassword, System.String sNewPassword, InternalSession session)
		{
			PTUser.ChangePassword(session, sOldPassword, sNewPassword);
		}
		
		/// <summary>
		/// Returns true because ChangePassword always delegates to PTUser.
		/// </summary>
		virtual public bool SupportsChangePassword()
		{
			return true;
		}
		
		/// <summary>
		/// This provider keeps no configuration, so the property bag and web service are ignored.
		/// </summary>
		public virtual void  Initialize(IXPPropertyBag pbagConfigurationInfo, IPTWebService webService)
		{
		}

		private static readonly OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.AuthProvider, typeof(IntrinsicAuthProvider));
	}
}
