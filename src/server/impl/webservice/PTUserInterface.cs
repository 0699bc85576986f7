using System;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.server.impl.webservice
{
	/// <summary>
	/// An IPTUserInterface is used to specify a type of User Interface through which the server
	/// can communicate. IPTUserInterfaces are persisted and are managed by an IPTUserInterfaceManager.
	/// </summary>
	public class PTUserInterface : PTBaseObject, IPTUserInterface
	{
		//logger for this class
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(PTUserInterface));
		/// <summary>
		/// These fields start as "" and an empty array, but the setters store whatever they are
		/// given, including null.
		/// </summary>
		string	m_strUniqueID;
		string	m_strURL;
		string	m_strDTDURL;
		object[]	m_arMIMETypes;

		//construct an object of this class
		public PTUserInterface(IInternalManagedObjectServerContext sc, InternalSession internalSession)
			: base(sc, internalSession)
		{
			m_strUniqueID = "";
			m_strURL = "";
			m_strDTDURL = "";
			// An empty array rather than null lets Export read the Length of a new, never-set
			// object without failing.
			m_arMIMETypes  = new object[]{};

			// This default name is stored on every new instance and is kept until the caller
			// renames it.
			SetName("New User Interface");
		}

		/// <summary>
		/// Serializes this object to (or from) a property bag.
		/// </summary>
		/// <param name="spBag">The IXPPropertyBag to save the object to (or load it from).</param>
		/// <param name="bStoring">Controls whether we are storing into the database (TRUE) or loading                             from the database (FALSE).</param>
		public override void Serialize( IXPPropertyBag spBag,  bool bStoring)
		{
			try
			{
				// The base class serializes its own properties first, for both storing and
				// loading, so these keys are added beside the base ones.
				base.Serialize(spBag, bStoring);

				if (bStoring)
				{
					PTBasePersist.PXSTRING_SAVE(spBag,"UNIQUEID",m_strUniqueID);
					PTBasePersist.PXSTRING_SAVE(spBag,"URL",m_strURL);
					PTBasePersist.PXSTRING_SAVE(spBag,"DTDURL",m_strDTDURL);
					PTBasePersist.PXARRAY1D_SAVE(spBag,"MIMETYPES",m_arMIMETypes);

				}
				else
				{
					// The current field value is passed as the default, so a bag missing a key
					// leaves that field as it was.
					m_strUniqueID = PTBasePersist.PXSTRING_LOAD(spBag,"UNIQUEID",m_strUniqueID);
					m_strURL = PTBasePersist.PXSTRING_LOAD(spBag,"URL",m_strURL);
					m_strDTDURL = PTBasePersist.PXSTRING_LOAD(spBag,"DTDURL",m_strDTDURL);
					m_arMIMETypes = PTBasePersist.PXARRAY1D_LOAD(spBag,"MIMETYPES",m_arMIMETypes);
				}
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.Serialize",
					"spBag", spBag,
					"bStoring", bStoring
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//Exports this object to an XML format system comprehensible to the GS migration process.
		public override IPTMigrationElement Export( IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				// The lock keeps the exported fields consistent with each other while other
				// threads run the setters.
				lock(this.GetSynchronizeLock())
				{
					IPTMigrationElement pME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					// true here makes BeginComplexElement create the child element. Import passes
					// false to read an existing one.
					bool bNewChildConstant = true;
					// The basic properties are written before the PTUSERINTERFACE element is
					// opened. Import reads them in the same order.
					this.ExportBasic(pME,pMigrationConfigBag);
					pME.BeginComplexElement("PTUSERINTERFACE",bNewChildConstant);
					MigrationHelpers.PXSTRING_SAVE(pME,"UNIQUEID",this.m_strUniqueID);
					MigrationHelpers.PXSTRING_SAVE(pME,"URL",this.m_strURL);
					MigrationHelpers.PXSTRING_SAVE(pME,"DTDURL",this.m_strDTDURL);
					// The MIMETYPES element is written only when there are types, so an empty list
					// leaves it out. A null array is treated as an empty list.
					if(null != m_arMIMETypes && 0 != m_arMIMETypes.Length)
					{
						string[] arrstrColumns = new string[]{"NAME"};
						MigrationHelpers.PXARRAY1D_SAVE(pME,"MIMETYPES","TYPE",arrstrColumns,this.m_arMIMETypes);
					}
					pME.EndComplexElement("PTUSERINTERFACE");
					return pME;
				}
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.Export",
					"pMigrationConfigBag", pMigrationConfigBag
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//Imports a PTMigration element and populates this object accordingly. The element must be of the type generated by this.Export().
		//This method throws an exception on failure.
		public override void Import(IPTMigrationElement pMigrationElement,IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					IPTMigrationElement pME = pMigrationElement;
					bool bNewChildConstant = false;
					// The reads must mirror the order and element names used in Export, or the
					// fields will not line up.
					this.ImportBasic(pME,pMigrationConfigBag);
					pME.BeginComplexElement("PTUSERINTERFACE",bNewChildConstant);
					this.m_strUniqueID = MigrationHelpers.PXSTRING_LOAD(pME,"UNIQUEID",this.m_strUniqueID);
					this.m_strURL = MigrationHelpers.PXSTRING_LOAD(pME,"URL",this.m_strURL);
					this.m_strDTDURL = MigrationHelpers.PXSTRING_LOAD(pME,"DTDURL",this.m_strDTDURL);
					string[] arrstrColumns = new string[]{"NAME"};
					// No current value is passed here, unlike the string fields, so the imported
					// element alone sets the MIME types.
					this.m_arMIMETypes = MigrationHelpers.PXARRAY1D_LOAD(pME,"MIMETYPES","TYPE",arrstrColumns);
					pME.EndComplexElement("PTUSERINTERFACE");
				}
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.Import",
					"pMigrationElement", pMigrationElement,
					"pMigrationConfigBag", pMigrationConfigBag
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Gets the unique ID that is associated with the User Interface.
		/// The server uses this value to determine which kind of client messages
		/// to enable or disable.
		/// </summary>
		/// <returns>The unique ID.</returns>
		public virtual string GetUniqueID()
		{
			try
			{
				return m_strUniqueID;
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.GetUniqueID"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//set unique ID
		public virtual void SetUniqueID(string uniqueID)
		{
			try
			{
				m_strUniqueID = uniqueID;
				// Every setter marks the object dirty so that a later store writes the change.
				SetDirty(true);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.SetUniqueID",
					"uniqueID", uniqueID
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Gets the URL to the HTML, dll, RPC interface which acts
		/// on behalf of this user interface.
		/// </summary>
		/// <returns>The URL that represents this user interface.</returns>
		public virtual string GetURL()
		{
			try
			{
				return m_strURL;
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.GetURL"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//set URL
		public virtual void SetURL(string URL)
		{
			try
			{
				m_strURL = URL;
				SetDirty(true);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.SetURL",
					"URL", URL
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Gets the list of MIME types supported by this user interface.
		/// The MIME types are used for certain client messages.
		/// </summary>
		/// <returns>The array of MIME types supported by this user interface.</returns>
		public virtual object[] GetMIMETypes()
		{
			try
			{
				 // The array is copied so that a caller changing the result cannot change this
				 // object's stored types.
				 if (null == m_arMIMETypes)
				 {
					 return new object[]{};
				 }
				 object[] aResult = new object[m_arMIMETypes.Length];
				XPArray.Copy(m_arMIMETypes, 0,aResult , 0, m_arMIMETypes.Length);

				return (object[])aResult;
			
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.GetMIMETypes"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Sets the list of MIME types supported by this user interface.
		/// The MIME types are used for certain client messages.
		/// </summary>
		/// <param name="arMIMETypes">The array of MIME types supported by this user interface.</param>
		public virtual void SetMIMETypes(string[] arMIMETypes)
		{
			try
			{
				// The caller's array is stored by reference with no copy, so changing it later
				// also changes this object.
				m_arMIMETypes = arMIMETypes;
				SetDirty(true);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.SetMIMETypes",
					"arMIMETypes", arMIMETypes
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Sets the list of MIME types supported by this user interface.
		/// The MIME types are used for certain client messages.
		/// </summary>
		/// <param name="arMIMETypes">The array of MIME types supported by this user interface.</param>
		public virtual void SetMIMETypes(object[] arMIMETypes)
		{
			try
			{
				m_arMIMETypes = arMIMETypes;
				SetDirty(true);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.SetMIMETypes",
					"arMIMETypes", arMIMETypes
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Gets the URL to the XML DTD that defines the protocol (used for many client messages)
		/// between the server and such a client. The DTD is returned from a PTURLCallbackEvent
		/// with the URL supplied in this method.
		/// </summary>
		/// <returns>The URL to the XML DTD supported by this user interface.</returns>
		public virtual string GetDTDURL()
		{
			try
			{
				return m_strDTDURL;
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.GetDTDURL"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Sets the URL to the XML DTD that defines the protocol (used for many client messages)
		/// between the server and such a client. The DTD is returned from a PTURLCallbackEvent
		/// with the URL supplied in this method.
		/// </summary>
		/// <param name="DTDURL">The URL to the XML DTD supported by this user interface.</param>
		public virtual void SetDTDURL(string DTDURL)
		{
			try
			{
				m_strDTDURL = DTDURL;
				SetDirty(true);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.SetDTDURL",
					"DTDURL", DTDURL
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//get class ID constant
		public override System.Int32 GetClassID()
		{
			try
			{
				// This number must match the class ID in PTUserInterfaceManager's schema and the
				// manager lookup in PTUserInterfaceCache.
				return 53;
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterface.GetClassID"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}
	}
}
