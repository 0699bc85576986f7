/*
 * Manages page-template objects on top of the shared base object manager. It supplies a schema
 * that maps template properties to database tables and columns, and it creates PTPageTemplate
 * instances when the base class asks for one. Deletion is handed to PTPageTemplate, and after a
 * clone is stored it runs one SQL command that copies template data from the source id to the new
 * id.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.community
{
	public class PTPageTemplateManager : PTBaseObjectManager
	{
		private class OMPageTemplateSchema : OMSchema
		{
			public OMPageTemplateSchema()
			{
				OMCLASS_BEGIN(56, "PTPAGETEMPLATES", "PTVPAGETEMPLATES", "PTOBJECTSECURITY");
				OM_SCHEMAPROP_LONG(4, "OWNERID");
				OM_SCHEMAPROP_STRING(16, "NAME");
				OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				OM_SCHEMAPROP_DATE(64, "CREATED");
				OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512, "LANG");
				OM_SCHEMAPROP_STRING(1024, "UUID", 38);
				OM_SCHEMAPROP_STRING(65536, "DEFAULTPAGENAME");
				OM_SCHEMAPROP_LONG(262144, "DPISLOCALIZED");
				OM_SCHEMAPROP_STRING(524288, "DPLANG");
				OM_SCHEMAPROP_LONG(67108864, "PAGETYPE");
				OM_SCHEMAPROP_LONG(131072, "JOBTYPE");
				OMCLASS_END();
			}
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(
			PortalLogComponents.Community, typeof(PTPageTemplateManager));
		/// <summary>
		/// Built once when the type is initialized, so every manager instance and every
		/// GetSchemaInfo call share this one schema object.
		/// </summary>
		private static readonly PTPageTemplateManager.OMPageTemplateSchema OMSCHEMA = new PTPageTemplateManager.OMPageTemplateSchema();

		public PTPageTemplateManager(InternalSession internalSession) : base(internalSession)
		{
			base.SetCreationRight(5);
		}

		protected override PTBaseObject InstantiateManagedInstance(
			IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTPageTemplate(serverContext, session);
		}

		protected override void OnDelete(int nPageTemplateID, IOKDBTransaction dbTransContext)
		{
			// The caller's transaction is passed through, so this delete commits or rolls back
			// together with the base delete.
			PTPageTemplate.InternalDeletePageTemplate(nPageTemplateID, base.GetInternalSession(), dbTransContext);
		}

		protected override void OnCloneAfterStore(int nObjectID, int nNewObjID, PTBaseObject spObj)
		{
			XPDateTime value = new XPDateTime();
			IOKDBCommand iokdbCommand = base.GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("CLONE_PAGE_TEMPLATE"));
			// Parameters are bound by position: the new id, then the date, then the source id. The
			// order must follow the CLONE_PAGE_TEMPLATE query text.
			iokdbCommand.SetInt(0, nNewObjID);
			iokdbCommand.SetDate(1, value);
			iokdbCommand.SetInt(2, nObjectID);
			iokdbCommand.Execute();
		}

		public override OMSchema GetSchemaInfo()
		{
			return PTPageTemplateManager.OMSCHEMA;
		}
	}
}
