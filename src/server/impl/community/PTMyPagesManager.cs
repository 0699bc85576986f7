/*
 * Manages the objects this module serves. It builds their schema once, as long, string and date
 * properties tied to the tables named in the class header, and hands that same schema out on every
 * request. New managed objects are created as PTMyPages instances. It answers true when asked
 * whether only folder-level ACLs apply.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;


namespace com.dalrilia.server.impl.community
{
	public class PTMyPagesManager:PTBaseObjectManager
	{
		private class OMMyPagesSchema:OMSchema
		{
			
			public OMMyPagesSchema()
			{
				// Every property id below is a distinct power of two.
				OMCLASS_BEGIN(1, "PTUSERS", "PTVUSERS", "PTADMINFOLDERSECURITY");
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
				OM_SCHEMAPROP_LONG(65536, "AUTHSOURCEID");
				OM_SCHEMAPROP_STRING(131072, "AUTHUSERNAME");
				OM_SCHEMAPROP_STRING(262144, "PASSWORD");
				OM_SCHEMAPROP_LONG(268435456, "NAMECRC_A");
				OM_SCHEMAPROP_LONG(536870912, "NAMECRC_B");
				OM_SCHEMAPROP_STRING(1073741824, "LOGINNAME");
				OM_SCHEMAPROP_STRING(524288, "MAPPINGAUTHNAME");
				OM_SCHEMAPROP_STRING(1048576, "AUTHUNIQUENAME");
				OM_SCHEMAPROP_STRING(16777216, "NUMUSERNAME");
				OM_SCHEMAPROP_STRING(33554432, "NUMPASSWORD");
				OMCLASS_END();
			}
		}
		
		
		/// <summary>
		/// Built once per process and shared by every manager instance, because GetSchemaInfo
		/// returns this same object.
		/// </summary>
		private static readonly OMMyPagesSchema OMSCHEMA = new OMMyPagesSchema();

		
		public PTMyPagesManager(InternalSession internalSession):base(internalSession)
		{
		}
		
		public override bool UseFolderLevelACLOnly()
		{
			return true;
		}
		
		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}

		/// <summary>
		/// The property bag is ignored; the new PTMyPages receives only the server context and
		/// session.
		/// </summary>
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTMyPages(serverContext, session);
		}
	}
}
