/*
 * Manages filter objects for the core object framework. It creates PTFilter instances, runs the
 * filter delete query when one is removed, requires read access for everyone, and supplies the
 * table and property schema for class 32.
 */
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{
	public class PTFilterManager : PTBaseObjectManager
	{
		public PTFilterManager(InternalSession internalSession) : base(internalSession)
		{
			// Objects of this kind can only be created by holders of creation right 10.
			base.SetCreationRight(10);
		}

		protected override PTBaseObject InstantiateManagedInstance(com.dalrilia.openfoundation.util.IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTFilter(serverContext, session);
		}

		protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{
		}

		protected override void OnDelete(int lFilterID, IOKDBTransaction vTransContext)
		{
			// Passes the filter id and transaction on to the static delete routine on PTFilter.
			PTFilter.DeleteFilter(base.GetInternalSession(), lFilterID, vTransContext);
		}

		public override bool EveryoneMustHaveReadAccess()
		{
			return true;
		}

		public override OMSchema GetSchemaInfo()
		{
			return PTFilterManager.OMSCHEMA;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTFilterManager));

		private static readonly PTFilterManager.OMFilterSchema OMSCHEMA = new PTFilterManager.OMFilterSchema();

		/// <summary>
		/// Maps class 32 to its table, view and security names. Each property id is a distinct
		/// power of two paired with a column name, and UUID is declared with length 38.
		/// </summary>
		private class OMFilterSchema : OMSchema
		{
			public OMFilterSchema()
			{
				this.OMCLASS_BEGIN(32, "PTFILTERS", "PTVFILTERS", "PTOBJECTSECURITY");
				this.OM_SCHEMAPROP_LONG(4, "OWNERID");
				this.OM_SCHEMAPROP_STRING(16, "NAME");
				this.OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				this.OM_SCHEMAPROP_DATE(64, "CREATED");
				this.OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				this.OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				this.OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				this.OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				this.OM_SCHEMAPROP_STRING(512, "LANG");
				this.OM_SCHEMAPROP_STRING(1024, "UUID", 38);
				this.OM_SCHEMAPROP_LONG(65536, "FILTERTYPE");
				this.OMCLASS_END();
			}
		}
	}
}
