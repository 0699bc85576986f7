/*
 * Manages taxonomist objects. The base manager calls InstantiateManagedInstance to build each
 * PTTaxonomist, and GetSchemaInfo returns a single static schema that maps the object to its
 * table, view and security table and declares its columns.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{
	public class PTTaxonomistManager : PTBaseObjectManager
	{
		public PTTaxonomistManager(InternalSession internalSession) : base(internalSession)
		{
			SetCreationRight(22);
		}

		/// <summary>
		/// The property bag is ignored, so the new object receives only the context and the
		/// session.
		/// </summary>
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTTaxonomist(serverContext, session);
		}

		protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{
		}

		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTTaxonomistManager));
		private static readonly OMTaxonomistSchema OMSCHEMA = new OMTaxonomistSchema();

		private class OMTaxonomistSchema : OMSchema
		{
			public OMTaxonomistSchema()
			{
				// Properties are declared between OMCLASS_BEGIN and OMCLASS_END, each with a
				// distinct power-of-two value and a column name.
				base.OMCLASS_BEGIN(42, "PTTAXONOMISTS", "PTVTAXONOMISTS", "PTOBJECTSECURITY");
				OM_SCHEMAPROP_LONG(4, "OWNERID");
				OM_SCHEMAPROP_STRING(16, "NAME");
				OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				OM_SCHEMAPROP_DATE(64, "CREATED");
				OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512, "LANG");
				// UUID is the only property given a third argument, 38.
				OM_SCHEMAPROP_STRING(1024, "UUID", 38);
				base.OMCLASS_END();
			}
		}
	}
}
