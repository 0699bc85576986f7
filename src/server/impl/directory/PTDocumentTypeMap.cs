/*
 * Keeps, for each directory section, an ordered list of mappings from a wildcard identifier
 * pattern to a document type ID, and uses it to suggest a document type for a document identifier.
 * Initialize loads the registered sections from the database into one table, and the other table
 * holds the per-section mapping lists that AddSection, SetMappings, RemoveSection and Clear
 * change. Lookups convert each pattern to an anchored, upper-cased regex and return the first
 * entry whose pattern matches. The mapping table is saved through Serialize as numbered sub-bags
 * and moved through Export/Import as numbered SECTION_ elements. Until Initialize has loaded at
 * least one section, any section ID is accepted.
 */
using System;

using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.migration;

using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory
{
	public class PTDocumentTypeMap : PTBaseObject, IPTDocumentTypeMap
	{
	    /// <summary>
	    /// Ordered list of CPTDocumentTypeMapping entries; the order matters because both lookup
	    /// methods return the first matching entry.
	    /// </summary>
	    private class CDTMappingList : XPArrayList {};
	    /// <summary>
	    /// One mapping: a wildcard pattern over document identifiers and the document type ID it
	    /// selects.
	    /// </summary>
	    private class CPTDocumentTypeMapping
	    {
	        internal int lDocumentTypeID;
	        internal string strDocumentTypeIdentifier;
	    };
	    /// <summary>
	    /// Cached copy of one row of the section query, filled in Initialize and handed back out
	    /// column by column in GetSections.
	    /// </summary>
	    private class CDTMSection
	    {
	        public string		bstrSectionName = null;	
	        public string		bstrSectionDesc = null;	
	        public int		lAccessorFormatID = 0;	
	        public int		lbFixedDocIdentList = 0; 	
	    };
		public PTDocumentTypeMap( IInternalManagedObjectServerContext serverContext, InternalSession session )
			: base( serverContext, session ) {}

		/// <summary>
		/// Column IDs of the five-column section result; GetDocumentTypeMapSections builds its
		/// result with them and Initialize and GetSections use the same IDs, so all three must stay
		/// in step.
		/// </summary>
		private const int cSectionIDColumn = 65536;
		private const int cSectionNameColumn = 131072;
		private const int cSectionDescColumn = 262144;
		private const int cAccessorFormatColumn = 524288;
		private const int cAccessorIsFixedColumn = 1048576;
		/// <summary>
		/// Column of the document type query that GetValidDocumentTypes compares with a section's
		/// accessor format ID; cDocTypeOrderColumn is the column that query sorts on.
		/// </summary>
		private const int cDocTypeFilterColumn = 131072;
		private const int cDocTypeOrderColumn = 16;
		private const int cDirectoryRegistry = 2;
		private const int cDocumentTypeClassID = 37;
		/// <summary>
		/// Object class reported by GetObjectClass and written by Export; Import rejects an element
		/// whose class ID differs from it.
		/// </summary>
		private const int cTypeMapObjectClass = 0;
		private const int cDirTypeMapClassID = 39;
		private const int cStrongDependency = 1;
		private const int cPersistNew = 0;
		private const int cFailCode = unchecked((int)0x80004005);
		private const long cNotInitializedCode = -2147205117L;
		private const int cDatabaseErrorCode = -2147205120;

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTDocumentTypeMap));
		/// <summary>
		/// Section ID to CDTMappingList; this is the only state that Store and Export write out.
		/// </summary>
		private XPHashtable m_mapDocTypeMap = new XPHashtable();
		/// <summary>
		/// Section ID to CDTMSection, loaded once by Initialize; while it is empty,
		/// CheckSectionExists accepts any ID and Store and Export keep every section.
		/// </summary>
		private XPHashtable m_mapDTMSectionInfo = new XPHashtable();
		/// <summary>
		/// Document type manager set by Initialize; GetValidDocumentTypes queries it.
		/// </summary>
		private IPTObjectManager m_spDocumentTypes = null;
		private bool m_bInitialized = false;
		private int m_lClassID;
		/// <summary>
		/// UUID cached by RetrieveUUID or set by Import; m_bUUIDInitialized tells whether it is
		/// already filled.
		/// </summary>
		private string m_strObjectUUID = "";
		private bool m_bUUIDInitialized = false;

		//Methods inherited from IXPSerializable
		public override void Serialize( IXPPropertyBag spBag, bool bStoring )
		{
			// The map is written before CLASSID and read back in the same order; InternalRestore
			// clears the mapping table first, so restoring replaces the map rather than merging
			// into it.
			if ( bStoring )
			{
				InternalStore( spBag );
				PTBasePersist.PXINT_SAVE( spBag, "CLASSID", m_lClassID );
			}
			else
			{
				InternalRestore( spBag );
				m_lClassID = PTBasePersist.PXINT_LOAD( spBag, "CLASSID", m_lClassID );
			}
		}

		//IPTDocumentTypeMap implementation...

		//IPTPersist...
		public virtual void Initialize( IPTSession pSession )
		{
			// Reads every section row into m_mapDTMSectionInfo keyed by section ID, then stores
			// the session's document type manager.
			try {
	        
                IPTQueryResult spDTMSections = GetDocumentTypeMapSections();
			    for(int index = spDTMSections.RowCount(), i = 0; i < index; ++i)
			    {
				    int sectionID = spDTMSections.ItemAsInt( i, cSectionIDColumn );
				    CDTMSection dtmSection = new CDTMSection();
				    dtmSection.bstrSectionName = spDTMSections.ItemAsString( i, cSectionNameColumn );
				    dtmSection.bstrSectionDesc = spDTMSections.ItemAsString( i, cSectionDescColumn );
				    dtmSection.lAccessorFormatID =spDTMSections.ItemAsInt( i, cAccessorFormatColumn );
				    dtmSection.lbFixedDocIdentList =spDTMSections.ItemAsInt( i, cAccessorIsFixedColumn );
				    m_mapDTMSectionInfo.PutElement(sectionID, dtmSection);
			    }
			
				// get the documenttypes manager
			    m_spDocumentTypes = pSession.GetDocumentTypes();
			    // The flag is set only after both steps succeed; if either fails, it stays false
			    // and the error is rethrown.
			    m_bInitialized = true;
	        }catch(Exception e) {
				// Same pattern in every catch block: describe the method and its arguments, log a
				// warning, and rethrow the error wrapped in an XPException.
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.Initialize", "pSession",pSession);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Checks the ID against the loaded sections, then creates an empty list only when the
		/// section has none, so existing mappings are kept and the object is marked dirty only on a
		/// real change.
		/// </summary>
		public virtual void AddSection( int lSectionID )
		{ 
			try {
				CheckSectionExists(lSectionID);

				if(!m_mapDocTypeMap.ContainsKey(lSectionID))
				{
					// Add section To Map
					m_mapDocTypeMap.PutElement(lSectionID, new CDTMappingList());
					logger.Info("PTDocumentTypeMap::AddSection, added section: 0x{0}", lSectionID);

					// Mark Dirty
					SetDirty(true);
				}
				else
				{
					logger.Info("PTDocumentTypeMap::AddSection, section: 0x{0} already in the Map", lSectionID);
				}
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.AddSection", "lSectionID",lSectionID);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		public virtual void RemoveSection( int lSectionID )
		{
			try {
				// RemoveElement returns the removed list, or null when the section was not in the
				// map; the null case is reported with cFailCode.
				if(null != m_mapDocTypeMap.RemoveElement(lSectionID))
				{
					logger.Info("PTDocumentTypeMap::RemoveSection, removed Section: 0x{0}", lSectionID);

					// Mark Dirty
					SetDirty(true);
				}
				else
				{
					ThrowException(Global.ReplaceTokens("ERROR in PTDocumentTypeMap::RemoveSection, trying to remove a Format (0x{0}) which is not in the Map",lSectionID),cFailCode);
				}
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.RemoveSection", "lSectionID",lSectionID);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		public virtual IPTQueryResult GetSections( )
		{
			try {
	            // When not initialized, this only logs and goes on to list the sections currently
	            // in the mapping table.
	            if( !m_bInitialized )
	            {
	                logger.Info( "PTDocumentTypeMap::GetSections, not initialized, returning PT_E_NOTINITIALIZED.", cNotInitializedCode );
	            }

				// List
				object[] obj_MapDocTypeMapSectionKeys = m_mapDocTypeMap.GetArray(0);

				// Result is column-major: five arrays, one per column, each with one slot per
				// section; for sections 3 and 8, DBResults[0] is {3, 8} and DBResults[1] holds
				// their two names.
				object[][] DBResults = new object[5][];
				for (int i = 0; i < 5; i++)
				{
					DBResults[i] = new object[obj_MapDocTypeMapSectionKeys.Length];
				}

				for (int ndx = 0; ndx < obj_MapDocTypeMapSectionKeys.Length; ndx++)
				{
					int iSectionKey = XPConvert.ToInteger(obj_MapDocTypeMapSectionKeys[ndx]);

					DBResults[0][ndx] = iSectionKey;

					logger.Info("PTDocumentTypeMap::GetSections, getting section info for section '{{0}}'.", iSectionKey);

					CDTMSection xDTMSectionInfo = (CDTMSection)m_mapDTMSectionInfo.GetElement(iSectionKey);

					// A section with mappings but no loaded section info keeps its ID in column 0
					// and null in the other four columns of its row.
					if( null == xDTMSectionInfo )
					{
						logger.Warn("ERROR in PTDocumentTypeMap::GetSections, problem getting section info for section '{{0}}'.", iSectionKey);
						continue;
					}
					
					DBResults[1][ndx] = xDTMSectionInfo.bstrSectionName;
					DBResults[2][ndx] = xDTMSectionInfo.bstrSectionDesc;

					DBResults[3][ndx] = xDTMSectionInfo.lAccessorFormatID;
					DBResults[4][ndx] = xDTMSectionInfo.lbFixedDocIdentList;
				}

				// Listed in the same order as the DBResults arrays, so column k of the result is
				// DBResults[k].
				int[] columnIDs = { cSectionIDColumn, 
                                  cSectionNameColumn,
                                  cSectionDescColumn,
                                  cAccessorFormatColumn,
                                  cAccessorIsFixedColumn 
                    };

				return new PTQueryResult(columnIDs, DBResults);
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetSections");
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		public virtual IPTQueryResult GetValidDocumentTypes( int lSectionID )
		{
			try {
	            if( !m_bInitialized )
	            {
	                logger.Info( "PTDocumentTypeMap::GetValidDocumentTypes, not initialized, returning PT_E_NOTINITIALIZED.", cNotInitializedCode );
	            }

				// Checks the loaded section table, not the mapping table, so a registered section
				// with no mappings is still accepted here; an unknown ID is reported as
				// PT_E_INVALIDARG.
				CDTMSection dtmSectionInfo = (CDTMSection)m_mapDTMSectionInfo.GetElement(lSectionID);
				if(null == dtmSectionInfo )
				{
					ThrowException(Global.ReplaceTokens("Invalid section ID '{0}'. Section is not registered in the system.",lSectionID),
								XPExceptionConst.PT_E_INVALIDARG);
				}

				// One-clause filter: cDocTypeFilterColumn equal to the section's accessor format
				// ID; the results are ordered ascending on cDocTypeOrderColumn.
				PTQueryFilter filter = new PTQueryFilter(1);
				filter.SetOperand(0, cDocTypeFilterColumn);
				filter.SetOperator(0, PT_FILTEROPS.PT_FILTEROP_EQ);
				filter.SetValue(0, dtmSectionInfo.lAccessorFormatID );

				return m_spDocumentTypes.Query(-1 , -1, cDocTypeOrderColumn, 0 /*ascending q order*/, -1, filter.ToArray());
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetValidDocumentTypes", "lSectionID",lSectionID);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		public virtual object[][] GetSuggestedIdentifiers( int lSectionID )
		{
			try {
				IPTDataSourceProviderRegistry dspregistry;
				// The cast depends on registry cDirectoryRegistry being a data source provider
				// registry; suggested identifiers come from there, not from this map.
				dspregistry  = (IPTDataSourceProviderRegistry) GetInternalSession().GetSession().OpenRegistry(cDirectoryRegistry);
				
				return dspregistry.GetDocumentTypeMapSuggestedIdentifiers(lSectionID);
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetSuggestedIdentifiers", "lSectionID",lSectionID);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Returns the section's list in column-major form: row 0 holds patterns and row 1 the type
		/// IDs at the same index, e.g. entries ("A*", 7) and ("B*", 9) give {{"A*","B*"},{7,9}}.
		/// SetMappings takes the same layout, and InternalStore saves it.
		/// </summary>
		public virtual object[][] GetMappings( int lSectionID )
		{
			try {
				CDTMappingList dtMappingList = null;
				dtMappingList = (CDTMappingList)m_mapDocTypeMap.GetElement(lSectionID);
				// An unknown section is reported as PT_E_INVALIDARG instead of returning an empty
				// result.
				if(null == dtMappingList)
				{
					ThrowException(Global.ReplaceTokens("ERROR in PTDocumentTypeMap::GetMappings, trying to get mappings for the Section: {0}, which is not in the Map",lSectionID),XPExceptionConst.PT_E_INVALIDARG);
				}

				int count = dtMappingList.GetSize() ;
	            object[][] mappings = new object[2][] ;
	            for(int i = 0; i < 2; ++i)
					mappings[i] = new object[count] ;

				for(int i = 0; i < count; ++i)
				{
					CPTDocumentTypeMapping pMapping = (CPTDocumentTypeMapping) dtMappingList.GetElement(i);
					mappings[1][i] = pMapping.lDocumentTypeID ;
					mappings[0][i] = pMapping.strDocumentTypeIdentifier ;
				}
				return mappings;
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetMappings", "lSectionID",lSectionID);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Replaces the whole list for a section with the given column-major pairs (row 0 patterns,
		/// row 1 type IDs) and marks the object dirty.
		/// </summary>
		public virtual void SetMappings( int sectionID, Object[][] mappings)
		{ 
			try {
				 CheckSectionExists(sectionID);

		        CDTMappingList dtMappingList = (CDTMappingList)m_mapDocTypeMap.GetElement(sectionID) ; 
			    
		        // No list yet: AddSection creates an empty one, and the list is fetched again.
		        if(dtMappingList == null)
		        {
		            AddSection(sectionID) ;
		            dtMappingList = (CDTMappingList)m_mapDocTypeMap.GetElement(sectionID)  ; 
		            if(dtMappingList == null)  
		            {
		                ThrowException(Global.ReplaceTokens("Error in PTDocumentTypeMap::SetMappings, cannot add section id = {0} to the map", sectionID), cFailCode) ; 
		            }

		        }

		        // Cleared in place, so the list object already stored in the map is the one that
		        // gets refilled.
		        dtMappingList.Clear() ; 
		        
		        // The row count comes from mappings[0].Length, so row 1 needs at least that many
		        // entries; null input, or input with fewer than two rows or an empty row 0, leaves
		        // the section empty.
		        if(mappings != null && mappings.Length > 1 && mappings.Length > 0 &&  mappings[0].Length > 0)
		        {
		            for(int i = 0 ; i < mappings[0].Length ; ++i)
		            {
		                CPTDocumentTypeMapping dtMapping = new CPTDocumentTypeMapping() ; 

		                dtMapping.lDocumentTypeID			    = XPConvert.ToInteger(mappings[1][i]);
		                dtMapping.strDocumentTypeIdentifier     = XPConvert.ToString(mappings[0][i]); 

		                logger.Info("PTDocumentTypeMap.SetMappings, mapping Identifier: {0}", (object)dtMapping.strDocumentTypeIdentifier) ; 
		                dtMappingList.Add(dtMapping) ;
		            }
		        }
		        else
		        {
		            logger.Info("PTDocumentTypeMap.SetMappings, section {0} is empty", sectionID) ; 
		        }
		        
		        m_mapDocTypeMap.PutElement(sectionID, dtMappingList) ; 

		        // Mark Dirty
		        SetDirty(true);
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.SetMappings", "sectionID", sectionID, "mappings", mappings);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Checks the mappings in list order against the upper-cased identifier and returns the
		/// first matching type ID, or 0 when none match; e.g. pattern "*.doc" becomes "^(.*)\.DOC$"
		/// and matches "report.doc".
		/// </summary>
		public virtual int LookupSuggested( int lSectionID, String bstrDocumentIdentifier)
		{ 
			try {
				object[][] mappings = GetMappings(lSectionID); 

				// Checks the two-row layout that the loop below indexes.
				if(2 != mappings.Length) 
				{
					throw ThrowException("ERROR in PTDocumentType::LookupSuggested, Mappings should have 2 cols, but instead col = " + mappings.Length , cFailCode) ; 
				}

				for(int i = 0, numRows = mappings[0].Length; i < numRows; ++i)
				{     
					String strPattern = XPConvert.ToString(mappings[0][i]);
					logger.Debug("PTDocumentTypeMap::LookupSuggested, checking to see if the document identifer matches: {0}.", (object)strPattern);

					// A fresh regex is built for each pattern on every call; nothing is cached.
					XPRegex regex = new XPRegex(PreparePattern(strPattern)); 

					if(regex.IsMatch(XPStringUtility.ToUpperCase(bstrDocumentIdentifier)) )
					{
						logger.Info("PTDocumentTypeMap::LookupSuggested, Document Type mapping has been found for this document identifer.");
						return XPConvert.ToInteger(mappings[1][i]);  
					}
				}
		    
				logger.Debug("PTDocumentTypeMap::LookupSuggested, no Document Type mapping found for this document identifer.");
				return 0;
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.LookupSuggested", "lSectionID", lSectionID, "bstrDocumentIdentifier", bstrDocumentIdentifier);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Parses the XML into a new property bag and delegates to the bag overload.
		/// </summary>
		public virtual int LookupByPropBag( String vDocumentLocationBagAsXML)
		{
			try {
				IXPPropertyBag pDocLocation = PortalObjectsFactory.CreatePropertyBag();
				pDocLocation.LoadFromXML(vDocumentLocationBagAsXML);
				return LookupByPropBag(pDocLocation);
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.LookupByPropBag", "vDocumentLocationBagAsXML", vDocumentLocationBagAsXML);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// The bag must hold the identifier under PTC_DOC_ID and the section under PTC_DTM_SECT;
		/// the lookup itself is LookupSuggested.
		/// </summary>
		public virtual int LookupByPropBag( IXPPropertyBag spDocLocation)
		{
			try {
				XPAssert.AssertArgumentNotNull("PTDocumentTypeMap::LookupByPropBag: Asserting prop bag is not null.",spDocLocation); 
				String bstrDocumentIdentifier = spDocLocation.ReadAsString("PTC_DOC_ID");
				int lSectionID = XPConvert.ToInteger(spDocLocation.ReadAsObject("PTC_DTM_SECT"));
				return LookupSuggested(lSectionID, bstrDocumentIdentifier) ; 
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.LookupByPropBag", "spDocLocation", spDocLocation);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Matches the same way as LookupSuggested but reads the list directly, returns the
		/// document type object instead of its ID, and returns null when nothing matches.
		/// </summary>
		public virtual IPTDocumentType GetSuggestedDocumentType( int lSectionID, String documentIdentifier)
		{
			try {
				// list
			    CDTMappingList dtMappingList = (CDTMappingList)m_mapDocTypeMap.GetElement(lSectionID);
			    if(null == dtMappingList)
			    {
			        ThrowException( Global.ReplaceTokens( "ERROR in PTDocumentTypeMap::GetSuggestedDocumentType, trying to get mappings for the Section: 0x{0}, which is not in the Map", lSectionID ), XPExceptionConst.PT_E_INVALIDARG);
			    }
    
		        for(int i = 0, totalDocumentTypes = dtMappingList.GetSize(); i < totalDocumentTypes; ++i)
		        {	
		            CPTDocumentTypeMapping dtMapping = (CPTDocumentTypeMapping)dtMappingList.GetElement(i) ; 
		            String doctypePattern = dtMapping.strDocumentTypeIdentifier ; 

					logger.Debug("PTDocumentTypeMap::GetSuggestedDocumentType, checking to see if the document identifer matches: {0}.", (object)doctypePattern);

					XPRegex regex = new XPRegex(PreparePattern(doctypePattern)); 
					if(regex.IsMatch(XPStringUtility.ToUpperCase(documentIdentifier)) )
		            {	
		                int dtID = dtMapping.lDocumentTypeID ; 
		                // The matching type is fetched through the object cache for class
		                // cDocumentTypeClassID, using this object's internal session.
		                DalriliaObjectCache cache = Global.GetCache( cDocumentTypeClassID ); //go thru the cache to fetch document
		                PTDocumentTypeCacheEntry entry = ( PTDocumentTypeCacheEntry )cache.FindOrCreateObjectInsecure( dtID , GetInternalSession() ); 
		                return entry.GetObject() ; 
		            }
		        }
		        return null;
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetSuggestedDocumentType", "lSectionID", lSectionID, "documentIdentifier", documentIdentifier);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Empties only the mapping table; the section info loaded by Initialize is kept, so
		/// section checks still apply afterward.
		/// </summary>
		public virtual void Clear()
		{
			try {
				m_mapDocTypeMap.Clear();

		        // Mark Dirty
		        SetDirty(true);
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.Clear");
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}

		//IPTMigratable...
		public override IPTMigrationElement Export( IXPPropertyBag spMigrationConfigBag )
		{

            // Under the object lock, writes a BASE element with UUID, class ID and a fixed name,
            // then the mapping sections under the global element name.
            try
            {
                lock (GetSynchronizeLock())
                {

                    // Create an empty Migration Element
                    IPTMigrationElement pE = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());

                    bool bComplex = true;
                    String strName = "Global Document Type Map";

                    // Persist this object's base data: UUID and class ID
                    pE.BeginComplexElement("BASE", bComplex);

                    // Write the Object UUID
                    string bstrUUID = RetrieveUUID();
                    MigrationHelpers.PXSTRING_SAVE(pE, "UUID", bstrUUID);

                    // Set the class ID
                    pE.SetClassID(cTypeMapObjectClass);

                    MigrationHelpers.PXSTRING_SAVE(pE, "NAME", strName);

                    pE.EndComplexElement("BASE");

                    // The config bag is cloned so that ISGLOBAL can be forced to 1 without
                    // changing the caller's bag.
                    IXPPropertyBag pConfigBag = spMigrationConfigBag.Clone();
                    pConfigBag.Write("ISGLOBAL", 1);

                    InternalExport(pE, pConfigBag);
                    return pE;
                }
			}catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.Export", "spMigrationConfigBag", spMigrationConfigBag);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		/// <summary>
		/// Mirror of Export: reads BASE and caches the UUID so RetrieveUUID won't look it up,
		/// checks the class ID, then imports in global mode, which merges with the existing
		/// mappings.
		/// </summary>
		public override void Import( IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag )
		{
			try {
                lock (GetSynchronizeLock())
                {
					bool bComplex = false;
	                spME.BeginComplexElement("BASE", bComplex);

	                //UUID
	                m_strObjectUUID = MigrationHelpers.PXSTRING_LOAD(spME, "UUID", m_strObjectUUID);
	                // Set before the class check, so the cached UUID stays set even if the check
	                // fails.
	                m_bUUIDInitialized = true;

	                if(cTypeMapObjectClass != spME.GetClassID())
	                    throw ThrowException("PTDocumentTypeMap::Import(): ClassID of instantiated object does not match persisted value!", cFailCode) ; 
	                
					spME.EndComplexElement("BASE");

	                IXPPropertyBag pConfigBag = spMigrationConfigBag.Clone();

	                pConfigBag.Write("ISGLOBAL", 1);

	                InternalImport(spME, pConfigBag);
                }
            }
			catch(Exception e) {
					String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.Import", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag);
					
					logger.Warn(e, strLog);

					throw XPException.GetInstance(strLog, e);
				}
		}

		//*** SPECIAL METHODS FOR REMOTE MIGRATION ****

		public virtual void ExportLocalMap(  IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag )
		{
            // Writes only the mapping sections, with no BASE element, into the caller's element
            // under the local element name (ISGLOBAL 0).
            lock (GetSynchronizeLock())
            {
				IXPPropertyBag pConfigBag = spMigrationConfigBag.Clone();
				pConfigBag.Write("ISGLOBAL", 0);
				InternalExport( spME, pConfigBag ) ;
			}
		}
		public virtual void ImportLocalMap( IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag )
		{
			lock (GetSynchronizeLock())
			{
				// Cleared first, and local mode skips the merge in InternalImport, so afterward
				// the map holds only the imported sections.
				Clear();

				IXPPropertyBag pConfigBag = spMigrationConfigBag.Clone();
				pConfigBag.Write("ISGLOBAL", 0);
				InternalImport(spME, pConfigBag);
			}
		}

		public override int GetObjectClass()
		{
			try {
				return cTypeMapObjectClass;
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetObjectClass");
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		public override string GetObjectUUID()
		{
			try {
				return RetrieveUUID();
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetObjectUUID");
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		public override void SetObjectUUID(string strUUID)
		{
			try {
				// Always fails with PT_E_NOTIMPL, which the catch then wraps again.
				throw ThrowException("PTDocumentType::SetObjectUUID: Not implemented", XPExceptionConst.PT_E_NOTIMPL);
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.SetObjectUUID", "strUUID", strUUID);
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}

		// public members of IPTServerContext interface
		public override void StoreObject()
		{
			try {
				// The object is locked only when its lock state equals cPersistNew, then stored,
				// then unlocked.
				IPTServerContext pSCtx = this;
				if(cPersistNew  == pSCtx.GetLockState())
					pSCtx.LockObject();

				((IPTStorable)pSCtx).Store();

				pSCtx.UnlockObject();
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.StoreObject");
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}
		public override int GetClassID()
		{
			try {
				return cDirTypeMapClassID;
	        }catch(Exception e) {
				String strLog = Global.DescribeFuncForError(e, "PTDocumentTypeMap.GetClassID");
				
				logger.Warn(e, strLog);

				throw XPException.GetInstance(strLog, e);
			}
		}


		/// <summary>
		/// Turns a wildcard pattern into an anchored regex: "?" matches one character, "*" any run,
		/// and literal dots and brackets are escaped. Dots must be escaped before "?" becomes "."
		/// or those new dots would be escaped too. E.g. "a?.txt" becomes "^A.\.TXT$". Both pattern
		/// and identifier are upper-cased, so matching ignores case.
		/// </summary>
		private String PreparePattern(String sSource)
		{
			sSource = Global.StringReplace(sSource, ".", "\\.");
			sSource = Global.StringReplace(sSource, "?", ".");
			sSource = Global.StringReplace(sSource, "*", "(.*)");
			sSource = Global.StringReplace(sSource, "[", "\\[") ;
			sSource = Global.StringReplace(sSource, "]", "\\]") ;
	        
			return "^" + XPStringUtility.ToUpperCase(sSource) + "$";
		}

		private void InternalImport(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag )
		{
			bool bComplex = false;
	       
			// ISGLOBAL selects the element name and whether imported sections merge with existing
			// mappings.
			bool bIsGlobal = PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "ISGLOBAL" , 0) != 0 ; 
			String strName = bIsGlobal ? "PTGLOBALDOCUMENTTYPEMAP" : "PTLOCALDOCUMENTTYPEMAP";

			spME.BeginComplexElement(strName, bComplex);

			// Visits SECTION_0 up to MAXSECTIONCOUNT-1 and skips any index whose element is
			// missing.
			int count = MigrationHelpers.PXINT_LOAD(spME, "MAXSECTIONCOUNT", 0);

			for(int i = 0; i < count ; ++i)
			{
				String sectionName = "SECTION_" + i ; 
				if(spME.ChildElementExists(sectionName))
				{
					spME.BeginComplexElement(sectionName, bComplex);

					int sectionId = 0;
				    sectionId = MigrationHelpers.PXINT_LOAD(spME, "SECTIONID", sectionId);

				    MigrationReference[] spDocTypeList = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "DOCUMENTTYPES");

					String[] columns = { "NAME"}; 
				    object[][] docIdentList = MigrationHelpers.PXARRAY2D_LOAD(spME, "DOCUMENTTYPEIDENTIFIERS", "DTIDENTIFIER", (String [])columns);
    
				    int numDocTypes = spDocTypeList.Length; 

				    // Each identifier pairs with the reference at the same index, so the two lists
				    // must have the same length or the section is rejected.
				    if( docIdentList[0].Length != numDocTypes )
				    {
				        throw ThrowException("PTDocumentTypeMap::InternalImport: Corrupt section, unable to import", cFailCode);
				    }

					PTDocumentTypeMap pMap = this;

					XPArrayList lIdentifierList = new XPArrayList();
					XPArrayList lObjIdList = new XPArrayList();

					// Pairs identifier i with the object ID of reference i.
					for(int iIndex = 0; iIndex < numDocTypes; ++iIndex)
					{
						lIdentifierList.Add( docIdentList[0][iIndex] );
						lObjIdList.Add( spDocTypeList[iIndex].GetObjectID() );
					}

					// Global import into a section that already has mappings: each existing
					// pattern not found among the imported ones is appended after them, so
					// imported entries come first and win lookups. Imported {"A*"→5} merged with
					// existing {"A*"→3, "B*"→4} gives {"A*"→5, "B*"→4}.
					if(bIsGlobal && m_mapDocTypeMap.ContainsKey(sectionId))
					{
						object[][] localDocIDs = pMap.GetMappings(sectionId);

						if(0 < localDocIDs[0].Length) {
							for(int iLocalIndex = 0; iLocalIndex < localDocIDs[0].Length; ++iLocalIndex) {
								String currDTmapping = XPConvert.ToString(localDocIDs[0][iLocalIndex]);
								bool bFoundMapping = false;
								for(int iTempIndex = 0; iTempIndex < lIdentifierList.GetSize(); ++iTempIndex) {
									if(0 == XPStringUtility.Compare(currDTmapping, XPConvert.ToString(lIdentifierList.GetElement(iTempIndex))))
									{
										bFoundMapping = true;
										break;
									}
								}
								if(!bFoundMapping)
								{
									lIdentifierList.Add(currDTmapping);
									lObjIdList.Add(localDocIDs[1][iLocalIndex]);
								}
							}
						}
					}

					numDocTypes = lIdentifierList.GetSize();
					object[][] docIDsToSet = new object[2][];
					for (int i2 = 0; i2 < 2; ++i2)
					{
						docIDsToSet[i2] = new object[numDocTypes];
					}

					for(int iIndex = 0; iIndex < numDocTypes; ++iIndex)
					{
						docIDsToSet[1][iIndex] = lObjIdList.GetElement(iIndex);
						docIDsToSet[0][iIndex] = lIdentifierList.GetElement(iIndex);
						
					}

					// SetMappings validates the section ID against the loaded sections and marks
					// the object dirty.
					pMap.SetMappings(sectionId, docIDsToSet);

					spME.EndComplexElement(sectionName);
				}
			}

			spME.EndComplexElement(strName);
		}
		/// <summary>
		/// For each section that is registered (or for all of them while no section info is
		/// loaded), drops mappings to document types that are no longer valid, then writes the
		/// section if it still has mappings.
		/// </summary>
		private void InternalExport(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			bool bComplex = true;

		    bool bIsGlobal = PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "ISGLOBAL", 0) != 0 ;
		    String strName = bIsGlobal ? "PTGLOBALDOCUMENTTYPEMAP" : "PTLOCALDOCUMENTTYPEMAP";

			spME.BeginComplexElement(strName, bComplex);

			int mapCount = 0;

			object[] sectionKeys = m_mapDocTypeMap.GetArray(0); 
			for (int i = 0; i < sectionKeys.Length; i++)
			{
				int lSectionKey = XPConvert.ToInteger(sectionKeys[i]);

				CDTMappingList dtMappingList = (CDTMappingList)m_mapDocTypeMap.GetElement(lSectionKey); 
				CDTMSection dtmSectionInfo = (CDTMSection)m_mapDTMSectionInfo.GetElement(lSectionKey);

				if(( m_mapDTMSectionInfo.GetSize() == 0 ) || (null != dtmSectionInfo ))
				{

					// Check that the DocumentTypes we are points to still exist
					for(int indexDTToCheck = 0; indexDTToCheck < dtMappingList.GetSize(); ++indexDTToCheck)
					{
						CPTDocumentTypeMapping dTMapping = (CPTDocumentTypeMapping)dtMappingList.GetElement(indexDTToCheck);
						int dtIDVal = dTMapping.lDocumentTypeID;

						if(!PTDocumentTypeManager.IsValidDocumentType(GetInternalSession(), dtIDVal))
						{
							// Removal changes the live list in the map, not a copy; stepping the
							// index back keeps the entry that shifts into this slot from being
							// skipped.
							dtMappingList.RemoveAt(indexDTToCheck);
							--indexDTToCheck;
							logger.Info("PTDocumentTypeMap::InternalExport, removed bad mapping to Document Type " + dtIDVal + " which no longer exists." );
						}
					}

					// Get LIst
					int count2 = dtMappingList.GetSize() ;
					// Empty sections are not written, so SECTION_ numbers run 0..mapCount-1 with
					// no gaps and MAXSECTIONCOUNT is the number actually written.
					if (0 != count2 )
					{
						MigrationReference[] objRefs = new MigrationReference[count2];
						object[][] columnData = new object[1][];
						for (int i2 = 0; i2 < 1; ++i2)
						{
							columnData[i2] = new object[count2];
						}

						for(int j = 0; j < count2 ; ++j)
						{
							objRefs[j] = new MigrationReference();
							CPTDocumentTypeMapping dTMap = (CPTDocumentTypeMapping)dtMappingList.GetElement(j) ;
							// Each mapped document type is written as a strong dependency
							// reference of class cDocumentTypeClassID.
							objRefs[j].SetDependencyType(cStrongDependency);
							objRefs[j].SetClassID(cDocumentTypeClassID);
							objRefs[j].SetObjectID(dTMap.lDocumentTypeID);
							columnData[0][j] = dTMap.strDocumentTypeIdentifier ;
						}

						//Save the docType Identifier list             
						String sectionName = "SECTION_" + mapCount++;
						spME.BeginComplexElement(sectionName, bComplex);
						MigrationHelpers.PXINT_SAVE(spME, "SECTIONID", lSectionKey);
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "DOCUMENTTYPES", objRefs);
						String[] columnNames = {"NAME"}; 
						MigrationHelpers.PXARRAY2D_SAVE(spME, "DOCUMENTTYPEIDENTIFIERS", "DTIDENTIFIER", (String[])columnNames, columnData) ; // store it
						spME.EndComplexElement(sectionName);
					}
				}
				else
				{
					logger.Info("PTDocumentTypeMap::InternalExport, skipped unknown Section: 0x" + lSectionKey );
				}
			}

			// Save Count
			MigrationHelpers.PXINT_SAVE(spME, "MAXSECTIONCOUNT", mapCount);
			spME.EndComplexElement(strName);
		}

		/// <summary>
		/// The UUID is looked up at most once, under the object lock; a null result is reported
		/// with cDatabaseErrorCode.
		/// </summary>
		private string RetrieveUUID()
		{
			lock (GetSynchronizeLock()) 
			{
				if(!m_bUUIDInitialized)
		        {
					m_strObjectUUID = PTMigrationManager.RetrieveObjectUUID(GetInternalSession(), cTypeMapObjectClass, 1);
					if(null == m_strObjectUUID)
					{
						ThrowException("PTGlobalDocumentTypeMap.RetrieveUUID(): Could not obtain UUID for Global Document Type Map.", 
							cDatabaseErrorCode);
					}
					m_bUUIDInitialized = true;
		        }
	        }

			return m_strObjectUUID;
		}

		private void CheckSectionExists(int lSectionID)
		{
			// With no section info loaded, every ID passes; otherwise an unregistered ID is
			// reported as PT_E_INVALIDARG.
			if( m_mapDTMSectionInfo.GetSize() == 0 )
			{
				//do nothing
			}
			else if( !m_mapDTMSectionInfo.ContainsKey( lSectionID ) )
			{
				ThrowException(Global.ReplaceTokens("Invalid section ID {0}. Section is not registered in the system.", lSectionID), 
					XPExceptionConst.PT_E_INVALIDARG);
			}
		}
	
		/// <summary>
		/// Writes each kept section as sub-bag DOCTYPEMAPSUBBAG_n, numbered from 0 with no gaps,
		/// after dropping mappings to document types that are no longer valid; unlike
		/// InternalExport, sections left empty are still written.
		/// </summary>
		private void InternalStore(IXPPropertyBag spBag)
		{
			// List
			int mapCount = 0;

			object[] sectionKeys = m_mapDocTypeMap.GetArray(0);
			for (int i = 0; i < sectionKeys.Length; i++)
			{
				int sectionID = XPConvert.ToInteger(sectionKeys[i]);

				CDTMappingList dtMappingList = (CDTMappingList)m_mapDocTypeMap.GetElement(sectionID); 
				CDTMSection dtmSectionInfo = (CDTMSection)m_mapDTMSectionInfo.GetElement(sectionID);

				if(( m_mapDTMSectionInfo.GetSize() == 0 ) || (null != dtmSectionInfo ))
				{
					// Check that the DocumentTypes we are points to still still exist
					for(int indexDTToCheck = 0; indexDTToCheck < dtMappingList.GetSize(); ++indexDTToCheck)
					{
						CPTDocumentTypeMapping dTMapping = (CPTDocumentTypeMapping)dtMappingList.GetElement(indexDTToCheck);
						int dtIDVal = dTMapping.lDocumentTypeID;

						if(!PTDocumentTypeManager.IsValidDocumentType(GetInternalSession(), dtIDVal))
						{
							dtMappingList.RemoveAt(indexDTToCheck);
							--indexDTToCheck;
							logger.Info("PTDocumentTypeMap::Store, removed bad mapping to Document Type {0} which no longer exists.", dtIDVal ); 
						}
					}

					int docCount = dtMappingList.GetSize() ;
					object[][] docIDs = new object[2][];
					for (int j = 0; j < 2; ++j)
					{
						docIDs[j] = new object[docCount];
					}

					for(int j = 0; j < docCount; ++j)
					{
						CPTDocumentTypeMapping dTMap = (CPTDocumentTypeMapping)dtMappingList.GetElement(j) ;
						docIDs[1][j] = dTMap.lDocumentTypeID ; 
						docIDs[0][j] = dTMap.strDocumentTypeIdentifier ; 
					}

					IXPPropertyBag pMapBag = PortalObjectsFactory.CreatePropertyBag() ; 

					PTBasePersist.PXARRAY2D_SAVE(pMapBag, "MAPPINGS", docIDs);

					// The key "SECITONID" must match the key InternalRestore reads.
					pMapBag.Write("SECITONID", sectionID);

					String key = "DOCTYPEMAPSUBBAG_" + (mapCount++);
					PTBasePersist.PXPROPERTYBAG_SAVE(spBag, key, pMapBag);

					logger.Info("PTDocumentTypeMap::Store, successfully stored, as sub bag: " + key + ", mappings for Section: 0x" + sectionID);
				}
				else
				{
					logger.Info("PTDocumentTypeMap::Store, skipped unknown Section: 0x{0}", sectionID);
				}
			
			}

			// The logged count is the whole mapping table, including any skipped sections.
			logger.Info("PTDocumentTypeMap::Store, successfully stored mappings for {0} Sections", m_mapDocTypeMap.GetSize());
		}

		/// <summary>
		/// Reads sub-bags from index 0 until the first missing one, so reading stops at the first
		/// gap. Each section goes through SetMappings, which checks the section and marks the
		/// object dirty.
		/// </summary>
		private void InternalRestore(IXPPropertyBag bag)
		{
			Clear();

			for(int i=0; true; ++i)
			{
				String subBagKey = "DOCTYPEMAPSUBBAG_" + i;
				IXPPropertyBag pMapBag = PTBasePersist.PXPROPERTYBAG_LOAD(bag, subBagKey, null);

				if(null == pMapBag)
					return;

				int sectionID = pMapBag.ReadAsInt("SECITONID");
				object[][] mappings = PTBasePersist.PXARRAY2D_LOAD(pMapBag, "MAPPINGS", null);

				SetMappings(sectionID, mappings);

				logger.Info("PTDocumentTypeMap::InternalRestore, successfully restored mappings for Section: " + sectionID);
			}
		}

		//********* Helper DB Methods *******************
		public static IPTQueryResult GetDocumentTypeMapSections()
		{
			// Runs the SELECT_DTM_SECTIONS query and copies five columns per row into column-major
			// arrays tagged with the section column IDs; Initialize is the caller in this class.
			String query = DirPkgSQL.GetQuery("SELECT_DTM_SECTIONS");
			IOKDBCursor pCrsrSections = InternalSession.GetDatabaseService().CreatePTCursor(query);
			IOKDBResultSet pRSchildren = pCrsrSections.Open(-1);
        
			int count = pRSchildren.GetNumRows();
			object[][] result = new object[5][];
			for(int j=0; j < 5; ++j)
				result[j] = new object[count];

			for(int i=0 ; i< count; i++)
			{
				IOKDBRow pRow = pRSchildren.GetRow(i);

				result[0][i] = pRow.GetInt(0);					//section_id
				result[1][i] = pRow.GetString(1);			//section name
				result[2][i] = pRow.GetString(2);	//section desc
				result[3][i] = pRow.GetInt(3);			//accessor format
				result[4][i] = pRow.GetInt(4);			//accesor fixed list
			}

        
			int[] columnIDs = {cSectionIDColumn, 
								cSectionNameColumn,
								cSectionDescColumn,
								cAccessorFormatColumn,
								cAccessorIsFixedColumn};

			return new PTQueryResult(columnIDs, result);
		}
	}
}
