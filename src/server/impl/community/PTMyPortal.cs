/*
 * Acts as one user's view of a single portal page, either a personal MyPage or a page inside a
 * community. Callers can read the page's identity, manage which gadgets sit in which column, and
 * read or write the preferences tied to the user, the gadget and the community. Init must run
 * first: it picks the portal mode from the community ID, loads the page list from the session or
 * the community, and fixes the page ID, name and type that later calls use. Gadget layout changes
 * run SQL from CommPkgSQL inside session transactions, while preference reads and writes go
 * through the shared PrefsCache instance. Many members serialize on the object from
 * GetSynchronizeLock, and each public method other than the constructor logs a warning and
 * rethrows failures wrapped in an XPException that describes its arguments.
 */
using System;
using System.Collections;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using IPTPageManager = com.dalrilia.server.IPTPageManager;
using com.dalrilia.server.impl.portlet;
namespace com.dalrilia.server.impl.community
{
   /// <summary>
   /// GetSynchronizeLock, ThrowException and ThrowExceptionStatic are not declared in this class
   /// and are reached through inheritance. An instance carries no usable page context until Init
   /// has filled the page fields.
   /// </summary>
   public class PTMyPortal : PTBase, IPTMyPortal, IPTUnknown
   {
      /// <summary>
      /// Value stored in m_nMyPortalType when Init receives a community ID of -1, so the page is
      /// looked up among the session's own MyPages.
      /// </summary>
      public const int PT_MYPORTAL_TYPE_MYPAGE = 1;
      /// <summary>
      /// Value stored when Init receives any community ID other than -1. The community-only
      /// preference members refuse to run unless this mode is set.
      /// </summary>
      public const int PT_MYPORTAL_TYPE_COMMUNITY = 2;
      /// <summary>
      /// Set once in Init and tested by many methods to choose between user-scoped and
      /// community-scoped SQL, cache calls and parameter values.
      /// </summary>
      protected int m_nMyPortalType;
      /// <summary>
      /// Session used for every database command, transaction, cache lookup and session preference.
      /// Init rejects null, and later methods use it without checking.
      /// </summary>
      protected InternalSession m_InternalSession;
      protected int m_nUserID;
      /// <summary>
      /// Takes the ID passed to Init when that ID is nonzero, then is overwritten from the matched
      /// page row by GetSpecificPage. It is the page key bound into all gadget layout SQL.
      /// </summary>
      protected int m_nPageID;
      /// <summary>
      /// Holds -1 on a MyPage, exactly as passed to Init. GetCommunityID reports 0 instead for that
      /// mode, so only internal code sees the -1.
      /// </summary>
      protected int m_nCommunityID;
      protected XPDateTime m_dateCommunityPrefsLastModified;
      /// <summary>
      /// Copied from the matched page row in GetSpecificPage and returned unchanged by GetPageName.
      /// It stays null if no row was ever read.
      /// </summary>
      protected string m_strPageName;
      /// <summary>
      /// Copied from the same page row as the name and ID. GetPageType returns it without
      /// recomputing it.
      /// </summary>
      protected int m_nPageType;
      /// <summary>
      /// One logger for the whole class, registered under the community log component and shared by
      /// all instances.
      /// </summary>
      private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTMyPortal));
      /// <summary>
      /// Leaves every field at its default value. The object must go through Init before any other
      /// member is used, or page and user IDs will be zero.
      /// </summary>
      public PTMyPortal()
      {
      }

      /// <summary>
      /// Binds this object to a user, a page and optionally a community, and returns true once the
      /// page's name, type and ID have been copied from a matching row. A community ID of -1
      /// selects MyPage mode, where the page list comes from the session's current MyPages; any
      /// other value selects community mode, where communityInfo supplies the list. A page ID of 0
      /// takes row 0 as the default page. A missing list, an empty list or an unknown page ID ends
      /// in an exception rather than a false return.
      /// </summary>
      public virtual bool Init(int nUserID, int nPageID, int nCommunityID, InternalSession internalSession, IPTCommunityInfo communityInfo)
      {
         try
         {
               // The session is checked before any field is assigned, so a null session leaves the
               // object untouched.
               XPAssert.AssertArgumentNotNull("Cannot use a null internal session.", internalSession);
               m_nUserID = nUserID;
               // 0 means no specific page was requested. In that case m_nPageID keeps its old
               // value here and is set later from the default row.
               if (0 != nPageID)
               {
                  m_nPageID = nPageID;
               }
               m_nCommunityID = nCommunityID;
               // Example: Init(7, 0, -1, ...) gives MyPage mode, while Init(7, 0, 12, ...) gives
               // community mode for community 12.
               if (-1 != m_nCommunityID)
                  m_nMyPortalType = PT_MYPORTAL_TYPE_COMMUNITY;
               else
                  m_nMyPortalType = PT_MYPORTAL_TYPE_MYPAGE;
               m_InternalSession = internalSession;
               bool foundPageMatch = false;
               IPTQueryResult qrPages;
               if (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE)
               {
                  // MyPage mode never reads communityInfo, so callers may pass null for it in that
                  // mode.
                  qrPages = m_InternalSession.GetSessionInfo().GetCurrentMyPages();
                  if (null == qrPages)
                     ThrowException("*** ERROR *** Could not access the user's list of MyPages."
                        , unchecked((int) 0x80004005));
               }
               else
               {
                  // Community mode cannot do without communityInfo, because it is the only source
                  // of the community's page list.
                  if (null == communityInfo)
                     ThrowException("*** ERROR *** Could not access the community."
                        , unchecked((int) 0x80004005));
                  qrPages = communityInfo.QueryPages();
               }
               // With no rows at all the lookup is skipped and control goes to the no-pages error
               // further down.
               if (0 < qrPages.RowCount())
               {
                  if (0 == nPageID)
                  {
                     // If no pageID was specified use the default page.
                     foundPageMatch = GetSpecificPage(qrPages, 0);
                  }
                  else
                  {
                     // If an ID was specified, look for that page.
                     for (int i = 0; i < qrPages.RowCount(); i++)
                     {
                        // Column 1 of each row holds the page ID, the same column GetSpecificPage
                        // copies into m_nPageID. The loop has no break, so if one ID appeared in
                        // several rows, the last of them would set the fields.
                        if (qrPages.ItemAsInt(i, 1)
                           == nPageID)
                        {
                           // The flag is assigned rather than OR-ed, so a later matching row whose
                           // read failed would set it back to false.
                           foundPageMatch = GetSpecificPage(qrPages, i);
                        }
                     }
                     // Only throw exceptions if you go through the loop, and didn't find
                     // the one the user asked for.
                     if (false == foundPageMatch)
                     {
                        // Separate messages and error codes distinguish a missing MyPage from a
                        // community page the user cannot reach or that belongs to another
                        // community.
                        if (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE)
                           ThrowException("*** ERROR *** This User does not have a My Page with the ID " + nPageID
                              , unchecked((int) 0x80045507));
                        else
                           ThrowException("*** ERROR *** The User does not have access to the Page with the ID " 
          					                  + nPageID + ", or this Page is not in this Community."
                              , unchecked((int) 0x80045509));
                     }
                  }
               }
               else
               {
                  // An empty page list is an error in both modes, even when no specific page was
                  // asked for.
                  if (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE)
                     ThrowException("*** ERROR *** This User does not have any My Pages."
                        , unchecked((int) 0x80045508));
                  else
                     ThrowException("*** ERROR *** The User does not have access to any of the Pages in the Community, or there are no Pages in this Community."
                        , unchecked((int) 0x8004550A));
               }
               // False can only come back in the default-page case, when GetSpecificPage failed to
               // read row 0. A requested page that fails to load throws above.
               return foundPageMatch;
         }
         catch (Exception ex)
         {
            // The public methods share this pattern: the argument names and values are folded into
            // a message, that message is logged as a warning, and the original exception is
            // wrapped in an XPException. Callers therefore always receive an XPException, whatever
            // failed underneath.
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.Init", "nUserID"
                , nUserID, "nPageID", nPageID, "nCommunityID", nCommunityID
                , "internalSession", internalSession, "communityInfo", communityInfo);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
    }

      /// <summary>
      /// Reports 0 rather than the stored -1 on a MyPage. Example: after Init(7, 0, -1, ...) this
      /// returns 0, while after Init(7, 0, 12, ...) it returns 12.
      /// </summary>
      public virtual int GetCommunityID()
      {
         try
         {
            // Entering this object serializes the read with the other locked members of the same
            // instance.
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               if (m_nMyPortalType == PT_MYPORTAL_TYPE_COMMUNITY)
               {
                  return m_nCommunityID;
               }
               else
               {
                  return 0;
               }
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.GetCommunityID");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Resolves the name through CommunityInfoCache on every call instead of keeping a copy, and
      /// it takes no instance lock. On a MyPage it returns an empty string without touching the
      /// cache.
      /// </summary>
      public virtual string GetCommunityName()
      {
         try
         {
            string communityName = "";
            if (m_nMyPortalType == PT_MYPORTAL_TYPE_COMMUNITY)
            {
               DalriliaObjectCacheEntry cacheEntry = CommunityInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nCommunityID, m_InternalSession);
               if (cacheEntry == null)
               {
                  ThrowException("*** Error *** Count not access community name", unchecked((int)0x80004005));
               }
               // GetName is cast to string, so a non-string result would raise an
               // InvalidCastException that the catch below wraps.
               communityName = (string) cacheEntry.GetName(m_InternalSession);
            }
            return communityName;
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.GetCommunityName");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Runs one SQL query for this page's gadgets and returns them as a PTQueryResult with a
      /// fixed column-type layout. Community pages use a query that also covers template gadgets,
      /// and that query needs the page and user parameters bound twice.
      /// </summary>
      public virtual IPTQueryResult QueryGadgets()
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               int nCurParamIndex = 0;
               string strSQL;
               // The mode decides both the SQL text and how many parameters are bound below, so
               // the two checks must stay in step.
               if (PT_MYPORTAL_TYPE_COMMUNITY == m_nMyPortalType)
               {
                  strSQL = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGETS");
               }
               else
               {
                  strSQL = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGETS");
               }
               IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);
               // The binding order must match the SQL text: page ID, then user ID. Example:
               // community mode binds indexes 0 to 3 as page, user, page, user; MyPage mode binds
               // only 0 and 1.
               cursor.SetInt(nCurParamIndex++, m_nPageID);
               cursor.SetInt(nCurParamIndex++, m_nUserID);
               if (PT_MYPORTAL_TYPE_COMMUNITY == m_nMyPortalType)
               {
                  cursor.SetInt(nCurParamIndex++, m_nPageID);
                  cursor.SetInt(nCurParamIndex++, m_nUserID);
               }

               IOKDBResultSet resultSet = cursor.Open(-1);

               // The result set is converted into the portal's object[][] form, which both the
               // localizer and PTQueryResult consume.
               object[][] arrGadgetIDs = Global.InvertToPortalResultSet(resultSet);
               // Each entry identifies the column at the same position in arrGadgetIDs. This list
               // must stay aligned with the columns the SQL returns, or values will be reported
               // under the wrong column.
               int[] arrColumnTypes = new int[]{
              1,
              67108864,
              16777216,
              16,
              32,
              8,
              2048,
              262144,
              524288,
              4194304,
              8388608,
              1073741824
            };
               // The localizer's result is not assigned, so it works on arrGadgetIDs directly and
               // must run before the array is handed to PTQueryResult.
               PTLocalizedStrings.LocalizeColumnInArray(arrGadgetIDs, 43, 0, 5, 3, 4, m_InternalSession);

               PTQueryResult returnMe = new PTQueryResult(arrColumnTypes, 67108864, arrGadgetIDs, true);

               return returnMe;

            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.QueryGadgets");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Legacy entry point that works only when server config parameter 20 converts to true. It
      /// picks a column from one property of the gadget and hands the actual insert to AddGadgetEx.
      /// </summary>
      public virtual void AddGadget(int nGadgetID)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               bool bLegacyMyPortalMethods = (bool)XPConvert.ToBoolean(
                  m_InternalSession.GetServerConfigParameter(20));

               // When the setting is off, the call fails before any gadget is read.
               if (!bLegacyMyPortalMethods)
               {
                  ThrowException("Attempted to access a no-longer-supported method for adding gadgets to the MyPage (AddGadget).  In 4.0, you must use the AddGadgetEx method.  To enable the legacy method for accessing the MyPortal, please set the server config value 'enable legacy MyPortal access' to true (1).", unchecked((int) 0x80004001));
               }

               try
               {
                  // Any failure from here on, including one raised inside AddGadgetEx, is turned
                  // into a single "could not open gadget" error, and that new message does not
                  // carry the underlying cause.
                  IPTQueryResult qrGadg = m_InternalSession.GetSession().GetGadgets().QuerySingleObject(nGadgetID);
                  // A gadget query that returns null or no rows adds nothing, and the method
                  // returns normally.
                  if (qrGadg != null && qrGadg.RowCount() > 0)
                  {
                     // Example: a value of 1 in this column places the gadget in column 0, and any
                     // other value places it in column 1. AddGadgetEx enters the same monitor
                     // again, which Monitor allows for the thread that already owns it.
                     if (qrGadg.ItemAsInt(0, 524288) == 1)
                     {
                        AddGadgetEx(nGadgetID, 0);
                     }
                     else
                     {
                        AddGadgetEx(nGadgetID, 1);
                     }
                  }
               }
               catch (Exception)
               {
                  ThrowException("Add Gadget failed:  could not open gadget " + nGadgetID, unchecked((int) 0x80004005));
               }

            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddGadget", "nGadgetID", nGadgetID);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }

      }

      /// <summary>
      /// Deletes this gadget's rows for the current page with a single command, outside any
      /// transaction. The gadget ID is bound first, then the page ID.
      /// </summary>
      public virtual void RemoveGadget(int nGadgetID)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               int nCurDBParam = 0;
               IOKDBCommand command = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("PAGESQL_REMOVE_SINGLE_GADGET"));
               command.SetInt(nCurDBParam++, nGadgetID);
               command.SetInt(nCurDBParam++, m_nPageID);

               int nRowCount = command.Execute();
               // At least one row must be deleted (a portlet assigned to two columns has two).
               // Removing a portlet that is not on this page therefore raises an error instead of
               // passing silently.
               if (nRowCount < 1)
               {
                  throw ThrowExceptionStatic("Error executing SQL command.", unchecked((int) 0x80044104));
               }
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.RemoveGadget", "nGadgetID", nGadgetID);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Hands rendering to the page manager's cached page info for m_nPageID. It takes no instance
      /// lock and runs no SQL of its own.
      /// </summary>
      public virtual IPTMyPortalGadgetContent QueryGadgetContent(object objAppDataStateObject, string strUserInterfaceID
            , int nMode, bool bReturnAllGadgets)
      {
         try
         {
            InternalSession internalSessionNoPrefs = m_InternalSession;
            // The second argument passes whether this is a MyPage; the final true is passed
            // unchanged.
            IPTPageInfo pageInfo = ((IPTPageManager) internalSessionNoPrefs.GetSession().GetPages()).CachedOpenPageInfo(m_nPageID, (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE), true);
            return pageInfo.QueryPortletContent(objAppDataStateObject, strUserInterfaceID, nMode, bReturnAllGadgets);

         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.QueryGadgetContent", "objAppDataStateObject", objAppDataStateObject, "strUserInterfaceID"
                , strUserInterfaceID, "nMode", nMode, "bReturnAllGadgets", bReturnAllGadgets);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Returns the page fixed by Init. When Init received page ID 0, this is the ID read from the
      /// default row, not 0.
      /// </summary>
      public virtual int GetPageID()
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               return m_nPageID;
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.GetPageID");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Returns the name copied during Init; on an object that was never initialized this is null.
      /// </summary>
      public virtual string GetPageName()
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               return m_strPageName;
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.GetPageName");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }


      /// <summary>
      /// Always fails: the not-implemented exception is caught by this method's own handler, logged
      /// and rethrown wrapped in an XPException, so no URL is ever returned.
      /// </summary>
      public virtual string GetURL()
      {
         try
         {
            throw ThrowException("Not implemented.", unchecked((int) 0x80004001));
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.GetURL");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }


      /// <summary>
      /// The page type is copied from the page row during Init and never refreshed afterwards.
      /// </summary>
      public virtual int GetPageType()
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               return m_nPageType;
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.GetPageType");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Add a list of gadgets to a column on the portal.  This replaces all gadgets in this column.
      /// </summary>
      /// <param name="arrGadgetIDs">The gadget IDs.</param>
      /// <param name="nGadgetColumn">The column number.</param>
      /// <exception cref="XPException">
      ///   <list type="bullet">
      ///     <item>
      ///       <description>If an array contains duplicate gadgets.</description>
      ///     </item>
      ///     <item>
      ///       <description>If an error occurs during the transaction.</description>
      ///     </item>
      ///   </list>
      /// </exception>
      public virtual void AssignGadgetsEx(int[] arrGadgetIDs, int nGadgetColumn)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               // Duplicates are rejected before the transaction starts, so a bad list leaves the
               // column exactly as it was.
               if (Global.HasDuplicates(arrGadgetIDs))
               {
                  ThrowException("Error: list of gadgets must be unique.  Duplicates were found."
                      , unchecked((int) 0x80004005));
               }
               IOKDBTransaction objTransContext = null;

               try
               {
                  // The clear and every insert share objTransContext. Either the column ends up
                  // holding the new list, or, after a rollback, its old contents.
                  objTransContext = m_InternalSession.BeginTrans();
                  // Removes every gadget now in this column of the page, which is why this method
                  // replaces the column rather than appending to it.
                  ClearGadgetTopics(m_nPageID, nGadgetColumn, m_InternalSession, objTransContext);
                  PTGadgetManager gadgetManager = new PTGadgetManager(m_InternalSession);

                  for (int i = 0; i < arrGadgetIDs.Length; i++)
                  {
                     int gadgetID = (int)arrGadgetIDs[i];

                     // Access is checked for each gadget inside the transaction. A level below 3
                     // skips that gadget instead of failing the whole call.
                     int accessLevel = gadgetManager.CheckUserAccessToSingleObject(m_InternalSession, gadgetID);

                     if (accessLevel >= 3)
                     {
                        int nCurDBParam = 0;
                        IOKDBCommand command = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("PAGESQL_INSERT_GADGET"));
                        // The array index is used as the stored position, so skipped gadgets leave
                        // gaps. Example: [7, 8, 9] with 8 denied stores 7 at position 0 and 9 at
                        // position 2.
                        command.SetInt(nCurDBParam++, i);
                        command.SetInt(nCurDBParam++, nGadgetColumn);
                        command.SetInt(nCurDBParam++, gadgetID);
                        command.SetInt(nCurDBParam++, m_nPageID);
                        command.Execute(objTransContext);
                     }
                     else
                     {
                        if (logger.IsInfoEnabled())
                           logger.Info("PTMyPortal.AssignGadgetsEx: skipping gadget {0} because this user does not have select access to the gadget."
                              , gadgetID);
                     }
                  }

                  // Reached only when every insert succeeded. An empty array commits a column that
                  // was merely cleared.
                  m_InternalSession.CommitTrans(objTransContext);
               }
               catch (Exception ex)
               {
                  // The rollback also undoes the clear, so a failed insert restores the previous
                  // layout of the column.
                  m_InternalSession.RollbackTrans(objTransContext);
                  throw XPException.GetInstance(ex);
               }

               // The count logged is the array length, which includes any gadgets skipped for lack
               // of access.
               logger.Info("PTMyPortal.AddGadgetsEx.  Added {0} gadget topics for page {1} column {2}"
                          , arrGadgetIDs.Length, m_nPageID, nGadgetColumn);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }

         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AssignGadgetsEx", "arrGadgetIDs",
               arrGadgetIDs, "nGadgetColumn", nGadgetColumn);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }

      }
      /// <summary>
      /// Add a gadget to the portal in a certain column.  This replaces all gadgets in this column.
      /// </summary>
      /// <param name="nGadgetID">The gadget ID.</param>
      /// <param name="nGadgetColumn">The column number.</param>
      /// <exception cref="XPException">
      ///   <list type="bullet">
      ///     <item>
      ///       <description>If an array contains duplicate gadgets.</description>
      ///     </item>
      ///     <item>
      ///       <description>If an error occurs during the transaction.</description>
      ///     </item>
      ///   </list>
      /// </exception>
      public virtual void AssignGadgetsEx(int nGadgetID, int nGadgetColumn)
      {
         try
         {
            // Wrapping the single ID in an array means this overload also empties the column and
            // leaves only this gadget, provided the user passes the access check.
            int[] arrGadgetIDs = new int[] { nGadgetID };
            AssignGadgetsEx(arrGadgetIDs, nGadgetColumn);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AssignGadgetsEx", "nGadgetID",
               nGadgetID, "nGadgetColumn", nGadgetColumn);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Appends one gadget to the end of a column after checking that it exists and that the
      /// user's access level is at least 3. Unlike AssignGadgetsEx, a denied gadget here is an
      /// error rather than a skip, and the column's existing gadgets are kept.
      /// </summary>
      public virtual void AddGadgetEx(int nGadgetID, int nGadgetColumn)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               // The opened gadget is kept so its name can be quoted if the insert turns out to be
               // a repeat subscription.
               IPTGadget ptgadget = (IPTGadget) m_InternalSession.GetSession().GetGadgets().Open(nGadgetID, false);

               if (null == ptgadget)
               {
                  ThrowException("Invalid request.  Gadget" + nGadgetID + " does not exist in the Dalrilia system."
                      , unchecked((int) 0x80070057));
               }

               PTGadgetManager gadgetManager = new PTGadgetManager(m_InternalSession);

               int accessLevel = gadgetManager.CheckUserAccessToSingleObject(m_InternalSession, nGadgetID);

               if (accessLevel < 3)
               {
                  ThrowException("PTMyPortal.AddGadgetEx: cannot add gadget " + nGadgetID + " because this user does not have select access to the gadget.", unchecked((int) 0x80070005));
               }

               int nCurDBParam = 0;
               IOKDBTransaction objTransContext = null;
               IOKDBCommand command;

               try
               {
                  // We are going to want to add to the end of the list in this column.
                  // This means that we need to find the current length of this list.

                  // Create a query to find the length.
                  objTransContext = m_InternalSession.BeginTrans();
                  // The maximum-position query runs inside the same transaction as the insert, so
                  // the read and the write are committed or rolled back together.
                  IOKDBCursor trans = m_InternalSession.CreateCursor(CommPkgSQL.GetQuery("PAGESQL_QUERY_MAX_GADGET_TOPIC_POS"));
                  trans.SetInt(0, m_nPageID);
                  trans.SetInt(1, nGadgetColumn);

                  IOKDBResultSet maxTopicPositionRS = trans.Open(objTransContext, -1);

                  // If we didn't find anything, then there was no list, and we'll 
                  // add this gadget in position 0;
                  int nInsertAtPosition = 0 - 1;
                  // Example: existing positions 0, 1 and 4 give a maximum of 4, so the insert uses
                  // 5. An empty column or a NULL maximum leaves -1, so the insert uses 0.
                  if (maxTopicPositionRS.IsEmpty() == false)
                  {
                     // Get the returned value.
                     Object currentMaxPosition = maxTopicPositionRS.GetRow(0).GetColumn(0);
                     if (null != currentMaxPosition)
                     {
                        nInsertAtPosition = XPConvert.ToInteger(currentMaxPosition);
                     }
                  }

                  // Starting at 1 lets the catch below tell a failure thrown by Execute, which
                  // leaves the value at 1, from a wrong row count that overwrote it.
                  int nNumRowsAffected = 1;
                  // In anticipation of a possible trans failure
                  // for the integrity constraint, we'll see if
                  // we can expect an error massage.
                  try
                  {
                     nCurDBParam = 0;
                     command = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("PAGESQL_INSERT_GADGET"));
                     command.SetInt(nCurDBParam++, 1 + nInsertAtPosition);
                     command.SetInt(nCurDBParam++, nGadgetColumn);
                     command.SetInt(nCurDBParam++, nGadgetID);
                     command.SetInt(nCurDBParam++, m_nPageID);
                     nNumRowsAffected = command.Execute(objTransContext);
                     // Exactly one new row is the only accepted outcome; any other count is raised
                     // as an SQL execution error.
                     if (nNumRowsAffected != 1)
                     {
                        ThrowException("PTMyPortal.AddGadgetEx: Error executing SQL command.", unchecked((int) 0x80044104));
                     }
                  }
                  catch (XPException XPe)
                  {
                     // An XPException from the insert itself is reported as a repeat subscription,
                     // naming the gadget by its title rather than its ID.
                     if (nNumRowsAffected == 1)
                     {
                        string strTitleName = ptgadget.GetName();
                        ThrowException("Invalid request.  Already subscribed to gadget " + strTitleName + ".",unchecked((int) 0x80044630));
                     }
                     else
                     {
                        // Errors that followed a wrong row count keep their original exception.
                        throw XPe;
                     }
                  }

                  // The commit comes only after the insert succeeded; every failure path goes
                  // through the rollback below.
                  m_InternalSession.CommitTrans(objTransContext);
               }
               catch (Exception ex)
               {
                  // A failure discards the position read along with the insert, so the page layout
                  // is unchanged.
                  m_InternalSession.RollbackTrans(objTransContext);
                  throw XPException.GetInstance(ex);
               }
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }

         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddGadgetEx", "nGadgetID",
               nGadgetID, "nGadgetColumn", nGadgetColumn);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Reads this user's preferences for one gadget from PrefsCache, scoped to the community on a
      /// community page, and returns only the names listed in arrSettings through
      /// GetSelectedPrefsFromArray.
      /// </summary>
      public virtual object[][] LookupGadgetSettings(int nGadgetID, string[] arrSettings)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               PrefsCache.PrefsCacheObj pco;
               if (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE)
               {
                  pco = PrefsCache.INSTANCE.FindUserGadgetPrefs(m_nUserID, nGadgetID, m_InternalSession);
               }
               else
               {
                  pco = PrefsCache.INSTANCE.FindUserGadgetCommPrefs(m_nUserID, nGadgetID, m_nCommunityID, m_InternalSession);
               }
               return PrefsCache.GetSelectedPrefsFromArray(pco.arrPrefs, arrSettings);

            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupGadgetSettings", "nGadgetID"
                , nGadgetID, "arrSettings", arrSettings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual object[][] LookupGadgetSettings(int nGadgetID, string strSetting)
      {
         try
         {
            // Converts the single name into a string array and reuses the array overload, which
            // takes the lock itself; this overload takes none.
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(strSetting);
            return LookupGadgetSettings(nGadgetID, arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupGadgetSettings", "nGadgetID"
                , nGadgetID, "strSetting", strSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual object[][] LookupGadgetSettings(int nGadgetID, object settings)
      {
         try
         {
            // Accepts any object PrefsCache can turn into a name array, then reads through the
            // array overload exactly as the string form does.
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(settings);
            return LookupGadgetSettings(nGadgetID, arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupGadgetSettings", "nGadgetID"
                , nGadgetID, "settings", settings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Replace-all form: it always deletes the gadget's existing preferences for this user before
      /// writing the new ones.
      /// </summary>
      public virtual void AssignGadgetSettings(int nGadgetID, object[][] arrSettings)
      {
         try
         {
            AssignGadgetSettingsEx(nGadgetID, arrSettings, true);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AssignGadgetSettings", "nGadgetID", nGadgetID);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// arrSettings is read as two parallel rows: row 0 holds preference names, and row 1 holds
      /// the value at the same column index. Names are validated and copied before the lock and the
      /// transaction, so an invalid array changes nothing. With bDeleteOldPrefs true, all of the
      /// user's preferences for the gadget are removed first. With false, only the listed names are
      /// replaced, and any others survive.
      /// </summary>
      public virtual void AssignGadgetSettingsEx(int nGadgetID, object[][] arrSettings, bool bDeleteOldPrefs)
      {
         try
         {
            bool clearOldPrefs = false;
            // A null array or an empty name row counts as a clear request. With bDeleteOldPrefs
            // true that removes everything for the gadget; with false, nothing is deleted or
            // added.
            if (arrSettings == null || arrSettings[0].Length == 0)
            {
               //assume they want to delete all prefs associated with this gadget for this user
               clearOldPrefs = true;
            }

            ArrayList pref = new ArrayList();
            ArrayList val = new ArrayList();

            if (!clearOldPrefs)
            {
               // See if they have duplicate setting names in here.
               XPHashtable SettingsHash = new XPHashtable();
               // Example: names ["color", "size", "color"] fail at column 2 with the duplicate
               // error, and ["color", ""] fail at column 1 with the empty-name error.
               for (int i = 0; i < arrSettings[0].Length; i++)
               {
                  string SettingsName = (string)arrSettings[0][i];
                  if (SettingsName == null || SettingsName.Length == 0)
                  {
                     ThrowException("Invalid empty name in array at column " + i, unchecked((int) 0x80004005));
                  }
                  if (SettingsHash.ContainsKey(SettingsName))
                  {
                     ThrowException("Invalid duplicate preference name at column " + i
                         , unchecked((int) 0x80004005));
                  }
                  // Each value stays paired with its name by position, since pref and val are
                  // filled in the same step.
                  object value = arrSettings[1][i];

                  pref.Add(SettingsName);
                  val.Add(value);
                  // The hashtable serves only as a set of names already seen; the stored value is
                  // never read.
                  SettingsHash.PutElement(SettingsName, "");
               }
            }

            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               IOKDBTransaction objTransContext = null;

               try
               {
                  objTransContext = m_InternalSession.BeginTrans();
                  int nCurDBParam = 0;

                  if (bDeleteOldPrefs)
                  {
                     IOKDBCommand command = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREFS_BY_GADGETID"));
                     command.SetInt(nCurDBParam++, m_nUserID);
                     command.SetInt(nCurDBParam++, nGadgetID);
                     // The same SQL text serves both modes, and only the last two bound values
                     // change: 512 and the community ID on a community page, or 0 and 0 on a
                     // MyPage.
                     if (m_nMyPortalType == PT_MYPORTAL_TYPE_COMMUNITY)
                     {
                        command.SetInt(nCurDBParam++, 512);
                        command.SetInt(nCurDBParam++, m_nCommunityID);
                     }
                     else
                     {
                        command.SetInt(nCurDBParam++, 0);
                        command.SetInt(nCurDBParam++, 0);
                     }

                     command.Execute(objTransContext);
                  }

                  for (int i = 0; i < pref.Count; i++)
                  {
                     // When the old preferences were not bulk-deleted, each listed preference is
                     // deleted and then added, which replaces just that name.
                     if (!bDeleteOldPrefs)
                     {
                        if (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE)
                        {
                           PrefsCache.INSTANCE.DeleteUserGadgetPref(m_nUserID, nGadgetID, (string)pref[i], m_InternalSession, objTransContext);
                        }
                        else
                        {
                           PrefsCache.INSTANCE.DeleteUserGadgetCommPref(m_nUserID, nGadgetID, m_nCommunityID, (string)pref[i], m_InternalSession, objTransContext);
                        }
                     }

                     if (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE)
                     {
                        // The value is stored as a string, together with a type code that
                        // Global.GetVariantObjectType derives from its runtime type. Every add in
                        // the loop shares the same transaction.
                        PrefsCache.INSTANCE.AddUserGadgetPref(m_nUserID, nGadgetID, (string)pref[i], XPConvert.ToString(val[i]), Global.GetVariantObjectType(val[i]), false, m_InternalSession, objTransContext);
                     }
                     else
                     {
                        PrefsCache.INSTANCE.AddUserGadgetCommPref(m_nUserID, nGadgetID, m_nCommunityID, (string)pref[i], XPConvert.ToString(val[i]), Global.GetVariantObjectType(val[i]), false, m_InternalSession, objTransContext);
                     }
                  }
                  // One commit covers the bulk delete and all the adds, so a failure in any add
                  // also restores the deleted preferences.
                  m_InternalSession.CommitTrans(objTransContext);
               }
               catch (Exception ex)
               {
                  m_InternalSession.RollbackTrans(objTransContext);
                  // This inner handler logs the failure once, and the outer handler logs it again
                  // with the argument description.
                  logger.Warn("Caught exception in PTMyPortal.AssignGadgetSettingsEx: " + XPException.ExceptionToString(ex));
                  throw XPException.GetInstance(ex);
               }
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AssignGadgetSettingsEx", "nGadgetID"
                , nGadgetID, "bDeleteOldPrefs", bDeleteOldPrefs);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Removes one named preference for this gadget, from the user scope on a MyPage or the
      /// user-in-community scope otherwise. Null is passed as the transaction argument, so no
      /// transaction from this class surrounds the delete.
      /// </summary>
      public virtual void RemoveGadgetSetting(int nGadgetID, string strSettingName)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               if (m_nMyPortalType == PT_MYPORTAL_TYPE_MYPAGE)
               {
                  PrefsCache.INSTANCE.DeleteUserGadgetPref(m_nUserID, nGadgetID, strSettingName, m_InternalSession, null);
               }
               else
               {
                  PrefsCache.INSTANCE.DeleteUserGadgetCommPref(m_nUserID, nGadgetID, m_nCommunityID, strSettingName, m_InternalSession, null);
               }
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.RemoveGadgetSetting", "nGadgetID"
               , nGadgetID, "strSettingName", strSettingName);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// User-wide preferences: only the user ID is passed, so the lookup is the same on MyPages
      /// and community pages.
      /// </summary>
      public virtual object[][] LookupPersonalSettings(string[] arrSettings)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               PrefsCache.PrefsCacheObj pco = PrefsCache.INSTANCE.FindUserPrefs(m_nUserID, m_InternalSession);
               return PrefsCache.GetSelectedPrefsFromArray(pco.arrPrefs, arrSettings);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupPersonalSettings", "arrSettings"
                , arrSettings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual object[][] LookupPersonalSettings(string strSetting)
      {
         try
         {
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(strSetting);
            return LookupPersonalSettings(arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupPersonalSettings", "strSetting"
                , strSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual object[][] LookupPersonalSettings(object settings)
      {
         try
         {
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(settings);
            return LookupPersonalSettings(arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupPersonalSettings", "settings"
                , settings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Stores the integer in its string form with type code 3. The other typed overloads differ
      /// only in conversion and code: 8 for string, 7 for date, 5 for double. Each passes true and
      /// a null transaction.
      /// </summary>
      public virtual void AddPersonalSetting(string strPersonalSetting, int nValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(nValue)
                , 3, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddPersonalSetting", "strPersonalSetting"
                , strPersonalSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AddPersonalSetting(string strPersonalSetting, string strValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               // A string needs no conversion and is stored as given, with type code 8.
               PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, strValue
                , 8, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddPersonalSetting", "strPersonalSetting"
                , strPersonalSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AddPersonalSetting(string strPersonalSetting, XPDateTime dtValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(dtValue)
                , 7, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddPersonalSetting", "strPersonalSetting"
                , strPersonalSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AddPersonalSetting(string strPersonalSetting, double dblValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(dblValue)
                , 5, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddPersonalSetting", "strPersonalSetting"
                , strPersonalSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Dispatches on the boxed runtime type, in order: int, then double, then null or string,
      /// then XPDateTime. Anything else, such as a boxed long or float, is rejected as an invalid
      /// argument. Example: objValue 2.5 goes to the double overload and is stored with code 5.
      /// </summary>
      public virtual void AddPersonalSetting(string strPersonalSetting, object objValue)
      {
         try
         {
            if (objValue is int)
            {
               AddPersonalSetting(strPersonalSetting, XPConvert.ToInteger(objValue));
            }
            else
            {
               if (objValue is double)
               {
                  AddPersonalSetting(strPersonalSetting, XPConvert.ToDouble(objValue));
               }
               else
               {
                  if (null == objValue || objValue is string)
                  {
                     // change null to "" so it can be inserted into DB
                     AddPersonalSetting(strPersonalSetting, XPConvert.ToString(objValue));
                  }
                  else
                  {
                     if (objValue is XPDateTime)
                     {
                        AddPersonalSetting(strPersonalSetting, (XPDateTime)objValue);
                     }
                     else
                     {
                        ThrowException("PTMyPortal.AddPersonalSetting: Invalid argument type."
                            , unchecked((int) 0x80070057));
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddPersonalSetting", "strPersonalSetting"
                , strPersonalSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Deletes one user-wide preference by name, with no transaction argument.
      /// </summary>
      public virtual void RemovePersonalSetting(string strPersonalSetting)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               PrefsCache.INSTANCE.DeleteUserPref(m_nUserID, strPersonalSetting, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.RemovePersonalSetting", "strPersonalSetting", strPersonalSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Community-only: NotImplementedFor throws on a MyPage before the cache is touched.
      /// Community-wide preferences are keyed by community ID alone, so every member of the
      /// community reads the same values.
      /// </summary>
      public virtual object[][] LookupCommunitySettings(string[] arrSettings)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               PrefsCache.PrefsCacheObj pco = PrefsCache.INSTANCE.FindCommPrefs(m_nCommunityID, m_InternalSession);
               return PrefsCache.GetSelectedPrefsFromArray(pco.arrPrefs, arrSettings);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupCommunitySettings", "arrSettings"
                , arrSettings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual object[][] LookupCommunitySettings(string strSetting)
      {
         try
         {
            // The mode check also runs here, not only in the array overload, so a MyPage fails
            // before any name conversion.
            NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(strSetting);
            return LookupCommunitySettings(arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupCommunitySettings", "strSetting"
                , strSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual object[][] LookupCommunitySettings(object settings)
      {
         try
         {
            NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(settings);
            return LookupCommunitySettings(arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupCommunitySettings", "settings", settings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Community-wide writes mirror AddPersonalSetting, using the same string conversion and type
      /// codes, but they are keyed by m_nCommunityID instead of the user and fail on a MyPage.
      /// </summary>
      public virtual void AddCommunitySetting(string strCommunitySetting, int nValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               PrefsCache.INSTANCE.AddCommPref(m_nCommunityID, strCommunitySetting, XPConvert.ToString(nValue)
                , 3, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            // The value is logged as [NOT TRACED], so only the setting name appears in the
            // warning.
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddCommunitySetting", "strCommunitySetting"
                , strCommunitySetting, "nValue", "[NOT TRACED]");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AddCommunitySetting(string strCommunitySetting, string strValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               PrefsCache.INSTANCE.AddCommPref(m_nCommunityID, strCommunitySetting, XPConvert.ToString(strValue)
                , 8, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddCommunitySetting", "strCommunitySetting"
                , strCommunitySetting, "strValue", "[NOT TRACED]");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AddCommunitySetting(string strCommunitySetting, XPDateTime dtValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               PrefsCache.INSTANCE.AddCommPref(m_nCommunityID, strCommunitySetting, XPConvert.ToString(dtValue)
                , 7, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddCommunitySetting", "strCommunitySetting"
                , strCommunitySetting, "dtValue", "[NOT TRACED]");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AddCommunitySetting(string strCommunitySetting, double dblValue)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               PrefsCache.INSTANCE.AddCommPref(m_nCommunityID, strCommunitySetting, XPConvert.ToString(dblValue)
                , 5, true, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddCommunitySetting", "strCommunitySetting"
                , strCommunitySetting, "dblValue", "[NOT TRACED]");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AddCommunitySetting(string strCommunitySetting, object objValue)
      {
         try
         {
            // The mode check runs before dispatch, so a MyPage fails even when the value's type
            // would also be rejected. The dispatch order matches the personal object overload.
            NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
            if (objValue is int)
            {
               AddCommunitySetting(strCommunitySetting, XPConvert.ToInteger(objValue));
            }
            else
            {
               if (objValue is double)
               {
                  AddCommunitySetting(strCommunitySetting, XPConvert.ToDouble(objValue));
               }
               else
               {
                  if (null == objValue || objValue is string)
                  {
                     AddCommunitySetting(strCommunitySetting, XPConvert.ToString(objValue));
                  }
                  else
                  {
                     if (objValue is XPDateTime)
                     {
                        AddCommunitySetting(strCommunitySetting, (XPDateTime)objValue);
                     }
                     else
                     {
                        ThrowException("PTMyPortal.AddCommunitySetting: Invalid argument type."
                            , unchecked((int) 0x80070057));
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AddCommunitySetting", "strCommunitySetting"
                , strCommunitySetting, "objValue", "[NOT TRACED]");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void RemoveCommunitySetting(string strCommunitySetting)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               // Deletes one community-wide preference, with no transaction argument; MyPages are
               // refused first.
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               PrefsCache.INSTANCE.DeleteCommPref(m_nCommunityID, strCommunitySetting, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.RemoveCommunitySetting", "strCommunitySetting"
               , strCommunitySetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Community gadget preferences are keyed by gadget and community only, and no user ID is
      /// passed to this lookup.
      /// </summary>
      public virtual object[][] LookupCommunityGadgetSettings(int nGadgetID, string[] arrSettings)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               PrefsCache.PrefsCacheObj pco = PrefsCache.INSTANCE.FindCommGadgetPrefs(nGadgetID, m_nCommunityID, m_InternalSession);
               object[][] arrPrefs = PrefsCache.GetSelectedPrefsFromArray(pco.arrPrefs, arrSettings);
               return arrPrefs;

            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
         }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupCommunityGadgetSettings", "nGadgetID"
               , nGadgetID, "arrSettings", arrSettings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
      }
      }

      public virtual object[][] LookupCommunityGadgetSettings(int nGadgetID, string strSetting)
      {
         try
         {
            // The mode is checked before conversion, the same as in the other community lookups.
            NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(strSetting);
            return LookupCommunityGadgetSettings(nGadgetID, arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupCommunityGadgetSettings", "nGadgetID"
                , nGadgetID, "strSetting", strSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual object[][] LookupCommunityGadgetSettings(int nGadgetID, object settings)
      {
         try
         {
            NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
            string[] arrSettings = PrefsCache.GetStringArrayFromObject(settings);
            return LookupCommunityGadgetSettings(nGadgetID, arrSettings);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.LookupCommunityGadgetSettings", "nGadgetID"
                , nGadgetID, "settings", settings);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void AssignCommunityGadgetSettings(int nGadgetID, object[][] arrSettings)
      {
         try
         {
            // Replace-all form: existing community preferences for the gadget are deleted before
            // the new ones are written.
            AssignCommunityGadgetSettingsEx(nGadgetID, arrSettings, true);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AssignCommunityGadgetSettings", "nGadgetID"
                , nGadgetID, "arrSettings", "[NOT TRACED]");
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Community counterpart of AssignGadgetSettingsEx, with the same two-row array layout, the
      /// same validation and the same clear-all rule. It refuses to run on a MyPage, and a failure
      /// while opening the gadget stops the call before any validation.
      /// </summary>
      public virtual void AssignCommunityGadgetSettingsEx(int nGadgetID, object[][] arrSettings, bool bDeleteOldPrefs)
      {
         try
         {
            NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
            // Open the gadget just to ensure that it exists.

            IPTGadget ptgadget = (IPTGadget) m_InternalSession.GetSession().GetGadgets().Open(nGadgetID, false);



            bool clearOldPrefs = false;
            // A null array or an empty name row means clear-all, and with bDeleteOldPrefs false
            // that call changes nothing.
            if (arrSettings == null || arrSettings[0].Length == 0)
            {
               //assume they want to delete all prefs associated with this gadget for this community
               clearOldPrefs = true;
            }

            ArrayList pref = new ArrayList();
            ArrayList val = new ArrayList();

            if (!clearOldPrefs)
            {
               // See if they have duplicate setting names in here.
               XPHashtable SettingsHash = new XPHashtable();
               for (int i = 0; i < arrSettings[0].Length; i++)
               {
                  string SettingsName = (string)arrSettings[0][i];
                  if (SettingsName == null || SettingsName.Length == 0)
                  {
                     ThrowException("Invalid empty name in array at column " + i, unchecked((int) 0x80004005));
                  }
                  if (SettingsHash.ContainsKey(SettingsName))
                  {
                     ThrowException("Invalid duplicate preference name at column " + i
                         , unchecked((int) 0x80004005));
                  }
                  object value = arrSettings[1][i];
                  pref.Add(SettingsName);
                  val.Add(value);



                  SettingsHash.PutElement(SettingsName, "");
               }
            }

            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               IOKDBTransaction objTransContext = null;

               try
               {
                  objTransContext = m_InternalSession.BeginTrans();
                  int nCurDBParam = 0;

                  // The bulk delete always binds 512 and the community ID because this path has no
                  // MyPage branch; the user ID is still bound first.
                  if (bDeleteOldPrefs)
                  {
                     IOKDBCommand command = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREFS_BY_GADGETID"));
                     command.SetInt(nCurDBParam++, m_nUserID);
                     command.SetInt(nCurDBParam++, nGadgetID);
                     command.SetInt(nCurDBParam++, 512);
                     command.SetInt(nCurDBParam++, m_nCommunityID);
                     command.Execute(objTransContext);
                  }

                  for (int i = 0; i < pref.Count; i++)
                  {
                     // Per-name deletes and adds go to the community gadget entries, which take no
                     // user ID, and all of them share the transaction committed below.
                     if (!bDeleteOldPrefs)
                     {
                        PrefsCache.INSTANCE.DeleteCommGadgetPref(nGadgetID, m_nCommunityID, (string)pref[i], m_InternalSession, objTransContext);
                     }
                     PrefsCache.INSTANCE.AddCommGadgetPref(nGadgetID, m_nCommunityID, (string)pref[i], XPConvert.ToString(val[i]), Global.GetVariantObjectType(val[i]), false, m_InternalSession, objTransContext);
                  }
                  m_InternalSession.CommitTrans(objTransContext);
               }
               catch (Exception ex)
               {
                  m_InternalSession.RollbackTrans(objTransContext);
                  throw XPException.GetInstance(ex);
               }
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.AssignCommunityGadgetSettingsEx", "nGadgetID"
               , nGadgetID, "arrSettings", "[NOT TRACED]", "bDeleteOldPrefs", bDeleteOldPrefs);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      public virtual void RemoveCommunityGadgetSetting(int nGadgetID, string strCommunityGadgetSetting)
      {
         try
         {
            object synchronizeLock = GetSynchronizeLock();
            try
            {
               System.Threading.Monitor.Enter(synchronizeLock);
               NotImplementedFor(PTMyPortal.PT_MYPORTAL_TYPE_MYPAGE);
               // Removes one community gadget preference outside any transaction; MyPages are
               // refused first.
               PrefsCache.INSTANCE.DeleteCommGadgetPref(nGadgetID, m_nCommunityID, strCommunityGadgetSetting, m_InternalSession, null);
            }
            finally
            {
               System.Threading.Monitor.Exit(synchronizeLock);
            }
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortal.RemoveCommunityGadgetSetting", "nGadgetID"
                , nGadgetID, "strCommunityGadgetSetting", strCommunityGadgetSetting);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Copies the name, type and ID from row nIndex into the fields. Any read error is swallowed
      /// and reported as false, and fields read before the failure keep their new values. Example:
      /// if the type read fails, m_strPageName already holds the new name while m_nPageID is
      /// unchanged.
      /// </summary>
      private bool GetSpecificPage(IPTQueryResult qrPages, int nIndex)
      {
         try
         {
            // Pull the page name
            m_strPageName = (string)qrPages.ItemAsString(nIndex, 16);
            m_nPageType  = qrPages.ItemAsInt(nIndex, 67108864);
            m_nPageID = qrPages.ItemAsInt(nIndex, 1);
         }
         catch (Exception)
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// Guard for members that make sense in only one mode: it throws when the current mode equals
      /// the argument. Each call in this class passes PT_MYPORTAL_TYPE_MYPAGE, which restricts
      /// those members to community pages.
      /// </summary>
      private void NotImplementedFor(int myPortalType)
      {
         if (m_nMyPortalType == myPortalType)
         {
            throw ThrowException("Not implemented for this my portal type: " + myPortalType, unchecked((int) 0x80004001));
         }
      }

      /// <summary>
      /// Builds a gadget ID query for the page, optionally filtered by user interface.
      /// strUserInterfaceID must not be null, because Equals is called on it. A true
      /// bReturnAllGadgets or an empty ID selects the unfiltered SQL and binds no pattern.
      /// </summary>
      private IPTQueryResult QueryGadgetContentHelper(string strUserInterfaceID, bool bReturnAllGadgets)
      {
         int dbParamCount = 0;

         // This has to be LIKE, because the prefs are now "0,1,2" instead of "0"
         XPStringBuilder objLIKEParam = new XPStringBuilder();

         string strSQL;
         if (bReturnAllGadgets || strUserInterfaceID.Equals(""))
         {
            if (PT_MYPORTAL_TYPE_COMMUNITY == m_nMyPortalType)
            {
               strSQL = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS");
            }
            else
            {
               strSQL = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGET_IDS");
            }
         }
         else
         {
            if (PT_MYPORTAL_TYPE_COMMUNITY == m_nMyPortalType)
            {
               strSQL = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE");
            }
            else
            {
               strSQL = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE");
            }
            XPStringBuilder escapedStrUserInterfaceID = new XPStringBuilder();
            // The ID passes through Global.PrepareLIKEStringParam into a separate builder before
            // it is wrapped in the pattern.
            Global.PrepareLIKEStringParam(strUserInterfaceID, false, escapedStrUserInterfaceID);

            // Example: an ID of abc, with nothing to escape, yields the pattern %<abc>%, which
            // matches the bracketed ID anywhere in the stored value.
            objLIKEParam.Append("%");
            objLIKEParam.Append("<");
            objLIKEParam.Append(escapedStrUserInterfaceID.ToString());
            objLIKEParam.Append(">");
            objLIKEParam.Append("%");
         }


         IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);
         cursor.SetInt(dbParamCount++, m_nPageID);
         cursor.SetInt(dbParamCount++, m_nUserID);
         // The pattern is bound only when a filtered query was chosen. This condition must mirror
         // the SQL choice above, or the parameter count will not match the statement.
         if (!bReturnAllGadgets && !strUserInterfaceID.Equals(""))
         {
            cursor.SetString(dbParamCount++, objLIKEParam.ToString());
         }
         // Community queries repeat the whole parameter group. Example with a filter: page, user,
         // pattern, page, user, pattern at indexes 0 to 5.
         if (PT_MYPORTAL_TYPE_COMMUNITY == m_nMyPortalType)
         {
            cursor.SetInt(dbParamCount++, m_nPageID);
            cursor.SetInt(dbParamCount++, m_nUserID);
            if (!bReturnAllGadgets && !strUserInterfaceID.Equals(""))
            {
               cursor.SetString(dbParamCount++, objLIKEParam.ToString());
            }
         }
         IOKDBResultSet resultSet = cursor.Open(-1);

         object[][] arrGadgetIDs = Global.InvertToPortalResultSet(resultSet);
         // This layout differs from the one in QueryGadgets and must stay aligned with the columns
         // this SQL returns.
         int[] arrColumnTypes = new int[]{
                      1,
                      67108864,
                      16777216,
                      128,
                      16,
                      8,
                      524288,
                      4194304,
                      8388608,
                      1073741824
                };
         PTLocalizedStrings.LocalizeColumnInArray(arrGadgetIDs, 43,
             0, 5, 4, m_InternalSession);

         PTQueryResult returnMe = new PTQueryResult(arrColumnTypes, 67108864, arrGadgetIDs, true);

         return returnMe;

      }
      /// <summary>
      /// Add a preference to your session on the server.
      /// </summary>
      /// <param name="strSessionPreference">Name of the preference</param>
      /// <param name="strValue">Value for the preference</param>
      public virtual void AddSessionPreference(string strSessionPreference, string strValue)
      {
         try
         {
            // Session preferences are kept on the session info object, not in PrefsCache, and this
            // path takes no instance lock.
            m_InternalSession.GetSessionInfo().AddSessionPreference(strSessionPreference, strValue);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortalGadgetInfo.AddSessionPreference"
                , "strSessionPreference", strSessionPreference);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Removes a particular session preference from the specified session.
      /// </summary>
      /// <param name="strSessionPreference"> Name of preference to be removed.</param>
      public virtual void RemoveSessionPreference(string strSessionPreference)
      {
         try
         {
            // The removal is delegated to the session info object with no lock taken, the same as
            // the add.
            m_InternalSession.GetSessionInfo().RemoveSessionPreference(strSessionPreference);
         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortalGadgetInfo.RemoveSessionPreference", "strSessionPreference", strSessionPreference);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Looks up all given session preferences.
      /// </summary>
      /// <param name="astrPreferenceNames">Array containing all session preferences.</param>
      /// <returns>
      ///   <para>See <see cref="GetSessionPreferenceSpec">PTGadgetInfo.GetSessionPreferenceSpec</see>.
      ///   </para>
      /// </returns>
      public virtual string[][] LookupSessionPreferences(string[] astrPreferenceNames)
      {
         try
         {
            // The result's shape is whatever the session info object returns; this method only
            // passes it through.
            return m_InternalSession.GetSessionInfo().LookupSessionPreferences(astrPreferenceNames);

         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortalGadgetInfo.LookupSessionPreferences", "astrPreferenceNames"
                , astrPreferenceNames);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }

      /// <summary>
      /// Looks up a single session preference.
      /// </summary>
      /// <param name="strSessionPreferenceName">Name of the session preferences.</param>
      /// <returns>
      ///   <para>See <see cref="GetSessionPreferenceSpec">PTGadgetInfo.GetSessionPreferenceSpec</see>.</para>
      /// </returns>
      public virtual string[][] LookupSessionPreference(string strSessionPreferenceName)
      {
         try
         {
            // Single-name form of the lookup above, also passed straight through to the session
            // info object.
            return m_InternalSession.GetSessionInfo().LookupSessionPreference(strSessionPreferenceName);

         }
         catch (Exception ex)
         {
            string strMessage = Global.DescribeFuncForError(ex,"PTMyPortalGadgetInfo.LookupSessionPreference", "strSessionPreferenceName"
                , strSessionPreferenceName);
            logger.Warn(ex,strMessage);
            throw XPException.GetInstance(strMessage, ex);
         }
      }



      /// <summary>
      /// Deletes every gadget row for one page column inside the caller's transaction and logs how
      /// many rows went. It is static and uses only its arguments plus the class logger;
      /// AssignGadgetsEx calls it before reinserting.
      /// </summary>
      private static void ClearGadgetTopics(int nPageID, int nGadgetColumn, com.dalrilia.server.impl.core.InternalSession IS, IOKDBTransaction objTransContext)
      {
         int nCurDBParam = 0;
         // Tokens in the SQL text are replaced with an empty string before the command is built.
         IOKDBCommand command = IS.CreateCommand(
            Global.ReplaceTokens(CommPkgSQL.GetQuery("PAGESQL_DEL_GADGETS_FROM_COLUMN"), ""));
         command.SetInt(nCurDBParam++, nPageID);
         command.SetInt(nCurDBParam++, nGadgetColumn);
         // A count of 0 is not an error here, so clearing an already empty column succeeds.
         int nRowCount = command.Execute(objTransContext);

         logger.Info("PTMyPortal.ClearGadgetTopics removed {0} gadgets for page {1} column {2}."
                    , nRowCount, nPageID, nGadgetColumn);
      }
   }
}
