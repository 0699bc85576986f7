/*
 * Command-line check of a server installation, run with a config folder and a context name. Main
 * calls the steps in a fixed order: load the settings context into m_context, print database
 * settings, and open a session as Guest with an empty password into m_session. It then prints
 * search settings, checks the search server's status and runs one wildcard search. Later steps
 * read the static fields set by earlier ones, so reordering breaks them. Success prints SUCCESS
 * and exits 0, a failed status check exits 1, and most other failures print a diagnostic and
 * rethrow.
 */
namespace com.dalrilia.server.impl.test
{
  using System;
  using IOKContext = com.dalrilia.openkernel.config.IOKContext;
  using IOKComponent = com.dalrilia.openkernel.config.IOKComponent;
  using OKConfigFactory = com.dalrilia.openkernel.factory.OKConfigFactory;
  using PTException = com.dalrilia.server.marshalers.PTException;
  using IPTSearchFactory = com.dalrilia.server.search.IPTSearchFactory;
  using IPTSAdmin = com.dalrilia.server.search.admin.IPTSAdmin;
  using OKSQLException = com.dalrilia.openkernel.exceptions.OKSQLException;
  using XPException = com.dalrilia.openfoundation.util.XPException;
  using XPSystem = com.dalrilia.openfoundation.util.XPSystem;
  using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
  using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;

  public class ConfigVerify
  {

    internal const System.String COMMON_CONFIG_SETTINGS = "config.dalrilia.database.common.";

    /// <summary>
    /// Connected session from sessionConnect; the search-settings, status and search steps use it,
    /// so it must be set before they run.
    /// </summary>
    internal static IPTSession m_session;
    /// <summary>
    /// Settings context from getSettingsContext; logDBSettings and sessionConnect read it.
    /// </summary>
    internal static IOKContext m_context;

    public static void Main(System.String[] args)
    {
      try
      {
        System.String sUsername = "Guest";
        System.String sPassword = "";
        System.String sConfigFolder = "";
        System.String sContextName = "";

        // Exactly two arguments are accepted; any other count prints usage and returns without
        // calling XPSystem.Exit.
        if (args.Length == 2)
        {
          sConfigFolder = args[0];
          sContextName = args[1];
        }
        else
        {
          PrintHelpMessage();
          return;
        }

        getSettingsContext(sConfigFolder, sContextName);
        logDBSettings();
        sessionConnect(sUsername, sPassword);
        logSearchSettings();

        // A false status ends the run with exit code 1 before the test search; exceptions from the
        // check propagate instead.
        if (!checkSearchStatus())
        {
          XPSystem.Exit(1);
        }

        testSimpleSearch();

        XPSystem.Out.WriteLine("SUCCESS!");
        XPSystem.Exit(0);

      }
      catch (XPException e)
      {
        throw e;
      }

    }

    private static void PrintHelpMessage()
    {
      XPSystem.Out.WriteLine("usage: ptverify.sh configfolder contextname");
    }

    private static void getSettingsContext(System.String sConfigFolder, System.String sContextName)
    {
      XPSystem.Out.WriteLine("Attempting to get a settings context using config folder: " + sConfigFolder);
      m_context = OKConfigFactory.createInstance(sConfigFolder, sContextName);
      XPSystem.Out.WriteLine("");
    }

    private static void logDBSettings()
    {
      XPException retEx = null;
      try
      {
        XPSystem.Out.WriteLine("Retrieving DB settings...");

        // The database component is looked up by its type URI, and three settings are read by key;
        // only the type, user and host are printed, not the password.
        IOKComponent popen = m_context.getComponentByType("http://www.dalrilia.com/config/component/types/opendb");
        System.String sDbtype = popen.getSetting("database-connection:dbtype").getStringValue();
        System.String sDbuser = popen.getSetting("database-connection:username").getStringValue();
        System.String sDbhost = popen.getSetting("database-connection:dbhost").getStringValue();
        XPSystem.Out.WriteLine("DATABASE CONFIGURATION SETTINGS");
        XPSystem.Out.WriteLine("");
        XPSystem.Out.WriteLine("Database Type: " + sDbtype);
        XPSystem.Out.WriteLine("Database Username: " + sDbuser);
        XPSystem.Out.WriteLine("Database Hostname: " + sDbhost);
        XPSystem.Out.WriteLine("");
      }
      catch (XPException e)
      {
        XPSystem.Error.WriteLine("Couldn't read database configuration parameters!");
        throw e;
      }
      if (retEx != null)
      {
        throw retEx;
      }
    }
    /// <summary>
    /// Initializes the portal object factory with m_context before creating the session, so this
    /// step depends on getSettingsContext. OKSQLException and PTException each print hints and are
    /// rethrown; other exception types pass through without a message.
    /// </summary>
    private static void sessionConnect(System.String sUsername, System.String sPassword)
    {

      try
      {
        XPSystem.Out.WriteLine("Attempting to initialize session...");

        PortalObjectsFactory.Init(m_context);
        m_session = PortalObjectsFactory.CreateSession();
        m_session.Connect(sUsername, sPassword, null);

        XPSystem.Out.WriteLine("Session connected!");
      }
      catch (OKSQLException e)
      {
        XPSystem.Error.WriteLine("Error creating session!");
        XPSystem.Error.WriteLine("Error accessing database!  Check your config files and verify that your database is correctly scripted.");
        throw e;
      }
      catch (PTException e)
      {
        XPSystem.Error.WriteLine("Error creating session!");
        int errcode = e.GetErrorCode();
        // Known error codes add a specific hint; any other code prints only the generic line
        // before being rethrown.
        if (errcode == -2147204095)
        {
          XPSystem.Error.WriteLine("Couldn't find Dalrilia username " + sUsername);
        }
        else if (errcode == -2147204091)
        {
          XPSystem.Error.WriteLine("Account was locked!");
        }
        else if (errcode == -2147204094)
        {
          XPSystem.Error.WriteLine("Password was invalid!");
        }
        else if (errcode == -2147467259)
        {
          XPSystem.Error.WriteLine("Session connect failed - auth source may be inaccessible");
        }

        throw e;
      }
    }

    private static void logSearchSettings()
    {

      try
      {
        // The global object fetched by this identifier is cast to IPTServerConfigSettings to read
        // the query host name and port.
        IPTServerConfigSettings psColl = (IPTServerConfigSettings)m_session.OpenGlobalObject(53, false);
        System.String sDbHostname = psColl.GetSettingAsString(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME);
        int dbPort = psColl.GetSettingAsInt(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER);
        XPSystem.Out.WriteLine("");
        XPSystem.Out.WriteLine("SEARCH CONFIGURATION SETTINGS");
        XPSystem.Out.WriteLine("");
        XPSystem.Out.WriteLine("Search Query Hostname: " + sDbHostname);
        XPSystem.Out.WriteLine("Search Query Port: " + dbPort);
        XPSystem.Out.WriteLine("");
        if ("localhost".Equals(sDbHostname))
        {
          XPSystem.Out.WriteLine("WARNING: Hostname is localhost!  Did you remember to run postinst.sql?");
        }
      }
      catch (XPException e)
      {
        XPSystem.Error.WriteLine("Couldn't read search settings from the database!");
        throw e;
      }
    }

    /// <summary>
    /// Returns true only when the INDEXSTATUS bag inside the admin status holds a CONNECTSTATUS
    /// exactly equal to "OK". A missing bag or string returns false. Any other status prints hints
    /// matched from its text and then returns false.
    /// </summary>
    private static bool checkSearchStatus()
    {
      try
      {
        IPTSearchFactory searchFactory = m_session.GetSearchFactory();
        IPTSAdmin admin = searchFactory.createAdmin();
        IXPPropertyBag status = admin.retrieveStatus();
        IXPPropertyBag status2 = status.ReadAsIXPPropertyBag("INDEXSTATUS");

        if (status2 == null)
        {
          XPSystem.Error.WriteLine("Failed to retrieve INDEXSTATUS propertybag. Search server does not appear to be running.");
          return false;
        }

        System.String connectStatus = status2.ReadAsString("CONNECTSTATUS");
        if (connectStatus == null)
        {
          XPSystem.Error.WriteLine("Failed to retrieve CONNECTSTATUS string from INDEXSTATUS propertybag. Search server does not appear to be running.");
          return false;
        }

        if (!connectStatus.Equals("OK"))
        {
          XPSystem.Error.WriteLine("Expected CONNECTSTATUS of OK, got " + connectStatus);
          // The hint checks are independent, so a status matching several of them prints several
          // hints. The Winsock codes match anywhere in the text, but the Unix errno values match
          // only at its end, so a status ending in "Unix errno 21" does not trigger the errno 2
          // hint.
          if (XPStringUtility.IndexOf(connectStatus, "Winsock error code 10061") != -1)
          {
            XPSystem.Error.WriteLine("Winsock error code 10061 is WSAECONNREFUSED -- The target machine actively refused the attempt to connect to it.\n  (Did you run postinst.sql?  Is your search server running?  Are you using the correct port?)");
          }
          if (XPStringUtility.IndexOf(connectStatus, "Winsock error code 11001") != -1)
          {
            XPSystem.Error.WriteLine("Winsock error code 1101 is WSAHOST_NOT_FOUND -- No network host matching the hostname or address was found.\n  (Did you run postinst.sql?  Is your query server hostname set correctly in the PTSERVERCONFIG table?  Is your DNS configured correctly?)");
          }
          if (XPStringUtility.EndsWith(connectStatus, "Unix errno 2"))
          {
            XPSystem.Error.WriteLine("Unix errno 2 means no network host matching the hostname or address was found.\n  (Did you run postinst.sql?  Is your query server hostname set correctly in the PTSERVERCONFIG table?  Is your DNS configured correctly?)");
          }
          if (XPStringUtility.EndsWith(connectStatus, "Unix errno 146"))
          {
            XPSystem.Error.WriteLine("Unix errno 146 means the target machine actively refused the attempt to connect to it.\n  (Did you run postinst.sql?  Is your search server running?  Are you using the correct port?)");
          }
          XPSystem.Error.WriteLine("Search query server appears to be running with errors!");
          return false;
        }
        else
        {
          XPSystem.Out.WriteLine("Search query server is running!");
          return true;
        }
      }
      catch (XPException e)
      {
        XPSystem.Error.WriteLine("There was a problem while checking on the search server!");
        throw e;
      }
    }

    /// <summary>
    /// Runs one basic query with "*" as the query text and "content" as the second argument, then
    /// prints the total match count. A PTException with the specific code below adds a hint and is
    /// rethrown; other exceptions propagate without a message.
    /// </summary>
    private static void testSimpleSearch()
    {
      try
      {
        IPTSearchRequest req = m_session.GetSearchRequest();
        IPTSearchQuery query = req.CreateBasicQuery("*", "content");
        IPTSearchResponse resp = req.Search(query);
        int totalMatches = resp.GetTotalMatches();
        XPSystem.Out.WriteLine("Search was successful, got " + totalMatches + " matches");
      }
      catch (PTException e)
      {
        XPSystem.Error.WriteLine("Search failed!");
        if (e.GetErrorCode() == -2147204312)
        {
          XPSystem.Error.WriteLine("Search Server connection error!");
        }
        throw e;
      }
    }
  }
}
