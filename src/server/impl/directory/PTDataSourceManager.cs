/*
 * Manages data source objects for the directory. It declares their property schema once, in a
 * static instance that GetSchemaInfo returns to every manager. It builds a PTDataSource when the
 * base manager needs a managed instance. OnDelete checks that no crawler still uses the data
 * source before the deletion goes ahead. It then clears the data source's refresh date and resets
 * its cards inside the caller's transaction.
 */
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{
    public class PTDataSourceManager : PTBaseObjectManager
    {
        private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.Directory, typeof(PTDataSourceManager));

        public PTDataSourceManager(InternalSession internalSession)
            : base(internalSession)
        {
            // override the base creation rights.
            SetCreationRight(7);
        }

        //---------------------------------------------------------------------
        // OMSCHEMA
        //---------------------------------------------------------------------
        private static readonly OMDataSourceSchema OMSCHEMA = new OMDataSourceSchema();
        /// <summary>
        /// Built once through the static OMSCHEMA field and shared by every manager instance. Each
        /// property gets a distinct power-of-two value and a column name, and some string
        /// properties also take a length argument.
        /// </summary>
        private class OMDataSourceSchema : OMSchema
        {
            public OMDataSourceSchema()
            {
                OMCLASS_BEGIN(35, "PTDATASOURCES", "PTVDATASOURCES", "PTOBJECTSECURITY");
                // System Prop
                OM_SCHEMAPROP_LONG(4, "OWNERID");
                // Core props
                OM_SCHEMAPROP_STRING(16, "NAME");
                OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
                OM_SCHEMAPROP_DATE(64, "CREATED");
                OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG(2048, "FOLDERID");

                OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING(512, "LANG");
                OM_SCHEMAPROP_STRING(1024, "UUID", 38);
                OM_SCHEMAPROP_STRING(256, "IMAGEUUID", 38);

                OM_SCHEMAPROP_STRING(65536, "DSPROVIDERCLSID", 38);
                OM_SCHEMAPROP_LONG(131072, "WEBSERVICEID");

                OMCLASS_END();
            }
        }
        //---------------------------------------------------------------------
        // END OMSCHEMA
        //---------------------------------------------------------------------


        protected override PTBaseObject InstantiateManagedInstance(com.dalrilia.openfoundation.util.IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTDataSource(serverContext, session);
        }

        /// <summary>
        /// The crawler check runs before any write. If it refuses the deletion, this method has
        /// changed nothing in vTransContext. Both later commands run in vTransContext, so they
        /// commit or roll back together with the deletion itself.
        /// </summary>
        protected override void OnDelete(int nObjectID, IOKDBTransaction vTransContext)
        {
            //If this DS is depoyed to a Crawler - No Can Do!

            string strSQL;
            IOKDBCursor pCursor;

            strSQL = DirPkgSQL.GetQuery("QUERY_DATASOURCES_TO_BE_DELETED");
            pCursor = GetInternalSession().CreateCursor(strSQL);
            // Parameter 0 of the crawler query is the data source's object ID.
            pCursor.SetInt((int)0, nObjectID);
            IOKDBResultSet pResultSet;
            pResultSet = pCursor.Open(-1);
            // Any returned row is enough to refuse the deletion. The rows are never counted or
            // read.
            if (pResultSet.IsEmpty() == false)
            {
                ThrowException(
                                "Deletion of this Data Source has been aborted.  There are one or more Crawlers still in existence which use this Data Source.",
                                -2147205088);


            }
            //Now clear out the Refresh Date for this DS
            strSQL = DirPkgSQL.GetQuery("SET_REFRESH_DATE_NULL");
            IOKDBCommand pCommand;
            pCommand = GetInternalSession().CreateCommand(strSQL);
            pCommand.SetInt((int)0, nObjectID);
            pCommand.Execute(vTransContext);
            pCommand = null;

            // If this object is being deleted reset all of its cards to neutral.  This
            // will keep them from being denied.
            int nUnspecifiedID = 0;
            // Binds 0 as the first parameter and the object ID as the second. For object 12,
            // UPDATE_PTCARDS runs with (0, 12).
            strSQL = DirPkgSQL.GetQuery("UPDATE_PTCARDS");
            pCommand = GetInternalSession().CreateCommand(strSQL);
            pCommand.SetInt((int)0, nUnspecifiedID);
            pCommand.SetInt((int)1, nObjectID);
            pCommand.Execute(vTransContext);
        }

        /// <summary>
        /// Returns the same static schema object for every manager, so callers share one instance.
        /// </summary>
        public override com.dalrilia.server.impl.core.OMSchema GetSchemaInfo()
        {
            return OMSCHEMA;
        }

    }
}
