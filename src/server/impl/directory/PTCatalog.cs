/*
 * Holds the column maps for card and folder queries, the default ACLs for new objects, and the
 * operations that put an existing card into one or more folders. Each AddCardToMultipleFolders*
 * overload that takes scalars wraps them in one-element arrays and delegates to the array form.
 * The array form checks once that the card exists, then handles each target folder in turn: it
 * reads the access level on that folder and picks the approval state. For each permitted folder,
 * in its own transaction, it inserts the folder-card reference and raises the card's parent count;
 * the non-rank path also copies folder ACL entries the card lacks. Per-folder outcomes are
 * collected as result codes instead of stopping the loop, and the card is then marked dirty for
 * indexing, all through the InternalSession given to the constructor.
 */
using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.utils;
using com.dalrilia.server.marshalers;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log.impl;

namespace com.dalrilia.server.impl.directory
{
	public partial class PTCatalog : PTBase, IPTCatalog, IPTUnknown
	{
		#region "Class Constants"
		public const int PT_CATBYBRANCH_TIMEOUT = 90;
		private const int PT_DATASOURCE_NOWEBSERVICE = 0;
		/// <summary>
		/// Format string whose single {0} placeholder takes the folder id.
		/// </summary>
		private const string IDS_ERR_NOSUCHFOLDER = "Folder with id {0} either does not exist or you do not have access to it.";
		/// <summary>
		/// Format string with two placeholders; {0} and {1} fill the folder and objectID slots in
		/// the text.
		/// </summary>
		private const string IDS_ERR_NOWRITEACCESS = "OpenFolder in locked mode failed because the current user does not have Write access to folder {0} (objectID = {1})";
		#endregion

		#region "Index fields"
		/// <summary>
		/// Crawl helper created in the constructor on the same session as this catalog.
		/// </summary>
		private PTCrawlUtils m_crawlUtils;
		#endregion

		#region "Static Constants"
		/// <summary>
		/// Builds the column map for card queries. Each entry pairs a property name with the SQL
		/// expression that selects it, a bit flag, three boolean settings, a display name, a value
		/// type and two trailing numbers, all read by CatalogObjPropInfo. Columns come from the
		/// aliases c, m and fc, so a query using this map must join its tables under those aliases.
		/// </summary>
		public static CatalogObjPropInfo[] GetCardSchema()
		{
			// A new array is built on every call, so a caller may change its copy without
			// affecting anyone else. Only OBJECTID has the first boolean set. Bit flags are unique
			// within this list but reused in the folder schema for other properties, for example
			// 0x00040000 is DATASOURCEID here and PRESENTATIONHINT there, so a mask has meaning
			// only against one schema.
			return new CatalogObjPropInfo[]{
											   new CatalogObjPropInfo ( "OBJECTID" , "c.OBJECTID" , 0x00000001 , true , true , false , "ObjectID" , Global.INTEGER_CLASS , 4 , 1 ) ,

											   new CatalogObjPropInfo ( "OWNERID" , "c.OWNERID" , 0x00000004 , false , true , true , "OwnerID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "NAME" , "c.NAME" , 0x00000010 , false , true , true , "Name" , typeof ( string ) , 255 , 1 ) ,
											   new CatalogObjPropInfo ( "DESCRIPTION" , "c.DESCRIPTION" , 0x00000020 , false , true , true , "Description" , typeof ( string ) , 255 , 1 ) ,
											   new CatalogObjPropInfo ( "CREATED" , "c.CREATED" , 0x00000040 , false , true , false , "Created" , typeof ( XPDateTime ) , 8 , 1 ) ,
											   new CatalogObjPropInfo ( "LASTMODIFIED" , "c.LASTMODIFIED" , 0x00000080 , false , true , true , "LastModified" , typeof ( XPDateTime ) , 8 , 1 ) ,
											   new CatalogObjPropInfo ( "LASTMODIFIEDBY" , "c.LASTMODIFIEDBY" , 0x00008000 , false , true , true , "LastModifiedBy" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "ISLOCALIZED" , "c.ISLOCALIZED" , 0x00000008 , false , true , true , "IsLocalized" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "LANG" , "c.LANG" , 0x00000200 , false , true , true , "Lang" , typeof ( string ) , 10 , 1 ) ,
											   new CatalogObjPropInfo ( "UUID" , "m.UUID" , 0x00000400 , false , false , false , "UUID" , typeof ( string ) , 38 , 1 ) ,
											   new CatalogObjPropInfo ( "IMAGEUUID" , "c.IMAGEUUID" , 0x00000100 , false , true , true , "ImageUUID" , typeof ( string ) , 38 , 1 ) ,
											   new CatalogObjPropInfo ( "NUMPARENTS" , "c.NUMPARENTS" , 0x00020000, false , true , false , "NumParents" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "DATASOURCEID" , "c.DATASOURCEID" , 0x00040000 , false , true , false , "DataSourceID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "CRAWLERID" , "c.CRAWLERID" , 0x00080000 , false , true , false , "CrawlerID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "DOCUMENTTYPEID" , "c.DOCUMENTTYPEID" , 0x00200000 , false , true , false , "DocumentTypeID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "URL" , "c.URL" , 0x00010000 , false , true , true , "DOCURL" , typeof ( string ) , 1020 , 4 ) ,
											   new CatalogObjPropInfo ( "CONTENTLANGUAGE" , "c.contentlanguage" , 0x00400000 , false , true , true , "ContentLanguage" , typeof ( string ) , 4 , 1 ) ,
	
											   new CatalogObjPropInfo ( "CARDSTATE" , "fc.CARDSTATE" , 0x00800000 , false , false , false , "CardApprovalState" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "FOLDERID" , "fc.FOLDERID" , 0x40000000 , false , false , false , "ParentFolderID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "RANK" , "fc.RANK" , 0x04000000 , false , false , false , "Rank" , Global.INTEGER_CLASS , 4 , 1 )
										   } ;
		}

		/// <summary>
		/// Folder counterpart of GetCardSchema. It reads from the aliases f, m, ff, fp and fs plus
		/// an unqualified FOLDERLEVEL column, so the folder query must supply all of them. FILTERID
		/// selects ff.FolderID under the column alias HasFilters, matching its display name.
		/// </summary>
		public static CatalogObjPropInfo[] GetFolderSchema()
		{
			// int.MinValue supplies the top bit (0x80000000) of the 32-bit mask for
			// DEFAULTSEARCHORDERBY, because that hex literal alone is a uint in C# and would not
			// convert to int implicitly. Only OBJECTID has the first boolean set, as in the card
			// schema, and NAME allows 63 here against 255 for cards.
			return new CatalogObjPropInfo[]{   
											   new CatalogObjPropInfo ( "OBJECTID" , "f.OBJECTID" , 0x00000001 , true , true , false , "ObjectID" , Global.INTEGER_CLASS , 4 , 1 ) ,
							 
											   new CatalogObjPropInfo ( "OWNERID" , "f.OWNERID" , 0x00000004 , false , true , true , "OwnerID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "NAME" , "f.NAME" , 0x00000010 , false , true , true , "Name" , typeof ( string ) , 63 , 1 ) ,
											   new CatalogObjPropInfo ( "DESCRIPTION" , "f.DESCRIPTION" , 0x00000020 , false , true , true , "Description" , typeof ( string ) , 255 , 1 ) ,
											   new CatalogObjPropInfo ( "CREATED" , "f.CREATED" , 0x00000040 , false , true , true , "Created" , typeof ( XPDateTime ) , 8 , 1 ) ,
											   new CatalogObjPropInfo ( "LASTMODIFIED" , "f.LASTMODIFIED" , 0x00000080 , false , true , true , "LastModified" , typeof ( XPDateTime ) , 8 , 1 ) ,
											   new CatalogObjPropInfo ( "LASTMODIFIEDBY" , "f.LASTMODIFIEDBY" , 0x00008000 , false , true , true , "LastModifiedBy" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "ISLOCALIZED" , "f.ISLOCALIZED" , 0x00000008 , false , true , true , "IsLocalized" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "LANG" , "f.LANG" , 0x00000200 , false , true , true , "Lang" , typeof ( string ) , 10 , 1 ) ,
											   new CatalogObjPropInfo ( "UUID" , "m.UUID" , 0x00000400 , false , false , false , "UUID" , typeof ( string ) , 38 , 1 ) ,
											   new CatalogObjPropInfo ( "PRESENTATIONHINT" , "f.PRESENTATIONHINT" , 0x00040000 , false , true , true , "PresentationHint" , typeof ( string ) , 255 , 1 ) ,
											   new CatalogObjPropInfo ( "CLASSFNSETTINGS" , "f.CLASSFNSETTINGS" , 0x00080000 , false , true , true , "ClassificationSettings" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "PARENTFOLDERID" , "f.PARENTFOLDERID" , 0x00100000 , false , true , false , "ParentFolderID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "DEFAULTSUBFOLDERID" , "f.DEFAULTSUBFOLDERID" , 0x00200000 , false , true , true , "DefaultSubfolderID" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "DEFAULTORDERBY" , "f.DEFAULTORDERBY" , 0x01000000 , false , true , true , "DefaultOrderBy" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "DEFAULTSEARCHORDERBY" , "f.DEFAULTSEARCHORDERBY" , int.MinValue , false , true , true , "DefaultSearchOrderBy" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "EXISTRR" , "f.EXISTRR" , 0x40000000 , false , true , true , "ExistRR" , Global.INTEGER_CLASS , 4 , 1 ) ,
										  	 
											   new CatalogObjPropInfo ( "FILTERID" , "ff.FolderID AS HasFilters" , 0x02000000 , false , false , false , "HasFilters" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "FOLDERLEVEL" , "FOLDERLEVEL" , 0x00020000 , false , false , false , "FolderLevel" , Global.INTEGER_CLASS , 4 , 1 ) ,
											   new CatalogObjPropInfo ( "NAMEATLEVEL" , "fp.NAMEATLEVEL" , 0x00010000 , false , false , false , "Path" , typeof ( string ) , 1792 , 28 ) ,
											   new CatalogObjPropInfo ( "ACCESSLEVEL" , "fs.ACCESSLEVEL" , 0x00002000 , false , false , false , "AccessLevel" , Global.INTEGER_CLASS , 4 , 1 )
										   } ;
		}
		#endregion

		static string g_sSQL_InsertCardXML = "" /* @"
INSERT INTO PT_Card_XML ( OBJECTID, CARDXML )
VALUES ( ?, ? ) " */;

		static string g_sSQL_ReadCardXML = "" /* @"
SELECT CARDXML
FROM PT_Card_XML
WHERE PT_Card_XML.OBJECTID = ?" */;

		private string sl_strFolderSQL = "";
		private string sl_strCardSQL = "";
		static string g_sSQL_ReadFolderRow =
			"" /* @"SELECT " */;

		static string strDelACL = "" /* "DELETE FROM PT_ACLEntry WHERE CLASSID =? AND OBJECTID=?" */;

		static string g_sSQL_SecureGetFolderIDsWhereUnapproved = "" /* @"SELECT FOLDERID FROM PT_Folder_Card WHERE CARDSTATE = @@CARDSTATE_UNAPPROVED AND SecTest(?,FOLDERID) > 0" */;

		private static string g_sSQL_UpdateIndexingStatusEx_Cards = "";
		private static string g_sSQL_UpdateIndexingStatusEx_Folders = "";
		private static string g_sSQL_UpdateIndexingStatus_Cards = "";
		private static string g_sSQL_UpdateIndexingStatus_Folders = "";
		private static string g_sSQL_UpdateModificationDate_Cards = "";
		private static string g_sSQL_UpdateModificationDate_Folders = "";
		private static string g_sSQL_UpdateCardXML_Insert = "";
		private static string g_sSQL_UpdateCardXML_Update = "";
 
		/// <summary>
		/// A newly created object with no explicit ACL gets one entry giving the Everyone group Read
		/// access; the group-0 entry after it ends the table.
		/// </summary>
		private static readonly CAT_ACLEntry[] sx_arCardDefaultSecurity = new CAT_ACLEntry[2] { new CAT_ACLEntry ( PT_INTRINSICS.PT_USERGROUP_EVERYONE , PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ , "" , false ) , new CAT_ACLEntry ( 0 , 0 , null , false ) } ;
		/// <summary>
		/// Holds the same two entries as the card default, kept in a separate array for folders.
		/// </summary>
		private static readonly CAT_ACLEntry[] sx_arFolderDefaultSecurity = new CAT_ACLEntry[2] { new CAT_ACLEntry ( PT_INTRINSICS.PT_USERGROUP_EVERYONE , PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ , "" , false ) , new CAT_ACLEntry ( 0 , 0 , null , false ) } ;
		#region "Class Constants"
		public const int gx_lNumCardPropertiesColumns = 4 ;
		public const int gx_lMaxNameRetries = 10 ;

        private const int MAX_PTCARD_PROPERTY_ROWS = 50;
		private const int CARDDEL_CHUNKSIZE = 20;
		//We expect that we will typically see 6 cards with the exact same name, hence the value of PT_MAX_EXPECTED_IDENTICAL_NAMES being 20. 
		//This is an approximate value after analyzing various scenarios
		private const int PT_MAX_EXPECTED_IDENTICAL_NAMES = 20;

		#endregion

	    /// <summary>
	    /// A single static logger under the Directory component, shared by every instance.
	    /// </summary>
	    private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCatalog));
		public int m_recentlyDeletedFolders = 0;
		private static string g_sSQL_DeleteIndexingStatusRow_Folder = "" /* "DELETE FROM PT_Index_Data_Changed WHERE OBJECTTYPE = 18" */;
		private static string g_sSQL_DeleteIndexingStatusRow_Card = "" /* "DELETE FROM PT_Index_Data_Changed WHERE OBJECTTYPE = 17" */;
		private static string g_sSQL_DeleteIndexingStatusRow_SearchableObject = "" /* "DELETE FROM PT_Index_Data_Changed WHERE OBJECTTYPE = 16" */;
		private InternalSession m_InternalSession;
		private bool m_bLogDeleteActivity;
		/// <summary>
		/// Binds the catalog to one session; every database call, transaction and job-log message
		/// in these methods goes through it.
		/// </summary>
		public PTCatalog ( InternalSession session )
		{
			// A null session is flagged here by the assertion.
			OpenCode.Assert ( null != session );
			m_InternalSession = session;
			m_bLogDeleteActivity = false;
            // Created after m_InternalSession is assigned, because it is handed that field.
            m_crawlUtils = new PTCrawlUtils(m_InternalSession);
		}

		static string g_sQueryUnapprovedCardsCountGlobal_ShowAll = "" /* @"
        select min(cnt) FROM
	        (select CARD.CARDID ,COUNT(CARD.CARDID) AS cnt,MAX(FOLDERID) as folderid FROM CARD_NOAUTH_VIEW card
	            left join PT_Folder_Card fc
	            on CARD.CARDID = FC.CARDID
		            where fc.CARDSTATE in (2,5) AND FC.FOLDERID NOT IN (select fservice.folderid FROM PT_Folder_Web_Service fservice)
		            GROUP BY CARD.CARDID)  AS foldercount" */;

		static string g_sQueryUnapprovedCardsCountGlobal_DoNotShowAll = "" /* @"
	                select min(cnt) FROM
	                     (select CARD.CARDID ,COUNT(CARD.CARDID) AS cnt FROM CARD_NOAUTH_VIEW card
	                        left join PT_Folder_Card fc
	                        on CARD.CARDID = FC.CARDID
	                        left join SECACLEntries_TopWeighted_View s
	                        on s.OBJECTID = fc.FOLDERID
	                         where fc.CARDSTATE in (2,5) AND FC.FOLDERID NOT IN (select fservice.folderid FROM PT_Folder_Web_Service fservice)
	                                      and (SecTest ( ?, s.GranteeLevelBitMask , s.AccessLevel ) >= 7) --disallow access level view and above
                                          and CARD.CARDID in ({0})
	                                GROUP BY CARD.CARDID)  AS foldercount" */;

		#region "IPTCatalog Methods"
		/// <summary>
		/// Single-folder form. Errors from the array form are already described, logged and wrapped
		/// there, and are then described, logged and wrapped again here, so one failure yields two
		/// warnings.
		/// </summary>
		public virtual object [] AddCardToMultipleFolders ( int lCardID , int nTargetFolderID , int lRequestedApprovalState , bool bAddOnlyAtSpecifiedApprovalState )
		{
			try
			{
				// A one-element array lets the array overload run every check and return a
				// single-entry result.
				int [] vsaTargetFolderIDs = { nTargetFolderID } ;
				return AddCardToMultipleFolders ( lCardID , vsaTargetFolderIDs , lRequestedApprovalState , bAddOnlyAtSpecifiedApprovalState ) ;
			}
			catch ( Exception e )
			{
				String sError = Global.DescribeFuncForError ( e , "PTCatalog.AddCardToMultipleFolders" ,
															  "lCardID" , lCardID ,
															  "nTargetFolderID" , nTargetFolderID ,
															  "lRequestedApprovalState" , lRequestedApprovalState ,
															  "bAddOnlyAtSpecifiedApprovalState" , bAddOnlyAtSpecifiedApprovalState ) ;
				logger.Warn ( e , sError ) ;
				throw XPException.GetInstance ( sError , e ) ;
			}
		}

		/// <summary>
		/// Returns one result code per entry of vsaTargetFolderIDs, in input order. The code is 0
		/// when the card was added, the access-denied code when the folder's level is too low, or
		/// the error code of a PTException raised while adding. An empty array skips the loop,
		/// returns an empty result and still marks the card dirty. A null array fails at Length and
		/// surfaces through the catch below.
		/// </summary>
		public virtual object [] AddCardToMultipleFolders ( int lCardID , int [] vsaTargetFolderIDs , int lRequestedApprovalState , bool bAddOnlyAtSpecifiedApprovalState )
		{
			try
			{
				// The existence check runs once, before any folder, so a missing card produces no
				// per-folder results at all.
				if ( !IsExistentObject ( PT_CLASSIDS.PT_CATALOGCARD_ID , lCardID ) )
				{
					m_InternalSession.JobLogMsg ( PT_MSGTYPES.PT_HIGH_PRIORITY_MSG , "AddCardToMultipleFolders: card " + lCardID + " does not exist" ) ;
					ThrowException ( "Error: AddCardToMultipleFolders: card " + lCardID + " does not exist" , -2147205120 ) ;
				}
				int nTargetFoldersCount = vsaTargetFolderIDs.Length ;
				XPArrayList arResults = new XPArrayList ( ) ;
				for ( int nTargetIdx = 0 ; nTargetIdx < nTargetFoldersCount ; nTargetIdx++ )
				{
					int lReturnCode = 0 ;
					// Access is read separately for each folder, so the outcome can differ between
					// targets in one call.
					int lFolderAccessLevel = GetFolderAccessLevel ( vsaTargetFolderIDs[nTargetIdx] ) ;
					// Denied when the level is below EDIT, or when it is below ADMIN and APPROVED
					// is requested with bAddOnlyAtSpecifiedApprovalState set. Example: at EDIT
					// level, a request for APPROVED is refused if the flag is true; with the flag
					// false, the branch below adds the card as PENDING_APPROVAL.
					if ( lFolderAccessLevel < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT || ( lFolderAccessLevel < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN && lRequestedApprovalState == PT_CARDREF_STATES.PT_APPROVED && bAddOnlyAtSpecifiedApprovalState ) )
					{
						// The denial becomes this folder's result. No transaction is opened, and
						// the loop moves on to the next target.
						lReturnCode = -2147024891 ;
						logger.Error ( "AddCardToMultipleFolders: access denied, folderid = " + vsaTargetFolderIDs[nTargetIdx] + ", cardid = " + lCardID + " userid = " + m_InternalSession.GetSessionInfo ( ).GetCurrentUserID ( ) + ", AccessLevel = " + lFolderAccessLevel ) ;
						m_InternalSession.JobLogMsg ( PT_MSGTYPES.PT_HIGH_PRIORITY_MSG , "AddCardToMultipleFolders: access denied, folderid = " + vsaTargetFolderIDs[nTargetIdx]
																															+ ", cardid = " + lCardID
																															+ " userid = " + m_InternalSession.GetSessionInfo ( ).GetCurrentUserID ( )
																															+ ", AccessLevel = " + lFolderAccessLevel ) ;
					}
					else
					{
						// ADMIN level or above gets the requested state. Any level from EDIT up to
						// below ADMIN is lowered to pending approval.
						int lApprovalState;
						if ( lFolderAccessLevel >= PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN )
							lApprovalState = lRequestedApprovalState ;
						else
							lApprovalState = PT_CARDREF_STATES.PT_PENDING_APPROVAL ;
						// This outer try separates per-folder PTException failures from the
						// rollback handling inside it.
						try
						{
							// Declared outside the inner try so that its catch can pass the
							// transaction to RollbackTrans.
							IOKDBTransaction t = null ;
							try
							{
								// Each folder gets its own transaction, so a failure rolls back
								// only this folder's reference, parent count and ACL rows. Folders
								// committed earlier in the loop stay committed.
								t = m_InternalSession.BeginTrans ( ) ;
								// A false return is treated as the card already being in this
								// folder.
								bool bInserted = InsertCardReference ( m_InternalSession , vsaTargetFolderIDs[nTargetIdx] , lCardID , lApprovalState , t ) ;
								if ( bInserted )
								{
									// Runs in the same transaction as the insert, so the parent
									// count and the reference roll back together.
									IncrNumParents ( lCardID , t ) ;
									// propagate folder ACLs to the card
									IPTAccessList thaclCardACL = GetACL ( PT_CLASSIDS.PT_CATALOGCARD_ID , lCardID ) ;
									// With no card ACL, no folder entries are copied and only the
									// reference and count change.
									if ( null != thaclCardACL )
									{
										// Collects only the entries to add, so the card's existing
										// ACL rows are not rewritten.
										IPTAccessList theNewACL = PTCatalogCommon.CreateBlankACL ( ) ;
										// for each ACL on the folder, see if there's an equivalent ACL on the card.  if there isn't,
										// then add the folder ACL to the ACL clause we'll use to insert rows into ACLEntries
										IPTAccessList thaclFolderACL = GetACL ( PT_CLASSIDS.PT_CATALOGFOLDER_ID , vsaTargetFolderIDs[nTargetIdx] ) ;
										for ( int i = 0 ; i < thaclFolderACL.GetCount ( ) ; i++ )
										{
											IPTAccessListEntry folderEntry = thaclFolderACL.GetItem ( i ) ;
											// An entry counts as present when the card has one
											// with the same class id and object id, whatever its
											// level. Example: the folder grants A Read and B Edit
											// and the card has A Edit; only B Edit is added, and A
											// keeps Edit.
											IPTAccessListEntry tmpEntry = thaclCardACL.Find ( folderEntry.GetClassID ( ) , folderEntry.GetObjectID ( ) ) ;
											if ( null == tmpEntry )
											{
												// Copies the folder entry's access level, name and
												// read-only flag; the -1 argument is passed as it
												// stands.
												theNewACL.Add ( folderEntry.GetClassID ( ) , folderEntry.GetObjectID ( ) , folderEntry.GetAccessLevel ( ) , folderEntry.GetName ( ) , -1 , folderEntry.GetReadOnly ( ) ) ;
											}
										}
										// Skips the insert when every folder entry already has a
										// match on the card.
										if ( theNewACL.GetCount ( ) > 0 )
										{
											InsertACL ( m_InternalSession , PT_CLASSIDS.PT_CATALOGCARD_ID , lCardID , theNewACL , t ) ;
										}
									}
								}
								else
								{
									// Result 1 marks a duplicate. If ThrowException raises, the
									// rollback below runs, and a caught PTException's error code
									// replaces this 1.
									lReturnCode = 1 ;
									ThrowException ( "Error: AddCardToMultipleFolders: card already exists in this folder." , -2147024891 ) ;
								}
							}
							catch ( Exception e )
							{
								// t is still null here when BeginTrans itself throws.
								m_InternalSession.RollbackTrans ( t ) ;
								throw XPException.GetInstance ( e ) ;
							}
							// Reached only when the inner try finished without throwing.
							m_InternalSession.CommitTrans ( t ) ;
							logger.Info ( "Catalog::AddCardToMultipleFolders added a card: folderid = " + vsaTargetFolderIDs[nTargetIdx] + ", cardid = " + lCardID + ", state = " + lApprovalState ) ;
						}
						catch ( PTException pte )
						{
							// A PTException affects only this folder, and the loop continues with
							// the next target. Other exception types are not caught here; they end
							// the whole call through the outer catch after earlier folders have
							// already committed.
							logger.Warn ( "Catalog::AddCardToMultipleFolders failed to add card: folderid = " + vsaTargetFolderIDs[nTargetIdx] + ", cardid = " + lCardID + ", state = " + lApprovalState + ", error = " + pte.GetErrorCode ( ) + ", description = " + pte.GetMessage ( ) ) ;
							lReturnCode = pte.GetErrorCode ( ) ;
						}
					}
					// One entry per target keeps the results aligned with vsaTargetFolderIDs.
					arResults.Add ( lReturnCode ) ;
				}

				// now that everything is successfull, update the status of the card in the index queue
				UpdateIndexingStatus ( m_InternalSession , PT_CLASSIDS.PT_CATALOGCARD_ID , lCardID , PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY , null ) ;
				// By this point the card has been marked dirty, even if every folder was denied or
				// failed.
				return arResults.ToArray ( ) ;
			}
			catch ( Exception e )
			{
				// Wraps the missing-card error and any exception that escaped the loop, tagging it
				// with the method name and every argument for both the log and the rethrown
				// exception.
				String sError = Global.DescribeFuncForError ( e , "PTCatalog.AddCardToMultipleFolders" ,
															  "lCardID" , lCardID ,
															  "vsaTargetFolderIDs" , vsaTargetFolderIDs ,
															  "lRequestedApprovalState" , lRequestedApprovalState ,
															  "bAddOnlyAtSpecifiedApprovalState" , bAddOnlyAtSpecifiedApprovalState ) ;
				logger.Warn ( e , sError ) ;
				throw XPException.GetInstance ( sError , e ) ;
			}
		}

		/// <summary>
		/// Scalar form: the folder id and the rank each become one-element arrays, so their lengths
		/// always match in the full overload.
		/// </summary>
		public virtual object [] AddCardToMultipleFoldersWithRank ( int lCardID , int nTargetFolderID , int nRankInEachFolder , int lRequestedApprovalState , bool bAddOnlyAtSpecifiedApprovalState )
		{
			try
			{
				int [] vsaTargetFolderIDs = { nTargetFolderID } ;
				int [] vsaRankInEachFolder = { nRankInEachFolder } ;
				return AddCardToMultipleFoldersWithRank ( lCardID , vsaTargetFolderIDs , vsaRankInEachFolder , lRequestedApprovalState , bAddOnlyAtSpecifiedApprovalState ) ;
			}
			catch ( Exception e )
			{
				String sError = Global.DescribeFuncForError ( e , "PTCatalog.AddCardToMultipleFoldersWithRank" ,
															  "lCardID" , lCardID ,
															  "nTargetFolderID" , nTargetFolderID ,
															  "nRankInEachFolder" , nRankInEachFolder ,
															  "lRequestedApprovalState" , lRequestedApprovalState ,
															  "bAddOnlyAtSpecifiedApprovalState" , bAddOnlyAtSpecifiedApprovalState ) ;
				logger.Warn ( e , sError ) ;
				throw XPException.GetInstance ( sError , e ) ;
			}
		}

		/// <summary>
		/// One folder with an array of ranks. The full overload requires vsaRankInEachFolder to
		/// hold exactly one value here, or it reports a bad rank array.
		/// </summary>
		public virtual object [] AddCardToMultipleFoldersWithRank ( int lCardID , int nTargetFolderID , int [] vsaRankInEachFolder , int lRequestedApprovalState , bool bAddOnlyAtSpecifiedApprovalState )
		{
			try
			{
				int [] vsaTargetFolderIDs = { nTargetFolderID } ;
				return AddCardToMultipleFoldersWithRank ( lCardID , vsaTargetFolderIDs , vsaRankInEachFolder , lRequestedApprovalState , bAddOnlyAtSpecifiedApprovalState ) ;
			}
			catch ( Exception e )
			{
				String sError = Global.DescribeFuncForError ( e , "PTCatalog.AddCardToMultipleFoldersWithRank" ,
															  "lCardID" , lCardID ,
															  "nTargetFolderID" , nTargetFolderID ,
															  "vsaRankInEachFolder" , vsaRankInEachFolder ,
															  "lRequestedApprovalState" , lRequestedApprovalState ,
															  "bAddOnlyAtSpecifiedApprovalState" , bAddOnlyAtSpecifiedApprovalState ) ;
				logger.Warn ( e , sError ) ;
				throw XPException.GetInstance ( sError , e ) ;
			}
		}

		/// <summary>
		/// The single rank is not repeated for each folder. It becomes a one-element array, so the
		/// full overload accepts only a one-folder vsaTargetFolderIDs. Example: three folders with
		/// rank 5 give counts 3 and 1, which triggers the bad-rank error.
		/// </summary>
		public virtual object [] AddCardToMultipleFoldersWithRank ( int lCardID , int [] vsaTargetFolderIDs , int nRankInEachFolder , int lRequestedApprovalState , bool bAddOnlyAtSpecifiedApprovalState )
		{
			try
			{
				int [] vsaRankInEachFolder = { nRankInEachFolder } ;
				return AddCardToMultipleFoldersWithRank ( lCardID , vsaTargetFolderIDs , vsaRankInEachFolder , lRequestedApprovalState , bAddOnlyAtSpecifiedApprovalState ) ;
			}
			catch ( Exception e )
			{
				String sError = Global.DescribeFuncForError ( e , "PTCatalog.AddCardToMultipleFoldersWithRank" ,
															  "lCardID" , lCardID ,
															  "vsaTargetFolderIDs" , vsaTargetFolderIDs ,
															  "nRankInEachFolder" , nRankInEachFolder ,
															  "lRequestedApprovalState" , lRequestedApprovalState ,
															  "bAddOnlyAtSpecifiedApprovalState" , bAddOnlyAtSpecifiedApprovalState ) ;
				logger.Warn ( e , sError ) ;
				throw XPException.GetInstance ( sError , e ) ;
			}
		}

		/// <summary>
		/// Follows the same per-folder flow as AddCardToMultipleFolders, with
		/// vsaRankInEachFolder[i] giving the rank for vsaTargetFolderIDs[i]. This path does not
		/// copy folder ACL entries onto the card; it only inserts the reference and raises the
		/// parent count.
		/// </summary>
		public virtual object [] AddCardToMultipleFoldersWithRank ( int lCardID , int [] vsaTargetFolderIDs , int [] vsaRankInEachFolder , int lRequestedApprovalState , bool bAddOnlyAtSpecifiedApprovalState )
		{
			try
			{
				if ( !IsExistentObject ( PT_CLASSIDS.PT_CATALOGCARD_ID , lCardID ) )
				{
					m_InternalSession.JobLogMsg ( PT_MSGTYPES.PT_HIGH_PRIORITY_MSG , "AddCardToMultipleFoldersWithRank: card " + lCardID + " does not exist" ) ;
					ThrowException ( "Error: AddCardToMultipleFoldersWithRank: card " + lCardID + " does not exist" , -2147205120 ) ;
				}
				int nTargetFoldersCount = vsaTargetFolderIDs.Length ;
				int nRanksCount = vsaRankInEachFolder.Length ;
				// Lengths are checked before any folder is touched, so a mismatch adds nothing and
				// returns no per-folder results.
				if ( nRanksCount != nTargetFoldersCount )
				{
					ThrowException ( "Error: Bad rank array.  Number of rank values need equal the number folder ids." , -2147024809 ) ;
				}
				XPArrayList arResults = new XPArrayList ( ) ;
				for ( int nTargetIdx = 0 ; nTargetIdx < nTargetFoldersCount ; nTargetIdx++ )
				{
					int lReturnCode = 0 ;
					int lFolderAccessLevel = GetFolderAccessLevel ( vsaTargetFolderIDs[nTargetIdx] ) ;
					// Same access rule as the non-rank overload, applied before any transaction
					// opens.
					if ( lFolderAccessLevel < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT || ( lFolderAccessLevel < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN && lRequestedApprovalState == PT_CARDREF_STATES.PT_APPROVED && bAddOnlyAtSpecifiedApprovalState ) )
					{
						lReturnCode = -2147024891 ;
						logger.Error ( "AddCardToMultipleFoldersWithRank: access denied, folderid = " + vsaTargetFolderIDs[nTargetIdx] + ", cardid = " + lCardID + ", userid = " + m_InternalSession.GetSessionInfo ( ).GetCurrentUserID ( ) + ", AccessLevel = " + lFolderAccessLevel ) ;
						m_InternalSession.JobLogMsg ( PT_MSGTYPES.PT_HIGH_PRIORITY_MSG , "AddCardToMultipleFoldersWithRank: access denied, folderid = " + vsaTargetFolderIDs[nTargetIdx]
																															+ ", cardid = " + lCardID
																															+ ", userid = " + m_InternalSession.GetSessionInfo ( ).GetCurrentUserID ( )
																															+ ", AccessLevel = " + lFolderAccessLevel ) ;
					}
					else
					{
						int lApprovalState;
						if ( lFolderAccessLevel >= PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN )
							lApprovalState = lRequestedApprovalState ;
						else
							lApprovalState = PT_CARDREF_STATES.PT_PENDING_APPROVAL ;
						try
						{
							// Declared outside the inner try so that its catch can roll it back.
							IOKDBTransaction t = null ;
							try
							{
								t = m_InternalSession.BeginTrans ( ) ;
								// Uses the rank at the folder's own index; a false return means
								// the card is already in that folder.
								bool bInserted = InsertCardReferenceWithRank ( m_InternalSession , vsaTargetFolderIDs[nTargetIdx] , lCardID , vsaRankInEachFolder[nTargetIdx] , lApprovalState , t ) ;
								if ( bInserted )
								{
									// Shares the insert's transaction, so both roll back together.
									IncrNumParents ( lCardID , t ) ;
								}
								else
								{
									// Result 1 marks a duplicate, and is replaced by the error
									// code if a PTException from ThrowException is caught below.
									lReturnCode = 1 ;
									ThrowException ( "Error: AddCardToMultipleFoldersWithRank: card already exists in this folder." , -2147024891 ) ;
								}
							}
							catch ( Exception e )
							{
								m_InternalSession.RollbackTrans ( t ) ;
								throw XPException.GetInstance ( e ) ;
							}
							// Reached only when the insert and count update finished without
							// throwing.
							m_InternalSession.CommitTrans ( t ) ;
							logger.Info ( "Catalog::AddCardToMultipleFoldersWithRank added a card: folderid = " + vsaTargetFolderIDs[nTargetIdx] + ", cardid = " + lCardID + ", rank = " + vsaRankInEachFolder[nTargetIdx] + ", state = " + lApprovalState ) ;
						}
						catch ( PTException pte )
						{
							logger.Warn ( "Catalog::AddCardToMultipleFoldersWithRank failed to add card: folderid = " + vsaTargetFolderIDs[nTargetIdx] + ", cardid = " + lCardID + ", rank = " + vsaRankInEachFolder[nTargetIdx] + ", state = " + lApprovalState + ", error = " + pte.GetErrorCode ( ) + ", description = " + pte.GetMessage ( ) ) ;
							// Only PTException failures become a folder result. Other exceptions
							// end the call after earlier folders have committed.
							lReturnCode = pte.GetErrorCode ( ) ;
						}
					}
					// Keeps the results aligned with vsaTargetFolderIDs.
					arResults.Add ( lReturnCode ) ;
				}

				// now that everything is successfull, update the status of the card in the index queue
				UpdateIndexingStatus ( m_InternalSession , PT_CLASSIDS.PT_CATALOGCARD_ID , lCardID , PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY , null ) ;
				// By this point the card has been marked dirty, even if every folder was denied or
				// failed.
				return arResults.ToArray ( ) ;
			}
			catch ( Exception e )
			{
				// Wraps the missing-card or bad-rank error and any exception that escaped the
				// loop, tagging it with the method name and all arguments.
				String sError = Global.DescribeFuncForError ( e , "PTCatalog.AddCardToMultipleFoldersWithRank" ,
															  "lCardID" , lCardID ,
															  "vsaTargetFolderIDs" , vsaTargetFolderIDs ,
															  "vsaRankInEachFolder" , vsaRankInEachFolder ,
															  "lRequestedApprovalState" , lRequestedApprovalState ,
															  "bAddOnlyAtSpecifiedApprovalState" , bAddOnlyAtSpecifiedApprovalState ) ;
				logger.Warn ( e , sError ) ;
				throw XPException.GetInstance ( sError , e ) ;
			}
		}
		#endregion
	}
}
