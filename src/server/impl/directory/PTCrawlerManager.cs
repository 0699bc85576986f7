using System;
using com.dalrilia.openkernel.db;
using OpenLogger = com.dalrilia.openlog.OpenLogger;
using OpenLogService = com.dalrilia.openlog.OpenLogService;
using IPTCrawlerConfig = com.dalrilia.server.crawlers.IPTCrawlerConfig;
using OMQueryRestriction = com.dalrilia.server.impl.core.OMQueryRestriction;
using OMSchema = com.dalrilia.server.impl.core.OMSchema;
using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
using InternalSession = com.dalrilia.server.impl.core.InternalSession;
using PTBaseObject = com.dalrilia.server.impl.core.PTBaseObject;
using PTBaseObjectManager = com.dalrilia.server.impl.core.PTBaseObjectManager;
using PTServerContext = com.dalrilia.server.impl.core.PTServerContext;
using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;

namespace com.dalrilia.server.impl.directory
{
	/// <summary> Derived class of Object manager to manage Crawler objects.</summary>
	public class PTCrawlerManager : PTBaseObjectManager, IPTCrawlerManager
	{
		/// <summary>
		/// A restriction on DATASOURCEID is built up front. Its value is filled in only by
		/// InitDataSourceOwner.
		/// </summary>
		private void  InitBlock()
		{
			m_QueryRestriction = new OMQueryRestriction("DATASOURCEID", 1, 0);
		}
		
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCrawlerManager));
		
		private int m_nDataSourceID;
		private OMQueryRestriction m_QueryRestriction;
		private static readonly OMSchema OMSCHEMA = new OMCrawlerSchema();
		
		/// <summary> Constructor for the PTCrawlerManager object used by dalrilia kernel</summary>
		/// <param name="internalSession">Session object for the current session
		/// 
		/// </param>
		public PTCrawlerManager(InternalSession internalSession) : base(internalSession)
		{
			InitBlock();
			// The creation right is fixed when the manager is built.
			SetCreationRight(6);
		}
		
		/// <summary>
		/// New crawlers are tied to the owning data source only after InitDataSourceOwner has set a
		/// non-zero ID. Otherwise the object from base.Create is returned as it is.
		/// </summary>
		public override System.Object Create(int lAdminFolderID)
		{
			System.Object vCrawler = base.Create(lAdminFolderID);
			if (m_nDataSourceID != 0)
			{
				IPTCrawler crawler = (IPTCrawler) vCrawler;
				crawler.Initialize(m_nDataSourceID);
			}
			return vCrawler;
		}
		
		/// <summary> Initialize the owning data source name and ID which new DataSource objects are added to.</summary>
		/// <param name="nDataSourceID">the ID of the parent data source in the system.
		/// </param>
		public virtual void InitDataSourceOwner(int nDataSourceID)
		{
			m_nDataSourceID = nDataSourceID;
			// The ID and the query restriction are kept in step so that new crawlers and queries
			// both use the same data source.
			m_QueryRestriction.SetValue(nDataSourceID);
		}
		
		/// <summary> Function to create instances of objects managed by this manager.
		/// All classes deriving from PTBaseObjectManager should define this function to create and return
		/// the specific object derived from PTBaseObject.
		/// </summary>
		/// <param name="bag">  The properties used to initiate the managed object instance
		/// </param>
		/// <param name="serverContext">  The server context.
		/// 
		/// </param>
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTCrawler(serverContext, session);
		}
		
		/// <summary> Callback function invoked after the crawler object is inserted into the
		/// database.</summary>
		/// <param name="nObjID">   Id of the crawler object that was inserted into the database.
		/// </param>
		/// <param name="spSC">     The server context.
		/// 
		/// </param>
		protected override void  OnCreateObject(int nObjID, PTBaseObject spSC)
		{
			// The taxonomist and document type map need a session before use. Create, open and
			// clone all run the same setup.
			IntializeCrawlerSubObjects(nObjID, spSC);
		}
		
		override protected void OnOpen(int nObjID, PTBaseObject spSC)
		{
			IntializeCrawlerSubObjects(nObjID, spSC);
		}
		
		/// <summary> Callback function invoked after the object has been cloned.</summary>
		/// <param name="nObjectID">    Id of the original crawler object.
		/// </param>
		/// <param name="nNewObjID">    Id of the new(cloned) crawler object.
		/// </param>
		/// <param name="spObj">        The clone crawler object.
		/// 
		/// </param>
		protected override void  OnClone(int nObjectID, int nNewObjID, PTBaseObject spObj)
		{
			// We have to initialize the managers 
			IntializeCrawlerSubObjects(nNewObjID, spObj);
		}
		
		/// <summary>
		/// Runs inside the caller's delete transaction, so these statements roll back together with
		/// the delete.
		/// </summary>
		protected override void  OnDelete(int lCrawlerID, IOKDBTransaction vTransContext)
		{
			// References that other rows hold to this crawler ID are set to null, so no row points
			// at the deleted crawler.
			String sqlStatement = DirPkgSQL.GetQuery("NULL_OUT_CRAWLERID");

			IOKDBCommand command = GetInternalSession().CreateCommand(sqlStatement);
			command.SetInt(0, lCrawlerID);
			
			command.Execute(vTransContext);
			
			// Scheduled job entries for this crawler are removed. The class value 38 is the same
			// class ID the schema below registers for crawlers.
			sqlStatement = jobs.JobsPkgSQL.GetQuery("DELETE_JOB_LIST_ENTRY_BY_ID_AND_CLASS");
			command = GetInternalSession().CreateCommand(sqlStatement);
			command.SetInt(0, lCrawlerID);
			command.SetInt(1, 38);
			command.Execute(vTransContext);
		}
		
		/// <param name="lCrawlerID">   The id of the newly created crawler object.
		/// </param>
		/// <param name="spCrawlerSC">  The server context.
		/// 
		/// </param>
		public virtual void  IntializeCrawlerSubObjects(int lCrawlerID, PTBaseObject spCrawlerSC)
		{
			// Take the session from the crawler object
			IPTCrawler crawler = (IPTCrawler) spCrawlerSC;
			// The session comes from the crawler object itself, not from this manager.
			IPTSession session = spCrawlerSC.GetSession();
			
			crawler.GetTaxonomist().Initialize(session);
			crawler.GetDocumentTypeMap().Initialize(session);
		}
		protected override OMQueryRestriction GetQueryRestriction()
		{
			// With no data source owner set (ID 0), queries are unrestricted and return crawlers
			// from every data source.
			return (m_nDataSourceID == 0)?null:m_QueryRestriction;
		}
		
		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}
		
		/// <summary> Get the crawler config object</summary>
		public virtual IPTCrawlerConfig GetCrawlerConfig()
		{
		    // create a new instance of the config object every time so that if the user
		    // changes the config, the manager does not have to be restarted
			return new PTCrawlerConfig();
		}
		
		
		///<summary>  Schema object to identify OM classes and their corresponding properties for use in making DB queries
		///
		/// </summary>
		private class OMCrawlerSchema : OMSchema
		{
			public OMCrawlerSchema()
			{
				// Maps crawler properties to the PTCRAWLERS table, the PTVCRAWLERS view and the
				// PTOBJECTSECURITY security table. Each property flag is a distinct power of two.
				OMCLASS_BEGIN(38, "PTCRAWLERS", "PTVCRAWLERS", "PTOBJECTSECURITY");
				OM_SCHEMAPROP_LONG(4, "OWNERID");
				OM_SCHEMAPROP_STRING(16, "NAME");
				OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				OM_SCHEMAPROP_DATE(64, "CREATED");
				OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512, "LANG");
				// UUID columns have a declared length of 38.
				OM_SCHEMAPROP_STRING(1024, "UUID", 38);
				OM_SCHEMAPROP_STRING(256, "IMAGEUUID", 38);
				// DATASOURCEID is the same column the query restriction filters on.
				OM_SCHEMAPROP_LONG(524288, "DATASOURCEID");
				OMCLASS_END();
			}
		}
	}
}
