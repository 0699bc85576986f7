using System;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.uiinfrastructure.util
{
	/// <summary>
	/// Helps to detect the correct platform.  Used by the security system.
	/// </summary>
	public class Platform
	{
		public int m_id = 0;
		public String m_name = "";
		
		/// <summary> Create a new platform object with the given id and name.  Keep
		/// this method private to prevent anyone creating weird platforms.
		///
		/// </summary>
		/// <param name="id">	the id of the platform
		/// </param>
		/// <param name="name">   the name of the platform; e.g. "Windows (.NET)"
		/// </param>
		private Platform(int id, String name)
		{
			m_id = id;
			m_name = name;
		}
		
		
		/// <summary> Returns a Platform object based on it's id</summary>
		public static Platform getPlatform(int id)
		{
			// Linear search over platformList; returns null when no entry has the id, so callers
			// must check before using the result.
			for (int i = 0; i < platformList.Length; i++)
				if (platformList[i].m_id == id)
					return platformList[i];
			return null;
		}
		
		/// <summary> Gets the name of the platform object.</summary>
		public String getName()
		{
			// Returns the name given at construction, for example "Windows (.NET)" for
			// WIN32_DOTNET.
			return m_name;
		}
		
		/// <summary> return true if this is any tpe of Java platform</summary>
		public bool isJava()
		{
			// These type checks answer for the .NET build as a whole and ignore m_id, so JAVA or
			// LINUX32_SUSE also report isJava false and isWindows true.
			return false;
		}
		
        /// <summary> return true if this is any type of dotnet platform</summary>
		public bool isDotnet()
		{
			return true;
		}
		
        /// <summary> return true if this is any type of windows platform</summary>
        public bool isWindows()
        {
            return true;
        }

        /// <summary> return true if this is any type of linux platform</summary>
        public bool isLinux()
        {
            return false;
        }

        /// <summary> return true if this is any type of aix platform</summary>
        public bool isAIX()
        {
            return false;
        }

        /// <summary> return true if this is hpux</summary>
        public bool isHPUX()
        {
            return false;
        }

        /// <summary> return true if this is solaris</summary>
        public bool isSolaris()
        {
            return false;
        }
		
		/// <summary> Return true if this is a java platform.</summary>
		public static bool isPlatformAnyJava(Platform platform)
		{
		    // The argument is never examined; the result is fixed for this build.
		    return false;
		}
		
        /// <summary> Return true if this is a dotnet platform.</summary>
		public static bool isPlatformAnyDotnet(Platform platform)
		{
			return true;
		}
		
		/// <summary> Returns the current platform, which is always Windows (.NET) here.
		/// </summary>
		public static Platform getCurPlatform()
		{    
			// The dev kit version is read but never used to pick the platform.
			String p = com.dalrilia.openfoundation.util.XPSystem.GetDevKitVersion();
			bool bIsDotnet = com.dalrilia.openfoundation.util.XPSystem.IsRunningInDotNet();
			Platform guessedPlatform =null;
			// Only WIN32_DOTNET can be returned; any other outcome of the check throws instead of
			// falling back to another entry.
			if(bIsDotnet)
				guessedPlatform = WIN32_DOTNET;
			else
				throw new com.dalrilia.openfoundation.util.XPException("Impossible condition encountered: dotnet is saying it is not dotnet");
	
			return guessedPlatform;
		}
		
		/// <summary> Determines if the current platform is supported; always true on .NET.
		/// </summary>
		public bool isCurrentPlatformSupported()
		{
			// Always true, whatever platform this instance describes.
			bool bIsSupported = true;
			return bIsSupported;
		}

		/// <summary>
		/// These flags are never assigned, so the VM checks below always return false.
		/// </summary>
		private static bool m_bIsSupported = false;
		private static bool m_bIsIbmJVM = false;
		private static bool m_bIsJRockitJVM = false;
		private static bool m_bIsSunJVM = false;

		public bool isJRockitVM()
		{
			return m_bIsJRockitJVM;
		}

		public bool isSunVM()
		{
			return m_bIsSunJVM;
		}

		public bool isIbmVM()
		{
			return m_bIsIbmJVM;
		}

		/* Platform kinds. */
		public static Platform ALL          = new Platform(0, "All");                         // universal platform; works anywhere
		public static Platform JAVA         = new Platform(1, "Java");                        // platform that supports java
		public static Platform DOTNET       = new Platform( 2, ".NET");                       // platform that supports .NET
		public static Platform WIN32_DOTNET = new Platform( 3, "Windows (.NET)");             // windows dotnet
        public static Platform WIN32_JAVA   = new Platform( 4, "Windows (Java)");             // windows java
        public static Platform LINUX32_SUSE = new Platform( 5, "SuSE Linux (Java)");          // linux suse
		public static Platform LINUX32_REDHAT = new Platform( 6, "RedHat Linux (Java)");      // linux RedHat
        public static Platform AIX32        = new Platform( 7, "AIX (Java)");                 // AIX
		public static Platform SOLARIS32_SUNJVM = new Platform( 8, "Solaris (Java)");         // solaris sun jdk
        public static Platform SOLARIS32_X86_SUNJVM = new Platform( 9, "Solaris x86 (Java)"); // solaris sun jdk for Intel
        public static Platform LINUX32_REDHAT_JROCKIT = new Platform( 10, "RedHat Linux (JRockit VM)"); // linux redhat jrockit
        public static Platform LINUX32_SUSE_JROCKIT = new Platform( 11, "SuSE Linux (JRockit VM)");      // linux suse jrockit
		public static Platform MAC          = new Platform( 12, "Macintosh System 9 (Java)"); // apple
        public static Platform MACOSX       = new Platform( 13, "Macintosh OSX (Java)");      // apple OSX
		public static Platform HPUX         = new Platform( 14, "HPUX (Java)");               // hp ux
		public static Platform UNIDENTIFIED_UNIX = new Platform( 15, "Unix (Unidentified)(Java)"); // cant identify this unix
		
		/// <summary>
		/// Static fields start in textual order, so this array must stay below the fields it lists
		/// or it would hold nulls.
		/// </summary>
		public static Platform[] platformList =   // list of platforms
		{
		   ALL, JAVA, DOTNET, WIN32_DOTNET, WIN32_JAVA, LINUX32_SUSE, LINUX32_REDHAT, AIX32, SOLARIS32_SUNJVM, SOLARIS32_X86_SUNJVM, 
           LINUX32_REDHAT_JROCKIT, LINUX32_SUSE_JROCKIT, MAC, MACOSX, HPUX, UNIDENTIFIED_UNIX
		};
	}
}
