/*
 * Manages profile source objects: InstantiateManagedInstance builds each PTProfileSource from the
 * server context and session, and GetSchemaInfo returns one shared schema built when the class
 * loads. The schema maps the object to its tables and declares its typed columns.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.users
{
	public class PTProfileSourceManager : PTBaseObjectManager
	{
		public PTProfileSourceManager (InternalSession internalSession) : base (internalSession)
		{
			this.SetCreationRight (18);
		}

		protected override PTBaseObject InstantiateManagedInstance (IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			// The property bag is not read here; the new object gets only the context and session.
			PTProfileSource pTProfileSource = new PTProfileSource (serverContext, session);
			return pTProfileSource;
		}

		public override OMSchema GetSchemaInfo ()
		{
			return PTProfileSourceManager.OMSCHEMA;
		}

		private class OMProfileSourceSchema : OMSchema
		{
			public OMProfileSourceSchema ()
			{
				// Properties are registered between OMCLASS_BEGIN and OMCLASS_END, and each
				// property ID below is a distinct power of two, from 4 to 262144.
				base.OMCLASS_BEGIN (7, "PTPROFILESOURCES", "PTVPROFILESOURCES", "PTOBJECTSECURITY");
				base.OM_SCHEMAPROP_LONG (4, "OWNERID");
				base.OM_SCHEMAPROP_STRING (16, "NAME");
				base.OM_SCHEMAPROP_STRING (32, "DESCRIPTION");
				base.OM_SCHEMAPROP_DATE (64, "CREATED");
				base.OM_SCHEMAPROP_DATE (128, "LASTMODIFIED");
				base.OM_SCHEMAPROP_LONG (32768, "LASTMODIFIEDBY");
				base.OM_SCHEMAPROP_LONG (2048, "FOLDERID");
				base.OM_SCHEMAPROP_LONG (8, "ISLOCALIZED");
				base.OM_SCHEMAPROP_STRING (512, "LANG");
				base.OM_SCHEMAPROP_STRING (1024, "UUID", 38);
				base.OM_SCHEMAPROP_STRING (65536, "PROVIDER");
				base.OM_SCHEMAPROP_LONG (131072, "AUTHPARTNER");
				base.OM_SCHEMAPROP_LONG (262144, "WEBSERVICEID");
				base.OMCLASS_END ();
			}
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger (PortalLogComponents.User, typeof (PTProfileSourceManager));

		/// <summary>
		/// Created once and shared by every manager instance through GetSchemaInfo.
		/// </summary>
		private static readonly PTProfileSourceManager.OMProfileSourceSchema OMSCHEMA = new PTProfileSourceManager.OMProfileSourceSchema ();
	}
}
