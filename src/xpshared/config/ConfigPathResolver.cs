/*
 * Finds install paths in the pthome.xml file that sits in the directory named by the PT_HOME
 * environment variable. Each product lookup loads that file again, picks a product element by its
 * name attribute, then one of its install elements by version attribute, or the first install when
 * no version is given. It then returns the text inside that install's path or configpath element.
 * GetOpenConfigPath reads no XML: it joins PT_HOME, the settings folder and separators. No state
 * is kept between calls.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;

namespace com.dalrilia.xpshared.config
{
    public class ConfigPathResolver
    {
        public const string PTHOME_ENV_VAR = "PT_HOME";
        public const string PTHOME_CONFIG_FILE = "pthome.xml";
        /// <summary>
        /// Read once when the class is initialised; only GetOpenConfigPath uses it.
        /// </summary>
        public static readonly string PATH_SEPARATOR = XPSystem.GetDirectorySeparator();
        public const string OPENCONFIG_PATH = "settings";
        //constants for xml tag and attribute names
        public const string PRODUCT_TAG_NAME = "product";
        public const string PRODUCT_NAME_TAG_NAME = "name";
        public const string INSTALL_TAG_NAME = "install";
        public const string VERSION_ATTRIBUTE_NAME = "version";
        public const string PATH_TAG_NAME = "path";
        public const string CONFIGPATH_TAG_NAME = "configpath";

        // Public interface methods

        /// <summary>
        /// Returns the product path of the given product name, or null if not in pthome.xml.
        /// </summary>
        /// <returns>product path, or null if product not in pthome.xml.</returns>
        public static string GetProductPath(string productName, string productVersion)
        {
            _InitLogger();
            XPElement prodElement = _GetProductVersionElement(productName, productVersion);
            if (prodElement != null)
            {
                // Takes the first path element under the chosen install and returns its first
                // child's value, which is its text, so <path>/opt/app</path> gives "/opt/app".
                string path = prodElement.GetElementsByTagName(PATH_TAG_NAME).
                                 Item(0).GetChildNodes().Item(0).GetNodeValue();
                return path;
            }
            else
                return null;

        }

        public static string GetProductPath(string productName)
        {
            // A null version makes the lookup take the product's first install element.
            return GetProductPath(productName, null);
        }

        public static string GetProductConfigPath(string productName, string productVersion)
        {
            _InitLogger();
            XPElement prodElement = _GetProductVersionElement(productName, productVersion);
            if (prodElement != null)
            {
                // A configpath element is optional: when Item(0) gives null, the method returns
                // null rather than failing.
                XPNode configNode = prodElement.GetElementsByTagName(CONFIGPATH_TAG_NAME).Item(0);
                if (configNode == null)
                    return null;
                string path = configNode.GetChildNodes().Item(0).GetNodeValue();
                return path;
            }
            else
                return null;

        }

        /// <summary>
        /// Returns the open config path, built from the home environment variable,
        /// or null if the environment variable hasn't been set.
        /// </summary>
        public static string GetOpenConfigPath()
        {
            _InitLogger();
            string path = XPEnvironment.GetEnvironmentVariable(PTHOME_ENV_VAR);
            // The value must be at least two characters long. For example, "/pt" gives "/pt" +
            // separator + "settings" + separator, with a trailing separator.
            if ((path != null) && (path.Length > 1))
            {
                string configPath = path + PATH_SEPARATOR + OPENCONFIG_PATH + PATH_SEPARATOR;
                return configPath;
            }
            else
                return null;
        }

        // private/protected methods

        private static XPElement _GetProductVersionElement(string productName, string productVersion)
        {
            string path = XPEnvironment.GetEnvironmentVariable(PTHOME_ENV_VAR);
            // The file is read from disk again on every lookup, so edits to pthome.xml are seen on
            // the next call.
            string filename = path + "/" + PTHOME_CONFIG_FILE;

            XPDocument doc = XPBuilder.LoadDocument(filename);
            XPElement element = doc.GetDocumentElement();
            XPNodeList productTags = element.GetElementsByTagName(PRODUCT_TAG_NAME);
            for (int i = 0; i < productTags.GetLength(); i++)
            {
                XPElement productElement = (XPElement)productTags.Item(i);
                // Names are compared with Equals, so the match is exact and case-sensitive.
                string name = ((XPNode)productElement.GetAttributeNode(PRODUCT_NAME_TAG_NAME)).GetNodeValue();
                if (name.Equals(productName))
                {
                    XPNodeList installTags = productElement.GetElementsByTagName(INSTALL_TAG_NAME);
                    if (productVersion != null)
                    {
                        // The first install whose version attribute equals the requested one wins.
                        // If none matches, the outer loop goes on, so a later product element with
                        // the same name can still supply it.
                        for (int j = 0; j < installTags.GetLength(); j++)
                        {
                            XPElement installElement = (XPElement)installTags.Item(j);
                            string version = installElement.GetAttribute(VERSION_ATTRIBUTE_NAME);
                            if (version.Equals(productVersion))
                                return installElement;
                        }
                    }
                    else
                    {
                        // Without a version, the first install in document order is returned.
                        XPElement installElement = (XPElement)installTags.Item(0);
                        return installElement;
                    }
                }
            }
            // Reached when no product has that name or no install has the requested version.
            return null;
        }

        private static void _InitLogger()
        {
        }
    }
}
