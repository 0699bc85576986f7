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
	using IOKDBTransaction = com.dalrilia.openkernel.db.IOKDBTransaction;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	
	/// <summary>
	/// Content server manager
	/// </summary>
	/// <seealso cref="PTBaseObjectManager">
	/// </seealso>
	public class PTGadgetContentServerManager:PTBaseObjectManager
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(PTGadgetContentServerManager));
		
		/// <summary> Standard constructor for PTGadgetContentServerManager.
		/// 
		/// </summary>
		/// <param name="internalSession">a com.dalrilia.server.impl.core.InternalSession. Valid IceSession object
		/// </param>
		public PTGadgetContentServerManager(InternalSession internalSession):base(internalSession)
		{
			// New remote servers are created with both the CREATEOBJECT and READ rights.
			SetCreationRight((int) PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_CREATE_WEBSERVICE_INFRASTRUCTURE | (int) PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_NONE);
		}
		
		/// <summary> Used in building the IPTGadgetContentServer object.
		/// 
		/// </summary>
		/// <param name="bag">a com.dalrilia.openfoundation.util.IXPPropertyBag base IceObject.
		/// </param>
		/// <param name="serverContext">Server context for this instance
		/// </param>
		/// <param name="session">a com.dalrilia.server.impl.core.InternalSession. Current session
		/// </param>
		/// <returns> A com.dalrilia.server.impl.core.PTBaseObject representing the base of the new provider
		/// </returns>
		/// <seealso cref="PTBaseObject">
		/// </seealso>
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			// The bag is not read here; the object's properties are filled in later through
			// Serialize.
			return new PTGadgetContentServer(serverContext, session);
		}
		
		/// <summary> Called when a new remote server is created; nothing further is done here.
		/// </summary>
		/// <param name="nObjID">the Object ID
		/// </param>
		/// <param name="spSC">the Object
		/// </param>
		protected override void  OnCreateObject(int nObjID, PTBaseObject spSC)
		{
		}
		
		/// <summary> Called when a remote server is stored. For an existing remote server,
		/// updates the last modified date of the web services that use it.
		/// 
		/// </summary>
		/// <param name="nObjectID">ID of the remote server
		/// </param>
		/// <param name="spBag">Bag that store the information to be persisted
		/// </param>
		/// <param name="vTransContext">transaction that is in process for this store
		/// </param>
		/// <param name="bNewObject">true if this is a new object
		/// </param>
		protected override void  OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
		{
			// A new remote server cannot yet be referenced by any web service, so only updates of
			// existing servers refresh the web services that use it.
			if (!bNewObject)
			{
				// First time this is stored no need to check
				PTWebService.UpdateLastModifiedForRemoteServer(nObjectID, GetInternalSession(), vTransContext);
			}
		}
		
		/// <summary>
		/// Overriden delete to make sure that no webservices are using this remote server
		/// </summary>
		/// <param name="nGadgetServerID"></param>
		/// <param name="vTransContext"></param>
		protected override void  OnDelete(int nGadgetServerID, IOKDBTransaction vTransContext)
		{
			// Runs inside the delete transaction, so throwing here aborts the delete while any web
			// service still references this server.
			if (PTWebService.WebServiceUsesRemoteServer(nGadgetServerID, GetInternalSession(), vTransContext))
			{
				// Error code for an invalid operation, as the trailing comment notes.
				ThrowException("Can not delete this remote server because it is used by existing web services. " + "Please delete all web services that use this remote server before deleting.", - 2147200512); //E_INVALIDOPERATION
			}
		}
		
		/// <summary> Returns the PTRemoteGadgetServer schema definition
		/// 
		/// </summary>
		/// <returns> schema definition for creating the database model
		/// </returns>
		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}
		
		// Database Schema Creation
		/// <summary> Private Nested Class --- OMGadgetContentServerSchema
		/// This private nested class extends com.dalrilia.server.impl.core.OMSchema, thus
		/// creating a schema for the remote servers that is used to create the database model.
		/// The table PTGCSERVERS is defined here, along with all its columns.
		/// </summary>
		private class OMGadgetContentServerSchema:OMSchema
		{
			
			/// <summary>
			/// Constructor of the schema object for gadget content server
			/// </summary>
			public OMGadgetContentServerSchema()
			{
				// Class ID 48 must match PTGadgetContentServer.GetClassID, or objects cannot be
				// mapped to this table.
				OMCLASS_BEGIN(48, //Class ID
					"PTGCSERVERS", //Master Table
					"PTVGCSERVERS", // View
					"PTOBJECTSECURITY"); //Owner 
				OM_SCHEMAPROP_LONG((int) PT_PROPIDS.PT_PROPID_OWNERID, //PROPERTY ID
					"OWNERID"); // COL
				OM_SCHEMAPROP_STRING((int) PT_PROPIDS.PT_PROPID_NAME, //PROPERTY ID
					"NAME"); //COL
				OM_SCHEMAPROP_STRING((int) PT_PROPIDS.PT_PROPID_DESCRIPTION, //PROPERTY ID
					"DESCRIPTION"); // COL
				OM_SCHEMAPROP_DATE((int) PT_PROPIDS.PT_PROPID_CREATED, //PROPERTY ID
					"CREATED"); // COL
				OM_SCHEMAPROP_DATE((int) PT_PROPIDS.PT_PROPID_LASTMODIFIED, //PROPERTY ID
					"LASTMODIFIED"); //COL
				OM_SCHEMAPROP_LONG((int) PT_PROPIDS.PT_PROPID_LASTMODIFIEDBY, //PROPERTY ID
					"LASTMODIFIEDBY"); // COL
				OM_SCHEMAPROP_LONG((int) PT_PROPIDS.PT_PROPID_FOLDERID, //PROPERTY ID
					"FOLDERID"); // COL
				
				OM_SCHEMAPROP_LONG((int) PT_PROPIDS.PT_PROPID_ISLOCALIZED, //local element...is localized 
					"ISLOCALIZED"); //COL
				OM_SCHEMAPROP_STRING((int) PT_PROPIDS.PT_PROPID_LANG, //local element...locale base 
					"LANG"); // COL
				// 38 characters is the length of a GUID written with braces, such as the default
				// PROVIDERCLSID.
				OM_SCHEMAPROP_STRING((int) PT_PROPIDS.PT_PROPID_UUID, //local element..unique identifier
					"UUID", 38); // COL
				
				// Only the provider CLSID gets its own column. URL, login, password, public key
				// and the flags are not mapped here and are kept only through the property bag.
				OM_SCHEMAPROP_STRING((int) PT_PROPIDS.PT_PROPID_CONTENTSERVER_PROVIDERCLSID, //Property
					"PROVIDERCLSID", 38); // COL
				
				OMCLASS_END();
			}
		}
		
		/// <summary>
		/// Built once when the class is loaded and shared by every manager instance through
		/// GetSchemaInfo.
		/// </summary>
		private static readonly OMGadgetContentServerSchema OMSCHEMA = new OMGadgetContentServerSchema();
	}
}
