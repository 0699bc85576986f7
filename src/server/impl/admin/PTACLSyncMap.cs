/*
 * Keeps mappings between external domain or group names and portal names, and uses them to turn an
 * access list from an outside provider into a portal access list. AddMapping, RemoveMapping and
 * ClearMappings write mapping rows through the session, and AddMapping and RemoveMapping clear
 * this instance's m_bInitialized flag. The next GetACL on that instance then calls
 * BuildACLSyncMap, which refills the static caches shared by all instances under m_csACLSyncCache.
 * GetACL needs SetDataSourceID to have been called first. It tries each entry's own name and then
 * every mapped name, and resolves each candidate through LookupID. Export and Import move the
 * mapping rows through a migration element, and Import adds each row by calling AddMapping.
 */
using System;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.admin{	//----------------------------------------------------------
///<summary>Portal ACL Sync Mapping container implementation</summary>
//----------------------------------------------------------
	public class PTACLSyncMap:com.dalrilia.server.impl.core.PTBaseObject
                          ,IPTACLSyncMap
                          ,IPTMigratable
                          ,IPTUnknown
                           {
	#region ClassMembers
		/// <summary>
		/// Shared by all instances; the catch blocks write warnings to it and BuildACLSyncMap
		/// writes info lines about cache rebuilds.
		/// </summary>
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.Directory, typeof(PTACLSyncMap));
	#endregion ClassMembers
    #region Members
    	/// <summary>
    	/// Every cursor, command, transaction and job log message goes through this session;
    	/// Initialize can replace the one passed to the constructor.
    	/// </summary>
    	private com.dalrilia.server.impl.core.InternalSession m_InternalSession = null; 
    	/// <summary>
    	/// Becomes true once RetrieveUUID has fetched the UUID or Import has read one, so later
    	/// calls return m_strObjectUUID without another lookup.
    	/// </summary>
    	private bool m_bUUIDInitialized = false;
		private string m_strObjectUUID = "";
		/// <summary>
		/// Placeholder for an empty to-string in AddMapping and RemoveMapping, and for a null
		/// domain in GetACL; a candidate domain equal to it makes GetACL look up the bare name with
		/// no domain prefix.
		/// </summary>
		private const string c_bstrtNullMappingString = "_PT_";
		/// <summary>
		/// Uppercased external group name to a list of uppercased mapped group names, loaded by
		/// BuildACLSyncMap from group-type mapping rows.
		/// </summary>
		private static com.dalrilia.openfoundation.util.XPHashtable m_mapACLSyncGroups = null;
		/// <summary>
		/// Uppercased external domain name to a list of uppercased mapped domain names, loaded from
		/// domain-type mapping rows.
		/// </summary>
		private static com.dalrilia.openfoundation.util.XPHashtable m_mapACLSyncDomains = null;
		/// <summary>
		/// Uppercased portal group name to its object ID; BuildACLSyncMap loads every group up
		/// front, so LookupID never queries for groups.
		/// </summary>
		private static com.dalrilia.openfoundation.util.XPHashtable m_mapGroupIDs = null;
		/// <summary>
		/// Uppercased user name to object ID, filled lazily by LookupID as users are resolved
		/// during GetACL.
		/// </summary>
		private static com.dalrilia.openfoundation.util.XPHashtable m_mapUserIDs = null;
		/// <summary>
		/// User names whose query found no user, so that LookupID skips the query when the same
		/// name turns up again.
		/// </summary>
		private static com.dalrilia.openfoundation.util.XPHashtable m_mapNotFound = null;
		/// <summary>
		/// Uppercased authentication source prefix strings; GetACL never records a domain in this
		/// set as unmapped.
		/// </summary>
		private static com.dalrilia.openfoundation.util.XPHashtable m_mapAuthSourcePrefixes = null;
		/// <summary>
		/// Uppercased external domains already recorded as unmapped. Each one is inserted into the
		/// database at most once until the next rebuild clears this map.
		/// </summary>
		private static com.dalrilia.openfoundation.util.XPHashtable m_mapUnmapped = null;
		/// <summary>
		/// Guards all seven static maps and the writes to m_bInitialized; LookupID and the
		/// unmapped-domain insert in GetACL also take it.
		/// </summary>
		private static object m_csACLSyncCache = new object();
		/// <summary>
		/// Per instance, even though the caches are static: set at the end of BuildACLSyncMap and
		/// cleared by AddMapping and RemoveMapping.
		/// </summary>
		private bool m_bInitialized = false;
		/// <summary>
		/// Data source written with each unmapped domain that GetACL inserts, and used as the
		/// filter when BuildACLSyncMap loads unmapped domains.
		/// </summary>
		private int m_lDataSourceID = 0;
		/// <summary>
		/// Set only by SetDataSourceID; GetACL throws while it is still false.
		/// </summary>
		private bool m_bInitializedForGetACLs = false;
    #endregion Members
    #region Constructors
	public PTACLSyncMap(com.dalrilia.server.impl.core.IInternalManagedObjectServerContext serverContext, com.dalrilia.server.impl.core.InternalSession session):base(serverContext, session)
	{
		m_InternalSession = session;
		m_bUUIDInitialized = false;
		m_strObjectUUID = "";
		m_bInitialized = false;
		m_lDataSourceID = 0;
		m_bInitializedForGetACLs = false;
		// The caches are static and shared by all instances, so they are created only once.
		lock(m_csACLSyncCache) {
			// Checked inside the lock so that constructors running at the same time create the
			// maps only once; all seven are created together, so a non-null group map means the
			// rest exist too.
			if(null==m_mapACLSyncGroups) {
				m_mapACLSyncGroups = new com.dalrilia.openfoundation.util.XPHashtable(0);
				m_mapACLSyncDomains = new com.dalrilia.openfoundation.util.XPHashtable(0);
				m_mapGroupIDs = new com.dalrilia.openfoundation.util.XPHashtable(0);
				m_mapUserIDs = new com.dalrilia.openfoundation.util.XPHashtable(0);
				m_mapNotFound = new com.dalrilia.openfoundation.util.XPHashtable(0);
				m_mapAuthSourcePrefixes = new com.dalrilia.openfoundation.util.XPHashtable(0);
				m_mapUnmapped = new com.dalrilia.openfoundation.util.XPHashtable(0);
			}
		}
	}
    #endregion Constructors
    #region Public methods
    //---------------------------------
    public override int GetClassID() {
		try {
			return 45;
		}
		catch(System.Exception e) {
			// Most public methods end this way: they build a message naming the method and its
			// arguments, log it as a warning and rethrow it wrapped in an XPException with the
			// original as the cause.
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.GetClassID");
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual IPTQueryResult QueryMappedItems(int lACLItemType) {
		// Lists the distinct strings on one side of the mapping table for one kind of item, as a
		// one-column query result.
		try {
			string cstrQuery;
			string cstrTwoQuery;
			com.dalrilia.openfoundation.util.XPArrayList cvProps;
			com.dalrilia.openkernel.db.IOKDBCursor pCursor;
			com.dalrilia.openkernel.db.IOKDBResultSet pResult;
			object[][] tbRes;
			// The from-strings query serves the portal-side item types (auth source category, user
			// group). The to-strings query serves the external-side types (external domain,
			// external group). Parameter 0 selects domain or group mapping rows.
			cstrQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_MAPPED_FROMSTRINGS");
			cstrTwoQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_MAPPED_TOSTRINGS");
			// Holds the single property ID that labels the returned column, chosen in each case to
			// match the query's side.
			cvProps=new com.dalrilia.openfoundation.util.XPArrayList();
			// The cursor is built, bound and opened while holding the object's synchronize lock.
			lock(GetSynchronizeLock()) {
				switch(lACLItemType) {
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_AUTHSOURCECATEGORY : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_FROMSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN);
						break;
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_EXTERNALDOMAIN : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_TOSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrTwoQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN);
						break;
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_USERGROUP : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_FROMSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP);
						break;
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_EXTERNALGROUP : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_TOSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrTwoQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP);
						break;
					// Any other item type throws before a cursor is created, and the outer catch
					// then wraps it.
					default : throw ThrowException("Unknown ACL Sync Item requested.", unchecked((int)0x80070057));
				}
				// Execute the query
				pResult=pCursor.Open(-1);
				// An empty result set gives a PTQueryResult whose row table is null, not an empty
				// table.
				tbRes=null;
				if(pResult.IsEmpty()==false) {
					tbRes=Global.InvertToPortalResultSet(pResult);
				}
				// Construct return object
				IPTQueryResult ptResult=new PTQueryResult(Global.ConvertToIntArray(cvProps), tbRes);
				return ptResult;
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.QueryMappedItems", "lACLItemType",lACLItemType);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual IPTQueryResult QueryMappingsForItem(int lACLItemType, string bstrString) {
		// Looks up the strings mapped to one given string, for the kind of item given, and returns
		// them as one labelled column.
		try {
			string cstrQuery;
			string cstrTwoQuery;
			com.dalrilia.openfoundation.util.XPArrayList cvProps;
			com.dalrilia.openkernel.db.IOKDBCursor pCursor;
			com.dalrilia.openkernel.db.IOKDBResultSet pResult;
			object[][] tbdRes;
			// For auth source category and user group, the first query is used and the result
			// column is labelled TOSTRING. For the external types, the second query is used and
			// the column is labelled FROMSTRING.
			cstrQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_MAPPINGS_FOR_TOSTRING");
			cstrTwoQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_MAPPINGS_FOR_FROMSTRING");
			cvProps=new com.dalrilia.openfoundation.util.XPArrayList();
			lock(GetSynchronizeLock()) {
				switch(lACLItemType) {
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_AUTHSOURCECATEGORY : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_TOSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN);
						break;
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_EXTERNALDOMAIN : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_FROMSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrTwoQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN);
						break;
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_USERGROUP : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_TOSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP);
						break;
					case PT_ACLSYNC_ITEMTYPES.PT_ACLSYNCITEM_EXTERNALGROUP : cvProps.Add(PT_PROPIDS.PT_PROPID_ACLSYNC_FROMSTRING);
						pCursor=m_InternalSession.CreateCursor(cstrTwoQuery);
						pCursor.SetInt(0, PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP);
						break;
					default : throw ThrowException("Unknown ACL Sync Item requested.", unchecked((int)0x80070057));
				}
				// The looked-up string is bound after the mapping type; for example, a user group
				// "Sales" gives parameters (group mapping type, "Sales") on the first query.
				pCursor.SetString(1, bstrString);
				// Execute the query
				pResult=pCursor.Open(-1);
				tbdRes=null;
				if(pResult.IsEmpty()==false) {
					tbdRes=Global.InvertToPortalResultSet(pResult);
				}
				// Construct return object
				IPTQueryResult ptResult=new PTQueryResult(Global.ConvertToIntArray(cvProps), tbdRes);
				return ptResult;
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.QueryMappingsForItem", "lACLItemType",lACLItemType, "bstrString",bstrString);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual void AddMapping(int lACLMappingType, string bstrFromString, string bstrToString) {
		try {
			// An empty or null to-string is stored as the placeholder so the row still has a
			// value; RemoveMapping makes the same substitution so that the pair matches.
			if(bstrToString==null || 0==bstrToString.Length) {
				bstrToString=(string)c_bstrtNullMappingString;
			}
			com.dalrilia.openkernel.db.IOKDBTransaction pTrans=null;
			try {
				// The insert and the unmapped-domain delete share one transaction, so a failure in
				// either step rolls back both.
				pTrans=m_InternalSession.BeginTrans();
				try {
					// Parameters in order: from-string, to-string, mapping type.
					String cstrQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_ADD_DOMAIN_MAPPING");
					com.dalrilia.openkernel.db.IOKDBCommand pCommand=m_InternalSession.CreateCommand(cstrQuery);
					pCommand.SetString(0, bstrFromString);
					pCommand.SetString(1, bstrToString);
					pCommand.SetInt(2, lACLMappingType);
					pCommand.Execute(pTrans);
				}
				catch(System.Exception) {
					//constraint violation, that means we're already mapped
					throw ThrowException("This mapping already exists in the ACL Sync Map.", unchecked((int)0x80004005));
				}
				// If this is for a domain, then remove any existing automatic mappings
				if((int)PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN==lACLMappingType) {
					// Only the database rows are deleted here; the in-memory unmapped set is
					// reloaded on the next rebuild because m_bInitialized is cleared after the
					// commit.
					string cstrDeleteQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_DELETE_FROM_UNMAPPED");
					com.dalrilia.openkernel.db.IOKDBCommand pDeleteCommand=m_InternalSession.CreateCommand(cstrDeleteQuery);
					pDeleteCommand.SetString(0, bstrFromString);
					pDeleteCommand.Execute(pTrans);
				}
			}
			catch(System.Exception e) {
				// Any failure in either step rolls back and rethrows, so the commit below runs
				// only after both steps succeed.
				m_InternalSession.RollbackTrans(pTrans);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(e);
			}
			m_InternalSession.CommitTrans(pTrans);
			// Clearing the flag after the commit makes this instance's next GetACL rebuild the
			// shared caches from the stored rows.
			lock(m_csACLSyncCache) {
				m_bInitialized=false;
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.AddMapping", "lACLMappingType",lACLMappingType, "bstrFromString",bstrFromString, "bstrToString",bstrToString);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual void RemoveMapping(int lACLMappingType, string bstrFromString, string bstrToString) {
		try {
			// Same substitution as AddMapping, so a mapping added with an empty to-string can be
			// removed by passing an empty one.
			if(bstrToString==null || 0==bstrToString.Length) {
				bstrToString=(string)c_bstrtNullMappingString;
			}
			System.String cstrQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_DELETE_DOMAIN_MAPPING");
			com.dalrilia.openkernel.db.IOKDBCommand pCommand=m_InternalSession.CreateCommand(cstrQuery);
			pCommand.SetString(0, bstrFromString);
			pCommand.SetString(1, bstrToString);
			pCommand.SetInt(2, lACLMappingType);
			// Runs without an explicit transaction, and the cache flag is cleared only after
			// Execute returns.
			pCommand.Execute();
			lock(m_csACLSyncCache) {
				m_bInitialized=false;
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.RemoveMapping", "lACLMappingType",lACLMappingType, "bstrFromString",bstrFromString, "bstrToString",bstrToString);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual IPTAccessList GetACL(object[][] saACL) {
		// Resolves each external entry to portal users or groups and collects each distinct match
		// once in a new access list.
		try {
			//check to see if we're initialized.  If not, initialize now.
			if(false==m_bInitialized) {
				// Rebuilds the shared caches if this instance is not initialized; this happens
				// before the data-source check, so the build loads unmapped domains for whatever
				// m_lDataSourceID currently holds.
				BuildACLSyncMap();
			}
			//check to see if we've initialized this object for use in the GetACL function.  If this is our first time
			//being used by GetACL, then someone better have already called SetDataSourceID!
			if(false==m_bInitializedForGetACLs) {
				throw ThrowException("CPTACLSyncMap::GetACL: must set the data source for the ACL Sync Map before calling this method.", unchecked((int)0x80044003));
			}
			IPTAccessList pAccessList=new com.dalrilia.server.impl.core.PTAccessList();
			// saACL is column-major: saACL[c][i] is column c of row i. The row count comes from
			// the first column, and an empty first column returns an empty list before the column
			// count is checked.
			int lNumRows=saACL[0].Length;
			if(lNumRows==0) {
				return pAccessList;
			}
			int lNumColumns=saACL.Length;
			// The three columns are external domain, user or group name, and a class ID for user
			// or group.
			if(lNumColumns!=3) {
				throw ThrowException("Invalid variant array passed in to GetACL function.  This array must have three columns: ExternalDomain, ExternalGroupName, and PT_CLASSIDS value for either User or Group.", unchecked((int)0x80070057));
			}
			for(int i=0; i<lNumRows; i++) {
				// first replace any NULL entries with NullDomainString
				if(null==saACL[0][i]) {
					saACL[0][i]=(object)c_bstrtNullMappingString;
				}
				if(null==saACL[1][i]) {
					saACL[1][i]=(object)"";
				}
				// Uppercased to match the cache keys, which BuildACLSyncMap also uppercases.
				String cstrDomainName=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(com.dalrilia.openfoundation.util.XPConvert.ToString(saACL[0][i]));
				String cstrGroupName=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(com.dalrilia.openfoundation.util.XPConvert.ToString(saACL[1][i]));
				int nACLType=com.dalrilia.openfoundation.util.XPConvert.ToInteger(saACL[2][i]);
				// If the return type isn't a User or a Group then need to return an exception.
				if((int)PT_CLASSIDS.PT_USER_ID==nACLType) {
					nACLType=(int)PT_CLASSIDS.PT_USER_ID;
				}
				else if((int)PT_CLASSIDS.PT_USERGROUP_ID==nACLType) {
					nACLType=(int)PT_CLASSIDS.PT_USERGROUP_ID;
				}
				else {
					throw ThrowException("ACL Sync Map received an unknown ACL Import Type %ld from the provider.", nACLType);
				}
				// Add the item in to the access list
				bool bDomainMapped=true;
				bool bDomainMatch=false;
				bool bMappingFound=false;
				com.dalrilia.openfoundation.util.XPArrayList vDomains=null;
				com.dalrilia.openfoundation.util.XPArrayList vGroups=null;
				// Is there a domain in the portal that maps to this domain
				bMappingFound=m_mapACLSyncDomains.ContainsKey(cstrDomainName);
				if(false==bMappingFound) {
					// If there's no mapping then automatically create one
					vDomains=new com.dalrilia.openfoundation.util.XPArrayList();
					// however, automatic domain mapping is not allowed, but we still need to look for a matching group
					// mapping if this is a GROUP lookup.
					bDomainMapped=false;
				}
				else {
					// There's a mapping for this domain, so get the corresponding user or group list.
					vDomains=(com.dalrilia.openfoundation.util.XPArrayList)m_mapACLSyncDomains.GetElement(cstrDomainName);
				}
				// Group mappings are used only for group entries; user entries get an empty list,
				// so only the user's own name is combined with each domain.
				if((int)PT_CLASSIDS.PT_USERGROUP_ID==nACLType) {
					// Is there a group in the portal that maps to this group
					bMappingFound=m_mapACLSyncGroups.ContainsKey(cstrGroupName);
					if(false==bMappingFound) {
						// If there's no mapping then automatically create one
						vGroups=new com.dalrilia.openfoundation.util.XPArrayList();
					}
					else {
						// There's a mapping for this group, so get the corresponding group map
						vGroups=(com.dalrilia.openfoundation.util.XPArrayList)m_mapACLSyncGroups.GetElement(cstrGroupName);
					}
				}
				else if((int)PT_CLASSIDS.PT_USER_ID==nACLType) {
					// There's no need to check individual groups
					vGroups=new com.dalrilia.openfoundation.util.XPArrayList();
				}
				else {
					throw ThrowException("CPTACLSyncMap::GetACL: Received an entry in the ACL that was neither a user nor a group.", unchecked((int)0x80004005));
				}
				//The external domain and group themselves are tried first, then each mapped portal domain and group.
				com.dalrilia.openfoundation.util.IXPEnumerator pDomainEnum=vDomains.GetEnumerator();
				// The first pass uses the external domain itself, and each later pass takes the
				// next mapped portal domain until the list runs out.
				for(bool bInnerLoopOne=false; ; ) {
					String cstrPortalDomain=null;
					if(false==bInnerLoopOne) {
						cstrPortalDomain=cstrDomainName;
						bInnerLoopOne=true;
					}
					else {
						if(pDomainEnum.MoveNext()) {
							//move to next domain
							cstrPortalDomain=com.dalrilia.openfoundation.util.XPConvert.ToString(pDomainEnum.GetCurrent());
						}
						else {
							break;
						}
					}
					// A new enumerator for each domain, so every domain is paired with the whole
					// group list.
					com.dalrilia.openfoundation.util.IXPEnumerator pGroupEnum=vGroups.GetEnumerator();
					// Same pattern over names: the external name first, then each mapped group.
					// For example, with CORP mapped to [EU] and SALES mapped to [TEAM], the
					// candidates are CORP\SALES, CORP\TEAM, EU\SALES and EU\TEAM.
					for(bool bInnerLoopTwo=false; pGroupEnum!=null || bInnerLoopTwo==false; ) {
						String cstrPortalGroup;
						if(false==bInnerLoopTwo) {
							cstrPortalGroup=cstrGroupName;
							bInnerLoopTwo=true;
						}
						else {
							if(pGroupEnum.MoveNext()) {
								//move to next group
								cstrPortalGroup=com.dalrilia.openfoundation.util.XPConvert.ToString(pGroupEnum.GetCurrent());
							}
							else {
								break;
							}
						}
						String cstrConcatenation;
						// A placeholder domain gives the bare name; any other domain gives
						// DOMAIN\NAME.
						if(0==com.dalrilia.openfoundation.util.XPStringUtility.Compare(cstrPortalDomain, c_bstrtNullMappingString)) {
							cstrConcatenation=cstrPortalGroup;
						}
						else {
							cstrConcatenation=(string)cstrPortalDomain + "\\" + (string)cstrPortalGroup;
						}
						cstrConcatenation=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrConcatenation);
						// LookupID returns -1 on a miss, so only positive IDs reach the access
						// list.
						int lPTID=LookupID(cstrConcatenation, nACLType);
						//add the user or group to the access list
						if(0<lPTID) {
							bDomainMatch=true;
							if((int)PT_CLASSIDS.PT_USER_ID==nACLType) {
								m_InternalSession.JobLogMsg((int)PTJOBLOGMsgTypes.INFO,
                                    "ACLSyncMap::GetACL: Mapped user " + cstrConcatenation + " to Dalrilia user " + lPTID + ".  Will add this user to the ACL.");
							}
							else {
								m_InternalSession.JobLogMsg((int)PTJOBLOGMsgTypes.INFO,
                                    "ACLSyncMap::GetACL: Mapped user group " + cstrConcatenation + " to Dalrilia user group " + lPTID + ".  Will add this group to the ACL.");
							}
							// Several candidates can resolve to the same ID; the entry is added
							// only for the first one and keeps that candidate's concatenated name.
							IPTAccessListEntry pEntry=pAccessList.Find(nACLType, lPTID);
							if(null==pEntry) {
								pAccessList.Add(nACLType, lPTID, 1, cstrConcatenation, -1, false);
							}
						}
					}
				} //end for each possible portal entity
				// if nothing matched and the domain has no mapping, record it as an unmapped domain
				if(false==bDomainMatch && false==bDomainMapped) {
					//Check to see if the domain corresponds to a prefix string for an authentication
					//source provider.  If it does, don't automatically map it.
					if(false==m_mapAuthSourcePrefixes.ContainsKey(cstrDomainName)) {
						lock(m_csACLSyncCache) {
							// The in-memory set is checked and filled before the insert, so within
							// one cache build each domain is sent to the database at most once.
							if(false==m_mapUnmapped.ContainsKey(cstrDomainName)) {
								m_mapUnmapped.PutElement(cstrDomainName, 1);
								string pstrInsert=AdminPkgSQL.GetQuery("ACLSYNCMAP_ADD_UNMAPPED");
								try {
									com.dalrilia.openkernel.db.IOKDBCommand pCommand=m_InternalSession.CreateCommand(pstrInsert);
									// The unmapped domain is stored with the data source set by
									// SetDataSourceID.
									pCommand.SetString(0, cstrDomainName);
									pCommand.SetInt(1, m_lDataSourceID);
									pCommand.Execute();
								}
								catch(com.dalrilia.openfoundation.util.XPException e) {
									//ignore violation from already exists so that this is thread-safe (if we get
									//two threads running the out-of-process mapper GetACL at the same time.
									if(!(e is com.dalrilia.openkernel.exceptions.OKSQLException)) {
										ThrowException(e, "Error inserting entry into ACL Sync map", unchecked((int)0x80004005));
									}
								}
							}
						}
					}
				}
			}
			// Rows with no match add nothing, so the list can be empty even when saACL has rows.
			return pAccessList;
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.GetACL", "saACL",saACL);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual void Initialize(IPTSession pSession) {
		try {
			// Replaces the session given to the constructor; a session that is not a PTSession
			// fails the cast, and the catch below wraps the error.
			m_InternalSession=((com.dalrilia.server.impl.core.PTSession)pSession).GetInternalSession();
			if(null==m_InternalSession) {
				throw ThrowException("InternalSession is null", unchecked((int)0x80070057));
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.Initialize", "pSession",pSession);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual void SetDataSourceID(int lDataSourceID) {
		try {
			// Besides storing the ID, this unlocks GetACL, which refuses to run until it has been
			// called.
			m_lDataSourceID=lDataSourceID;
			m_bInitializedForGetACLs=true;
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.SetDataSourceID", "lDataSourceID",lDataSourceID);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual int GetDataSourceID() {
		try {
			return m_lDataSourceID;
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.GetDataSourceID");
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public class GetQueryFilterString_RetVals{
    	/// <summary>
    	/// SQL fragment appended to the unmapped-domains query; it stays empty when there is no
    	/// filter.
    	/// </summary>
    	public String cstrQueryFilterString;
    	/// <summary>
    	/// Value bound to parameter 0 of the filtered query.
    	/// </summary>
    	public object vFilterValue;
		/// <summary>
		/// Property type chosen from the runtime type of the filter value; it stays 0 when the
		/// value is none of the four handled types.
		/// </summary>
		public int nValueType;
		public GetQueryFilterString_RetVals() {
			cstrQueryFilterString = "";
			vFilterValue = null;
			nValueType = 0;
		}
    }
    //---------------------------------
    public virtual IPTQueryResult QueryUnmappedExternalDomains(object[][] vQueryFilter) {
		try {
			// Accepts no filter or exactly one clause on the data source ID; anything else throws
			// before the query is built.
			GetQueryFilterString_RetVals filterRetVals=GetQueryFilterString(vQueryFilter);
			String cstrQueryFilterString=filterRetVals.cstrQueryFilterString;
			object vFilterValue=filterRetVals.vFilterValue;
			int nValueType=filterRetVals.nValueType;
			string cstrQuery;
			cstrQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_ALL_UNMAPPED_ITEMS");
			// With a filter, the query ends in " AND DataSourceID <op> ?" and has one parameter to
			// bind.
			String cstrActuallyWillStackSize = cstrQuery + cstrQueryFilterString;
			com.dalrilia.openkernel.db.IOKDBCursor pCursor = m_InternalSession.CreateCursor(cstrActuallyWillStackSize);
			if(0<=(int)cstrQueryFilterString.Length) {
				// Binds the value according to the type GetQueryFilterString found; a date is cast
				// directly, while the other types go through XPConvert.
				switch(nValueType) {
					case PT_PROPERTY_TYPES.PT_PROPTYPE_STRING : pCursor.SetString(0, com.dalrilia.openfoundation.util.XPConvert.ToString(vFilterValue));
						break;
					case PT_PROPERTY_TYPES.PT_PROPTYPE_LONG : pCursor.SetInt(0, com.dalrilia.openfoundation.util.XPConvert.ToInteger(vFilterValue));
						break;
					case PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE : pCursor.SetFloat(0, com.dalrilia.openfoundation.util.XPConvert.ToFloat(vFilterValue));
						break;
					case PT_PROPERTY_TYPES.PT_PROPTYPE_DATE : pCursor.SetDate(0, (com.dalrilia.openfoundation.util.XPDateTime)vFilterValue);
						break;
				}
			}
			// Execute the query
			com.dalrilia.openkernel.db.IOKDBResultSet pResult=pCursor.Open(-1);
			object[][] tbdRes=null;
			if(pResult.IsEmpty()==false) {
				tbdRes=Global.InvertToPortalResultSet(pResult);
			}
			// Construct return object
			int[] lvProps=new int[1];
			lvProps[0]=(int)PT_PROPIDS.PT_PROPID_ACLSYNCUNMAPPED_EXTERNALDOMAIN;
			IPTQueryResult ptResult=new PTQueryResult(lvProps, tbdRes);
			return ptResult;
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.QueryUnmappedExternalDomains", "vQueryFilter",vQueryFilter);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    //---------------------------------
    public virtual void ClearMappings(int lACLMappingType) {
		try {
			// Deletes every mapping of one type, all under the object's synchronize lock.
			String cstrQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_CLEAR_MAPPINGS");
			lock(GetSynchronizeLock()) {
				com.dalrilia.openkernel.db.IOKDBCommand pCommand=m_InternalSession.CreateCommand(cstrQuery);
				// The mapping type is turned into the literal bound to the command: domain gives
				// 0, group gives 1, and anything else throws.
				switch(lACLMappingType) {
					case PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN : pCommand.SetInt(0, 0);
						break;
					case PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP : pCommand.SetInt(0, 1);
						break;
					default : throw ThrowException("CPTACLSyncMap::ClearMappings, invalid ACL Sync Mapping Type", unchecked((int)0x80070057));
				}
				pCommand.Execute();
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.ClearMappings", "lACLMappingType",lACLMappingType);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    #region "Migratable"
    public override int GetObjectClass() {
		try {
			return 0;
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.GetObjectClass");
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    public override string GetObjectUUID() {
		try {
			// The UUID is fetched lazily and cached by RetrieveUUID.
			string strRetrievedUUID=RetrieveUUID();
			return strRetrievedUUID;
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.GetObjectUUID");
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    public override void SetObjectUUID(string Value) {
		try {
			// Setting the UUID always throws; the catch below logs and wraps the error.
			throw ThrowException("Not implemented", unchecked((int)0x80004001));
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.SetObjectUUID", "Value",Value);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    public override IPTMigrationElement Export(com.dalrilia.openfoundation.util.IXPPropertyBag pMigrationConfigBag) {
		try {
			lock(GetSynchronizeLock()) {
				// Writes a BASE element with UUID, class ID 0 and a fixed name, then a
				// PTGLOBALACLSYNCMAP element holding the mapping rows.
				IPTMigrationElement pME=com.dalrilia.server.impl.migration.MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
				System.Boolean bCreateBase=true;
				System.String cstrNameToSave="Global ACL Sync Map";
				pME.BeginComplexElement("BASE", bCreateBase);
				System.String cstrUUIDToSave=RetrieveUUID();
				com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(pME, "UUID", cstrUUIDToSave);
				pME.SetClassID(0);
				com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(pME, "NAME", cstrNameToSave);
				pME.EndComplexElement("BASE");
				pME.BeginComplexElement("PTGLOBALACLSYNCMAP", bCreateBase);
				String cstrQuery=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY");
				com.dalrilia.openkernel.db.IOKDBCursor pCursor=m_InternalSession.CreateCursor(cstrQuery);
				// Reads every mapping row with the same query that BuildACLSyncMap uses.
				com.dalrilia.openkernel.db.IOKDBResultSet pResult=pCursor.Open(-1);
				object[][] tbdRes;
				tbdRes=null;
				if(pResult.IsEmpty()==false) {
					tbdRes=Global.InvertToPortalResultSet(pResult);
					// Import reads these same three column names in this order.
					string[] rgColumnNameArray=new string[3];
					rgColumnNameArray[0]="FROMSTRING";
					rgColumnNameArray[1]="TOSTRING";
					rgColumnNameArray[2]="MAPPINGTYPE";
					// The MAPPINGS child is written only when rows exist, which is why Import
					// checks for it first.
					com.dalrilia.server.impl.migration.MigrationHelpers.PXARRAY2D_SAVE(pME, "MAPPINGS", "MAPPING", rgColumnNameArray, tbdRes);
				}
				pME.EndComplexElement("PTGLOBALACLSYNCMAP");
				return pME;
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.Export", "pMigrationConfigBag",pMigrationConfigBag);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    public override void Import(IPTMigrationElement spME, com.dalrilia.openfoundation.util.IXPPropertyBag pMigrationConfigBag) {
		try {
			lock(GetSynchronizeLock()) {
				// Basic values common to all managed objects
				System.Boolean bLoadBase=false;
				spME.BeginComplexElement("BASE", bLoadBase);
				// The UUID from the element replaces any cached one and is marked loaded, so
				// RetrieveUUID will not look it up again.
				m_strObjectUUID=com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_LOAD(spME, "UUID", m_strObjectUUID);
				m_bUUIDInitialized=true;
				// Check classID matches what we expect
				if(0!=spME.GetClassID()) {
					throw ThrowException("PTACLSyncMap.Import(): ClassID of instantiated object does not match persisted value!", unchecked((int)0x80004005));
				}
				spME.EndComplexElement("BASE");
				// Process class and custom properties
				spME.BeginComplexElement("PTGLOBALACLSYNCMAP", bLoadBase);
				// load mappings
				bool bMappingsExists=spME.ChildElementExists("MAPPINGS");
				if(bMappingsExists) {
					string[] rgColumnNameArray=new string[3];
					rgColumnNameArray[0]="FROMSTRING";
					rgColumnNameArray[1]="TOSTRING";
					rgColumnNameArray[2]="MAPPINGTYPE";
					object[][] rgVar=null;
					// Rows come back column-major, in the same layout GetACL takes:
					// rgVar[column][row].
					rgVar=com.dalrilia.server.impl.migration.MigrationHelpers.PXARRAY2D_LOAD(spME, "MAPPINGS", "MAPPING", rgColumnNameArray);
					int lnNumRows=rgVar[0].Length;
					for(int lIndex=0; lIndex<lnNumRows; ++lIndex) {
						System.String cstrFromString=com.dalrilia.openfoundation.util.XPConvert.ToString(rgVar[0][lIndex]);
						System.String cstrToString=com.dalrilia.openfoundation.util.XPConvert.ToString(rgVar[1][lIndex]);
						System.Int32 lMappingType=com.dalrilia.openfoundation.util.XPConvert.ToInteger(rgVar[2][lIndex]);
						// try adding the mapping
						// the mapping might be a duplicate in which case we ignore it
						// but we still want to try every mapping
						try {
							// Each row goes through AddMapping, so it gets the same placeholder
							// substitution and unmapped-domain cleanup, and clears m_bInitialized.
							AddMapping(lMappingType, cstrFromString, cstrToString);
						}
						catch(com.dalrilia.server.marshalers.PTException) {
							// A PTException from one row is logged at info level and the loop
							// moves on to the next row.
							logger.Info("Could not add mapping ({0}, {1}) to global ACL sync map.", cstrFromString, cstrToString);
						}
					}
				}
				spME.EndComplexElement("PTGLOBALACLSYNCMAP");
			}
		}
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.Import", "spME",spME, "pMigrationConfigBag",pMigrationConfigBag);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
	}
    #endregion //Migratable
    /// <summary>
    /// StoreObject 
    /// </summary>
    public override void StoreObject() {
    	try {
    		// Locks the object only when its lock state is 0, then stores it and unlocks.
    		if(0==GetLockState())
    		{
    			LockObject();
    		}
        	Store();
			UnlockObject();
        }
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.StoreObject");
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
    }
    /// <summary>
    /// GetInterfaces 
    /// </summary>
    /// <param name="bstrInterface"></param>
    public override object GetInterfaces(System.String bstrInterface) {
    	try {
        	// Returns this object whatever interface name is asked for.
        	return this;
        }
		catch(System.Exception e) {
			string msg=Global.DescribeFuncForError(e,"PTACLSyncMap.GetInterfaces", "bstrInterface",bstrInterface);
            logger.Warn(e,msg);
			throw com.dalrilia.openfoundation.util.XPException.GetInstance(msg,e);
		}
    }
    public override void Serialize(com.dalrilia.openfoundation.util.IXPPropertyBag spBag, System.Boolean bStoring) {
    }
    #endregion Public methods
	#region Private Methods
	/// <summary>
	/// CPTACLSyncMap::RetrieveUUID
	/// </summary>
    private string RetrieveUUID() {
		// On the first call, fetches the UUID through the migration manager and caches it; later
		// calls return the cached value under the same lock.
		lock(GetSynchronizeLock()) {
			if(false==m_bUUIDInitialized) {
				m_strObjectUUID=com.dalrilia.server.impl.migration.PTMigrationManager.RetrieveObjectUUID(m_InternalSession, 0, 3);
				if(null==m_strObjectUUID) {
					ThrowException("PTACLSyncMap.RetrieveUUID(): Could not obtain UUID for Global ACL Sync Map.", unchecked((int)0x80044000));
				}
				m_bUUIDInitialized=true;
			}
			return m_strObjectUUID;
		}
	}
	//---------------------------------
	private GetQueryFilterString_RetVals GetQueryFilterString(object[][] vsaQueryFilter) {
		// A null filter or one with zero clauses returns the defaults (empty fragment, null value,
		// type 0), so the query runs unfiltered.
		GetQueryFilterString_RetVals retVals=new GetQueryFilterString_RetVals();
		// Check empty array
		if(null==vsaQueryFilter) {
			return retVals;
		}
		com.dalrilia.server.impl.core.PTQueryFilter pQueryFilter=new com.dalrilia.server.impl.core.PTQueryFilter(vsaQueryFilter);
		int nNumClauses=pQueryFilter.ClausesCount();
		//check for zero clauses
		if(0==nNumClauses) {
			return retVals;
		}
		//Check for support of number of operands
		if(1 < nNumClauses) {
			// Only a single clause is supported, so any filter with two or more clauses is
			// rejected.
			throw ThrowException("The query filter for unmapped external domains can have only one clause.", unchecked((int)0x80070057));
		}
		//Basic validation
		int nNextOperand=pQueryFilter.GetOperand((int)0);
		int nNextOperator=pQueryFilter.GetOperator((int)0);
		retVals.vFilterValue=pQueryFilter.GetValue((int)0);
		//Only PT_PROPID_ACLSYNCUNMAPPED_DATASOURCEID is allowed in this context
		if(PT_PROPIDS.PT_PROPID_ACLSYNCUNMAPPED_DATASOURCEID!=nNextOperand) {
			// The operand must be the unmapped-domain data source ID property; every other
			// property is rejected.
			throw ThrowException("Invalid query filter.  The only allowed operand for this query filter is PT_PROPID_ACLSYNCUNMAPPED_DATASOURCEID.", unchecked((int)0x80070057));
		}
		//Validate type of value
		if(retVals.vFilterValue is string) {
			retVals.nValueType=PT_PROPERTY_TYPES.PT_PROPTYPE_STRING;
		}
		else if(retVals.vFilterValue is int) {
			retVals.nValueType=PT_PROPERTY_TYPES.PT_PROPTYPE_LONG;
		}
		else if(retVals.vFilterValue is double) {
			retVals.nValueType=PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE;
		}
		else if(retVals.vFilterValue is com.dalrilia.openfoundation.util.XPDateTime) {
			retVals.nValueType=PT_PROPERTY_TYPES.PT_PROPTYPE_DATE;
		}
		//Validate operand/operator combination
		com.dalrilia.server.impl.directory.PTCatalogCommon.ValidateQueryFilterOp(retVals.nValueType, nNextOperator);
		String cstrOpString=com.dalrilia.server.impl.directory.PTCatalogCommon.GetOperatorString(nNextOperator);
		retVals.cstrQueryFilterString=" AND DataSourceID " + (string)cstrOpString + " ?";
		return retVals;
	}
	//---------------------------------
	private void BuildACLSyncMap() {
		// The mapping query runs before the cache lock is taken; the rows are only read into the
		// maps inside it.
		String cstrQueryOne=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY");
		com.dalrilia.openkernel.db.IOKDBCursor pCursorOne=m_InternalSession.CreateCursor(cstrQueryOne);
		com.dalrilia.openkernel.db.IOKDBResultSet pRootResultOne=pCursorOne.Open(-1);
		int lNumRows=pRootResultOne.GetNumRows();
		int lPrevMappingType;
		int lMappingType;
		String cstrPrevFromString="";
		String cstrToString="";
		String cstrFromString="";
		lock(m_csACLSyncCache) {
			// Check if the cache is initialized
			if(m_bInitialized) {
				// Inside the lock, an instance that is already initialized returns without
				// clearing or reloading anything.
				return;
			}
			// Empties all seven shared maps before they are reloaded.
			CleanACLSyncMap();
			lMappingType=-1; //disambiguating constant
			if(0!=lNumRows) {
				cstrFromString="";
			}
			com.dalrilia.openfoundation.util.XPArrayList vToStrings=new com.dalrilia.openfoundation.util.XPArrayList();
			// Rows with the same mapping type and from-string must come one after another, because
			// their to-strings are gathered into one list that is stored when the key changes. For
			// example, (domain,CORP,EU), (domain,CORP,US), (group,SALES,T) store CORP as [US,EU]
			// at the third row and SALES as [T] after the loop.
			for(int i=0; i<lNumRows; i++) {
				com.dalrilia.openkernel.db.IOKDBRow pRow=pRootResultOne.GetRow(i);
				// On the first row the previous type is -1, so the key change is detected but the
				// lPrevMappingType>=0 test below skips storing.
				lPrevMappingType=lMappingType;
				lMappingType=pRow.GetInt("MappingType");
				cstrPrevFromString=cstrFromString;
				cstrFromString=pRow.GetString("FromString");
				cstrToString=pRow.GetString("ToString");
				// Make all the from strings uppercase, to make comparisons easier.
				cstrPrevFromString=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrPrevFromString);
				cstrFromString=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrFromString);
				cstrToString=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrToString);
				// Check if it's time to build a mapping entry
				if(lPrevMappingType!=lMappingType ||
					com.dalrilia.openfoundation.util.XPStringUtility.Compare(cstrPrevFromString, cstrFromString) != 0) {
					//could be here just because the mapping type changed even though the from
					//strings are the same
					// add entry to our map
					if(lPrevMappingType>=0) {
						// Add to the appropriate list
						if(PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN==lPrevMappingType) {
							m_mapACLSyncDomains.PutElement(cstrPrevFromString, vToStrings);
						}
						else if(PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP==lPrevMappingType) {
							m_mapACLSyncGroups.PutElement(cstrPrevFromString, vToStrings);
						}
						else {
							throw ThrowException("Invalid ACL Sync Mapping Type encountered when building the ACL Sync Map.", unchecked((int)0x80004005));
						}
						vToStrings=new com.dalrilia.openfoundation.util.XPArrayList();
					}
				}
				// Add the new mapping to the to string vector
				vToStrings.Insert(0, cstrToString);
			}
			// The last run is stored after the loop; with no rows lMappingType stays -1 and
			// nothing is stored.
			if(lMappingType>= 0) {
				// then it's the last row
				if(PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_DOMAIN==lMappingType) {
					m_mapACLSyncDomains.PutElement(cstrFromString, vToStrings);
				}
				else if(PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP==lMappingType) {
					m_mapACLSyncGroups.PutElement(cstrFromString, vToStrings);
				}
				else {
					throw ThrowException("Invalid ACL Sync Mapping Type encountered when building the ACL Sync Map.", unchecked((int)0x80004005));
				}
			}
			else {
				vToStrings=null;
			}
			// Initialize the group object id's results
			// And cache them
			String cstrQueryTwo=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_ALL_GROUPS");
			pCursorOne=m_InternalSession.CreateCursor(cstrQueryTwo);
			pRootResultOne=pCursorOne.Open(-1);
			lNumRows=pRootResultOne.GetNumRows();
			// Every portal group is cached by its uppercased name, which is why LookupID never
			// queries for groups.
			for(int i=0; i<lNumRows; ++i) {
				com.dalrilia.openkernel.db.IOKDBRow pRow=pRootResultOne.GetRow(i);
				String cstrName=pRow.GetString("Name");
				// Make case insensitive.
				cstrName=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrName);
				int lID=pRow.GetInt("ObjectID");
				m_mapGroupIDs.PutElement(cstrName, lID);
			}
			// Initialize the AuthProvider Prefix String values
			// And cache them
			String cstrQueryThree=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_AUTHSOURCE_PREFIXES");
			pCursorOne=m_InternalSession.CreateCursor(cstrQueryThree);
			pRootResultOne=pCursorOne.Open(-1);
			lNumRows=pRootResultOne.GetNumRows();
			// Each prefix is stored with a dummy value; only key presence is checked in GetACL.
			for(int i=0; i<lNumRows; ++i) {
				com.dalrilia.openkernel.db.IOKDBRow pRow=pRootResultOne.GetRow(i);
				String cstrPrefixString=pRow.GetString("PrefixString");
				// Make case insensitive.
				cstrPrefixString=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrPrefixString);
				m_mapAuthSourcePrefixes.PutElement(cstrPrefixString, 1);
			}
			//Remove all unmapped external domains that are now prefix strings for added
			//authentication sources
			String pstrTwo=AdminPkgSQL.GetQuery("ACLSYNCMAP_CLEAN_UNMAPPED");
			com.dalrilia.openkernel.db.IOKDBCommand pCommandTwo=m_InternalSession.CreateCommand(pstrTwo);
			// Deletes stored unmapped domains that now match an auth source prefix, before the
			// unmapped set is reloaded below.
			int lRowsAffected=pCommandTwo.Execute();
			logger.Info("While building the ACL Sync Map, deleted " + lRowsAffected + " unmapped external "
				+ "domains that correspond to the prefix string for recently added auth sources.");
			String cstrQueryFour=AdminPkgSQL.GetQuery("ACLSYNCMAP_QUERY_UNMAPPED");
			pCursorOne=m_InternalSession.CreateCursor(cstrQueryFour);
			//right now, unmapped entries must correspond to a specific DataSource
			pCursorOne.SetInt(0, m_lDataSourceID);
			pRootResultOne=pCursorOne.Open(-1);
			lNumRows=pRootResultOne.GetNumRows();
			for(int i=0; i<lNumRows; ++i) {
				com.dalrilia.openkernel.db.IOKDBRow pRow=pRootResultOne.GetRow(i);
				String cstrDomain=pRow.GetString("ExternalDomain");
				// Make case insensitive.
				cstrDomain=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrDomain);
				m_mapUnmapped.PutElement(cstrDomain, 1);
			}
		}
		// Set only when the rebuild ran to the end; an exception from any query or an invalid
		// mapping type leaves the flag false, so the next GetACL tries again.
		m_bInitialized=true;
		logger.Info("ACL Sync Map was updated.");
	}
	//---------------------------------
	private int LookupID(string cstrConcatenation, int lUserOrGroup) {
		// Make Uppercase
		cstrConcatenation=com.dalrilia.openfoundation.util.XPStringUtility.ToUpperCase(cstrConcatenation);
		// Callers must pass the user or group class ID; GetACL checks this before calling.
		com.dalrilia.openkernel.util.OpenCode.Assert((int)PT_CLASSIDS.PT_USER_ID==lUserOrGroup ||
			(int)PT_CLASSIDS.PT_USERGROUP_ID==lUserOrGroup);
		// Returned as -1 on every miss path; GetACL adds an entry only for positive IDs.
		int lPTID=-1;
		bool bFound;
		lock(m_csACLSyncCache) {
			if((int)PT_CLASSIDS.PT_USER_ID==lUserOrGroup) {
				bFound=m_mapUserIDs.ContainsKey(cstrConcatenation);
				if(bFound) {
					lPTID=com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_mapUserIDs.GetElement(cstrConcatenation));
				}
			}
			else {
				// Groups are resolved only from the map BuildACLSyncMap loaded, never by query.
				bFound=m_mapGroupIDs.ContainsKey(cstrConcatenation);
				if(bFound) {
					lPTID=com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_mapGroupIDs.GetElement(cstrConcatenation));
				}
			}
			if(false==bFound) {
				if((int)PT_CLASSIDS.PT_USERGROUP_ID==lUserOrGroup) {
					m_InternalSession.JobLogMsg((int)PTJOBLOGMsgTypes.INFO,
                        "ACLSyncMap::LookupID: Could not find a Dalrilia user group that " + cstrConcatenation + " maps to.");
					// A group miss returns at once, since there is no query to fall back on.
					return lPTID;
				}
				else if(m_mapNotFound.ContainsKey(cstrConcatenation)) {
					m_InternalSession.JobLogMsg((int)PTJOBLOGMsgTypes.INFO,
                        "ACLSyncMap::LookupID: Could not find a Dalrilia user that " + cstrConcatenation + " maps to (encountered this user earlier in the synchronization).");
					return lPTID;
				}
			}
		}
		//if we didn't find the user in the cache's map, need to find the user and add it
		if(false==bFound) {
			// The user query runs outside the cache lock, and its result is written back under the
			// lock afterwards.
			IPTQueryResult pQueryResult=com.dalrilia.server.impl.users.PTUser.CaseInsensitiveNameQuery(cstrConcatenation, m_InternalSession.GetSession());
			lock(m_csACLSyncCache) {
				if((null==pQueryResult ||
					0==pQueryResult.RowCount())) {
					// Records the miss so later entries with the same name skip the query until
					// the next rebuild.
					m_mapNotFound.PutElement(cstrConcatenation, 0);
					m_InternalSession.JobLogMsg((int)PTJOBLOGMsgTypes.WARN,
                        "ACLSyncMap::LookupID: Could not find a Dalrilia user that " + cstrConcatenation + " maps to.");
					return lPTID;
				}
				else {
					// The object ID from the first row is cached and returned, even when the query
					// returned several rows.
					lPTID=pQueryResult.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID);
					m_mapUserIDs.PutElement(cstrConcatenation, lPTID);
				}
			}
		}
		return lPTID;
	}
	//---------------------------------
	private void CleanACLSyncMap() {
		// Called only from BuildACLSyncMap while it holds m_csACLSyncCache; the rebuild then
		// reloads all seven maps.
		m_mapACLSyncGroups.Clear();
		m_mapACLSyncDomains.Clear();
		m_mapGroupIDs.Clear();
		m_mapUserIDs.Clear();
		m_mapNotFound.Clear();
		//AuthSource Prefixes can change
		m_mapAuthSourcePrefixes.Clear();
		m_mapUnmapped.Clear();
		logger.Info("ACL Sync Map was cleaned.");
	}
	#endregion Private Methods
}
}
