using System;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.db;

namespace com.dalrilia.server.impl.webservice
{
	/// <summary>
	/// An object that manages a collection of IPTUserInterfaces.  
	/// 
	/// An IPTUserInterfaceManager provides methods for obtaining an 
	/// individual IPTUserInterface or the entire list.
	/// 
	/// A user interface is an interface via which clients can communicate with the server.
	/// </summary>
	public class PTUserInterfaceManager : PTBaseObjectManager, IPTUserInterfaceManager
	{

		//logger for this class
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(PTUserInterfaceManager));

		//object model schema
		private static readonly OMUserInterfaceSchema OMSCHEMA = new OMUserInterfaceSchema();
		// Private object model schema class
		private class OMUserInterfaceSchema : OMSchema
		{
			public OMUserInterfaceSchema()
			{
				// 53 must stay equal to PTUserInterface.GetClassID, because the cache looks this
				// manager up by that number.
				OMCLASS_BEGIN(53, "PTUSERINTERFACES", "PTVUSERINTERFACES", "PTOBJECTSECURITY");
				OM_SCHEMAPROP_LONG(4,"OWNERID");
				OM_SCHEMAPROP_STRING(16,"NAME");
				OM_SCHEMAPROP_STRING(32,"DESCRIPTION");
				OM_SCHEMAPROP_DATE(64,"CREATED");
				OM_SCHEMAPROP_DATE(128,"LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768,"LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048,"FOLDERID");
				OM_SCHEMAPROP_LONG(8,"ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512,"LANG");
				// Each property number is a distinct power of two, so the numbers can be combined
				// as bit flags. UUID is also limited to 38 characters.
				OM_SCHEMAPROP_STRING(1024,"UUID",38);
				OM_SCHEMAPROP_STRING(65536,"UNIQUEID");
				OM_SCHEMAPROP_STRING(131072,"URL");
				// MIME types have no column here. They are saved with the object's other
				// properties in Serialize.
				OM_SCHEMAPROP_STRING(262144,"DTDURL");
				OMCLASS_END();
			}
		}

		//Constructor
		public PTUserInterfaceManager(InternalSession internalSession)
			: base(internalSession)
		{

		}

		//Instantiates this object's manage type.
		protected override  PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTUserInterface(serverContext, session);
		}

		/// <summary>
		/// Opens a named IPTUserInterface by its unique ID.
		/// </summary>
		/// <param name="bstrUniqueID"> the UniqueID associated with the desired user interface.</param>
		/// <param name="bLockInitially"> whether the user interface is locked when it is opened.</param>
		/// <returns>The named user interface</returns>
		public virtual Object OpenByUniqueID(string bstrUniqueID, bool bLockInitially)
		{
			try
			{
				OpenCode.Assert(null != GetInternalSession());

				IPTObjectManager pManager = this;
				string UniqueID = bstrUniqueID;
				IOKDBCursor pCursor = GetInternalSession().CreateCursor(WebServicePkgSQL.GetQuery("SELECT_USERINTERFACEID"));
				// The unique ID is bound as a parameter rather than joined into the query string.
				pCursor.SetString(0, bstrUniqueID);
				// Only one row is requested. If several rows share the unique ID, the first row
				// returned is used.
				IOKDBResultSet pResultSet = pCursor.Open(1);
				if (pResultSet.IsEmpty())
				{
					//E_FAIL
					ThrowException("PTUserInterfaceManager::OpenByUniqueID: invalid UniqueID " + UniqueID, -2147467259);
				}
				int nObjectID = pResultSet.GetRow(0).GetInt("ObjectID");
				// Opening goes through the base manager by numeric object ID, so its locking and
				// loading rules apply.
				return pManager.Open(nObjectID, bLockInitially);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTUserInterfaceManager.OpenByUniqueID",
					"bstrUniqueID", bstrUniqueID,
					"bLockInitially", bLockInitially
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//Returns the object model schema for IPTUserInterfaces.
		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}
	}
}
