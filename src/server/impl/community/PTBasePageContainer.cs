using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.community
{
	/// <summary>The class is the basic implementation of IPTPageContainer.</summary>
	public abstract class PTBasePageContainer : PTBasePreferencesContext, IPTPageContainer
	{
		private static readonly OpenLogger logger;
		/// <summary>
		/// Subclasses define the container's capacity; -1 means no limit, and any other value is
		/// compared against the current page count.
		/// </summary>
		protected abstract int GetMaxPages();
		/// <summary>
		/// Identifies the folder holding this container's pages; a negative ID is treated as a
		/// personal area, zero as no container and a positive ID as a community folder.
		/// </summary>
		protected abstract int GetPageFolderID();
		/// <summary>
		/// Must return an empty result set when the user cannot see the page, since QueryPages and
		/// HavePageOwnership treat empty as "no access".
		/// </summary>
		protected abstract IOKDBResultSet QuerySinglePage(int nPageID);
		protected abstract IOKDBResultSet QueryAllPages();
		protected abstract bool HasEditAccess();
		protected abstract bool HasSelectAccessToPage(int nPageID);
		/// <summary>
		/// Callers ignore the return value, so implementations must throw rather than return for
		/// the page lookup to stop.
		/// </summary>
		protected abstract PTException ThrowNoACLToPageException(int nPageID);
		protected abstract void UpdatePageContainerCache(IOKDBTransaction vTransContext);
		public PTBasePageContainer(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
		{
		}
		/// <summary>Adds a page to a page container with the specified page type (standard, cached, custom).</summary>
		/// <param name="strPageName"><strong> String </strong> Name of the page as it will be displayed in the Portal.</param>
		/// <param name="nPageType"><strong> Integer </strong> Type of page to add (standard, cached, or custom) using the <see cref="T:com.dalrilia.server.impl.community.PageType" /> constants.</param>
		/// <param name="nPageTemplateID"><strong> Integer </strong> Page template object ID from which this page was created. If the page was not created from a page template, <em> nPageTemplateID </em> = zero.</param>
		/// <param name="nFromCommunityTemplate"><strong> Integer </strong> Pass one (1) if the page was created from a community template; otherwise pass zero (0).</param>
		/// <returns> Object ID for the page. </returns>
		/// <exception cref="T:System.Exception"> General DALRILIA. error. </exception>
		/// <exception cref="T:com.dalrilia.server.impl.core.PTLicensingException"> DALRILIA. error specific to licensing. </exception>
		/// <exception cref="T:com.dalrilia.server.marshalers.PTPageException"> DALRILIA. error specific to pages. </exception>
		public virtual int AddPage(string strPageName, int nPageType, int nPageTemplateID, int nFromCommunityTemplate)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// Only the exact value 1 marks a community-template page; any other value,
					// including 2, is treated as not from a template. The flag is passed on as the
					// page's not-deletable setting.
					bool pageFromCommTempl = nFromCommunityTemplate == 1;
					// Check an existing template's access rights, if there is one
					if (nPageTemplateID != 0)
					{
						PTPageTemplateManager ptm = new PTPageTemplateManager(this.GetInternalSession());
						int templateAccess = ptm.CheckUserAccessToSingleObject(this.GetInternalSession(), nPageTemplateID);
						// Access levels below 3 are rejected here, so a template the user can only
						// see, but not select, cannot seed a page.
						if (templateAccess < 3)
							throw this.ThrowException("You do not have permission to select the page template that you are creating this page from.", -2147205086);
					}
					// If the page should not be added because the page container is
					// at full capacity, throw a PageException.
					if (PTBasePageContainer.PageContainerIsFull(this.GetPageFolderID(), this.GetMaxPages(), this.GetInternalSession()))
					{
						// The capacity check runs before the edit-access check, so a full
						// container reports "full" even to users who could not edit it.
						throw this.ThrowException("AddPage failed because this page container already has the maximum allowed number of pages.", -2147467259);
					}
					// Do a quick check to see if the current user has access to edit this
					// page container before adding the page to it. Throw an exception if
					// the user does not have edit access.
					if (!this.HasEditAccess())
					{
						throw this.ThrowException("You do not have permission to edit this page container.", -2147205086);
					}
					// The page is created in its own store call, outside the cache transaction
					// below, so a failed cache update leaves the new page in place.
					int pageObjectID = 0;
					// Add the specified page to the page container.
					pageObjectID = PTBasePageContainer.InternalCreatePage(this.GetPageFolderID(), strPageName, nPageType, nPageTemplateID, true, pageFromCommTempl, this.GetInternalSession());
					// Open a database transaction.
					IOKDBTransaction trans = null;
					try
					{
						trans = this.GetInternalSession().BeginTrans();
						// Update the page container cache.
						this.UpdatePageContainerCache(trans);
						// Commit your changes to the database.
						this.GetInternalSession().CommitTrans(trans);
					}
					catch (Exception ex)
					{
						// Rolls back only the cache update; the page row created above is not
						// undone.
						this.GetInternalSession().RollbackTrans(trans);
						throw XPException.GetInstance(ex);
					}
					// Audit this event.
					this.GetInternalSession().AuditMsg(this.GetClassID(), this.GetObjectID(), this.GetName(), 1, string.Concat(new object[]{"Page '", pageObjectID, "' is being added to page container '", this.GetName(), "'."}));
					// Then log this event.
					PTBasePageContainer.logger.Info("PTBasePageContainer::AddPage: Added page {0} to page container {1}.", pageObjectID, this.GetObjectID());
					// Finally, return the ID of the page that was added to the page
					// container.
					return pageObjectID;
				}
			}
			catch (Exception ex)
			{
				// Every failure, including the permission errors above, is logged and rethrown
				// wrapped with the call's arguments.
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBasePageContainer.AddPage", "strPageName", strPageName, "nPageType", nPageType, "nPageTemplateID", nPageTemplateID, "nFromCommunityTemplate", nFromCommunityTemplate});
				PTBasePageContainer.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
		public virtual int AddPage(string strPageName, int nPageType)
		{
			// Shorthand for a page that comes from no template and no community template.
			return this.AddPage(strPageName, nPageType, 0, 0);
		}
		public virtual void RemovePage(int nPageID)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// Do a quick check to see if the current user has access to edit this
					// page container before removing the page from it. Throw an exception if
					// the user does not have edit access.
					if (!this.HasEditAccess())
					{
						throw this.ThrowException("You do not have permission to edit this page container.", -2147205086);
					}
					// Ownership requires both membership in this container and select access, so a
					// page the user cannot see is reported the same as a foreign page.
					if (this.HavePageOwnership(nPageID))
					{
						// The delete is not part of the cache transaction that follows.
						this.GetSession().GetPages().Delete(nPageID);
						IOKDBTransaction trans = null;
						try
						{
							trans = this.GetInternalSession().BeginTrans();
							// Update the page container cache.
							this.UpdatePageContainerCache(trans);
							// Commit your changes to the database.
							this.GetInternalSession().CommitTrans(trans);
						}
						catch (XPException ex)
						{
							this.GetInternalSession().RollbackTrans(trans);
							throw XPException.GetInstance(ex);
						}
						// Then log this event.
						PTBasePageContainer.logger.Info("PTPageContainer::RemovePage: removed page {0} from page container {1}.", nPageID, this.GetObjectID());
					}
					else
					{
						this.ThrowException("RemovePage failed because page " + nPageID + " is not owned by the current page container or the user did not have sufficient access to the page.", -2147205086);
					}
				}
			}
			catch (Exception ex)
			{
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBasePageContainer.RemovePage", "nPageID", nPageID});
				PTBasePageContainer.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
		public virtual void AssignPages(int nPageID)
		{
			try
			{
				int[] pageIDs = new int[]{nPageID};
				this.AssignPages(pageIDs);
			}
			catch (Exception ex)
			{
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBasePageContainer.AssignPages", "nPageID", nPageID});
				PTBasePageContainer.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
		public virtual void AssignPages(int[] arPageIDs)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// Duplicates are rejected because each position index would be written twice,
					// and the later write would silently win.
					if (Global.HasDuplicates(arPageIDs))
					{
						this.ThrowException("Error: list of pages must be unique. Duplicates were found.", -2147467259);
					}
					// Open a database transaction.
					IOKDBTransaction trans = null;
					try
					{
						trans = this.GetInternalSession().BeginTrans();
						for (int i = 0; i < arPageIDs.Length; i++)
						{
							int pageID = arPageIDs[i];
							if (this.HavePageOwnership(pageID))
							{
								int nParam = 0;
								IOKDBCommand cmd = this.GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("PAGECONTAINERSQL_UPDATE_PAGE_ORDER"));
								// The array index becomes the page order, so [7, 3] puts page 7
								// first (0) and page 3 second (1).
								cmd.SetInt(nParam++, i);
								cmd.SetInt(nParam++, pageID);
								cmd.Execute(trans);
							}
							else
							{
								// A single page that is not owned aborts the whole batch, and the
								// catch below rolls back orders already written in this loop.
								this.ThrowException("AssignPages failed because page " + pageID + " is not owned by the current page container or the user did not have sufficient access to the page.", -2147205086);
							}
						}
						// Commit your changes to the database.
						this.GetInternalSession().CommitTrans(trans);
					}
					catch (Exception ex)
					{
						this.GetInternalSession().RollbackTrans(trans);
						throw XPException.GetInstance(ex);
					}
					// Then log this event.
					PTBasePageContainer.logger.Info("PTPageContainer::AssignPages. Updated page topics for this page container.");
				}
			}
			catch (Exception ex)
			{
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBasePageContainer.AssignPages", "arPageIDs", arPageIDs});
				PTBasePageContainer.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
		public virtual IPTQueryResult QueryPages(int nPageID)
		{
			try
			{
				IOKDBResultSet rs = null;
				bool isAllPages = false;
				// Zero means "all pages"; any other ID is looked up alone and fails when empty, so
				// callers never see an empty single-page result.
				if (nPageID != 0)
				{
					rs = this.QuerySinglePage(nPageID);
					if (rs.IsEmpty())
					{
						throw this.ThrowException("You do not have access to page " + nPageID + ".", -2147467259);
					}
				}
				else
				{
					rs = this.QueryAllPages();
					isAllPages = true;
				}
				object[][] results = Global.InvertToPortalResultSet(rs);
				// One type code per column; the order must match the columns of the page queries.
				int[] colTypes = new int[]{1, 16, 67108864, 134217728, -2147483648, 536870912, 268435456, 32, 8};
				PTLocalizedStrings.LocalizeColumnInArray(results, 514, 0, 8, 1, 7, this.GetInternalSession());
				return new PTQueryResult(colTypes, 268435456, results, isAllPages);
			}
			catch (Exception ex)
			{
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBasePageContainer.QueryPages", "nPageID", nPageID});
				PTBasePageContainer.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
		public virtual IPTPageInfo GetPage(int nPageID)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// Add some special logic for "all pages" case to prevent performance problems
					if (51 == nPageID)
					{
						GlobalPageInfo globalPage = (GlobalPageInfo) ((IPTPageManager) this.GetSession().GetPages()).CachedOpenPageInfo(nPageID, false, false);
						globalPage.SetContainer(this.GetClassID(), this.GetObjectID());
						return globalPage;
					}
					// Look through the page container and see if the requested page is in it.
					// We have to resort to this because there is currently no way to determine
					// based on the page id alone if the page is part of this page container.
					bool foundPage = false;
					// Membership is checked by scanning all pages, so the cost grows with the
					// container's size; column 1 holds the page ID.
					IPTQueryResult queryResults = this.QueryPages(0);
					if (0 < queryResults.RowCount())
					{
						// ID 0 asks for the first page in query order.
						if (0 == nPageID)
						{
							nPageID = queryResults.ItemAsInt(0, 1);
							foundPage = true;
						}
						else
						{
							int cnt = queryResults.RowCount();
							for (int i = 0; i < cnt; i++)
							{
								if (nPageID == queryResults.ItemAsInt(i, 1))
								{
									foundPage = true;
									break;
								}
							}
						}
					}
					else
					{
						// An empty container is reported as no access to page 0, whatever ID was
						// requested.
						this.ThrowNoACLToPageException(0);
					}
					// If we get this far, then the page wasn't found
					if (!foundPage)
					{
						this.ThrowNoACLToPageException(nPageID);
					}
					// If we get this far, then the page was found. Open it through the page
					// manager, treating it as a global page when the container is of class 518.
					return ((IPTPageManager) this.GetSession().GetPages()).CachedOpenPageInfo(nPageID, 518 == this.GetClassID(), true);
				}
			}
			catch (Exception ex)
			{
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBasePageContainer.GetPage", "nPageID", nPageID});
				PTBasePageContainer.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
		/// <summary>Checks page ownership by page container. Pages are considered available for page container operations if they belong to the page container in question and the user has select access to that page.</summary>
		/// <param name="nPageID"><strong> int </strong>ID of the page in question.</param>
		/// <returns><em> True </em> if the current page container is considered to own the given page.</returns>
		protected virtual bool HavePageOwnership(int nPageID)
		{
			// To find whether the page is in this page container, call QueryPages with the given nPageID.
			// If the returned results has a rowcount == 0, return false, otherwise return true.
			IPTQueryResult pagesFound = this.QueryPages(nPageID);
			// A non-zero ID that cannot be seen throws inside QueryPages instead of returning
			// empty, and the outer handlers log and rethrow that error.
			if (pagesFound.RowCount() == 0)
			{
				return false;
			}
			return true;
		}
		protected static int InternalCreatePage(int nFolderID, string strPageName, int nPageType, int nPageTemplateID, bool bInheritPageTemp, bool bNotDeletable, InternalSession spInternalSession)
		{
			PTPageManager ptpm = new PTPageManager(spInternalSession);
			IPTPage pPage = (IPTPage) ptpm.Create(nFolderID);
			pPage.SetPageTemplateID(nPageTemplateID);
			// Set the page to be associated with this template
			// Inherit the defaults from the current template.
			pPage.SetDefaultsFromPageTemplate(nPageTemplateID);
			pPage.SetInheritPageTemplate(bInheritPageTemp);
			// Store the name of the page.
			pPage.SetName(strPageName);
			// Store the type of the page as part of the page's metadata
			pPage.SetPageType(nPageType);
			pPage.SetNotDeletable(bNotDeletable);
			// Store your changes on the newly created page in the database.
			pPage.Store();
			// The lock taken by Create is released once the page is stored, so the page can be
			// edited later.
			pPage.UnlockObject();
			int objectID = pPage.GetObjectID();
			return objectID;
		}
		public static void InternalUpdateContainerCache(int nFolderID, InternalSession spIS, IOKDBTransaction vTransContext)
		{
			// A positive folder is a community folder and refreshes that community's cache; a
			// negative folder is a personal area and only clears the session's My Pages cache.
			if (0 < nFolderID)
			{
				IOKDBCursor cur = spIS.CreateCursor(CommPkgSQL.GetQuery("PAGECONTAINERSQL_GET_COMMUNITYID_FROM_FOLDER"));
				cur.SetInt(0, nFolderID);
				IOKDBResultSet rs = cur.Open(vTransContext, 1);
				if (!rs.IsEmpty())
					PTCommunity.UpdateCommunityCache(512, rs.GetRow(0).GetInt("ObjectID"), spIS, vTransContext);
			}
			else if (0 > nFolderID)
			{
				spIS.GetSessionInfo().ClearCurrentMyPagesCache();
			}
			// Else do nothing for folder 0
		}
		public static int[] GetContainerFromFolder(int nFolderID, InternalSession spIS)
		{
			// Both of these cases return an array of {classID of container, objectID of container},
			// which is what the old implementation of this method did also
			int classID = PTPage.GetPageContainerClassID(nFolderID);
			int commObjectID;
			// For class 518 the folder ID is the negated owner ID, so folder -200 yields {518,
			// 200}.
			if (classID == 518)
			{
				// Personal page; return classID and -folderID. Folder=CommID
				commObjectID = -nFolderID;
			}
			else
			{
				// Community page; query for commID and return classID and the found commID
				IOKDBCursor curCommID = spIS.CreateCursor(CommPkgSQL.GetQuery("PAGECONTAINERSQL_GET_COMMUNITYID_FROM_FOLDER"));
				curCommID.SetInt(0, nFolderID);
				IOKDBResultSet rsCommID = curCommID.Open(1);
				if (!rsCommID.IsEmpty())
					commObjectID = rsCommID.GetRow(0).GetInt("ObjectID");
				else
					return new int[2];// If we couldn't find the community, return {0, 0} to
				// indicate a community could not be found
			}
			return new int[]{classID, commObjectID};
		}
		/// <summary>Determines whether a page container is full. If the page container is full, you cannot add more pages to it.</summary>
		/// <param name="nFolderID"><strong> int </strong> Folder from which to count the existing pages in your page container.</param>
		/// <param name="nMaxPages"><strong> int </strong> Maximum number of allowed pages.</param>
		/// <returns><em>true</em> if the page container is full; otherwise returns <em>false</em>.</returns>
		private static bool PageContainerIsFull(int nFolderID, int nMaxPages, InternalSession internalSession)
		{
			// If the maxPages property is -1, the page container can have an unlimited number of pages
			// and is never full.
			if (-1 != nMaxPages)
			{
				IOKDBCursor cur = internalSession.CreateCursor(CommPkgSQL.GetQuery("PAGECONTAINERSQL_QUERY_PAGE_COUNT"));
				cur.SetInt(0, nFolderID);
				IOKDBResultSet rs = cur.Open(1);
				// Assumes the count query always returns one row.
				IOKDBRow row = rs.GetRow(0);
				int cnt = row.GetInt(0);
				// Full when the count reaches the limit, so with a limit of 5, five existing pages
				// block a sixth.
				return nMaxPages <= cnt;
			}
			return false;
		}
		static PTBasePageContainer()
		{
			PTBasePageContainer.logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTBasePageContainer));
		}
	}
}
