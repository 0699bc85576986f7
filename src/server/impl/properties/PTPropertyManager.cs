/*
 * Manages stored property objects: the schema maps each persisted column to a flag in class 36,
 * and the hook overrides add property rules around the base manager's store, delete and clone
 * steps. New properties must carry one of six value types, every validated store flags the search
 * settings, and updates and deletes evict the object from PTPropertyCache. Deletion is refused
 * while dynamic user groups still map to the property.
 */
using com.dalrilia.openlog;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
namespace com.dalrilia.server.impl.properties
{
    /*
    * ************************************************************
    *
    * PTPropertyManager.cs
    *
    * The Property Manager object.
    *
    * ************************************************************
    */

    
    using com.dalrilia.openlog;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openfoundation;
    using com.dalrilia.server.marshalers;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.users;
    
    public class PTPropertyManager : PTBaseObjectManager
    {
        static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTPropertyManager));

        class OMPropertySchema : OMSchema
        {
            public OMPropertySchema()
            {
                // Each column below is registered with a distinct power-of-two flag; the class ID
                // 36 is the same one PTPropertyCacheEntry passes to its base Initialize.
                OMCLASS_BEGIN(36, "PTPROPERTIES", "PTVPROPERTIES", "PTOBJECTSECURITY");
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
                OM_SCHEMAPROP_LONG(65536, "VALUETYPE");
                OM_SCHEMAPROP_LONG(262144, "HREF");
                OM_SCHEMAPROP_LONG(131072, "SEARCHABLE");
                OM_SCHEMAPROP_LONG(524288, "READONLYVALUE");
                OM_SCHEMAPROP_LONG(1048576, "REFCLASS");
                OM_SCHEMAPROP_LONG(2097152, "MULTIVALUED");
                OM_SCHEMAPROP_LONG(4194304, "VISIBLE");
                OM_SCHEMAPROP_LONG(8388608, "MANDATORY");
                OM_SCHEMAPROP_LONG(16777216, "PICKTYPE");
                OM_SCHEMAPROP_STRING(33554432, "PICKTABLE");
				OM_SCHEMAPROP_LONG(268435456, "CARDPROP");
                OMCLASS_END();
            }
        }
        /// <summary>
        /// Built once when the class is first used and returned by GetSchemaInfo to every manager
        /// instance.
        /// </summary>
        private static OMPropertySchema PROPERTY_SCHEMA = new OMPropertySchema();

        /*
        * Constructor.
        */
        public PTPropertyManager(InternalSession internalSession) : base(internalSession)
        {
            SetCreationRight(19);
        }



        public static bool IsValidProperty(InternalSession internalSession, int propertyID)
        {
            // Binds the ID to parameter 0 of the stored query; the property counts as valid when
            // the result set has at least one row.
            IOKDBCursor cursor = internalSession.CreateCursor(PropertyPkgSQL.GetQuery("CHECK_IS_VALID_PROPERTY"));

            cursor.SetInt(0, propertyID);
            IOKDBResultSet rs = cursor.Open(-1);
            return !(rs.IsEmpty());
        }
        protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            // Type checking applies only to new objects; updates pass through without reading
            // VALUETYPE.
            if (bNewObject)
            {
                int propType = spBag.ReadAsInt("VALUETYPE");

                switch (propType)
                {
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                    case 9:
                    case 72:
                        {
                            break;
                        }
                    // Zero, or any code outside the six listed, is rejected with a message asking
                    // the caller to initialize the property first.
                    case 0:
                    default:
                        {
                            ThrowException("Cannot store new property: invalid property type " + propType +
                                ". Please call Initialize first.", -2147467259);
                            break;
                        }

                }
            }
            // Clear the search settings cache
            logger.Info("PTPropertyManager::OnValidateStore Dirtying search property map");
            // Runs on every validated store, new or not, and before the base validation, so the
            // search side is flagged even if base validation then fails.
            IPTIndexer spIndexer = (GetInternalSession().GetSession().GetSearchFactory()).createIndexer();
            spIndexer.SetSettings(7, 1);

            base.OnValidateStore(nObjectID, spBag, bNewObject);
        }
        protected override void OnDelete(int nObjectID, IOKDBTransaction vTransContext)
        {
            //Delete dynamic group assignments which depends on the property; if there are still dynamic group using this property, do not allow this property to be deleted.
            IPTQueryResult queryResultDepGroup = PTUserGroup.QueryPropertyToGroupMappings(GetInternalSession(), nObjectID, vTransContext);
            // The dependency check runs before eviction and data cleanup, so when it throws, the
            // cache entry and property data are left as they were.
            if(queryResultDepGroup.RowCount() > 0)
            {
                XPStringBuilder propName = new XPStringBuilder(queryResultDepGroup.RowCount()*255);
                for (int i = 0; i < queryResultDepGroup.RowCount(); i++)
                {
                    if(i!=0)
                    {
                        propName.Append(", ");
                    }
                    // Joins column 16 of each mapping row with ", "; for rows "Sales" and "Staff"
                    // the message ends "Sales, Staff.". The 255 per row only sizes the initial
                    // buffer.
                    propName.Append(queryResultDepGroup.ItemAsString(i, 16));
                }

                throw ThrowException("Can not delete this property because it is used by existing dynamic groups. Please remove the following dependencies before deleting this property: " + propName.ToString() + ".",
                                      -2147199475);
            }

            // Evicts the cached entry, then clears the property's related data inside the same
            // transaction.
            PTPropertyCache.CACHE_INSTANCE.RemoveObject(nObjectID);
            PTProperty.InternalCleanupPropertyData(nObjectID, GetInternalSession(), vTransContext);
        }
        protected override void OnCloneAfterStore(int objectID, int newObjID, PTBaseObject baseObject)
        {
            // Runs after the clone is stored, since the pick list copy needs newObjID.
            PTProperty.InternalCloneManagedPickList(GetInternalSession(), objectID, newObjID, null);
        }

        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            // Only existing properties are evicted, so the next cache lookup rebuilds the entry
            // from the updated values.
            if (!bNewObject)
            {
                PTPropertyCache.CACHE_INSTANCE.RemoveObject(nObjectID);
            }
        }

        public override bool EveryoneMustHaveReadAccess()
        {
            return true;
        }

        public override OMSchema GetSchemaInfo()
        {
            return PROPERTY_SCHEMA;
        }

        /// <summary>
        /// Every object this manager instantiates is a PTProperty bound to the given context and
        /// session; the bag is not read here.
        /// </summary>
        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTProperty(serverContext, session);
        }
  
    }
}
