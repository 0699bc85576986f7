/*
 * Manages stored expression objects: it supplies their property-bag schema, creates PTExpression
 * instances, gates access and keeps ExpressionInfoCache in step with changes. Storing an existing
 * expression evicts its cache entry. Deleting one removes its sub-expressions through
 * DeleteObjects, then removes the expression through PTExpression.InternalRemoveExpression, then
 * evicts its entry. Cloning copies each sub-expression, links each copy under the new parent and
 * then fills the cache for the new id. It also hands out PTExpressionInfo views, resolves action
 * values to names and lists folders of subportal type.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.condition;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;
namespace com.dalrilia.server.impl.condition
{

    public class PTExpressionManager : PTBaseObjectManager,IPTExpressionManager
    {
        public PTExpressionManager(InternalSession internalSession) :
            base(internalSession)
        {
            // Activity right 43 is both the creation right and the right that VerifyObjectAccess
            // checks before skipping per-object checks.
            SetCreationRight(43);
        }

        public override OMSchema GetSchemaInfo()
        {
            return OMSCHEMA;
        }

        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTExpression(serverContext, session);
        }

        public override Boolean EveryoneMustHaveReadAccess()
        {
            return true;
        }

        /// <summary>
        /// A session holding activity right 43 passes without any per-object check. Every other
        /// session goes through the base check at the requested level.
        /// </summary>
        protected override void VerifyObjectAccess(int minAccessLevel, int lObjectID)
        {
            if (!GetInternalSession().GetSessionInfo().CheckForActivityRight(43))
            {
                base.VerifyObjectAccess(minAccessLevel, lObjectID);
            }
        }

        /// <summary>
        /// Only updates evict. The cache is find-or-create, so dropping the entry makes the next
        /// PTExpressionInfo read rebuild it instead of returning pre-store values.
        /// </summary>
        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            if (!bNewObject)
            {
                ExpressionInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID);
            }
        }

        protected override void OnDelete(int nObjectID, IOKDBTransaction vTransContext)
        {
            // The child ids are read inside the same transaction, and those children go to
            // DeleteObjects before the parent itself is removed.
            int[] nSubExpressions = PTExpression.InternalQuerySubExpressionIDs(GetInternalSession(), nObjectID, vTransContext);
            DeleteObjects(nSubExpressions);

            PTExpression.InternalRemoveExpression(GetInternalSession(), nObjectID, vTransContext);

            // Eviction comes last, after both database removals have been issued in this
            // transaction.
            ExpressionInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID);
        }

        protected override void OnCloneAfterStore(int nObjectID, int nNewObjID, PTBaseObject spObj)
        {
            // Sub-expressions are read with a null transaction, outside the store's transaction
            // context.
            int[] aryNestedExpressions = PTExpression.InternalQuerySubExpressionIDs(GetInternalSession(), nObjectID, null);

            int nClonedID;
            for (int i = 0; i < aryNestedExpressions.Length; i++)
            {
                // Each child is cloned with 8 as the second argument, and the clone's new id is
                // linked under nNewObjID. For example, an original with children 5 and 7 gets two
                // new clones, both attached to the new parent.
                nClonedID = Clone(aryNestedExpressions[i], 8);
                PTExpression.InternalAddSubExpression(GetInternalSession(), nClonedID, nNewObjID, null);
            }

            // Fills the cache entry for the clone in advance; the returned object is discarded.
            ExpressionInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(nNewObjID, GetInternalSession());
        }

        /// <summary>
        /// Does no database or cache lookup, so an id with no expression fails only later, when a
        /// getter on the returned object runs.
        /// </summary>
        public virtual IPTExpressionInfo CachedOpenExpressionInfo(Int32 nExpressionID)
        {
            try
            {
                PTExpressionInfo vEISP = new PTExpressionInfo();
                vEISP.Init(nExpressionID, GetInternalSession());

                return vEISP;
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e,
                                "PTCommunityManager.CachedOpenExpressionInfo",
                                "nExpressionID",(object) nExpressionID);
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }

		// Action_Type,  Action_Value-->  Name  
        	        public virtual String GetActionValueName(Int32 nActionType, Int32 nActionValue)
        {
            try
            {
                // Only action type 1 is resolved: the value is treated as a subportal id and that
                // subportal's localized name is returned. Any other action type returns null.
                switch (nActionType)
                {
                    case 1:
                        try
                        {
                            IPTSubPortal subportal = (IPTSubPortal)GetSession().GetSubPortals().Open(nActionValue, false);
                            return subportal.GetLocalizedName();
                        }
                        catch (Exception ex)
                        {
                            // An error opening the subportal is logged and returns null, the same
                            // result as an unhandled action type, so it never reaches the outer
                            // catch.
                            logger.Error(ex, "PTExpressionManager::GetActionValueName Unable to get the Subportal Name.");

                            return null;
                        }
                }
                return null;
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e,
                    "PTCommunityManager.GetActionValueName", "nActionType", nActionType, "nActionValue", nActionValue);
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        public virtual IPTQueryResult QuerySubportalTypedFolders()
        {
            try
            {
                IOKDBCursor vCursor = GetInternalSession().CreateCursor(ConditionPkgSQL.GetQuery("EXPRESSIONSQL_QUERY_FOLDERS_OF_SUBPORTAL_TYPE"));

                // The result set is opened with -1 as the argument.
                IOKDBResultSet vResult = vCursor.Open(-1);

                // The database rows are turned into an object[][] so that columns can be localized
                // in place.
                object[][] aaResult = Global.InvertToPortalResultSet(vResult);

                // Localizes column 0 of each row, using column 2 as the language code and column 1
                // as the value column, as the inline comments mark.
                PTLocalizedStrings.LocalizeColumnInArray(aaResult, 20, 0, /*lang code*/ 2, /*nValueColumnID*/1, GetInternalSession());

                int[] aryHeader = new int[] { 1, 16, 8, 536870912 };

                return new PTQueryResult(aryHeader, aaResult);
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTCommunityManager.QuerySubportalTypedFolders");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Condition,typeof (PTExpressionManager));

        //Property bag schema info
        private static readonly OMExpressionSchema OMSCHEMA = new OMExpressionSchema();

        /// <summary>
        /// Maps each expression property id to a database column. Every id in the schema is a
        /// distinct power of two.
        /// </summary>
        private class OMExpressionSchema : OMSchema
        {
            public OMExpressionSchema() {
        // Starts the class definition with id 519 and names its table, its view and its security
        // table.
        OMCLASS_BEGIN(519,
                      "PTExpressions", "PTVExpressions",
                      "PTOBJECTSECURITY");
        OM_SCHEMAPROP_LONG(4, "OWNERID");  
        OM_SCHEMAPROP_STRING(16, "NAME");
        OM_SCHEMAPROP_STRING(32, "DESCRIPTION");        
        OM_SCHEMAPROP_DATE(64, "CREATED");        
        OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");        
        OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");        
        OM_SCHEMAPROP_LONG(2048, "FOLDERID"); 
		OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
		OM_SCHEMAPROP_STRING(512, "LANG");
		// UUID values are limited to 38 characters.
		OM_SCHEMAPROP_STRING(1024, "UUID", 38 /* nMaxLength */);

        
        // The expression-specific columns follow the common ones: condition type, value type and
        // value, then operator, action type and value, and topic position.
        OM_SCHEMAPROP_LONG(65536, "CONDITIONTYPEID");
        OM_SCHEMAPROP_LONG(131072, "CONDITIONVALUETYPE");
        OM_SCHEMAPROP_LONG(262144, "CONDITIONVALUE");
        
        OM_SCHEMAPROP_LONG(524288, "OPERATORID");
         
        OM_SCHEMAPROP_LONG(1048576, "ACTIONTYPE");
        
        OM_SCHEMAPROP_LONG(2097152, "ACTIONVALUE");
        
        OM_SCHEMAPROP_LONG(4194304, "TOPICPOS");

        OMCLASS_END();
        }}


    }
}
