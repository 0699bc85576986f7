/*
 * Checks that ConfigPathResolver reads product install and config paths from a pthome.xml placed
 * in the directory named by PT_HOME. The test builds a temporary home holding two installs of one
 * product, sets the variable, and removes both in finally.
 */
using System;
using System.IO;
using com.dalrilia.xpshared.config;
using Xunit;

// PT_HOME is process-wide: every test that sets it is in this collection.
[CollectionDefinition("PT_HOME", DisableParallelization = true)]
public class PtHomeCollection { }

[Collection("PT_HOME")]
public class ConfigPathResolverTests
{
    [Fact]
    public void ReadsProductPathsFromPthomeXmlUnderPtHome()
    {
        // A fresh GUID-named directory keeps runs from reading each other's pthome.xml.
        string home = Path.Combine(Path.GetTempPath(), "pthome-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        File.WriteAllText(Path.Combine(home, "pthome.xml"),
            "<home><product name=\"portal\">" +
            "<install version=\"6.5\"><path>/opt/portal65</path><configpath>/etc/portal65</configpath></install>" +
            "<install version=\"7.0\"><path>/opt/portal70</path><configpath>/etc/portal70</configpath></install>" +
            "</product></home>");
        Environment.SetEnvironmentVariable("PT_HOME", home);
        try
        {
            // With no version given, the expected answer is the 6.5 install, the first one listed.
            Assert.Equal("/opt/portal65", ConfigPathResolver.GetProductPath("portal"));
            Assert.Equal("/etc/portal70", ConfigPathResolver.GetProductConfigPath("portal", "7.0"));
            // "7.00" matches no install even though 7.0 exists, so versions are expected to match
            // as text.
            Assert.Null(ConfigPathResolver.GetProductPath("portal", "7.00"));
            Assert.Null(ConfigPathResolver.GetProductPath("other"));
            Assert.Equal(home + Path.DirectorySeparatorChar + "settings" + Path.DirectorySeparatorChar,
                ConfigPathResolver.GetOpenConfigPath());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PT_HOME", null);
            Directory.Delete(home, true);
        }
    }
}
