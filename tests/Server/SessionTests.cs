/*
 * Drives the portal server that Server.Context starts once for the process. Each test opens
 * sessions through PortalObjectsFactory and checks the user IDs, error codes and settings it reads
 * back. The asserts pin the administrator to user ID 1 and Guest to ID 2. Tests that change server
 * settings reset them in finally blocks, because every test in the run shares the same server.
 */
using System;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Start-up and the factory's Create* calls and the session logins.</summary>
	[Collection("PT_HOME")]
	public class SessionTests
	{
		/// <summary>
		/// Runs the action and returns the error code of the PTException it throws. The assert
		/// fails if nothing is thrown or the exception has another type, so each use checks both
		/// that the call fails and how it fails.
		/// </summary>
		private static int Code(Action a)
		{
			return Assert.IsAssignableFrom<PTException>(Record.Exception(a)).GetErrorCode();
		}

		[Fact]
		public void InitStartsTheServerAndTheFactoryCreatesItsObjects()
		{
			// Init ran once (Server.Context); a second Init or InitLight is a no-op.
			PortalObjectsFactory.InitLight(Server.Context);
			PortalObjectsFactory.Init(Server.Context);
			// Init logged the guest's read-only session in.
			Assert.Equal(2, PortalObjectsFactory.GetGuestReadOnlySession().GetSessionInfo().GetCurrentUserID());
			Assert.NotNull(PortalObjectsFactory.GetExpressionEngineInstance());
			// The server's HTTP client checks server certificates, as its settings don't turn that off.
			Assert.True(((PTOpenHttpService)InternalSession.GetHttpService()).GetHttpConfig().SSLValidateCertificate());
			// No sub-portal has a guest login of its own.
			Assert.Null(PortalObjectsFactory.CreateGuestLoginInfo(0));
			// Every Create* call in this list must return an object; the server is already started
			// by the Server.Context read above.
			foreach (object o in new object[] { PortalObjectsFactory.CreateSession(), PortalObjectsFactory.CreatePropertyBag(),
				PortalObjectsFactory.CreateAccessList(), PortalObjectsFactory.CreateBestBetTarget(), PortalObjectsFactory.CreateCardRefreshInfo(),
				PortalObjectsFactory.CreateFederatedSearchAgent(), PortalObjectsFactory.CreateMigrationElement(), PortalObjectsFactory.CreateSSOInfo(),
				PortalObjectsFactory.CreateState(), PortalObjectsFactory.CreateUserInfo(), PortalObjectsFactory.CreateSearchFilter(),
				PortalObjectsFactory.CreateTempfile(), PortalObjectsFactory.CreateUpgradeManager(), PortalObjectsFactory.CreateSSOAuthTokenGenerator() })
				Assert.NotNull(o);
		}

		[Fact]
		public void ConnectByNameAndIdAsAdministratorAndGuest()
		{
			Assert.Equal(1, Server.Connect("administrator", Server.AdminPassword).GetSessionInfo().GetCurrentUserID());
			IPTSession guest = Server.Connect("Guest", "");
			Assert.Equal(2, guest.GetSessionInfo().GetCurrentUserID());
			Assert.True(guest.GetSessionInfo().CheckCurrentUserIsGuest());

			// Connect also accepts a numeric user ID in place of a login name. Here ID 1 with the
			// admin password must not give a guest session, and ID 2 with an empty password logs
			// in as Guest.
			IPTSession byId = PortalObjectsFactory.CreateSession();
			byId.Connect(1, Server.AdminPassword, null);
			Assert.False(byId.GetSessionInfo().CheckCurrentUserIsGuest());
			byId = PortalObjectsFactory.CreateSession();
			byId.Connect(2, "", null);
			Assert.Equal(2, byId.GetSessionInfo().GetCurrentUserID());
		}

		[Fact]
		public void BadLoginsAreRefusedCountedAndLockTheAccount()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			// A random eight-character suffix gives each run its own login name, so Create does
			// not meet a user stored by an earlier run against the same database.
			string name = "locktest" + Guid.NewGuid().ToString("N").Substring(0, 8);
			int id = Users.Create(admin, name, "right");
			Assert.Equal(id, Server.Connect(name, "right").GetSessionInfo().GetCurrentUserID());
			// A login name that doesn't exist is reported as such, not as a wrong password.
			Assert.Equal(PT_RESULTCODES.PT_E_USERNAMENOTFOUND, Code(() => Server.Connect(name + "x", "right")));

			// More bad logons than the server config allows (setting 12) lock the account, even for the right password.
			IPTServerConfigSettings settings = (IPTServerConfigSettings)admin.OpenGlobalObject(53, false);
			int before = settings.GetSettingAsInt(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_USERACCOUNT_BADLOGONATTEMPTS);
			settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_USERACCOUNT_BADLOGONATTEMPTS, 2);
			try
			{
				// With the limit at 2, each of three wrong passwords in a row fails as an invalid
				// password. The lock shows only on the next attempt, which fails even with the
				// right password.
				for (int i = 0; i < 3; i++)
					Assert.Equal(PT_RESULTCODES.PT_E_PASSWORDINVALID, Code(() => Server.Connect(name, "wrong")));
				Assert.Equal(PT_RESULTCODES.PT_E_ACCOUNTLOCKED, Code(() => Server.Connect(name, "right")));
				Assert.True(((IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(id, false)).GetLockedStatus());
			}
			finally
			{
				// Puts back the limit read before the change, so later tests on the shared server
				// don't inherit the lowered value.
				settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_USERACCOUNT_BADLOGONATTEMPTS, before);
			}
		}

		[Fact]
		public void TokensImpersonationAndClones()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string token = admin.GetToken(5);
			IPTSession again = PortalObjectsFactory.CreateSession();
			again.Reconnect(token);
			Assert.Equal(1, again.GetSessionInfo().GetCurrentUserID());
			// A token with one extra character appended must not reconnect.
			Assert.ThrowsAny<Exception>(() => PortalObjectsFactory.CreateSession().Reconnect(token + "x"));

			Assert.Equal(2, admin.ImpersonateUser("Guest").GetSessionInfo().GetCurrentUserID());
			Assert.Equal(2, admin.ImpersonateUser(2).GetSessionInfo().GetCurrentUserID());
			// A Guest session can't impersonate the administrator.
			Assert.ThrowsAny<Exception>(() => Server.Connect("Guest", "").ImpersonateUser("Administrator"));

			Assert.Equal(1, admin.CloneSession().GetSessionInfo().GetCurrentUserID());
		}

		[Fact]
		public void SerializedPropertyBagsAreFoundByAWildcardPattern()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTServerConfigSettings settings = (IPTServerConfigSettings)admin.OpenGlobalObject(53, false);
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bags" + Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(dir);
			// Points the bag folder at a fresh temp directory, so the count below sees only files
			// this test writes.
			settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_PROPBAG_FILES_PATH, dir);
			try
			{
				com.dalrilia.openfoundation.util.IXPPropertyBag bag = admin.GetEmptyPropertyBag();
				bag.Write("NAME", "first");
				admin.CreateSerializedPropertyBag("first.xml", bag);
				System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "notes.txt"), "not a bag");
				// notes.txt is in the same folder but doesn't match *.xml, so only first.xml is
				// counted.
				Assert.Equal(1, admin.GetNumberOfSerializedPropertyBags("*.xml"));
				Assert.Equal("first.xml", admin.GetSerializedPropertyBagName(null, 0));
				Assert.Equal("first", admin.GetSerializedPropertyBag("*.xml", 0).ReadAsString("NAME"));
			}
			finally
			{
				// Resets the folder setting and deletes the directory even when an assert has
				// failed.
				settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_PROPBAG_FILES_PATH, "");
				System.IO.Directory.Delete(dir, true);
			}
		}
	}
}
