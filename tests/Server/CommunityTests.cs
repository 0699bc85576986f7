/*
 * Exercises community features against a running portal server through an Administrator session:
 * communities and templates, memberships and mandatory tabs, My Pages portlets, site map links,
 * guest logins, invitation codes, bulk subscriptions and community pages. Each test builds its own
 * fixtures under unique names using small helpers that create, name, store and unlock objects.
 * CreateTemplate and CreatePortlet are internal so other test classes can reuse them. The PT_HOME
 * collection keeps these tests from running in parallel with the other classes that share the
 * server. Most checks re-query the server after a write instead of trusting the object in hand.
 */
using System;
using com.dalrilia.server;
using com.dalrilia.server.marshalers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Communities, pages, My Pages, site map, sub-portals, guest logins, invitations.</summary>
	[Collection("PT_HOME")]
	public class CommunityTests
	{
		private static string Unique(string prefix)
		{
			// Appends the first eight hex digits of a new GUID, formatted with "N" so it has no
			// hyphens. For example, "Comm" becomes something like "Comm3f9a0c1b", so repeated runs
			// against the same database do not collide on names.
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>
		/// Persists the object, then releases it with UnlockObject, and returns the same object so
		/// creation, storing and ID lookup can be chained. The argument must implement both
		/// IPTStorable and IPTServerContext, or a cast throws.
		/// </summary>
		private static T Store<T>(T o)
		{
			((IPTStorable)o).Store();
			((IPTServerContext)o).UnlockObject();
			return o;
		}

		private static int Id(object o)
		{
			// Callers write Id(Store(x)) to persist an object and get its ID in one expression.
			return ((IPTServerContext)o).GetObjectID();
		}

		internal static int CreateTemplate(IPTSession admin, string name)
		{
			// Template is created in Unclassified Objects. ObjectManagerTests also calls this
			// helper for its access checks.
			object t = admin.GetCommunityTemplates().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)t).SetName(name);
			return Id(Store(t));
		}

		internal static IPTCommunity CreateCommunity(IPTSession admin, int folderID, int templateID, string name)
		{
			IPTCommunity c = (IPTCommunity)admin.GetCommunities().Create(folderID);
			c.SetName(name);
			// The template is attached before the single Store, so the community is saved with it.
			c.SetCommunityTemplateID(templateID);
			return Store(c);
		}

		private static bool Has(IPTQueryResult r, int id)
		{
			// Scans every row's object ID column instead of relying on row order. An empty result
			// returns false.
			for (int i = 0; i < r.RowCount(); i++)
				if (r.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID) == id)
					return true;
			return false;
		}

		private static int Code(Action a)
		{
			// Record.Exception returns null when nothing was thrown. In that case the loop does
			// not run and IsAssignableFrom fails the test.
			Exception e = Record.Exception(a);
			// Server errors may arrive wrapped in other exceptions. The loop follows
			// InnerException until it reaches a PTException or an exception with no inner one. If
			// that last exception is not a PTException, the assertion fails.
			while (e != null && !(e is PTException) && e.InnerException != null)
				e = e.InnerException;
			// The returned code is compared against PT_RESULTCODES values by the callers.
			return Assert.IsAssignableFrom<PTException>(e).GetErrorCode();
		}

		/// <summary>Grants a group (class 2) or user (class 1) the access level on a stored object.</summary>
		private static void Grant(IPTObjectManager manager, int id, int classID, int member, int level)
		{
			// Opened for editing so the ACL change can be stored. Store then also unlocks the
			// object.
			IPTServerContext o = (IPTServerContext)manager.Open(id, true);
			o.GetACL().Add(classID, member, level, "", -1, false);
			Store(o);
		}

		[Fact]
		public void UsersOfPlainFoldersGetTheDefaultSubPortal()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTSubPortalInfo info = admin.GetSessionInfo().GetCurrentUserCachedSubPortalInfo();
			// The Administrator's cached sub-portal must be the default one, under the default
			// sub-portal's ID and name.
			Assert.Equal(PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_DEFAULTSUBPORTALFOLDER, info.GetObjectID());
			Assert.Equal("Default Subportal", info.GetName());
			// A Guest session, connected with an empty password, is checked against object ID 100.
			Assert.Equal(100, Server.Connect("Guest", "").GetSessionInfo().GetCurrentUserCachedSubPortalInfo().GetObjectID());
		}

		[Fact]
		public void CommunitiesAreCreatedEditedClonedAndDeleted()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager communities = admin.GetCommunities();
			string name = Unique("Comm");
			int template = CreateTemplate(admin, name + "Template");
			IPTCommunity c = CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, template, name);
			int id = Id(c);
			// The community lives in an admin folder of its own, made inside the folder it was created in.
			int folder = c.GetAdminFolderID();
			Assert.Equal(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, admin.GetAdminCatalog().OpenAdminFolder(folder, false).GetParentFolderID());

			// Reopened for editing so the new description can be stored. The read-only Open
			// afterwards checks that the description and the template ID both survived the round
			// trip through storage.
			c = (IPTCommunity)communities.Open(id, true);
			c.SetDescription("edited");
			Store(c);
			c = (IPTCommunity)communities.Open(id, false);
			Assert.Equal("edited", c.GetDescription());
			Assert.Equal(template, c.GetCommunityTemplateID());

			// Created inside the parent's own admin folder. The parent is then expected to report
			// exactly one sub-community.
			CreateCommunity(admin, folder, template, name + "Sub");
			Assert.Equal(1, c.QuerySubcommunities().RowCount());

			// A clone under a new name stands beside its source, with a copy of the sub-community.
			int cloneID = communities.Clone(id, name + "Copy");
			IPTCommunity clone = (IPTCommunity)communities.Open(cloneID, false);
			Assert.Equal(name + "Copy", clone.GetName());
			Assert.Equal(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, admin.GetAdminCatalog().OpenAdminFolder(clone.GetAdminFolderID(), false).GetParentFolderID());
			// The source still has exactly one sub-community after cloning, so the copied
			// sub-community went to the clone, not beside the original.
			Assert.Equal(1, c.QuerySubcommunities().RowCount());
			Assert.Equal(1, clone.QuerySubcommunities().RowCount());

			// After the clone is deleted, opening it throws, and the source still opens under its
			// original name, so Delete removed only the clone.
			communities.Delete(cloneID);
			Assert.ThrowsAny<Exception>(() => communities.Open(cloneID, false));
			Assert.Equal(name, ((IPTLocalizable)communities.Open(id, false)).GetName());
		}

		[Fact]
		public void MembersJoinQuitAndGetTheirMandatoryTabs()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Member");
			int template = CreateTemplate(admin, name + "Template");
			// Three communities share one template. "Tab" gets the group as a mandatory member,
			// "Open" is granted to Everyone, and "Closed" gets no grant at all.
			int tabbed = Id(CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, template, name + "Tab"));
			int open = Id(CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, template, name + "Open"));
			int closed = Id(CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, template, name + "Closed"));
			// The user's login name is the unique name with password "pw". The later Connect uses
			// the same pair.
			int user = Users.Create(admin, name, "pw");
			IPTUserGroup group = (IPTUserGroup)admin.GetUserGroups().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)group).SetName(name + "Group");
			Store(group);
			// The user is added after the group is stored, and the group's ID is then used for the
			// grant and the mandatory membership.
			group.AddUsers(user);
			int groupID = Id(group);

			// The group is a mandatory member with a tab; Everyone may join the open community.
			Grant(admin.GetCommunities(), tabbed, 2, groupID, 3);
			((IPTCommunity)admin.GetCommunities().Open(tabbed, false)).AddMandatoryGroupMember(groupID, 3);
			Grant(admin.GetCommunities(), open, 2, 51, 3);
			// Caches are flushed through the Administrator's My Pages before the user's session
			// queries, so those queries see the new grants and mandatory membership.
			admin.GetMyPages().FlushCaches();

			// The mandatory group puts the tabbed community in both the user's mandatory tabs and
			// memberships. Only the community granted to Everyone is offered for joining. The
			// Administrator is not in the group, so no tab appears there.
			IPTMyPages mine = Server.Connect(name, "pw").GetMyPages();
			Assert.True(Has(mine.QueryMandatoryTabs(), tabbed));
			Assert.True(Has(mine.QueryMemberships(), tabbed));
			Assert.True(Has(mine.QueryAvailableCommunities(), open));
			Assert.False(Has(mine.QueryAvailableCommunities(), closed));
			Assert.False(Has(admin.GetMyPages().QueryMandatoryTabs(), tabbed));

			// Joining and quitting show up in QueryMemberships at once, without a cache flush in
			// between.
			mine.JoinCommunity(open, PT_COMMUNITY_MEMBERSHIPTYPE.PT_COMMUNITYMEMBER_FREE);
			Assert.True(Has(mine.QueryMemberships(), open));
			mine.QuitCommunity(open);
			Assert.False(Has(mine.QueryMemberships(), open));
			// Joining needs select access (3) to the community.
			Assert.Equal(PT_RESULTCODES.PT_E_INSUFFICIENTROLEACCESS, Code(() => mine.JoinCommunity(closed, PT_COMMUNITY_MEMBERSHIPTYPE.PT_COMMUNITYMEMBER_FREE)));

			((IPTCommunity)admin.GetCommunities().Open(tabbed, false)).RemoveMandatoryGroupMember(groupID);
			admin.GetMyPages().FlushCaches();
			// Removing the group's mandatory membership and flushing again takes the tab away from
			// the user.
			Assert.False(Has(mine.QueryMandatoryTabs(), tabbed));
		}

		/// <summary>A stored intrinsic portlet in Unclassified Objects.</summary>
		internal static int CreatePortlet(IPTSession admin, string name)
		{
			// The intrinsic provider's class ID is used twice: as the web service's provider and
			// to initialize the gadget.
			string clsid = com.dalrilia.server.impl.portlet.providers.IntrinsicPortletProviderObject.STR_CLSID;
			IPTWebService service = (IPTWebService)admin.GetWebServices().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)service).SetName(name + "Service");
			service.SetProviderCLSID(clsid);
			// The intrinsic provider's configuration: its bag format and the portlet class it shows.
			com.dalrilia.openfoundation.util.IXPPropertyBag config = PortalObjectsFactory.CreatePropertyBag();
			config.Write("PTC_PBAGFORMAT", 6002);
			config.Write("PTC_I_GADGET_CLASSID", "test.portlet");
			service.SetProviderInfo(config);
			// Store(service) inside the SetWebServiceID call persists the service first, so the
			// gadget is linked to a stored ID. The gadget is stored last and its ID returned.
			IPTGadget gadget = (IPTGadget)admin.GetGadgets().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			gadget.Initialize(clsid);
			gadget.SetWebServiceID(Id(Store(service)));
			((IPTLocalizable)gadget).SetName(name);
			return Id(Store(gadget));
		}

		[Fact]
		public void MyPortalPortletsSettingsAndContent()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Portal");
			int portlet = CreatePortlet(admin, name);
			IPTMyPages pages = admin.GetMyPages();
			// AddPage returns the new page's ID. The page is then opened to place portlets, with
			// column 0 used first.
			int pageID = pages.AddPage(name, 1);
			IPTMyPortal page = pages.OpenPage(pageID);
			Assert.Equal(name, page.GetPageName());

			page.AddGadgetEx(portlet, 0);
			Assert.Equal(1, page.QueryGadgets().RowCount());
			// Settings go in as two parallel rows, names then values: here the single pair
			// color=blue. LookupGadgetSettings answers in the same shape, so [1][0] is the first
			// value.
			page.AssignGadgetSettings(portlet, new object[][] { new object[] { "color" }, new object[] { "blue" } });
			Assert.Equal("blue", page.LookupGadgetSettings(portlet, "color")[1][0]);

			// The portlet's content, through the portlet gateway, for the Administrator's default sub-portal.
			IPTMyPortalGadgetContent content = page.QueryGadgetContent(PortalObjectsFactory.CreateState(), null, 0, true);
			int at = content.Find(portlet);
			Assert.True(at >= 0);
			Assert.Equal(name, content.GetGadgetName(at));
			IPTGadget g = content.GetGadget(at);
			Assert.NotNull(g);
			Assert.Equal(portlet, ((IPTServerContext)g).GetObjectID());
			// For this intrinsic portlet, row 1, cell 0 of the content is expected to be
			// "test.portlet", the class string written into the provider bag in CreatePortlet.
			object[][] html = content.GetContent(at);
			Assert.Equal("test.portlet", html[1][0]);
			// The gadget gateway is a global object. Opening the portlet's info from this page
			// gives the name set in CreatePortlet as its localized name.
			IPTGadgetInfo info = ((IPTGadgetGateway)admin.OpenGlobalObject(PT_GLOBALOBJECTS.PT_GLOBAL_GADGETGATEWAY, false)).OpenGadgetInfoFromPage(portlet, page);
			Assert.Equal(name, info.GetLocalizedPortletName());

			// A portlet assigned to a second column is removed from both.
			page.AssignGadgetsEx(new[] { portlet }, 1);
			// A second placement in column 1 makes QueryGadgets count two rows, one per column.
			// After RemoveGadget no rows remain, and removing it again throws.
			Assert.Equal(2, page.QueryGadgets().RowCount());
			page.RemoveGadget(portlet);
			Assert.Equal(0, page.QueryGadgets().RowCount());
			Assert.ThrowsAny<Exception>(() => page.RemoveGadget(portlet));
			// Removes the page so the Administrator's My Pages do not gather test pages. If an
			// earlier assertion fails, the page stays.
			pages.RemovePage(pageID);
		}

		[Fact]
		public void SiteMapLinksAreCreatedEditedMovedAndDeleted()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Map");
			IPTCommunity community = CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, CreateTemplate(admin, name + "Template"), name);
			// The page link below refers to this community page by its ID.
			int pageID = community.AddPage(name + "Page", 1, 0, 0);
			IPTSiteMapFolder root = community.GetSiteMapRoot();
			// Two sibling folders under the site map root, so a link can later be moved from first
			// to second.
			IPTSiteMapFolder first = root.CreateSubfolder(name + "First", "");
			IPTSiteMapFolder second = root.CreateSubfolder(name + "Second", "");

			// Three link kinds go into the first folder, each stored on its own: a URL link with
			// class 517, a community page link carrying object and page IDs, and a user link to
			// object 1.
			IPTSiteMapLink web = first.CreateLink();
			web.SetLinkClassID(517);
			web.SetName("Web");
			web.SetLinkURL("http://127.0.0.1/web");
			web.Store();
			IPTSiteMapLink page = first.CreateLink();
			page.SetLinkClassID(PT_CLASSIDS.PT_COMMUNITY_ID);
			page.SetLinkObjectID(Id(community));
			page.SetLinkPageID(pageID);
			page.Store();
			IPTSiteMapLink user = first.CreateLink();
			user.SetLinkClassID(PT_CLASSIDS.PT_USER_ID);
			user.SetLinkObjectID(1);
			user.Store();
			Assert.Equal(3, first.QueryLinks().RowCount());

			// Reopened by ID through the folder. The edited description is then checked through a
			// fresh OpenLink, not through the object in hand.
			web = first.OpenLink(web.GetObjectID());
			Assert.Equal("http://127.0.0.1/web", web.GetLinkURL());
			web.SetDescription("edited");
			web.Store();
			Assert.Equal("edited", first.OpenLink(web.GetObjectID()).GetDescription());

			// Moved to the other folder (the store sets the link's GID to that folder's).
			web.SetParentFolderID(second.GetObjectID());
			web.Store();
			// The counts go from three and zero to two and one. Opening the link through the
			// second folder reports that folder as its parent.
			Assert.Equal(2, first.QueryLinks().RowCount());
			Assert.Equal(1, second.QueryLinks().RowCount());
			Assert.Equal(second.GetObjectID(), second.OpenLink(web.GetObjectID()).GetParentFolderID());

			// The first folder now holds the page and user links. Deleting the user link by ID
			// leaves one.
			first.DeleteLink(user.GetObjectID());
			Assert.Equal(1, first.QueryLinks().RowCount());
		}

		[Fact]
		public void GuestLoginsServeTheirSubPortalUntilDeleted()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Guest");
			// The sub-portal's ID ties together the guest login and the factory lookup below.
			IPTSubPortal subPortal = (IPTSubPortal)admin.GetSubPortals().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_SUBPORTALOBJECTS);
			((IPTLocalizable)subPortal).SetName(name + "Portal");
			int subPortalID = Id(Store(subPortal));
			// A guest user of its own, in the Default Profiles folder (guests log in without a password).
			IPTUser user = (IPTUser)admin.GetUsers().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_DEFAULTPROFILES);
			((IPTLocalizable)user).SetName(name);
			int userID = Id(Store(user));

			// The login pairs the guest user with the sub-portal. The count then filters by name
			// using three parallel rows (property IDs, operators, values) and must find exactly
			// one login.
			IPTGuestLogin login = (IPTGuestLogin)admin.GetGuestLogins().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_SUBPORTALOBJECTS);
			login.SetName(name + "Login");
			login.SetGuestUserID(userID);
			login.SetSubPortalID(subPortalID);
			int loginID = Id(Store(login));
			Assert.Equal(1, admin.GetGuestLogins().QueryCount(-1, new object[][] { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { name + "Login" } }));

			// The factory reads it through the guest's read-only session.
			IPTGuestLoginInfo info = PortalObjectsFactory.CreateGuestLoginInfo(subPortalID);
			Assert.Equal(loginID, info.GetObjectID());
			Assert.Equal(userID, info.GetGuestUserID());
			Assert.Equal(subPortalID, info.GetSubPortalID());
			// Connecting with the looked-up user name and an empty password gives a session for
			// the same user ID.
			Assert.Equal(userID, Server.Connect(info.GetGuestUserName(), "").GetSessionInfo().GetCurrentUserID());

			admin.GetGuestLogins().Delete(loginID);
			// Once the login is deleted, the factory returns null for the sub-portal instead of
			// throwing.
			Assert.Null(PortalObjectsFactory.CreateGuestLoginInfo(subPortalID));
		}

		private static int InvitesLeft(IPTInvitation invitation, string code)
		{
			// Finds the row whose code column matches and returns its remaining-count column. Both
			// columns are read by raw property ID. An unknown code throws
			// InvalidOperationException carrying the code, which fails the test.
			IPTQueryResult codes = invitation.QueryInvitationCodes();
			for (int i = 0; i < codes.RowCount(); i++)
				if (codes.ItemAsString(i, 131072) == code)
					return codes.ItemAsInt(i, 262144);
			throw new InvalidOperationException(code);
		}

		[Fact]
		public void InvitationsAreAcceptedUntilUsedUpOrExpired()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Invite");
			IPTInvitation invitation = (IPTInvitation)admin.GetInvitations().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)invitation).SetName(name);
			invitation.SetUserFolderID(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			Store(invitation);
			// 86400000 ms is one day, so one code expires a day from now and the other expired a
			// day ago. Both get 1 as their last argument, which shows up below as the starting
			// count.
			long now = new com.dalrilia.openfoundation.util.XPDateTime().GetTimeInMilliSeconds();
			string code = invitation.CreateNewInvitationCode(name + "Code", new com.dalrilia.openfoundation.util.XPDateTime(now + 86400000L), 1);
			string expired = invitation.CreateNewInvitationCode(name + "Old", new com.dalrilia.openfoundation.util.XPDateTime(now - 86400000L), 1);
			IPTUserManager users = (IPTUserManager)admin.GetUsers();

			// Accepting creates a user named after the unique name and returns that user's
			// session. The live code's count drops from 1 to 0.
			IPTSession joined = users.AcceptInvitation(code, name, "pw");
			Assert.Equal(name, joined.GetSessionInfo().GetCurrentUserName());
			Assert.Equal(0, InvitesLeft(invitation, code));

			// A refused accept leaves the code's count as it was.
			Assert.Equal(PT_RESULTCODES.PT_E_INVITATIONEXHAUSTED, Code(() => users.AcceptInvitation(code, name + "Second", "pw")));
			Assert.Equal(0, InvitesLeft(invitation, code));
			// The expired code is refused with its own error code and still shows a count of 1, so
			// expiry is checked without using up the code.
			Assert.Equal(PT_RESULTCODES.PT_E_INVITATIONEXPIRED, Code(() => users.AcceptInvitation(expired, name + "Late", "pw")));
			Assert.Equal(1, InvitesLeft(invitation, expired));
		}

		[Fact]
		public void BulkSubscriptionsAreStoredInPagesAndScheduledAsAJob()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Bulk");
			int community = Id(CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, CreateTemplate(admin, name + "Template"), name));
			// 400 group IDs of six digits take more than one 2000-character page.
			int[] groups = new int[400];
			for (int i = 0; i < groups.Length; i++)
				groups[i] = 100000 + i;
			admin.GetBulkSubscriber().SetBulkSubscription(PT_CLASSIDS.PT_COMMUNITY_ID, community, groups);

			// Reads the stored pages straight from PTSubscriptions through the internal session,
			// ordered by page number. Joining the pages with a comma must rebuild the full list.
			// IDs 100000 to 100399 give 400 × 6 digits + 399 commas = 2799 characters, which needs
			// exactly two rows.
			com.dalrilia.openkernel.db.IOKDBCursor cursor = ((com.dalrilia.server.impl.core.PTSession)admin).GetInternalSession().CreateCursor(
				"SELECT GroupList FROM PTSubscriptions WHERE ClassID=? AND ObjectID=? ORDER BY PageNumber");
			cursor.SetInt(0, PT_CLASSIDS.PT_COMMUNITY_ID);
			cursor.SetInt(1, community);
			com.dalrilia.openkernel.db.IOKDBResultSet rows = cursor.Open(-1);
			Assert.Equal(2, rows.GetNumRows());
			Assert.Equal(string.Join(",", groups), rows.GetRow(0).GetString("GroupList") + "," + rows.GetRow(1).GetString("GroupList"));

			// The job that runs them is a one-off copy of seed job 8, with its operation (external operation 102).
			int jobID = admin.GetBulkSubscriber().ScheduleImmediateJob();
			IPTJob job = (IPTJob)admin.GetObjectManagers(PT_CLASSIDS.PT_JOB_ID).Open(jobID, false);
			Assert.Equal("Asynch operation for Bulk Subscriptions", ((IPTLocalizable)job).GetName());
			// The job must delete itself when done and carry exactly one entry in its job list.
			Assert.True(job.GetDeleteWhenDone());
			Assert.Equal(1, job.QueryJobList().RowCount());
		}

		[Fact]
		public void CommunityPagesPortletsInfoAndPreferences()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Pages");
			IPTCommunity community = CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, CreateTemplate(admin, name + "Template"), name);
			int id = Id(community);
			int portlet = CreatePortlet(admin, name + "Portlet");
			// A community page is opened as IPTMyPortal, the same interface as My Pages, so the
			// portlet is added the same way.
			int pageID = community.AddPage(name + "Page", 1, 0, 0);
			IPTMyPortal page = community.OpenPage(pageID);
			page.AddGadgetEx(portlet, 0);
			Assert.Equal(1, page.QueryGadgets().RowCount());
			// A community without a header takes the user's sub-portal's (the default sub-portal).
			Assert.True(page.QueryGadgetContent(PortalObjectsFactory.CreateState(), null, 0, true).Find(portlet) >= 0);

			// The cached community info lists the new page. After RemovePage, the same cached
			// lookup no longer does.
			IPTCommunityInfo info = ((IPTCommunityManager)admin.GetCommunities()).CachedOpenCommunityInfo(id, false);
			Assert.Equal(name, info.GetName());
			Assert.True(Has(info.QueryPages(), pageID));

			community.AddPreference("color", "blue", 0, PT_PREF_TYPES.PT_PREFTYPE_ALL_USERS);
			// The lookup answers with names and values in two rows, so [1][0] is "blue". Removing
			// the preference afterwards leaves the community as it was.
			Assert.Equal("blue", community.LookupPreference("color", 0, PT_PREF_TYPES.PT_PREFTYPE_ALL_USERS)[1][0]);
			community.RemovePreference("color", 0, PT_PREF_TYPES.PT_PREFTYPE_ALL_USERS);

			community.RemovePage(pageID);
			Assert.False(Has(((IPTCommunityManager)admin.GetCommunities()).CachedOpenCommunityInfo(id, false).QueryPages(), pageID));
		}
	}
}
