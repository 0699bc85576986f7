/*
 * Integration tests that drive the portal server through an Administrator session, covering users,
 * nested and dynamic groups, auth sources, profile sources, profile pages and account settings.
 * The private helpers create and store admin objects in the unclassified-objects folder under
 * per-call unique names, then turn failures and query results into plain numbers that xUnit can
 * assert on. Each test gets its session from Server.Connect, so all of them share one started
 * server and its database. Two tests serve auth and profile data from a local SoapServer over a
 * temporary folder. Tests that change global settings restore them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using com.dalrilia.server;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.marshalers;
using soapservices;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Users, groups, auth sources and profile sources, from the server start.</summary>
	[Collection("PT_HOME")]
	public class UserTests
	{
		/// <summary>
		/// Appends the first 8 of the 32 hex digits of a fresh GUID, so Unique("life") gives "life"
		/// plus 8 hex characters. Names therefore differ on each call and each run against the same
		/// database, and the duplicate-name rules are only tested where a test reuses a name on
		/// purpose.
		/// </summary>
		private static string Unique(string prefix)
		{
			// Substring(0, 8) is always in range, because the "N" format always yields 32
			// characters.
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>
		/// Asserts that the action throws a PTException and returns that exception's error code. If
		/// the action does not throw, Record.Exception returns null and IsAssignableFrom fails the
		/// test.
		/// </summary>
		private static int Code(Action a)
		{
			return Assert.IsAssignableFrom<PTException>(Record.Exception(a)).GetErrorCode();
		}

		/// <summary>
		/// Reads the object-ID column of rows 0 to RowCount()-1 in row order. An empty result gives
		/// an empty array, which is what the Assert.Empty checks depend on.
		/// </summary>
		private static int[] Ids(IPTQueryResult r)
		{
			return Enumerable.Range(0, r.RowCount()).Select(i => r.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID)).ToArray();
		}

		/// <summary>
		/// The group is created and stored but not explicitly unlocked. Callers go on to change it
		/// through the same object, for example with AddUsers, AddChildGroups or a later Store.
		/// </summary>
		private static IPTUserGroup NewGroup(IPTSession admin, string name)
		{
			IPTUserGroup group = (IPTUserGroup)admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			group.SetName(name);
			group.Store();
			return group;
		}

		/// <summary>
		/// The second argument is false, which is the form the tests use for reading. Edits through
		/// the returned object follow an explicit LockObject, as in
		/// DynamicGroupsByMembershipAndProperty.
		/// </summary>
		private static IPTUserGroup OpenGroup(IPTSession admin, int id)
		{
			return (IPTUserGroup)admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID).Open(id, false);
		}

		/// <summary>
		/// Creates, names and stores an auth source with the given provider CLSID and web service
		/// ID, then unlocks it. A webService of 0 is what the tests pass when the provider needs no
		/// web service.
		/// </summary>
		private static IPTAuthSource NewAuthSource(IPTSession admin, string provider, int webService)
		{
			IPTAuthSource source = (IPTAuthSource)admin.GetObjectManagers(PT_CLASSIDS.PT_AUTHSOURCE_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)source).SetName(Unique("source"));
			source.SetProviderCLSID(provider);
			source.SetWebServiceID(webService);
			// The tests read 51 back as the source's Everyone group, and a remote user created
			// through the source joins it.
			source.PutEveryoneGroupID(51);
			((IPTStorable)source).Store();
			((IPTServerContext)source).UnlockObject();
			return source;
		}

		/// <summary>A user of an auth source other than the portal's own, known there as authName.</summary>
		private static string NewSourceUser(IPTSession admin, int source, string authName)
		{
			// The local login name and the name the auth source knows the user by are set
			// separately. Logins use the returned local name, while the provider is checked with
			// authName.
			IPTUser user = (IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			string login = Unique("remote");
			((IPTLocalizable)user).SetName(login);
			user.SetAuthenticationSourceID(source);
			user.SetAuthenticationUser(authName);
			((IPTStorable)user).Store();
			((IPTServerContext)user).UnlockObject();
			// Callers log in with this local login, for example Server.Connect(ann, "secret"), not
			// with authName.
			return login;
		}

		/// <summary>A stored web service whose provider settings name the given URL.</summary>
		private static int NewWebService(IPTSession admin, string setting, string url)
		{
			// The returned object ID is what auth and profile sources take as their web service
			// ID.
			IPTWebService ws = (IPTWebService)admin.GetObjectManagers(PT_CLASSIDS.PT_WEBSERVICE_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)ws).SetName(Unique("service"));
			IXPPropertyBag info = PortalObjectsFactory.CreatePropertyBag();
			// The setting name chosen by the caller decides what the URL is for. The tests pass
			// PTC_HTTPAWS_AUTHURL for authentication and PTC_HTTPPWS_SYNCURL for profile sync.
			info.Write(setting, url);
			// The same provider CLSID is given to the auth and profile sources that use this web
			// service.
			ws.SetProviderCLSID("{8F2AF072-EB29-42F1-9F81-EA871C95B252}");
			ws.SetProviderInfo(info);
			((IPTStorable)ws).Store();
			((IPTServerContext)ws).UnlockObject();
			return ((IPTServerContext)ws).GetObjectID();
		}

		/// <summary>
		/// Arguments come in (file name, content) pairs, each written into a fresh temporary
		/// folder. An odd trailing argument is skipped, because i + 1 &lt; files.Length fails for
		/// it; with three arguments, only the first pair is written. Callers delete the folder
		/// themselves.
		/// </summary>
		private static string DataFolder(params string[] files)
		{
			string dir = Path.Combine(Path.GetTempPath(), Unique("soapdata"));
			Directory.CreateDirectory(dir);
			for (int i = 0; i + 1 < files.Length; i += 2)
				File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
			return dir;
		}

		/// <summary>A new string property mapped to users.</summary>
		private static int NewUserProperty(IPTSession admin)
		{
			// A string-typed property is used so that the tests can set text values such as "blue"
			// and match them with an equality rule.
			IPTProperty property = (IPTProperty)admin.GetObjectManagers(PT_CLASSIDS.PT_PROPERTY_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			property.Initialize(PT_PROPERTY_TYPES.PT_PROPTYPE_STRING);
			((IPTLocalizable)property).SetName(Unique("prop"));
			// Mapping the property to the user class lets users hold values for it and lets
			// profile sources and dynamic rules refer to it.
			property.SetMappings(new[] { PT_CLASSIDS.PT_USER_ID });
			((IPTStorable)property).Store();
			((IPTServerContext)property).UnlockObject();
			return ((IPTServerContext)property).GetObjectID();
		}

		/// <summary>A rule of one statement: operand (a property, or -1 for membership of the group given as value) equals value.</summary>
		private static IPTFilter Rule(int operand, object value)
		{
			// Builds one statement, wraps it as the only item of a clause group and sets that
			// group as the filter's property filter. The returned filter can be previewed, or
			// stored as a group's rule.
			IPTFilter filter = PortalObjectsFactory.CreateSearchFilter();
			IPTPropertyFilterClauses clauses = (IPTPropertyFilterClauses)filter.GetNewFilterItem(2);
			clauses.SetOperator(1);
			IPTPropertyFilterStatement statement = (IPTPropertyFilterStatement)filter.GetNewFilterItem(1);
			statement.SetOperand(operand);
			statement.SetOperator(PT_FILTEROPS.PT_FILTEROP_EQ);
			statement.SetValue(value);
			clauses.AddItem(statement, 0);
			filter.SetPropertyFilter(clauses);
			return filter;
		}

		/// <summary>
		/// Builds a profile source whose property map pairs properties[i] with attributes[i]. For
		/// example, {phone, email} with {"Phone", "Email"} fills phone from the attribute Phone.
		/// </summary>
		private static IPTProfileSource NewProfileSource(IPTSession admin, string provider, int webService, int[] properties, string[] attributes)
		{
			IPTProfileSource source = (IPTProfileSource)admin.GetObjectManagers(PT_CLASSIDS.PT_PROFILESOURCE_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)source).SetName(Unique("profiles"));
			source.SetProviderCLSID(provider);
			source.SetWebServiceID(webService);
			// The map is two parallel rows: the property IDs, boxed to object, and the attribute
			// names.
			source.SetPropertyMap(new object[][] { properties.Cast<object>().ToArray(), attributes });
			((IPTStorable)source).Store();
			((IPTServerContext)source).UnlockObject();
			return source;
		}

		/// <summary>The user's property values (PTPROPERTYDATA), as text.</summary>
		private static string[] Values(IPTSession admin, int user, int property)
		{
			// Reads the user's data for one property through the profile manager global object,
			// opened read-only.
			IPTQueryResult r = ((IPTProfileManager)admin.OpenGlobalObject(58, false)).GetUserProperties(user, false).GetSinglePropertyData(property, 0);
			// A null Data() gives an empty array. Otherwise every cell of every row is flattened
			// and only string cells are kept, so any non-string cell is dropped and the tests can
			// compare against arrays such as { "123-4567" }.
			return r.Data() == null ? new string[0] : r.Data().SelectMany(c => c).OfType<string>().ToArray();
		}

		/// <summary>
		/// Covers a user from creation through edit, lookup, login and deletion, checking at each
		/// step what the server then reports.
		/// </summary>
		[Fact]
		public void UserLifeCycle()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager users = admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID);
			string name = Unique("life");
			int id = Users.Create(admin, name, "first");

			// Opened with true for editing; Store followed by UnlockObject ends the edit.
			IPTUser user = (IPTUser)users.Open(id, true);
			((IPTLocalizable)user).SetDescription("edited");
			user.SetPassword("second");
			((IPTStorable)user).Store();
			((IPTServerContext)user).UnlockObject();
			// Reopening read-only checks the stored description, not the one held in memory on the
			// edited object.
			Assert.Equal("edited", ((IPTObject)users.Open(id, false)).GetDescription());
			// The filter is three parallel rows: property, operator, value. Here it matches name
			// equal to the unique name, so exactly this user is expected.
			IPTQueryResult found = users.Query(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1,
				new object[][] { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { name } });
			Assert.Equal(new[] { id }, Ids(found));

			// The changed password logs in, the old one no longer.
			Assert.Equal(id, Server.Connect(name, "second").GetSessionInfo().GetCurrentUserID());
			// After the password change, the old password fails as an invalid password, not as an
			// unknown user.
			Assert.Equal(PT_RESULTCODES.PT_E_PASSWORDINVALID, Code(() => Server.Connect(name, "first")));
			// A new user shows up in group 51 through its flattened groups.
			Assert.Contains(51, Ids(((IPTUser)users.Open(id, false)).QueryFlattenedGroups()));

			// After deletion, opening fails, login reports an unknown user name, and group 51 no
			// longer lists the ID.
			users.Delete(id);
			Assert.ThrowsAny<Exception>(() => users.Open(id, false));
			Assert.Equal(PT_RESULTCODES.PT_E_USERNAMENOTFOUND, Code(() => Server.Connect(name, "second")));
			Assert.DoesNotContain(id, Ids(OpenGroup(admin, 51).QueryUsers()));
		}

		/// <summary>
		/// Builds top &gt; middle &gt; bottom with one user in bottom, then checks direct and
		/// flattened links, circular links, cloning, removal and deletion.
		/// </summary>
		[Fact]
		public void GroupsInGroups()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager groups = admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID);
			IPTUserGroup top = NewGroup(admin, Unique("top")), middle = NewGroup(admin, Unique("middle")), bottom = NewGroup(admin, Unique("bottom"));
			int t = top.GetObjectID(), m = middle.GetObjectID(), b = bottom.GetObjectID();
			string name = Unique("member");
			int u = Users.Create(admin, name, "pw");
			bottom.AddUsers(u);
			middle.AddChildGroups(b);
			top.AddChildGroups(m);
			// Adding a link twice changes nothing.
			top.AddChildGroups(m);

			Assert.Equal(new[] { m }, Ids(top.QueryDirectChildGroups()));
			Assert.Equal(1, top.QueryDirectChildGroupsCount());
			Assert.Equal(new[] { m }, Ids(bottom.QueryDirectParentGroups()));
			// Flattened parents come back in no order the test depends on, so both sides are
			// sorted. Bottom's parents are middle directly and top through middle.
			Assert.Equal(new[] { m, t }.OrderBy(x => x), Ids(bottom.QueryFlattenedParentGroups()).OrderBy(x => x));
			Assert.Contains(t, Ids(((IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(u, false)).QueryFlattenedGroups()));
			// A new session's group IDs include top as well, so membership is resolved through the
			// whole chain at login.
			Assert.True(((object[])Server.Connect(name, "pw").GetSessionInfo().GetCurrentUserGroupIDs()).Contains(t));

			// A link that closes a circle is refused.
			Assert.Equal(PT_RESULTCODES.PT_E_CIRCULAR_GROUP_STRUCTURE, Code(() => bottom.AddChildGroups(t)));
			// Making a group its own child is also refused; the test checks only that some
			// exception is thrown.
			Assert.ThrowsAny<Exception>(() => bottom.AddChildGroups(b));

			// A clone takes the members and child groups.
			int copy = groups.Clone(m, Unique("copy"));
			// The clone of middle has bottom as its child, so bottom gains the clone as a parent
			// until the clone is deleted.
			Assert.Equal(new[] { b }, Ids(OpenGroup(admin, copy).QueryDirectChildGroups()));
			Assert.Contains(copy, Ids(bottom.QueryFlattenedParentGroups()));
			groups.Delete(copy);
			// Deleting the clone brings bottom's flattened parents back to exactly {m, t}.
			Assert.Equal(new[] { m, t }.OrderBy(x => x), Ids(bottom.QueryFlattenedParentGroups()).OrderBy(x => x));

			// With the top–middle link removed, top drops out of bottom's flattened parents. The
			// link is added back so that deleting middle can later be shown to cut top off as
			// well.
			top.RemoveChildGroups(m);
			Assert.Empty(Ids(top.QueryDirectChildGroups()));
			Assert.Equal(new[] { m }, Ids(bottom.QueryFlattenedParentGroups()));
			top.AddChildGroups(m);

			// A member taken out of the bottom group leaves the groups above it too.
			bottom.RemoveUsers(u);
			// With the user taken out of bottom, the flattened groups no longer reach top, since
			// that link ran only through bottom.
			Assert.Empty(Ids(bottom.QueryUsers()));
			Assert.DoesNotContain(t, Ids(((IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(u, false)).QueryFlattenedGroups()));
			bottom.SetDescription("edited");
			bottom.Store();
			// The group is reopened to show that the Store on the same object that took part in
			// the link changes kept the new description.
			Assert.Equal("edited", OpenGroup(admin, b).GetDescription());

			// Deleting the middle group takes it out of the hierarchy.
			groups.Delete(m);
			// Deleting middle removes both of its links, leaving bottom with no parents and top
			// with no children. The remaining objects are then deleted.
			Assert.Empty(Ids(bottom.QueryFlattenedParentGroups()));
			Assert.Empty(Ids(top.QueryDirectChildGroups()));
			groups.Delete(t);
			groups.Delete(b);
			admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Delete(u);
		}

		/// <summary>
		/// Checks how each kind of object treats a name or mapping that another one already holds.
		/// </summary>
		[Fact]
		public void DuplicateNamesAreRenamedOrRefused()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("twin");
			int first = Users.Create(admin, name, "one");
			// With automatic unique naming in effect, the second user of the same name is stored
			// under name + " (2)", and both accounts log in under their own names.
			int second = Users.Create(admin, name, "two");
			Assert.NotEqual(first, second);
			IPTUser renamed = (IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(second, false);
			Assert.Equal(name + " (2)", renamed.GetLoginName());
			Assert.Equal(second, Server.Connect(name + " (2)", "two").GetSessionInfo().GetCurrentUserID());
			Assert.Equal(first, Server.Connect(name, "one").GetSessionInfo().GetCurrentUserID());

			// Without automatic renaming the database refuses the duplicate.
			IPTServerContext twin = (IPTServerContext)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			// The setting is turned off on this one object before it is named and stored, so the
			// name clash surfaces as PT_E_NAMENOTUNIQUE.
			twin.SetServerContextSettings(PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING, 0);
			((IPTLocalizable)twin).SetName(name);
			Assert.Equal(PT_RESULTCODES.PT_E_NAMENOTUNIQUE, Code(() => ((IPTStorable)twin).Store()));

			// So does a second group of the same name in the same folder, and a mapping the ACL sync map holds already.
			string groupName = Unique("samegroup");
			NewGroup(admin, groupName);
			IPTUserGroup sameGroup = (IPTUserGroup)admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			// Same check for groups: with automatic naming off, a second group of this name in the
			// same folder is refused on Store.
			sameGroup.SetServerContextSettings(PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING, 0);
			sameGroup.SetName(groupName);
			Assert.Equal(PT_RESULTCODES.PT_E_NAMENOTUNIQUE, Code(() => sameGroup.Store()));
			IPTACLSyncMap map = (IPTACLSyncMap)admin.OpenGlobalObject(3, false);
			// A unique domain keeps the mapping new on each run. The mapping is added, refused the
			// second time, then removed, so the shared map is left as it was found.
			string domain = Unique("DOMAIN");
			map.AddMapping(PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP, domain + "\\staff", "Everyone");
			Assert.ThrowsAny<Exception>(() => map.AddMapping(PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP, domain + "\\staff", "Everyone"));
			map.RemoveMapping(PT_ACLSYNC_MAPPINGTYPES.PT_ACLSYNCMAPPING_GROUP, domain + "\\staff", "Everyone");

			// And an activity right whose name or URI another right holds (the seeded right 12, Create Groups).
			IPTListManager activities = (IPTListManager)admin.OpenGlobalObject(55, false);
			// Each row array holds its numbers first and its text after them. The first call
			// repeats the seeded right's name with a new URI, and the second uses a new name with
			// the seeded URI; both must fail.
			Assert.ThrowsAny<Exception>(() => activities.AddItem(new object[][] { new object[] { 16, 32, 65536 }, new object[] { "Create Groups", "again", "urn:test:" + Unique("right") } }));
			Assert.ThrowsAny<Exception>(() => activities.AddItem(new object[][] { new object[] { 16, 32, 65536 }, new object[] { Unique("Right "), "again", "uri://uri.dalrilia.com/activity/create/groups" } }));
		}

		/// <summary>
		/// Configures a TEST-provider auth source, checks what a clone keeps, and creates a remote
		/// user through the source.
		/// </summary>
		[Fact]
		public void AuthSourcesAreConfiguredClonedAndCreateRemoteUsers()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager sources = admin.GetObjectManagers(PT_CLASSIDS.PT_AUTHSOURCE_ID);
			IPTAuthSource source = NewAuthSource(admin, "TEST", 0);
			int id = ((IPTServerContext)source).GetObjectID();
			// Reopened for editing, because the source was unlocked when NewAuthSource stored it.
			source = (IPTAuthSource)sources.Open(id, true);
			source.SetNewUserFolderID(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			// A unique prefix per run keeps the remote login prefix + "\ann" from clashing with
			// one left by an earlier run.
			string prefix = Unique("P");
			((com.dalrilia.server.impl.users.PTAuthSource)source).SetPrefixString(prefix);
			((IPTStorable)source).Store();
			((IPTServerContext)source).UnlockObject();
			// Reopened read-only to check the stored values. NewAuthSource set 51 as the Everyone
			// group.
			source = (IPTAuthSource)sources.Open(id, false);
			Assert.Equal("TEST", source.GetProviderCLSID());
			Assert.Equal(51, source.GetEveryoneGroupID());
			Assert.Equal(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, source.GetNewUserFolderID());

			// A clone has neither the Everyone group nor the prefix of the original.
			IPTAuthSource clone = (IPTAuthSource)sources.Open(sources.Clone(id, Unique("clone")), false);
			// The clone keeps the provider, but its Everyone group reads -1 and its prefix reads
			// as an empty string.
			Assert.Equal(-1, clone.GetEveryoneGroupID());
			Assert.Equal("", clone.GetPrefixString());
			Assert.Equal("TEST", clone.GetProviderCLSID());

			// A remote user joins the Everyone group (51) and the groups its unique names resolve to.
			IPTUserGroup group = (IPTUserGroup)admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			group.SetName(Unique("remotegroup"));
			// Tying the group to this source and giving it a unique auth name lets
			// CreateRemoteUser resolve groupUnique to it.
			group.SetAuthenticationSourceID(id);
			string groupUnique = "cn=" + Unique("g");
			group.SetUniqueAuthName(groupUnique);
			group.Store();
			// Two unique group names are passed: one matches the group above, and "cn=nosuchgroup"
			// matches none. The assertion below shows that the unmatched name adds no group and
			// causes no failure.
			int user = source.CreateRemoteUser(-1, "uid=ann", "ann", "ann", "Ann Remote", new object[] { groupUnique, "cn=nosuchgroup" });
			IPTUser remote = (IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(user, false);
			// The login is the source's prefix, a backslash and the given name; the unique auth
			// name is stored as given.
			Assert.Equal(prefix + "\\ann", remote.GetLoginName());
			Assert.Equal("uid=ann", remote.GetUniqueAuthName());
			Assert.Equal(new[] { 51, group.GetObjectID() }.OrderBy(x => x), Ids(remote.QueryDirectGroups()).OrderBy(x => x));
		}

		/// <summary>
		/// Logs in through a web-service auth source backed by a local SOAP server, through a
		/// single sign-on source with one-use tokens, and through a source whose provider was
		/// changed.
		/// </summary>
		[Fact]
		public void LoginThroughAuthSources()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			// Tab-separated lines: a user name, a password and, for bob, a third field "locked".
			// These match the outcomes asserted below.
			string data = DataFolder("users.txt", "ann\tsecret\nbob\tpw\tlocked\n");
			// Port 0 is passed and soap.Url is used afterwards, so the tests never assume a fixed
			// port.
			using (SoapServer soap = new SoapServer(data).Start("127.0.0.1", 0))
			{
				// The authentication web service checks the user's name there (ann) and password.
				int ws = NewWebService(admin, "PTC_HTTPAWS_AUTHURL", soap.Url + "aws");
				int aws = ((IPTServerContext)NewAuthSource(admin, "{8F2AF072-EB29-42F1-9F81-EA871C95B252}", ws)).GetObjectID();
				// Each local login gets its own unique name, while the directory is asked about
				// "ann" or "bob".
				string ann = NewSourceUser(admin, aws, "ann"), bob = NewSourceUser(admin, aws, "bob");
				Assert.Equal(ann, Server.Connect(ann, "secret").GetSessionInfo().GetCurrentUserLoginName());
				Assert.Equal(PT_RESULTCODES.PT_E_PASSWORDINVALID, Code(() => Server.Connect(ann, "wrong")));
				// An account the directory holds locked is refused with the provider's code for it.
				Assert.Equal(-2147199472, Code(() => Server.Connect(bob, "pw")));
			}
			// Deleted after the using block, once the SOAP server built on the folder has been
			// disposed.
			Directory.Delete(data, true);

			// Single sign-on: a token from the server's generator logs the user in once.
			// (Started at a full second, so the change below falls in the second the source was made in.)
			System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond);
			int sso = ((IPTServerContext)NewAuthSource(admin, "{0BBF2983-0825-4C6F-8D85-71681A7D2B1D}", 0)).GetObjectID();
			string carol = NewSourceUser(admin, sso, "carol");
			// The token comes from the server's own generator and is passed as the third argument
			// of Connect in place of a password.
			string token = PortalObjectsFactory.CreateSSOAuthTokenGenerator().GetSecureToken();
			IPTSession session = PortalObjectsFactory.CreateSession();
			session.Connect(carol, "", token);
			Assert.Equal(carol, session.GetSessionInfo().GetCurrentUserLoginName());
			// The same token is refused a second time, and so is a login with an empty password
			// and no token.
			Assert.ThrowsAny<Exception>(() => PortalObjectsFactory.CreateSession().Connect(carol, "", token));
			Assert.ThrowsAny<Exception>(() => Server.Connect(carol, ""));

			// A changed provider takes over at the next login: the TEST provider refuses everyone.
			IPTAuthSource changed = (IPTAuthSource)admin.GetObjectManagers(PT_CLASSIDS.PT_AUTHSOURCE_ID).Open(sso, true);
			changed.SetProviderCLSID("TEST");
			((IPTStorable)changed).Store();
			((IPTServerContext)changed).UnlockObject();
			// A fresh token is used so that the refusal comes from the TEST provider rather than
			// from token reuse.
			string fresh = PortalObjectsFactory.CreateSSOAuthTokenGenerator().GetSecureToken();
			Assert.Equal(PT_RESULTCODES.PT_E_PASSWORDINVALID, Code(() => PortalObjectsFactory.CreateSession().Connect(carol, "", fresh)));
		}

		/// <summary>
		/// Points an auth source at a loopback port with no listener and checks the error a login
		/// then reports.
		/// </summary>
		[Fact]
		public void LoginThroughAnUnreachableAuthServiceIsANetworkError()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			// Port 0 makes the OS choose a free port; stopping the listener releases it, so
			// connections to it are refused.
			System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			int ws = NewWebService(admin, "PTC_HTTPAWS_AUTHURL", "http://127.0.0.1:" + port + "/aws");
			string ann = NewSourceUser(admin, ((IPTServerContext)NewAuthSource(admin, "{8F2AF072-EB29-42F1-9F81-EA871C95B252}", ws)).GetObjectID(), "ann");
			// The failure is a PTException carrying the SOAP connection error code and a message
			// about the failed SOAP call.
			PTException e = Assert.IsAssignableFrom<PTException>(Record.Exception(() => Server.Connect(ann, "secret")));
			Assert.Equal(com.dalrilia.server.xui.PT_SOAP_CONNECTION_RESULTCODES.PT_E_SOAP_CONNECTION_FAIL, e.GetErrorCode());
			Assert.Contains("SOAP call failed due to an error", e.Message);
		}

		/// <summary>
		/// Builds one dynamic group from a membership rule and one from a property rule, checks a
		/// circular rule, and shows that members follow changed data only at UpdateDynamicMembers.
		/// </summary>
		[Fact]
		public void DynamicGroupsByMembershipAndProperty()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTProfileManager profiles = (IPTProfileManager)admin.OpenGlobalObject(58, false);
			IPTUserGroup source = NewGroup(admin, Unique("static"));
			// Three users: inGroup is a static member of source, blue and other differ only in the
			// colour property, which the property rule tests on.
			int inGroup = Users.Create(admin, Unique("dyn"), "pw"), blue = Users.Create(admin, Unique("dyn"), "pw"), other = Users.Create(admin, Unique("dyn"), "pw");
			source.AddUsers(inGroup);
			int colour = NewUserProperty(admin);
			profiles.GetUserProperties(blue, true).SetPropertyData(new object[][] { new object[] { colour }, new object[] { "blue" } });
			profiles.GetUserProperties(other, true).SetPropertyData(new object[][] { new object[] { colour }, new object[] { "red" } });

			// Membership rule: the members of the static group.
			IPTUserGroup byGroup = NewGroup(admin, Unique("bygroup"));
			IPTFilter rule = Rule(-1, source.GetObjectID());
			// The preview returns the users the rule matches without storing anything on the
			// group.
			Assert.Equal(new[] { inGroup }, Ids(byGroup.PreviewDynamicMembershipRule(rule)));
			byGroup.SetDynamicMembershipRule(rule);
			byGroup.Store();
			byGroup.UnlockObject();
			byGroup.UpdateDynamicMembers();
			// With arguments (true, false) the rule's member is listed, and with (false, true)
			// nobody is, so the user counts as a dynamic member rather than a direct one.
			Assert.Equal(new[] { inGroup }, Ids(byGroup.QueryUsers(true, false)));
			Assert.Empty(Ids(byGroup.QueryUsers(false, true)));
			// A rule on a group this one is in would make a circle.
			IPTUserGroup parent = NewGroup(admin, Unique("parent"));
			parent.AddChildGroups(byGroup.GetObjectID());
			// Opened read-only and then locked explicitly before editing, because byGroup was
			// already unlocked.
			IPTUserGroup circular = OpenGroup(admin, byGroup.GetObjectID());
			((IPTServerContext)circular).LockObject();
			circular.SetDynamicMembershipRule(Rule(-1, parent.GetObjectID()));
			// Refused because byGroup is a child of parent, and a rule taking parent's members
			// into byGroup would close a loop; the lock is then released.
			Assert.Equal(PT_RESULTCODES.PT_E_CIRCULAR_GROUP_STRUCTURE, Code(() => circular.Store()));
			((IPTServerContext)circular).UnlockObject();

			// Property rule: the users whose property holds the value.
			IPTUserGroup byProperty = NewGroup(admin, Unique("byprop"));
			Assert.Equal(new[] { blue }, Ids(byProperty.PreviewDynamicMembershipRule(Rule(colour, "blue"))));
			byProperty.SetDynamicMembershipRule(Rule(colour, "blue"));
			byProperty.Store();
			byProperty.UnlockObject();
			byProperty.UpdateDynamicMembers();
			Assert.Equal(new[] { blue }, Ids(byProperty.QueryUsers(true, false)));
			// A changed value moves the user out at the next update.
			profiles.GetUserProperties(blue, true).SetPropertyData(new object[][] { new object[] { colour }, new object[] { "green" } });
			// The stored rule is evaluated only at update time, so blue leaves the group here and
			// not when the property changes.
			byProperty.UpdateDynamicMembers();
			Assert.Empty(Ids(byProperty.QueryUsers(true, false)));
		}

		/// <summary>
		/// Fills user properties from the TEST provider and from a profile web service, then reads
		/// them back through the user info map.
		/// </summary>
		[Fact]
		public void ProfileSourcesFillUserProperties()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			int phone = NewUserProperty(admin), email = NewUserProperty(admin);
			int[] props = { phone, email };
			string[] attributes = { "Phone", "Email" };

			// The TEST provider answers the same values for every user.
			int user = Users.Create(admin, Unique("prof"), "pw");
			// The property map pairs phone with Phone and email with Email.
			NewProfileSource(admin, "TEST", 0, props, attributes).UpdateUserProfile(user);
			Assert.Contains("555-1212", Values(admin, user, phone));
			Assert.Contains("test.user@example", Values(admin, user, email));

			// The profile web service answers from its file, for the users it knows.
			string name = Unique("prof");
			int known = Users.Create(admin, name, "pw"), unknown = Users.Create(admin, Unique("prof"), "pw");
			// users.txt makes the service know only name. userproperties.txt also carries a Title,
			// which the map ignores because it has no entry for it.
			string data = DataFolder("users.txt", name + "\tpw\n", "userproperties.txt",
				name + "\tPhone\t123-4567\n" + name + "\tEmail\tdee@example.org\n" + name + "\tTitle\tBoss\n");
			using (SoapServer soap = new SoapServer(data).Start("127.0.0.1", 0))
			{
				int ws = NewWebService(admin, "PTC_HTTPPWS_SYNCURL", soap.Url + "pws");
				IPTProfileSource remote = NewProfileSource(admin, "{8F2AF072-EB29-42F1-9F81-EA871C95B252}", ws, props, attributes);
				remote.UpdateUserProfile(known);
				Assert.Equal(new[] { "123-4567" }, Values(admin, known, phone));
				Assert.Equal(new[] { "dee@example.org" }, Values(admin, known, email));
				// The file is rewritten with only a new phone, so the next update changes phone,
				// while email keeps its earlier value, as checked further down.
				File.WriteAllText(Path.Combine(data, "userproperties.txt"), name + "\tPhone\t765-4321\n");
				remote.UpdateUserProfile(known);
				Assert.Equal(new[] { "765-4321" }, Values(admin, known, phone));
				// A user the service's files do not list makes the update fail.
				Assert.ThrowsAny<Exception>(() => remote.UpdateUserProfile(unknown));
			}
			Directory.Delete(data, true);

			// The user info map names which properties the user info shows.
			IPTProfileManager profiles = (IPTProfileManager)admin.OpenGlobalObject(58, false);
			// The map is global to the server, so the current map is saved and restored in finally
			// to keep other tests unaffected.
			object[][] before = profiles.GetUserInfoMap();
			try
			{
				// Two parallel rows: property IDs and the user-info fields they feed, so phone
				// fills GetPhone and email fills GetEmail.
				profiles.SetUserInfoMap(new object[][] { new object[] { phone, email }, new object[] { "Phone", "Email" } });
				IPTUserInfo info = profiles.GetUserInfo(known);
				Assert.Equal("765-4321", info.GetPhone());
				// A property the service no longer answers keeps its value.
				Assert.Equal("dee@example.org", info.GetEmail());
			}
			finally
			{
				profiles.SetUserInfoMap(before);
			}
		}

		/// <summary>
		/// Stores a profile section and page, checks them on reopen, then shows that importing an
		/// exported package resets the page's later changes.
		/// </summary>
		[Fact]
		public void ProfilePagesAndSections()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			int phone = NewUserProperty(admin), email = NewUserProperty(admin);
			IPTObjectManager sections = admin.GetObjectManagers(PT_CLASSIDS.PT_PROFILESECTION_ID);
			IPTProfileSection section = (IPTProfileSection)sections.Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)section).SetName(Unique("section"));
			section.SetChildProperties(new object[] { phone, email });
			((IPTStorable)section).Store();
			((IPTServerContext)section).UnlockObject();
			int sectionID = ((IPTServerContext)section).GetObjectID();

			IPTObjectManager pages = admin.GetObjectManagers(PT_CLASSIDS.PT_PROFILEPAGE_ID);
			IPTProfilePage page = (IPTProfilePage)pages.Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)page).SetName(Unique("page"));
			page.SetChildSections(new object[] { sectionID });
			page.SetIsPrivate(true);
			page.SetPosition(3);
			((IPTStorable)page).Store();
			((IPTServerContext)page).UnlockObject();

			IPTProfilePage opened = (IPTProfilePage)pages.Open(((IPTServerContext)page).GetObjectID(), false);
			// Each section ID is converted with Convert.ToInt32 so that the comparison is by
			// integer value, whatever boxed type the page returns.
			Assert.Equal(new object[] { sectionID }, opened.GetChildSections().Select(o => (object)Convert.ToInt32(o)).ToArray());
			Assert.True(opened.GetIsPrivate());
			Assert.Equal(3, opened.GetPosition());
			IPTProfileSection reopened = (IPTProfileSection)sections.Open(sectionID, false);
			Assert.Equal(new[] { phone, email }, Ids(reopened.GetProperties()));

			// Exported, then moved on its own: the stored page keeps the new position.
			int pageID = ((IPTServerContext)page).GetObjectID();
			// The export is written to a uniquely named XML file in the temp folder and deleted
			// after the import.
			string package = Path.Combine(Path.GetTempPath(), Unique("package") + ".xml");
			IPTMigrationManager export = (IPTMigrationManager)admin.OpenGlobalObject(56, false);
			export.InitializeForExport(package);
			export.StoreObjectInExportPackage(export.ExportObject(PT_CLASSIDS.PT_PROFILEPAGE_ID, pageID, PortalObjectsFactory.CreatePropertyBag()));
			export.EndExport();
			// Position 3 and private are exported first, then changed to 5 and public, so the
			// import has something to undo.
			IPTProfilePage moved = (IPTProfilePage)pages.Open(pageID, true);
			moved.SetPosition(5);
			((IPTStorable)moved).Store();
			((IPTServerContext)moved).UnlockObject();
			Assert.Equal(5, ((IPTProfilePage)pages.Open(pageID, false)).GetPosition());
			IPTProfilePage shown = (IPTProfilePage)pages.Open(pageID, true);
			shown.SetIsPrivate(false);
			((IPTStorable)shown).Store();
			((IPTServerContext)shown).UnlockObject();

			// Imported again, the page takes back the position and flag of the package.
			IPTMigrationManager import = (IPTMigrationManager)admin.OpenGlobalObject(56, false);
			import.InitializeForImport(package);
			XPArrayList list = new XPArrayList();
			// Index 0 takes the first profile-page object from the package, the only one exported.
			list.Add(import.RetrieveObjectFromImportPackage(0, PT_CLASSIDS.PT_PROFILEPAGE_ID));
			import.PerformImport(new[] { list }, false, true, false, false);
			import.EndImport();
			// The package file is deleted once EndImport has been called.
			File.Delete(package);
			opened = (IPTProfilePage)pages.Open(pageID, false);
			Assert.Equal(3, opened.GetPosition());
			Assert.True(opened.GetIsPrivate());
		}

		/// <summary>
		/// Covers account locking, per-user admin-folder shortcuts and numeric login, restoring the
		/// numeric-auth setting afterwards.
		/// </summary>
		[Fact]
		public void LockedAccountsShortcutsAndNumericLogins()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager users = admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID);
			string name = Unique("locked");
			int id = Users.Create(admin, name, "pw");

			// An administrator locks the account and unlocks it again.
			Users.Lock(admin, id);
			Assert.Equal(PT_RESULTCODES.PT_E_ACCOUNTLOCKED, Code(() => Server.Connect(name, "pw")));
			// The query is filtered by lock reason text; this reason matches the lock done by
			// Users.Lock, so the ID must appear.
			IPTQueryResult locked = ((IPTUserManager)users).GetLockedAccounts("An administrator manually locked this account.", 0, -1);
			Assert.Contains(id, Ids(locked));
			((IPTUser)users.Open(id, false)).SetLockedStatus(false);
			IPTSession session = Server.Connect(name, "pw");
			// After SetLockedStatus(false) the normal login works again, and an empty reason
			// filter no longer lists the ID.
			Assert.DoesNotContain(id, Ids(((IPTUserManager)users).GetLockedAccounts("", 0, -1)));

			// Each user keeps admin-folder shortcuts of their own.
			IPTUserManager own = (IPTUserManager)session.GetObjectManagers(PT_CLASSIDS.PT_USER_ID);
			own.AddAdminFolderShortcut(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			Assert.Equal(new[] { PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS }, Ids(own.QueryAdminFolderShortcuts()));
			// Shortcuts belong to the user whose session made them: the Administrator's manager
			// does not list the one added here.
			Assert.DoesNotContain(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, Ids(((IPTUserManager)users).QueryAdminFolderShortcuts()));
			own.RemoveAdminFolderShortcut(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			Assert.Empty(Ids(own.QueryAdminFolderShortcuts()));

			// Numeric logins, where the server config allows them (setting 43).
			string number = new Random().Next(100000000, 999999999).ToString();
			IPTUser user = (IPTUser)users.Open(id, true);
			user.SetNumericUserName(number);
			user.SetNumericPassword("2468");
			((IPTStorable)user).Store();
			((IPTServerContext)user).UnlockObject();
			IPTUser other = (IPTUser)users.Open(Users.Create(admin, Unique("numeric"), "pw"), true);
			// A second user taking the same numeric name is refused at SetNumericUserName itself,
			// before any Store; the lock is released afterwards.
			Assert.Equal(PT_RESULTCODES.PT_E_NUM_AUTH_NONUNIQUE_USERNAME, Code(() => other.SetNumericUserName(number)));
			((IPTServerContext)other).UnlockObject();

			IPTServerConfigSettings settings = (IPTServerConfigSettings)admin.OpenGlobalObject(53, false);
			// The current value is saved so that the finally block can put it back. The test
			// expects numeric login to fail while this value is in effect.
			int before = settings.GetSettingAsInt(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_NUMERIC_AUTH);
			Assert.ThrowsAny<Exception>(() => PortalObjectsFactory.CreateSession().NumericConnect(number, "2468", null));
			// Setting 1 allows numeric login; the correct numeric password then logs in as the
			// first user, and a wrong one fails.
			settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_NUMERIC_AUTH, 1);
			try
			{
				IPTSession numeric = PortalObjectsFactory.CreateSession();
				numeric.NumericConnect(number, "2468", null);
				Assert.Equal(id, numeric.GetSessionInfo().GetCurrentUserID());
				Assert.ThrowsAny<Exception>(() => PortalObjectsFactory.CreateSession().NumericConnect(number, "1357", null));
			}
			finally
			{
				settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_NUMERIC_AUTH, before);
			}
		}
	}
}
