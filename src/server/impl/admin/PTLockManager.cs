/*
 * Reads and removes object lock records through the session's database cursors and commands, and
 * returns query rows as PTQueryResult objects paired with column ID arrays. QueryLockedObjects and
 * QuerySingleObject both go through InternalQueryObjects, where an object ID of 0 means every lock
 * of a class and a positive ID narrows the query to one object. Most public methods catch any
 * failure, log a warning that names the call and its arguments, and rethrow it wrapped in an
 * XPException. QueryLockedClassTypes has no catch block, so its exceptions reach the caller
 * unwrapped.
 */
namespace com.dalrilia.server.impl.admin {
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.server;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.openlog;

    

    public class PTLockManager : PTBase, IPTLockManager, IPTUnknown {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTLockManager));

        /// <summary>
        /// Session supplied at construction; every cursor and command below is created from it, so
        /// it must stay usable for as long as the manager is used.
        /// </summary>
        private InternalSession m_InternalSession;

        public PTLockManager(InternalSession internalSession) {
            this.m_InternalSession = internalSession;
        }

        public virtual IPTQueryResult QueryForLockedObjectClasses()
        {
            try
            {
                IOKDBCursor qryLockedObjectClasses = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery(
                        "SELECT_LOCKED_OBJECT_CLASSES"));
                IOKDBResultSet rs = qryLockedObjectClasses.Open(-1);
                int[] columnIDs = new int[] { 2 };
                // The raw result set is converted to portal row form before it is paired with the
                // column ID array.
                object[][] vals = Global.InvertToPortalResultSet(rs);
                IPTQueryResult result = new PTQueryResult(columnIDs, vals);
                return result;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTLockManager.QueryForLockedObjectClasses");
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual IPTQueryResult QueryLockedObjects(int classID)
        {
            try
            {
                // Passing 0 as the object ID makes InternalQueryObjects add no ObjectID filter, so
                // every lock of the class is returned.
                IPTQueryResult result = InternalQueryObjects(classID, 0);
                return result;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTLockManager.QueryLockedObjects", "classID",
                        classID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual IPTQueryResult QueryLockedClassTypes()
        {
            String strSQL = AdminPkgSQL.GetQuery("SELECT_LOCKED_OBJECTS_BY_TYPE");
            IOKDBCursor qryLockedClassTypes = m_InternalSession.CreateCursor(strSQL);
            IOKDBResultSet rs = qryLockedClassTypes.Open(-1);
            object[][] results = Global.InvertToPortalResultSet(rs);
            int[] colIDs = { 2, 4096 };
            IPTQueryResult queryResult = new PTQueryResult(colIDs, results);
            return queryResult;
        }

        public virtual void UnlockObject(int classID, int objectID)
        {
            try
            {
                IOKDBCommand lockRemoveCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery(
                        "DELETE_OBJECT_LOCK"));
                // The object ID is bound to parameter 0 and the class ID to parameter 1, so this
                // order must match the placeholders in the DELETE_OBJECT_LOCK statement.
                lockRemoveCommand.SetInt(0, objectID);
                lockRemoveCommand.SetInt(1, classID);
                lockRemoveCommand.Execute();
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTLockManager.UnlockObject", "classID", classID,
                        "objectID", objectID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual void ClearAllExpiredLocks()
        {
            try {
                IOKDBCommand lockRemoveCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery(
                        "DELETE_EXPIRED_LOCKS"));
                // The current time is bound as the only parameter of DELETE_EXPIRED_LOCKS.
                lockRemoveCommand.SetDate(0, new XPDateTime());
                // Execute's return value is logged as the number of locks removed.
                int nAffected = lockRemoveCommand.Execute();
                logger.Info("PTLockManager::ClearAllExpiredLocks removed " + nAffected + " expired locks");
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTLockManager.ClearAllExpiredLocks");
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual IPTQueryResult QuerySingleObject(int classID, int objectID)
        {
            try
            {
                // IDs of 0 or below are reported as invalid arguments because InternalQueryObjects
                // treats any ID below 1 as no object filter and would return every lock of the
                // class instead of one.
                if(objectID <= 0)
                {
                    this.ThrowException("Invalid object ID: " + objectID + " (class ID=" + classID + ").", PT_RESULTCODES.PT_E_INVALIDARG);
                }

                IPTQueryResult result = InternalQueryObjects(classID, objectID);
                return result;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTLockManager.QuerySingleObject", "classID", classID, 
                    "objectID", objectID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        private static string GetJoinTable(int classID)
        {
            // Class ID 0 yields null without consulting Global, which steers InternalQueryObjects
            // to the plain query with no name join.
            if (classID == 0)
            {
                return null;
            }

            return Global.GetJoinTable(classID);
        }

        /// <summary>
        /// Fills a stored SQL template. With a join table, the name-bearing query gets the table,
        /// its object ID column and the optional filter; without one, the plain query gets
        /// "Unknown" and the filter. Example: classID 5 with objectID 12 appends "AND a.ObjectID=?"
        /// and binds 5 then 12, while classID 5 with objectID 0 binds only 5.
        /// </summary>
        private IPTQueryResult InternalQueryObjects(int classID, int objectID)
        {
            string strJoinTable = GetJoinTable(classID);
            string strObjectIdClause;

            if (objectID > 0)
                strObjectIdClause = "AND a.ObjectID=?";
            else
                strObjectIdClause = "";

            string strSQL;

            if( strJoinTable != null )
            {
                string strObjectIdColumn = Global.GetObjectIDColumn(classID);
                strSQL = Global.ReplaceTokens(
                    AdminPkgSQL.GetQuery("SELECT_LOCKED_OBJECTS_WITH_NAME"),
                    strJoinTable, strObjectIdColumn, strObjectIdClause );
            } 
            else 
            {
                strSQL = Global.ReplaceTokens(
                    AdminPkgSQL.GetQuery("SELECT_LOCKED_OBJECTS"),
                    "Unknown", strObjectIdClause );
            }

            IOKDBCursor queryLockedObjects = m_InternalSession.CreateCursor(strSQL);
            // Parameter 0 is always the class ID; parameter 1 exists only when the ObjectID clause
            // was added above, so both objectID > 0 checks must stay in step.
            queryLockedObjects.SetInt(0, classID);
            if(objectID > 0)
            {
                queryLockedObjects.SetInt(1, objectID);
            }

            IOKDBResultSet rs = queryLockedObjects.Open(-1);
            object[][] results = Global.InvertToPortalResultSet(rs);

            int[] colIDs;

            // Join-table rows get eight column IDs instead of seven, and those rows are passed to
            // PTLocalizedStrings for localization before the result is built.
            if( null != strJoinTable )
            {
                colIDs = new int[] { 1, 2, 16, 65536, 131072, 262144, 524288, 8 };
                PTLocalizedStrings.LocalizeColumnInArray(results, classID, 0, 7, 2, 2, m_InternalSession);
            }
            else
            {
                colIDs = new int[] { 1, 2, 16, 65536, 131072, 262144, 524288 };
            }

            IPTQueryResult queryResult = new PTQueryResult(colIDs, results);
            return queryResult;
        }
    }
}
