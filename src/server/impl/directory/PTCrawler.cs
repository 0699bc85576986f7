/*
 * Stores and exposes one crawler's configuration: the data source it is bound to, its start
 * location and runtime configuration bags, card refresh, expiration and deletion timings, a
 * filtered document type map, a taxonomist and an ACL applied to cards. Initialize binds the
 * crawler to a data source and copies from the global document type map only the sections that the
 * source's provider lists. Storing through Serialize, and the start location, runtime
 * configuration, data source and description accessors, refuse to work until Initialize has run or
 * the object has been restored. Serialize writes and reads the same keys that Export and Import
 * move through a migration element while holding the object's sync lock. The card ACL is prepared
 * lazily once per instance, and default entries are seeded only into an object that was never
 * restored; a static upgrade routine rewrites stored crawler bags in place.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.directory
{
    /// <summary>
    /// Crawler object built on PTBaseObject. The m_Initialized flag gates the members that need a
    /// data source. Most public methods wrap their body so that any failure is logged as a warning
    /// and rethrown as an XPException describing the call and its arguments.
    /// </summary>
    public class PTCrawler : PTBaseObject, IPTCrawler
    {
        


        /// <summary>
        /// Keys for the property bag and the migration element. Serialize and Export write each
        /// value under one of these names, and Serialize and Import read it back by the same name.
        /// Renaming a key makes values that were stored earlier load as their defaults.
        /// </summary>
        private const String CRAWLERTAG          = "CRAWLERTAG";
        private const String CONTENTLANG         = "CONTENTLANG";
        private const String DSCRAWLPROVIDERCLSID = "DSCRAWLPROVIDERCLSID";
        private const String STARTLOCATION       = "STARTLOCATION";
        private const String CHECKLINKONLY       = "CHECKLINKONLY";

        private const String EXPIRENUM           = "EXPIRENUM";
        private const String EXPIREUNITS         = "EXPIREUNITS";
        private const String DELETENUM           = "DELETENUM";
        private const String DELETEUNITS         = "DELETEUNITS";
        private const String REFRESHNUM          = "REFRESHNUM";
        private const String REFRESHUNITS        = "REFRESHUNITS";
        private const String SETTINGS            = "SETTINGS";
        private const String DATASOURCEID        = "DATASOURCEID";

        /// <summary>
        /// Used only in migration elements, because in Serialize the taxonomist writes its own
        /// state into the bag.
        /// </summary>
        private const String TAXSETTINGS         = "TAXSETTINGS";
        
        /// <summary>
        /// PerformUpgrade also reads and writes this key, adding an empty bag to any stored crawler
        /// that lacks one.
        /// </summary>
        private const String RUNTIMECONFIGURATION = "RUNTIMECONFIGURATION";


        /// <summary>
        /// Names of the complex elements that Export opens and Import expects; the card ACL element
        /// is nested inside the crawler element.
        /// </summary>
        private const String ELEMENT_CARDACL     = "CARDACL";
        private const String ELEMENT_PTCRAWLER   = "PTCRAWLER";

                               
        
        private String m_CrawlProviderCLSID;
        /// <summary>
        /// Null until it is set, restored, or filled lazily by GetContentLanguage from the server
        /// configuration.
        /// </summary>
        private String m_ContentLanguage;
        private String m_CrawlerTag;
        private IPTDocumentTypeMap m_DocumentTypeMap;
        private IPTTaxonomist m_Taxonomist;
        /// <summary>
        /// Stays null on a new crawler until SetStartLocation, a restore or an import assigns it.
        /// </summary>
        private IXPPropertyBag m_StartLocation;
        /// <summary>
        /// Created empty in the constructor, so on a new crawler it is non-null, unlike
        /// m_StartLocation.
        /// </summary>
        private IXPPropertyBag crawlerRuntimeConfiguration;
        private IPTAccessList m_CardACL;
        /// <summary>
        /// Each timing setting is a pair made of a units code and a count; GetCardRefreshSetting
        /// returns one pair as a table row.
        /// </summary>
        private int m_RefreshRateUnits;
        private int m_RefreshRateNumber;
        private int m_MissingDocDeletionDelayUnits;
        private int m_MissingDocDeletionDelayNumber;
        private int m_ExpirationDelayUnits;
        private int m_ExpirationDelayNumber;
        private bool m_CheckLinkOnly;
        /// <summary>
        /// Zero means no data source. Restoring a bag whose DATASOURCEID is missing or zero makes
        /// Serialize throw.
        /// </summary>
        private int m_DataSourceID = 0;
        private int m_Settings = 0;
        /// <summary>
        /// Set by Initialize, by Serialize when loading, and by Import. While it is false, storing
        /// and the location, runtime configuration, description and data source accessors throw.
        /// </summary>
        private bool m_Initialized = false;
        /// <summary>
        /// Makes GetCardACL prepare the list only once per instance. It is set only after
        /// preparation succeeds, so a failed attempt is retried on the next call.
        /// </summary>
        private bool m_AlreadyPreparedCardACL = false;
        /// <summary>
        /// Set on restore or import so that GetCardACL keeps the loaded entries instead of seeding
        /// the default owner and group entries.
        /// </summary>
        private bool m_BeenRestored = false;

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCrawler));
                
        /// <summary>
        /// Builds an unbound crawler with default timings (refresh 6/3, deletion 5/2, expiration
        /// 0/1). When loading, Serialize defaults every missing timing key to 0 instead, so a bag
        /// that lacks those keys restores zeros rather than these values.
        /// </summary>
        public PTCrawler(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
        {
            SetName("New Crawler");
            SetDescription("");
            m_DocumentTypeMap = new PTDocumentTypeMap(serverContext, session);
            crawlerRuntimeConfiguration = PortalObjectsFactory.CreatePropertyBag();
            m_Taxonomist = new PTTaxonomist(serverContext, session);
            m_CardACL = new PTAccessList();
            m_Settings = 5;
            m_RefreshRateUnits = 6;
            m_RefreshRateNumber = 3;
            m_MissingDocDeletionDelayUnits = 5;
            m_MissingDocDeletionDelayNumber = 2;
            m_ExpirationDelayUnits = 0;
            m_ExpirationDelayNumber = 1;
            m_CheckLinkOnly = false;
        }
        
        /// <summary>
        /// Writes or reads the crawler's whole state in one bag. The taxonomist goes first, then
        /// the base object, then the crawler's own keys, then the document type map and finally the
        /// card ACL. Both directions use this same order.
        /// </summary>
        public override void Serialize(IXPPropertyBag bag, bool storing)
        {
            try
            {
                // Refuses to store a freshly constructed crawler until Initialize or a restore has
                // set m_Initialized.
                if(storing && !m_Initialized)
                {
                    ThrowException("Can not store a Crawler without initializing it with a Data Source first.", (int)XPErrorConstants.XPE_CLASS_NOT_INITIALIZED);
                }

                ((PTBasePersist)(object)m_Taxonomist).Serialize(bag, storing);

                base.Serialize(bag, storing);

                // Filled per direction. Storing goes through GetCardACL, so default entries are
                // seeded and names are resolved before the list is written. Loading fills the
                // existing m_CardACL directly.
                IPTAccessList cardACL = null;
                
                if(storing)
                {
                    // Only the crawler's own values are written in this branch; the document type
                    // map and card ACL follow after the branch.
                    PXPROPERTYBAG_SAVE(bag, STARTLOCATION, m_StartLocation);
                    PXPROPERTYBAG_SAVE(bag, RUNTIMECONFIGURATION, crawlerRuntimeConfiguration);
                    PXINT_SAVE(bag, DATASOURCEID, m_DataSourceID);
                    PXINT_SAVE(bag, SETTINGS, m_Settings);					               
                    PXINT_SAVE(bag, REFRESHUNITS, m_RefreshRateUnits);
                    PXINT_SAVE(bag, REFRESHNUM, m_RefreshRateNumber);
                    PXINT_SAVE(bag, DELETEUNITS, m_MissingDocDeletionDelayUnits);
                    PXINT_SAVE(bag, DELETENUM, m_MissingDocDeletionDelayNumber);
                    PXINT_SAVE(bag, EXPIREUNITS, m_ExpirationDelayUnits);
                    PXINT_SAVE(bag, EXPIRENUM, m_ExpirationDelayNumber);
                    PXINT_SAVE(bag, CHECKLINKONLY, m_CheckLinkOnly ? 1 : 0);
                    PXSTRING_SAVE(bag, DSCRAWLPROVIDERCLSID, m_CrawlProviderCLSID);
                    PXSTRING_SAVE(bag, CONTENTLANG, m_ContentLanguage);
                    PXSTRING_SAVE(bag, CRAWLERTAG, m_CrawlerTag);

                    cardACL = GetCardACL();
                }
                else
                {
                    m_StartLocation = PXPROPERTYBAG_LOAD(bag, STARTLOCATION, m_StartLocation);
                    crawlerRuntimeConfiguration = PXPROPERTYBAG_LOAD(bag, RUNTIMECONFIGURATION, crawlerRuntimeConfiguration);
                    m_DataSourceID = PXINT_LOAD(bag, DATASOURCEID, 0);
                    // Missing integer keys load as 0, except SETTINGS, which falls back to 5 as in
                    // the constructor. Missing string and bag keys fall back to the current field
                    // values.
                    m_Settings = PXINT_LOAD(bag, SETTINGS, 5);					               
                    m_RefreshRateUnits = PXINT_LOAD(bag, REFRESHUNITS, 0);
                    m_RefreshRateNumber = PXINT_LOAD(bag, REFRESHNUM, 0);
                    m_MissingDocDeletionDelayUnits = PXINT_LOAD(bag, DELETEUNITS, 0);
                    m_MissingDocDeletionDelayNumber = PXINT_LOAD(bag, DELETENUM, 0);
                    m_ExpirationDelayUnits = PXINT_LOAD(bag, EXPIREUNITS, 0);
                    m_ExpirationDelayNumber = PXINT_LOAD(bag, EXPIRENUM, 0);
                    // Saved as 1 or 0; any non-zero stored value loads as true.
                    m_CheckLinkOnly = PXINT_LOAD(bag, CHECKLINKONLY, 0) != 0;
                    
                    m_CrawlProviderCLSID = PXSTRING_LOAD(bag, DSCRAWLPROVIDERCLSID, m_CrawlProviderCLSID);
                    m_ContentLanguage = PXSTRING_LOAD(bag, CONTENTLANG, m_ContentLanguage);
                    m_CrawlerTag = PXSTRING_LOAD(bag, CRAWLERTAG, m_CrawlerTag);

                    cardACL = m_CardACL;

                    // Marking the object restored stops GetCardACL from replacing the ACL loaded
                    // below with defaults.
                    m_Initialized = true;
                    m_BeenRestored = true;
                }
                ((PTBasePersist)(object)m_DocumentTypeMap).Serialize(bag, storing);
                ((PTBasePersist)(object)cardACL).Serialize(bag, storing);
                // Checked only after every part has loaded. A bag with no DATASOURCEID key loads 0
                // and fails here.
                if(!storing && 0 == m_DataSourceID)
                {
                    ThrowException("Can not restore a Crawler without a valid Data Source ID.", (int)XPErrorConstants.XPE_INTERNAL_ERROR);
                }
            }
            catch(Exception e)
            {
                // Common error path used throughout: the exception is described with the method
                // name and argument values, logged as a warning and rethrown wrapped, so callers
                // see an XPException.
                String str = Global.DescribeFuncForError(e, "PTCrawler.Serialize", "bag", bag, "storing", storing);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Builds a new migration element while holding the object's sync lock. The basic object
        /// part is written first. It is followed by a PTCRAWLER complex element holding the
        /// taxonomist settings, destination folder references, both bags, the data source
        /// reference, every scalar setting and the local document type map. A nested CARDACL
        /// element comes last. Import reads the same layout back.
        /// </summary>
        public override IPTMigrationElement Export(IXPPropertyBag migrationConfigBag)
        {
            try
            {
                IPTMigrationElement me = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                
                bool saveLocal = true;

                lock (GetSynchronizeLock())
                {
                    ExportBasic(me, migrationConfigBag);
                
                    me.BeginComplexElement(ELEMENT_PTCRAWLER, saveLocal);
                    int taxSettings = m_Taxonomist.GetSettings();
                    MigrationHelpers.PXINT_SAVE(me, TAXSETTINGS, taxSettings);
                    Object[] destFolders = m_Taxonomist.GetDestinationFolders();
                    // Each folder ID is converted to an integer and wrapped in a migration
                    // reference. The DESTFOLDERS entry is left out entirely when the taxonomist
                    // has no folders.
                    if((destFolders != null) && (destFolders.Length > 0))
                    {
                        int len = destFolders.Length;
                        MigrationReference[] refs = new  MigrationReference[len];
                        for(int i=0; i<len; i++)
                            refs[i] = new MigrationReference(1, 17, XPConvert.ToInteger(destFolders[i]));
                        MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(me, "DESTFOLDERS", refs);
                    }
                    
                    MigrationHelpers.PXPROPERTYBAG_SAVE(me, STARTLOCATION, m_StartLocation);
                    MigrationHelpers.PXPROPERTYBAG_SAVE(me, RUNTIMECONFIGURATION, crawlerRuntimeConfiguration);

                    // The data source is written as a reference rather than as a plain integer;
                    // Import takes the ID back out of that reference.
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(me, DATASOURCEID, new MigrationReference(1, 35, m_DataSourceID));
                    MigrationHelpers.PXINT_SAVE(me, SETTINGS, m_Settings);					               
                    MigrationHelpers.PXINT_SAVE(me, REFRESHUNITS, m_RefreshRateUnits);
                    MigrationHelpers.PXINT_SAVE(me, REFRESHNUM, m_RefreshRateNumber);
                    MigrationHelpers.PXINT_SAVE(me, DELETEUNITS, m_MissingDocDeletionDelayUnits);
                    MigrationHelpers.PXINT_SAVE(me, DELETENUM, m_MissingDocDeletionDelayNumber);
                    MigrationHelpers.PXINT_SAVE(me, EXPIREUNITS, m_ExpirationDelayUnits);
                    MigrationHelpers.PXINT_SAVE(me, EXPIRENUM, m_ExpirationDelayNumber);
                    MigrationHelpers.PXINT_SAVE(me, CHECKLINKONLY, m_CheckLinkOnly ? 1 : 0);
                    MigrationHelpers.PXSTRING_SAVE(me, DSCRAWLPROVIDERCLSID, m_CrawlProviderCLSID);
                    MigrationHelpers.PXSTRING_SAVE(me, CONTENTLANG, m_ContentLanguage);
                    MigrationHelpers.PXSTRING_SAVE(me, CRAWLERTAG, m_CrawlerTag);

                    ((PTDocumentTypeMap)m_DocumentTypeMap).ExportLocalMap(me, migrationConfigBag);

                    // Goes through GetCardACL rather than the field, so an unrestored crawler
                    // exports its default owner and group entries.
                    IPTAccessList cardACL = GetCardACL();
                    me.BeginComplexElement(ELEMENT_CARDACL, saveLocal);
                    ((PTAccessList)(object)cardACL).Export(me);
                    me.EndComplexElement(ELEMENT_CARDACL);

                    

                    me.EndComplexElement(ELEMENT_PTCRAWLER);
                }

                return me;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.Export", "migrationConfigBag", migrationConfigBag);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Reverses Export under the sync lock. Most settings fall back to their current values
        /// when their key is absent, so a partial element leaves those fields as they were. The
        /// data source ID changes only when a reference is present.
        /// </summary>
        public override void Import(IPTMigrationElement me, IXPPropertyBag migrationConfigBag)
        {
            try
            {
                bool saveLocal = false;
                
                lock (GetSynchronizeLock())
                {
                    ImportBasic(me, migrationConfigBag);
                
                    me.BeginComplexElement(ELEMENT_PTCRAWLER, saveLocal);
                    
                    // Unlike the other keys, a missing TAXSETTINGS resets the taxonomist settings
                    // to 0 instead of keeping the current value.
                    int taxSettings = MigrationHelpers.PXINT_LOAD(me, TAXSETTINGS, 0);
                    m_Taxonomist.SetSettings(taxSettings);
                    MigrationReference[] refs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(me, "DESTFOLDERS");
                    // When the element has no DESTFOLDERS, the taxonomist keeps its existing
                    // folders instead of having them cleared.
                    if((refs != null) && (refs.Length > 0))
                    {
                        int len = refs.Length;
                        Object[] ids = new Object[len];
                        for(int i=0; i<len; i++)
                            ids[i] = refs[i].GetObjectID();
                        m_Taxonomist.SetDestinationFolders(ids);
                    }
                    
                    m_StartLocation = MigrationHelpers.PXPROPERTYBAG_LOAD(me, STARTLOCATION, m_StartLocation);
                    crawlerRuntimeConfiguration = MigrationHelpers.PXPROPERTYBAG_LOAD(me, RUNTIMECONFIGURATION, crawlerRuntimeConfiguration);
                    
                    MigrationReference dataSourceRef = MigrationHelpers.PXOBJECTREFERENCE_LOAD(me, DATASOURCEID);
                    if(dataSourceRef != null)
                        m_DataSourceID = dataSourceRef.GetObjectID();
                    m_Settings = MigrationHelpers.PXINT_LOAD(me, SETTINGS, m_Settings);					               
                    m_RefreshRateUnits = MigrationHelpers.PXINT_LOAD(me, REFRESHUNITS, m_RefreshRateUnits);
                    m_RefreshRateNumber = MigrationHelpers.PXINT_LOAD(me, REFRESHNUM, m_RefreshRateNumber);
                    m_MissingDocDeletionDelayUnits = MigrationHelpers.PXINT_LOAD(me, DELETEUNITS, m_MissingDocDeletionDelayUnits);
                    m_MissingDocDeletionDelayNumber = MigrationHelpers.PXINT_LOAD(me, DELETENUM, m_MissingDocDeletionDelayNumber);
                    m_ExpirationDelayUnits = MigrationHelpers.PXINT_LOAD(me, EXPIREUNITS, m_ExpirationDelayUnits);
                    m_ExpirationDelayNumber = MigrationHelpers.PXINT_LOAD(me, EXPIRENUM, m_ExpirationDelayNumber);
                    // The current flag is passed as the default, in 1/0 form, so an absent key
                    // keeps it unchanged.
                    m_CheckLinkOnly = MigrationHelpers.PXINT_LOAD(me, CHECKLINKONLY, m_CheckLinkOnly ? 1 : 0) != 0;
                    m_CrawlProviderCLSID = MigrationHelpers.PXSTRING_LOAD(me, DSCRAWLPROVIDERCLSID, m_CrawlProviderCLSID);
                    m_ContentLanguage = MigrationHelpers.PXSTRING_LOAD(me, CONTENTLANG, m_ContentLanguage);
                    m_CrawlerTag = MigrationHelpers.PXSTRING_LOAD(me, CRAWLERTAG, m_CrawlerTag);

                    ((PTDocumentTypeMap)m_DocumentTypeMap).ImportLocalMap(me, migrationConfigBag);
                    
                    me.BeginComplexElement(ELEMENT_CARDACL, saveLocal);
                    ((PTAccessList)(object)m_CardACL).Import(me, GetInternalSession()); 
                    me.EndComplexElement(ELEMENT_CARDACL);
                    
                    me.EndComplexElement(ELEMENT_PTCRAWLER);

                    m_Initialized = true;
                    m_BeenRestored = true;
                }
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.Import", "me", me, "migrationConfigBag", migrationConfigBag);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Fixed class ID 38, the same value PerformUpgrade passes when it loads and stores crawler
        /// properties.
        /// </summary>
        public override int GetClassID()
        {
            try
            {
                return 38;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetClassID");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// With execute false, runs COUNT_REJECTS_MEMORY bound to this crawler's object ID and
        /// returns the integer in the first column of the first row. With execute true, runs
        /// CLEAR_REJECTS_MEMORY with the same single parameter and returns Execute's result.
        /// Calling with false first therefore gives a count before anything is cleared.
        /// </summary>
        public virtual int ClearCardRejectsMemory(bool execute)
        {
            try
            {
                int crawlerId = GetObjectID();
                int ret = 0;
                String sql;
                if(execute)
                {
                    sql = DirPkgSQL.GetQuery("CLEAR_REJECTS_MEMORY");
                    IOKDBCommand cmd = InternalSession.GetDatabaseService().CreatePTCommand(sql);
                    cmd.SetInt(0, crawlerId);
                    ret = cmd.Execute();
                }
                else
                {
                    sql = DirPkgSQL.GetQuery("COUNT_REJECTS_MEMORY");
                    IOKDBCursor cur = InternalSession.GetDatabaseService().CreatePTCursor(sql);
                    cur.SetInt(0, crawlerId);
                    IOKDBResultSet rs = cur.Open(1);
                    IOKDBRow row = rs.GetRow(0);
                    ret = row.GetInt(0);
                }
                return ret;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.ClearCardRejectsMemory", "execute", execute);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Uses the same count-or-clear pattern as ClearCardRejectsMemory, with a second switch.
        /// When scopeDataSource is false it binds this crawler's object ID; when true it binds
        /// m_DataSourceID and uses the _DATASOURCE query variants. Example: (false, true) counts
        /// through COUNT_DELETED_CARDS_MEMORY_DATASOURCE using the data source ID.
        /// </summary>
        public virtual int ClearDeletedCardsMemory(bool execute, bool scopeDataSource)
        {
            try
            {
                int ret = 0;

                if (execute)
                {
                    IOKDBCommand cmd = null;
                    if (!scopeDataSource)
                    {
                        String sql = DirPkgSQL.GetQuery("CLEAR_DELETED_CARDS_MEMORY");
                        int crawlerId = GetObjectID();
                        cmd = InternalSession.GetDatabaseService().CreatePTCommand(sql);
                        cmd.SetInt(0, crawlerId);
                    }
                    else
                    {
                        String sql = DirPkgSQL.GetQuery("CLEAR_DELETED_CARDS_MEMORY_DATASOURCE");
                        cmd = InternalSession.GetDatabaseService().CreatePTCommand(sql);                        
                        // m_DataSourceID is not checked here; on an uninitialized crawler it is
                        // still 0 and is bound as 0.
                        cmd.SetInt(0, m_DataSourceID);
                    }
                    ret = cmd.Execute();
                }
                else
                {
                    IOKDBCursor cur = null;
                    if (!scopeDataSource)
                    {
                        String sql = DirPkgSQL.GetQuery("COUNT_DELETED_CARDS_MEMORY");
                        cur = InternalSession.GetDatabaseService().CreatePTCursor(sql);
                        int crawlerId = GetObjectID();
                        cur.SetInt(0, crawlerId);
                    }
                    else
                    {
                        String sql = DirPkgSQL.GetQuery("COUNT_DELETED_CARDS_MEMORY_DATASOURCE");
                        cur = InternalSession.GetDatabaseService().CreatePTCursor(sql);
                        cur.SetInt(0, m_DataSourceID);
                    }
                    IOKDBResultSet rs = cur.Open(1);
                    IOKDBRow row = rs.GetRow(0);
                    ret = row.GetInt(0);
                }
                return ret;
            }
            catch (Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.ClearDeletedCardsMemory", "execute", execute, "scopeDataSource", scopeDataSource);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Prepares the card ACL on the first successful call; later calls return the same list
        /// object without any further lookups.
        /// </summary>
        public virtual IPTAccessList GetCardACL()
        {
            try
            {				
                if(!m_AlreadyPreparedCardACL)
                {
                    // Defaults are seeded only in lock state 2 and only if the object was never
                    // restored or imported. The owner is added as a class 1 entry and ID 1 as a
                    // class 2 entry; FillACLNamesAndRemoveBrokenLinks later resolves these against
                    // users and user groups.
                    if( 2 == GetLockState() && !m_BeenRestored )
                    {
                        m_CardACL.Clear();
                        int userId = GetOwnerID();
                        m_CardACL.Add(1, userId, 7, "", -1, false);
                        m_CardACL.Add(2, 1, 15, "", -1, true);
                    }
                    CheckSessionAvailable();
                    // Fills in entry names and drops non-read-only entries whose user or group no
                    // longer exists. This needs a live session, hence the check first.
                    FillACLNamesAndRemoveBrokenLinks(GetSession(), m_CardACL);
                    m_AlreadyPreparedCardACL = true;
                }
                return m_CardACL;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardACL");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// The plain timing getters return the stored fields directly and need no initialization.
        /// </summary>
        public virtual int GetCardExpirationDelayUnits()
        {
            try
            {
                return m_ExpirationDelayUnits;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardExpirationDelayUnits");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual int GetCardExpirationDelayValue()
        {
            try
            {
                return m_ExpirationDelayNumber;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardExpirationDelayValue");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual int GetCardMissingDocumentDeletionDelayUnits()
        {
            try
            {
                return m_MissingDocDeletionDelayUnits;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardMissingDocumentDeletionDelayUnits");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual int GetCardMissingDocumentDeletionDelayValue()
        {
            try
            {
                return m_MissingDocDeletionDelayNumber;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardMissingDocumentDeletionDelayValue");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual int GetCardRefreshRateUnits()
        {
            try
            {
                return m_RefreshRateUnits;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardRefreshRateUnits");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual int GetCardRefreshRateValue()
        {
            try
            {
                return m_RefreshRateNumber;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardRefreshRateValue");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Returns a one-row, two-column table of [units, number] for the selected pair: 1 is the
        /// refresh rate, 2 the expiration delay and 3 the missing document deletion delay. Any
        /// other value returns [0, 0] rather than failing. Example: with the constructor defaults,
        /// 1 gives [6, 3] and 3 gives [5, 2].
        /// </summary>
        public virtual Object[][] GetCardRefreshSetting(int refreshSetting)
        {
            try
            {
                int units = 0;
                int numbers = 0;
                switch(refreshSetting)
                {
                    case 1:
                        units = m_RefreshRateUnits;
                        numbers = m_RefreshRateNumber;
                        break;
                    case 2:
                        units = m_ExpirationDelayUnits;
                        numbers = m_ExpirationDelayNumber;
                        break;
                    case 3:
                        units = m_MissingDocDeletionDelayUnits;
                        numbers = m_MissingDocDeletionDelayNumber;
                        break;
                }                
                Object[][] retRows = new Object[1][];
                for(int i=0; i<1; i++)
                    retRows[i] = new Object[2];
                retRows[0][0] = units;
                retRows[0][1] = numbers;
                return retRows;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCardRefreshSetting", "refreshSetting", refreshSetting);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual bool GetCheckLinkOnly()
        {
            try
            {
                return m_CheckLinkOnly;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCheckLinkOnly");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// When no language has been set, reads server configuration parameter 39 and caches it in
        /// the field. Later Serialize or Export calls then write that value just as if it had been
        /// set explicitly.
        /// </summary>
        public virtual String GetContentLanguage()
        {
            try
            {
                if(null == m_ContentLanguage)
                {
                    m_ContentLanguage = (String) GetInternalSession().GetServerConfigParameter(39);
                }
                return m_ContentLanguage;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetContentLanguage");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Requires initialization, yet always returns an empty string.
        /// </summary>
        public virtual String GetCrawlDescription()
        {
            try
            {
                CheckInitialized();
                return "";
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCrawlDescription");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual String GetCrawlerTag()
        {
            try
            {
                return m_CrawlerTag;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCrawlerTag");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Throws before initialization rather than returning the default of 0.
        /// </summary>
        public virtual int GetDataSourceID()
        {
            try
            {
                CheckInitialized();
                return m_DataSourceID;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetDataSourceID");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Returns the crawler's own map object, so changes made through it change this crawler.
        /// </summary>
        public virtual IPTDocumentTypeMap GetDocumentTypeMap()
        {
            try
            {
                return m_DocumentTypeMap;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetDocumentTypeMap");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual int GetSettings()
        {
            try
            {
                return m_Settings;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetSettings");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Marks the object dirty even though it only reads, because the caller receives the bag
        /// held in the field and can change it in place.
        /// </summary>
        public virtual IXPPropertyBag GetStartLocation()
        {
            try
            {
                CheckInitialized();
                SetDirty(true);
                return m_StartLocation;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetStartLocation");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Same contract as GetStartLocation: requires initialization, returns the field's own bag
        /// and marks the object dirty.
        /// </summary>
        public virtual IXPPropertyBag GetCrawlerRuntimeConfiguration()
        {
            try
            {
                CheckInitialized();
                SetDirty(true);
                return crawlerRuntimeConfiguration;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCrawlerRuntimeConfiguration");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Stores the caller's bag reference itself, so later changes the caller makes to that bag
        /// also change this crawler.
        /// </summary>
        public virtual void SetCrawlerRuntimeConfiguration(IXPPropertyBag bag)
        {
            try
            {
                CheckInitialized();
                this.crawlerRuntimeConfiguration = bag;
                SetDirty(true);
            }
            catch (Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetCrawlerRuntimeConfiguration", "bag", bag);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        public virtual IPTTaxonomist GetTaxonomist()
        {
            try
            {
                return m_Taxonomist;
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.GetTaxonomist");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Binds the crawler to a data source. It records the ID, takes the crawl provider CLSID
        /// from the source's provider, and rebuilds the local document type map from the global
        /// one, keeping only the sections the provider lists. A crawler that is already initialized
        /// can be re-bound only while GetLockState returns 2.
        /// </summary>
        public virtual void Initialize(int dataSourceID)
        {
            try
            {
                // Accepts IDs from 100 to 2147483632 inclusive, plus the special value -1.
                // Example: 99 and 0 throw, while 100 and -1 pass.
                if ((dataSourceID < 100 || dataSourceID > 2147483632) && dataSourceID != -1)
                {
                    ThrowException("ERROR in PTCrawler.Initialize, invalid DataSouce ID.", (int)XPErrorConstants.XPE_INVALID_OBJECT_ID);
                }
                // A restored or already bound crawler counts as initialized here.
                if (m_Initialized && 2 != GetLockState())
                {
                    ThrowException("ERROR in PTCrawler.Initialize, invalid action - crawler already has a Data Source.", -2147024891);
                }

                m_DataSourceID = dataSourceID;
                CheckSessionAvailable();
                IPTDataSourceProvider dataSourceProvider = null;
                // For -1, a provider is created from the {DUMMY} identifier, no data source is
                // opened and the image UUID is left unchanged. For any other ID, the data source
                // is opened and its image UUID is copied onto the crawler.
                if (m_DataSourceID == -1)
                {
                    dataSourceProvider = ProvidersFactory.CreateDataSourceProvider("{DUMMY}");
                }
                else
                {		        
                    IPTDataSource p_DataSource = (IPTDataSource) GetSession().GetDataSources().Open(m_DataSourceID,false);
                    dataSourceProvider = p_DataSource.GetDataSourceProvider();
                    SetImageUUID(((IPTObject)p_DataSource).GetImageUUID());
                }

                m_CrawlProviderCLSID = dataSourceProvider.GetDataSourceCrawlProviderCLSID();

                // filter the full map down to the mapped sections for this data source
                Object[][] sections = dataSourceProvider.GetDocumentTypeMapSections();
                // Provider section IDs come from the first row of the returned table. A null table
                // or a null first row counts as zero sections, so every section is dropped.
                int numberOfSections = (sections != null && sections[0] != null ) ? sections[0].Length : 0;

                CheckSessionAvailable();
                // Opens global object 1 as the document type map. Its sections drive the loop
                // below, and the mappings of each kept section are copied into the local map. The
                // local map is cleared first so that sections from a previous binding do not
                // survive.
                IPTDocumentTypeMap docTypeMap = (IPTDocumentTypeMap) GetSession().OpenGlobalObject(1,false);
                IPTQueryResult dtResult = docTypeMap.GetSections();
                m_DocumentTypeMap.Clear();
                for(int i=0, rowCount=dtResult.RowCount(); i < rowCount; i++)
                {
                    bool keepIt = false;
                    int sectionId = dtResult.ItemAsInt(i, 65536);

                    // Searches the provider's IDs linearly for this section ID, stopping at the
                    // first match. Example: global sections 10, 20 and 30 with provider sections
                    // 30 and 20 leave the local map holding only 20 and 30.
                    for(int j=0; j<numberOfSections && !keepIt; j++)
                    {
                        int dpSectionId = XPConvert.ToInteger(sections[0][j]);
                        if(dpSectionId == sectionId)
                            keepIt = true;
                    }

                    if(keepIt)
                        m_DocumentTypeMap.SetMappings(sectionId, (Object[][]) docTypeMap.GetMappings(sectionId));
                }
                // Initializes the local map with the session only after all kept sections have
                // been set.
                m_DocumentTypeMap.Initialize(GetSession());

                m_Initialized = true;
                SetDirty(true);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.Initialize", "dataSourceID", dataSourceID);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// The timing setters store a units code and a count without validating them and mark the
        /// object dirty; they need no initialization.
        /// </summary>
        public virtual void SetCardExpirationDelay(int timeUnits, int number)
        {
            try
            {
                m_ExpirationDelayUnits = timeUnits;
                m_ExpirationDelayNumber = number;
                SetDirty(true);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetCardExpirationDelay", "timeUnits", timeUnits, "number", number);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual void SetCardMissingDocumentDeletionDelay(int timeUnits, int number)
        {
            try
            {
                m_MissingDocDeletionDelayUnits = timeUnits;
                m_MissingDocDeletionDelayNumber = number;
                SetDirty(true);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetCardMissingDocumentDeletionDelay", "timeUnits", timeUnits, "number", number);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual void SetCardRefreshRate(int timeUnits, int number)
        {
            try
            {
                m_RefreshRateUnits = timeUnits;
                m_RefreshRateNumber = number;
                SetDirty(true);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetCardRefreshRate", "timeUnits", timeUnits, "number", number);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual void SetCheckLinkOnly(bool checkLinkOnly)
        {
            try
            {
                m_CheckLinkOnly = checkLinkOnly;
                SetDirty(true);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetCheckLinkOnly", "checkLinkOnly", checkLinkOnly);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// The content language and crawler tag setters take the sync lock, unlike the other
        /// setters here.
        /// </summary>
        public virtual void SetContentLanguage(String val)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_ContentLanguage = val;
                    SetDirty(true);
                }
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetContentLanguage", "val", val);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual void SetCrawlerTag(String val)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_CrawlerTag = val;
                    SetDirty(true);
                }
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetCrawlerTag", "val", val);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        public virtual void SetSettings(int val)
        {
            try
            {
                m_Settings = val;
                SetDirty(true);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetSettings", "val", val);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Replaces the start location reference and, like the getter, requires initialization.
        /// </summary>
        public virtual void SetStartLocation(IXPPropertyBag bag)
        {
            try
            {
                CheckInitialized();
                m_StartLocation = bag;
                SetDirty(true);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetStartLocation", "bag", bag);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        /// <summary>
        /// Parses the XML into a fresh property bag and delegates to the bag overload. An
        /// uninitialized crawler therefore still throws, but only after the parse.
        /// </summary>
        public virtual void SetStartLocation(String xml)
        {
            try
            {
                IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
                bag.LoadFromXML(xml);
                SetStartLocation(bag);
            }
            catch(Exception e)
            {
                String str = Global.DescribeFuncForError(e, "PTCrawler.SetStartLocation", "xml", xml);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
        
        /// <summary>
        /// Shared guard for the members that need a data source binding or a restored state.
        /// </summary>
        private void CheckInitialized()
        {
            if(!m_Initialized)
            {
                ThrowException("ERROR in PTCrawler. Crawler is not yet initialized, and the requested property is not unavailable.", (int)XPErrorConstants.XPE_CLASS_NOT_INITIALIZED);
            }
        }
        
        /// <summary>
        /// Walks the ACL from the last entry to the first, so removing entry i does not shift
        /// entries that have not been visited yet. Class 2 entries are looked up among user groups
        /// and class 1 entries among users. A hit sets the entry's name from the first row of the
        /// query result; a miss removes the entry unless it is read-only.
        /// </summary>
        private static void FillACLNamesAndRemoveBrokenLinks(IPTSession session, IPTAccessList ACL)
        {
            IPTObjectManager objMan = null;
            int ACLSize = ACL.GetCount();
            for(int i=ACLSize-1; i >= 0; i--)
            {
                IPTAccessListEntry entry = ACL.GetItem(i);
                switch(entry.GetClassID())
                {
                    case 2:
                        objMan = session.GetUserGroups();
                        break;
                    case 1:
                        objMan =session.GetUsers();
                        break;
                }
                if(objMan != null)
                {
                    // get the name for this entry
                    IPTQueryResult qr = objMan.QuerySingleObject(entry.GetObjectID());
                    if(qr.RowCount() > 0)
                    {
                        entry.SetName(qr.ItemAsString(0, 16));
                    }
                    else
                    {
                        if(!entry.GetReadOnly())
                        {
                            // this entry points to an object that no longer exists - remove the entry
                            ACL.Remove(i);		
                        }
                    }
                }
                else
                {
                    entry.SetName("<Unknown>");
                }
            }
        }


        /// <summary>
        /// These three pair-style getters always throw. The separate units and value getters, and
        /// GetCardRefreshSetting, return the same data.
        /// </summary>
        public virtual void GetCardExpirationDelay(Object parm1, Object parm2)
        {
            throw ThrowException("Not implemented", (int)XPErrorConstants.XPE_NOT_IMPLEMENTED);
        }
        public virtual void GetCardMissingDocumentDeletionDelay(Object parm1, Object parm2)
        {
            throw ThrowException("Not implemented", (int)XPErrorConstants.XPE_NOT_IMPLEMENTED);
        }
        public virtual void GetCardRefreshRate(Object parm1, Object parm2)
        {
            throw ThrowException("Not implemented", (int)XPErrorConstants.XPE_NOT_IMPLEMENTED);
        }

        /// <summary>
        /// Runs only when upgrading from version 4.5 or earlier. For each crawler ID returned by
        /// UPGRADE_SELECT_CRAWLERS, it loads the stored bag and has a PTAccessList load, upgrade
        /// and save its part of that same bag. It then adds a runtime configuration bag if one is
        /// missing and writes the bag back.
        /// </summary>
        public static void PerformUpgrade(server.impl.admin.PTUpgradeManager pUpgradeManager)
        {
            if (pUpgradeManager.GetVersionUpgradingFrom() <= 4.5)
            {
                InternalSession session = pUpgradeManager.GetInternalSession();
                String sql = DirPkgSQL.GetQuery("UPGRADE_SELECT_CRAWLERS");
                IOKDBCursor cur = session.CreateCursor(sql, 7200);
                IOKDBResultSet rs = cur.Open(-1);

                int numRows = rs.GetNumRows();
                for (int i = 0; i < numRows; i++)
                {
                    IOKDBRow row = rs.GetRow(i);
                    int crawlerId = row.GetInt(0);
                    try
                    {
                        logger.Info("Upgrading Crawler ID " + crawlerId);
                        IXPPropertyBag bag = pUpgradeManager.LoadObjectProperties(38, crawlerId);

                        // The access list reads from and writes to the crawler's own property bag,
                        // so the upgraded ACL data replaces the old data in that bag.
                        PTAccessList upgradingACL = new PTAccessList();
                        IPTPersist persisted = upgradingACL;
                        persisted.Load(bag);
                        upgradingACL.UpgradeObject(38);
                        persisted.Save(bag);

                        // Add a runtime configuration bag where one is missing.
                        IXPPropertyBag runtimeBag = PTBasePersist.PXPROPERTYBAG_LOAD(bag, RUNTIMECONFIGURATION, null);
                        if (runtimeBag == null)
                        {
                            runtimeBag = PortalObjectsFactory.CreatePropertyBag();
                            PTBasePersist.PXPROPERTYBAG_SAVE(bag, RUNTIMECONFIGURATION, runtimeBag);
                        }

                        pUpgradeManager.StoreObjectProperties(38, crawlerId, bag);
                    }
                    catch (server.marshalers.PTException ex)
                    {
                        // A PTException on one crawler is recorded and the loop moves on to the
                        // next crawler. Other exception types are not caught here and stop the
                        // upgrade.
                        pUpgradeManager.RecordErrorAndContinue(ex, "Error upgrading Crawler, continuing with other Crawlers");
                    }
                }
            }
        }

    }
}
