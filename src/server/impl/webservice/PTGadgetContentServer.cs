using System;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.webservice
{
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using XPAssert = com.dalrilia.openfoundation.util.XPAssert;
	using XPEvalException = com.dalrilia.openfoundation.util.XPEvalException;
	using XPIOException = com.dalrilia.openfoundation.util.XPIOException;
	using XPNumberFormatException = com.dalrilia.openfoundation.util.XPNumberFormatException;
	using XPRuntimeException = com.dalrilia.openfoundation.util.XPRuntimeException;
	using XPXMLLexException = com.dalrilia.openfoundation.util.XPXMLLexException;
	using XPXMLParseException = com.dalrilia.openfoundation.util.XPXMLParseException;
	using XPXMLSchemaComplianceException = com.dalrilia.openfoundation.util.XPXMLSchemaComplianceException;
	using XPXMLSchemaDefException = com.dalrilia.openfoundation.util.XPXMLSchemaDefException;
	using XPCrypto = com.dalrilia.openfoundation.security.XPCrypto;
	using XPCryptoType = com.dalrilia.openfoundation.security.XPCryptoType;
	using IOKDBTransaction = com.dalrilia.openkernel.db.IOKDBTransaction;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using IPTMigrationElement = com.dalrilia.server.IPTMigrationElement;
	
	/// <summary> Remote server used by web services. Holds the URL, the login, the encrypted
	/// password, the public key and the basic authentication setting of the remote server.
	/// 
	/// </summary>
	public class PTGadgetContentServer:PTBaseObject, IPTGadgetContentServer
	{
		//******************************** Private Member Variables **********************************
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.WebService, typeof(PTGadgetContentServer));
		/// <summary>
		/// Fields written to and read from the bag, and to and from migration elements, under the
		/// keys URL, LOGIN, PROVIDERCLSID, PASSWORD, PUBLICKEY, CONTENTSRV and
		/// SENDUSERBASICAUTHENTICATION.
		/// </summary>
		private System.String m_cstrURL;
		/// <summary>
		/// Clear-text password cache. Null means "not decrypted yet"; DecryptPassword fills it from
		/// m_cstrEncryptedPassword on first use.
		/// </summary>
		private System.String m_cstrPassword;
		/// <summary>
		/// Only this encrypted form is persisted and exported. It is encrypted with the login as
		/// the key, so it must be re-encrypted whenever the login changes.
		/// </summary>
		private System.String m_cstrEncryptedPassword;
		private System.String m_cstrLogin;
		private System.String m_cstrProviderCLSID;
		/// <summary>
		/// Bag and migration key shared by Serialize, Export and Import; changing it stops stored
		/// public keys from loading.
		/// </summary>
		private static System.String STR_PUBLICKEY = "PUBLICKEY";
		private System.String m_cstrPublicKey;
		/// <summary>
		/// Stored as an int under CONTENTSRV; no shown setter changes it from 0.
		/// </summary>
		private int m_lIsThisContentServer;
		/// <summary>
		/// Persisted as the int 1 or 0, and read back as true for any nonzero value.
		/// </summary>
		private bool m_bSendUserBasicAuthentication;
		
		
		//*********************************** Public Interface ***************************************
		
		/// <summary> Standard constructor for PTGadgetContentServer.
		/// 
		/// </summary>
		/// <param name="sc">a com.dalrilia.server.impl.core.IPTInternalManagedObjectServerContext. Serer context object
		/// </param>
		/// <param name="internalSession">a com.dalrilia.server.impl.core.InternalSession. Valid IceSession
		/// </param>
		public PTGadgetContentServer(IInternalManagedObjectServerContext sc, InternalSession internalSession):base(sc, internalSession)
		{
			m_cstrLogin = "";
			m_cstrPassword = "";
			m_cstrEncryptedPassword = "";
			m_cstrURL = "";
			// Default provider CLSID, used when a load finds no PROVIDERCLSID entry; the schema
			// column holding it is 38 characters wide.
			m_cstrProviderCLSID = "{61266621-F525-11D3-9BE3-0050DAC4C6FA}";
			SetName("New Remote Server");
			m_lIsThisContentServer = 0;
			m_bSendUserBasicAuthentication = false;
		}
		
		/// <summary> Saves the properties of this remote server to the bag or loads them from it.
		/// 
		/// </summary>
		/// <param name="spBag">Bag holding the properties
		/// </param>
		/// <param name="bStoring">true to save, false to load
		/// </param>
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			// Base properties are handled first in both directions, so the base class reads and
			// writes its part of the bag before this class.
			base.Serialize(spBag, bStoring);
			if (bStoring)
			{
				PTBasePersist.PXSTRING_SAVE(spBag, "URL", m_cstrURL);
				PTBasePersist.PXSTRING_SAVE(spBag, "LOGIN", m_cstrLogin);
				PTBasePersist.PXSTRING_SAVE(spBag, "PROVIDERCLSID", m_cstrProviderCLSID);
				PTBasePersist.PXSTRING_SAVE(spBag, "PASSWORD", m_cstrEncryptedPassword);
				PTBasePersist.PXSTRING_SAVE(spBag, STR_PUBLICKEY, m_cstrPublicKey);
				PTBasePersist.PXINT_SAVE(spBag, "CONTENTSRV", m_lIsThisContentServer);
				PTBasePersist.PXINT_SAVE(spBag, "SENDUSERBASICAUTHENTICATION", m_bSendUserBasicAuthentication?1:0);
			}
			else
			{
				// Each load passes the current field as its default, so a key missing from the bag
				// leaves that field unchanged.
				m_cstrURL = PTBasePersist.PXSTRING_LOAD(spBag, "URL", m_cstrURL);
				m_cstrLogin = PTBasePersist.PXSTRING_LOAD(spBag, "LOGIN", m_cstrLogin);
				m_cstrProviderCLSID = PTBasePersist.PXSTRING_LOAD(spBag, "PROVIDERCLSID", m_cstrProviderCLSID);
				// Clears the cached clear-text password before loading a new encrypted one, so the
				// next DecryptPassword call decrypts the loaded value instead of returning a stale
				// one.
				m_cstrPassword = null;
				m_cstrEncryptedPassword = PTBasePersist.PXSTRING_LOAD(spBag, "PASSWORD", m_cstrEncryptedPassword);
				m_cstrPublicKey = PTBasePersist.PXSTRING_LOAD(spBag, STR_PUBLICKEY, m_cstrPublicKey);
				m_lIsThisContentServer = PTBasePersist.PXINT_LOAD(spBag, "CONTENTSRV", m_lIsThisContentServer);
				m_bSendUserBasicAuthentication = (PTBasePersist.PXINT_LOAD(spBag, "SENDUSERBASICAUTHENTICATION", m_bSendUserBasicAuthentication?1:0) != 0);
			}
		}
		
		/// <summary> </summary>
		/// <returns> PTGadgetContentServer_CLASS_ID
		/// </returns>
		public override int GetClassID()
		{
			try
			{
				// Must match the class ID given to OMCLASS_BEGIN in the manager's schema.
				return 48;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.GetClassID");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Gets the encrypted password of the account used to connect to the remote server.
		/// 
		/// </summary>
		/// <returns> The encrypted password.
		/// </returns>
		public virtual System.String GetEncryptedPassword()
		{
			try
			{
				return m_cstrEncryptedPassword;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.GetEncryptedPassword");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Get the network login to be used in the authentication of the remote server.
		/// 
		/// </summary>
		/// <returns> The logon user name.
		/// </returns>
		public virtual System.String GetLogin()
		{
			try
			{
				return m_cstrLogin;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.GetLogin");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Returns true if basic authentication is selected for the remote web service.</summary>
		public virtual bool GetSendUserBasicAuthentication()
		{
			try
			{
				return m_bSendUserBasicAuthentication;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.GetSendUserBasicAuthentication");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Gets the URL of the web service on the remote server.</summary>
		public virtual System.String GetURL()
		{
			try
			{
				return m_cstrURL;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.GetURL");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Sets the login of the account to connect to a remote web service.</summary>
		public virtual void SetLogin(System.String bstrLogin)
		{
			// The order matters: decrypt with the old login, change the login, then encrypt with
			// the new one. Encrypting before the change would leave the stored password readable
			// only with the old login.
			System.String sPassword;
			try
			{
				CheckReadOnly();
				lock (GetSynchronizeLock())
				{
					// Throws if the stored ciphertext cannot be decrypted with the current login;
					// the catch block then logs the failure and wraps it.
					sPassword = DecryptPassword();
					m_cstrLogin = bstrLogin;
					// reencrypt the password since the login has changed
					EncryptPassword(sPassword);
					SetDirty(true);
				}
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.SetLogin", "bstrLogin", bstrLogin);
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Sets the password of the account to connect to a remote web service.
		/// 
		/// </summary>
		/// <param name="bstrPassword">Password
		/// </param>
		public virtual void SetPassword(System.String bstrPassword)
		{
			try
			{
				CheckReadOnly();
				lock (GetSynchronizeLock())
				{
					EncryptPassword(bstrPassword);
					SetDirty(true);
				}
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.SetPassword");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> This one is used to determine if basic authentication should be used 
		/// for authenticating to the remote web service
		/// 
		/// </summary>
		/// <param name="bSendUserBasicAuthentication">use basic authentication.
		/// </param>
		public virtual void SetSendUserBasicAuthentication(bool bSendUserBasicAuthentication)
		{
			try
			{
				CheckReadOnly();
				lock (GetSynchronizeLock())
				{
					m_bSendUserBasicAuthentication = bSendUserBasicAuthentication;
					SetDirty(true);
				}
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.SetSendUserBasicAuthentication", "bSendUserBasicAuthentication", bSendUserBasicAuthentication);
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Sets the url of the remote web service.
		/// 
		/// </summary>
		/// <param name="bstrURL">Remote URL.
		/// </param>
		public virtual void SetURL(System.String bstrURL)
		{
			try
			{
				CheckReadOnly();
				lock (GetSynchronizeLock())
				{
					m_cstrURL = bstrURL;
					SetDirty(true);
				}
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.SetURL", "bstrURL", bstrURL);
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary>
		/// Creates a migration element, exports this remote server into it, and returns it.
		/// </summary>
		/// <param name="pMigrationConfigBag">Configuration Bag</param>
		/// <returns>Element representing this Content Server</returns>
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			IPTMigrationElement cstRemoteServerElement;
			bool complexElement;
			try
			{
				lock (GetSynchronizeLock())
				{
					// Creates a new element for every export; ExportBasic writes the common
					// properties ahead of the PTREMOTESERVER block.
					cstRemoteServerElement = com.dalrilia.server.impl.migration.MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					complexElement = true;
					ExportBasic(cstRemoteServerElement, pMigrationConfigBag);
					//Begin PTREMOTESERVER
					cstRemoteServerElement.BeginComplexElement("PTREMOTESERVER", complexElement);				
					//property element
					com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(cstRemoteServerElement, "URL", m_cstrURL);
					com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(cstRemoteServerElement, "LOGIN", m_cstrLogin);
					com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(cstRemoteServerElement, "PROVIDERCLSID", m_cstrProviderCLSID);
					// The password is exported only in its encrypted, login-keyed form, so the
					// importing side needs the same LOGIN value to decrypt it.
					com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(cstRemoteServerElement, "PASSWORD", m_cstrEncryptedPassword);
					com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(cstRemoteServerElement, STR_PUBLICKEY, m_cstrPublicKey);
					// Exported in a different order than Serialize uses; Import reads these two
					// fields in this same order.
					com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_SAVE(cstRemoteServerElement, "SENDUSERBASICAUTHENTICATION", m_bSendUserBasicAuthentication?1:0);
					com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_SAVE(cstRemoteServerElement, "CONTENTSRV", m_lIsThisContentServer);
					cstRemoteServerElement.EndComplexElement("PTREMOTESERVER");
					// End PTREMOTESERVER
					
					return cstRemoteServerElement;
				}
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.Export", "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary>
		/// Imports a migration element and uses it to set the properties of this remote server.
		/// </summary>
		/// <param name="pMigrationElement">Element representing this Content Server</param>
		/// <param name="pMigrationConfigBag">Configuration Bag</param>
		public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
		{
			IPTMigrationElement cstRemoteServerElement;
			bool complexElement;
			try
			{
				lock (GetSynchronizeLock())
				{
					cstRemoteServerElement = pMigrationElement;
					// Import reads into the element passed in (false), whereas Export builds a new
					// complex element (true).
					complexElement = false;
					ImportBasic(cstRemoteServerElement, pMigrationConfigBag);
					//Begin PTREMOTESERVER
					cstRemoteServerElement.BeginComplexElement("PTREMOTESERVER", complexElement);
					//property element
					m_cstrURL = com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_LOAD(cstRemoteServerElement, "URL", m_cstrURL);
					m_cstrLogin = com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_LOAD(cstRemoteServerElement, "LOGIN", m_cstrLogin);
					m_cstrProviderCLSID = com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_LOAD(cstRemoteServerElement, "PROVIDERCLSID", m_cstrProviderCLSID);
					// Same rule as in Serialize: the clear-text cache is cleared so the imported
					// ciphertext is decrypted on demand.
					m_cstrPassword = null;
					m_cstrEncryptedPassword = com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_LOAD(cstRemoteServerElement, "PASSWORD", m_cstrEncryptedPassword);
					m_cstrPublicKey = com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_LOAD(cstRemoteServerElement, STR_PUBLICKEY, m_cstrPublicKey);
					m_bSendUserBasicAuthentication = (com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_LOAD(cstRemoteServerElement, "SENDUSERBASICAUTHENTICATION", m_bSendUserBasicAuthentication?1:0) != 0);
					// Import does not call SetDirty, so saving the imported values is left to the
					// caller.
					m_lIsThisContentServer = com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_LOAD(cstRemoteServerElement, "CONTENTSRV", m_lIsThisContentServer);
					cstRemoteServerElement.EndComplexElement("PTREMOTESERVER");
				}
				// end PTREMOTESERVER
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.Import", "pMigrationElement", pMigrationElement, "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Encrypts the password and stores the result in the m_cstrEncryptedPassword member while storing the
		/// cleartext password in the m_cstrPassword member variable.
		/// 
		/// </summary>
		/// <param name="sPassword">Clear text password
		/// </param>
		private void  EncryptPassword(System.String sPassword)
		{
			// The clear text is cached along with the ciphertext, so a DecryptPassword call right
			// after this needs no decryption.
			m_cstrPassword = sPassword;
			// A null or empty password is stored as an empty ciphertext, which DecryptPassword
			// later reads back as an empty password.
			if ((System.Object) sPassword == null || sPassword.Length == 0)
			{
				m_cstrEncryptedPassword = "";
			}
			else
			{
				com.dalrilia.openfoundation.security.IXPCrypto crypto = com.dalrilia.openfoundation.security.XPCrypto.GetInstance(com.dalrilia.openfoundation.security.XPCryptoType.AES_128);
				// The login serves as the key, so a different login gives different ciphertext for
				// the same password.
				m_cstrEncryptedPassword = crypto.Encrypt(sPassword, m_cstrLogin);
			}
		}
		
		/// <summary> Returns the decrypted password.
		/// 
		/// </summary>
		/// <returns> the actual password
		/// </returns>
		public virtual System.String DecryptPassword()
		{
			// Decrypts only once, on first use; later calls return the cached value until a load
			// or import clears it.
			if (null == (System.Object) m_cstrPassword)
			{
				// Throws if m_cstrEncryptedPassword is null; the constructor sets it to "", but a
				// load may replace it with whatever the bag holds.
				if (m_cstrEncryptedPassword.Length > 0)
				{
					m_cstrPassword = com.dalrilia.openfoundation.security.XPCrypto.Decrypt(m_cstrEncryptedPassword, m_cstrLogin);
				}
				else
				{
					m_cstrPassword = "";
				}
			}
			return m_cstrPassword;
		}
		
		/// <summary>
		/// Gets the public key
		/// </summary>
		/// <returns>The public key of the other side</returns>
		public virtual System.String GetPublicKey()
		{
			// Unlike the other getters, this one has no logging wrapper. It returns null if no key
			// was ever set or loaded, because the field has no default.
			return m_cstrPublicKey;
		}
		
		/// <summary>
		/// Sets the public key being used for authentication
		/// </summary>
		/// <param name="strPublicKey">The public key</param>
		public virtual void SetPublicKey(System.String strPublicKey)
		{
			try
			{
				CheckReadOnly();
				lock (GetSynchronizeLock())
				{
					m_cstrPublicKey = strPublicKey;
					SetDirty(true);
				}
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTGadgetContentServer.SetPublicKey", "strPublicKey", strPublicKey);
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
	}
}
