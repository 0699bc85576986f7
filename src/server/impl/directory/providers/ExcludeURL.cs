using System;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory.providers
{
    /// <summary>
    /// Decides whether a crawler skips a URL, using include/exclude patterns and each server's
    /// robots.txt exclusions, which are cached per server across all instances.
    /// </summary>
    public class ExcludeURL:PTBase
    {
        protected static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof (ExcludeURL));
        public const string g_sRobotsTxt = "/robots.txt";

        /// <summary>
        /// Timeout handed to the WebAgent that downloads robots.txt.
        /// </summary>
        public static int ROBOTS_TIMEOUT = 10;

        /// <summary>
        /// Static cache mapping a lower-cased server URL to its robots.txt exclusions; it is shared
        /// by every instance and guarded by GetSynchronizeLock().
        /// </summary>
        private static IXPDictionary gm_mapByServer = new XPHashtable();

        public virtual void CleanGlobalMap()
        {
            lock (GetSynchronizeLock())
            {
                // Replaces the whole cache under the lock, so every server's robots.txt is
                // downloaded again on its next check.
                gm_mapByServer = null;
                gm_mapByServer = new XPHashtable();
            }
        }

        /// <summary>
        ///     Test if the url matches a pattern
        /// </summary>
        /// <param name="sURL">the url</param>
        /// <param name="sPattern">the pattern to test the url against</param>
        /// <returns>true if the url matches the pattern</returns>     
        public virtual bool URLMatchesPattern(string sURL, string sPattern)
        {
            XPArrayList patterns = new XPArrayList();
            int i;

            // Splits the pattern at each '*' and drops empty pieces; for example "a*b**c" gives
            // "a", "b" and "c".
            for (; -1 != (i = XPStringUtility.IndexOf(sPattern, '*')); sPattern = XPStringUtility.Substring(sPattern, i + 1))
            {
                string sTemp = XPStringUtility.Substring(sPattern, 0, i);
                // do not search for blanks
                if (sTemp != null && sTemp.Length > 0)
                    patterns.Add((Object)sTemp);
            }
            if (sPattern.Length > 0)
                patterns.Add(sPattern);
            i = 0;
            for (int index = 0; index < patterns.GetSize(); ++index)
            {
                string pattern = (string)patterns.GetElement(index);
                // Each piece must occur at or after the end of the previous match, in order,
                // anywhere in the URL; "a*c" matches "xabcx". A pattern with no pieces (empty or
                // all stars) matches every URL.
                i = XPStringUtility.IndexOf(sURL, pattern, i);
                // return false if not found
                if (i == -1)
                    return false;
                i += pattern.Length;
            }
            return true;
        }

        /// <summary>
        ///     Sets up the inclusion and exclusion lists
        /// </summary>
        /// <param name="Exclusions">The list of exclusions to apply</param>
        /// <param name="Inclusions">The list of inclusions to apply</param>
        public virtual void SetupLists(object[] Exclusions, object[] Inclusions)
        {
            // Rebuilds both lists on each call, so earlier entries are dropped; null arrays give
            // empty lists.
            m_asExclusions = new XPArrayList();
            m_asInclusions = new XPArrayList();
            if (null != Exclusions)
                for (int i = 0; i < Exclusions.Length; i++)
                {
                    m_asExclusions.Add(Exclusions[i]);
                }
            if (null != Inclusions)
                for (int j = 0; j < Inclusions.Length; j++)
                {
                    m_asInclusions.Add(Inclusions[j]);
                }
            int nEx = m_asExclusions.GetSize();
            for (int i = 0; i < nEx; ++i)
            {
                // Entries are lower-cased and trimmed so they compare with URLs normalised the
                // same way in IsInLists.
                string temp = (string)m_asExclusions.GetElement(i);
                temp = XPStringUtility.ToLowerCase(temp);
                temp = XPStringUtility.Trim(temp);
                m_asExclusions.SetElement(i, temp);
            }
            nEx = m_asInclusions.GetSize();
            for (int i = 0; i < nEx; ++i)
            {
                string temp = (string)m_asInclusions.GetElement(i);
                temp = XPStringUtility.ToLowerCase(temp);
                temp = XPStringUtility.Trim(temp);
                m_asInclusions.SetElement(i, temp);
            }
        }

        /// <summary>
        ///     Tests whether a url is in the lists to be excluded or not.
        /// </summary>
        /// <param name="sURL">The url to test</param>
        /// <returns>true if it is in the exclude list or the include list is not empty, but does not match</returns>  
        public virtual bool IsInLists(string sURL)
        {
            sURL = XPStringUtility.ToLowerCase(sURL);
            sURL = XPStringUtility.Trim(sURL);
            // Logged URLs are cut to at most 64 characters.
            int temp = 64 < sURL.Length ? 64 : sURL.Length;
            int nExClusion = m_asExclusions.GetSize();
            // Exclusions win: a URL matching any exclusion is rejected even when it also matches
            // an inclusion.
            for (int i = 0; i < nExClusion; ++i)
            {
                string exclusion = (string)m_asExclusions.GetElement(i);
                if (URLMatchesPattern(sURL, exclusion))
                {
                    logger.Info("CExcludeURL::IsInLists rejected '" + XPStringUtility.Substring(sURL, 0, temp) + "' based on pattern: " + m_asExclusions.GetElement(i));
                    return true;
                }
            }
            nExClusion = m_asInclusions.GetSize();
            // An empty inclusion list admits everything that was not excluded.
            if (0 == nExClusion)
                return false;
            for (int i = 0; i < nExClusion; ++i)
            {
                string inclusion = (string)m_asInclusions.GetElement(i);
                if (URLMatchesPattern(sURL, inclusion))
                    return false;
            }
            logger.Info("CExcludeURL::IsInLists rejected '" + XPStringUtility.Substring(sURL, 0, temp) + "' because it was not in the inclusion list.");
            return true;
        }

        /// <summary>
        ///     Checks if a url exists in the server's robot.txt
        /// </summary>
        /// <param name="sServerURL">the url of the server e.g. http://localhost</param>
        /// <param name="spIPBagRepositoryInfo">the info required to create a web agent</param>
        /// <param name="sURL">the url to test e.g. /temp/somefile.txt</param>
        /// <returns>true if the url is in robot.txt</returns>
        public virtual bool IsInRobots(string sServerURL, IXPPropertyBag spIPBagRepositoryInfo, string sURL)
        {
            sServerURL = XPStringUtility.ToLowerCase(sServerURL);
            sURL = XPStringUtility.ToLowerCase(sURL);
            XPArrayList exclusions = new XPArrayList();

            bool exists;
                // If this is a server that has not been browsed, download its robots.txt file and create a list of excludes.
                lock (GetSynchronizeLock())
                {
                    exists = gm_mapByServer.ContainsKey((Object)sServerURL);

                    if (!exists)
                    {
                        exclusions = new XPArrayList();
                        DownloadRobotsTxt(sServerURL + g_sRobotsTxt, spIPBagRepositoryInfo, exclusions);
                        // The list is cached even when the download or parse fails, leaving it
                        // empty, so that server is not tried again until CleanGlobalMap.
                        gm_mapByServer.PutElement((Object)sServerURL, (Object)exclusions);
                    }
                    else
                        exclusions = (XPArrayList) gm_mapByServer.GetElement((Object)sServerURL);
                // Check whether the URL we are about to crawl is in the excluded list.
                int nExclusions = exclusions.GetSize();
                for (int i = 0; i < nExclusions; ++i)
                {
                    // Robots entries are server-relative, so the server URL is put in front before
                    // matching against the full URL.
                    string exclusion = sServerURL + exclusions.GetElement(i);
                    if(URLMatchesPattern(sURL, exclusion))
                    {
                        logger.Info("CExcludeURL::IsInRobots rejected '" + sURL + "' based on pattern : " + exclusion);
                        return true;
                    }
                }
            return false;
                }
        }

        /// <summary>
        ///     Converts 2 lists to a string
        /// </summary>
        /// <returns>The 2 lists in string form</returns>
        public virtual string FormatLists()
        {
            string rstr = "";
            string sConverter;
            string s;
            int nLoop = m_asExclusions.GetSize();
            if (0 < nLoop)
            {
                sConverter = "It does not crawl URLs that contain:\r\n";
                rstr += sConverter;
                for (int i = 0; i < nLoop; i++)
                {
                    // Entries are numbered from 1 and each line ends with CRLF; no lists give an
                    // empty string.
                    sConverter = XPConvert.ToString(i + 1) + ") ";
                    s = sConverter + (string) m_asExclusions.GetElement(i);
                    rstr += s;
                    rstr += "\r\n";
                }
            }
            nLoop = m_asInclusions.GetSize();
            if (0<nLoop)
            {
                sConverter = "It ONLY crawls URLs that contain:\r\n";
                rstr += sConverter;
                for (int i = 0; i < m_asInclusions.GetSize(); i++)
                {
                    sConverter =  XPConvert.ToString(i + 1) + ") ";
                    s = sConverter + (string) m_asInclusions.GetElement(i);
                    rstr += s;
                    rstr += "\r\n";
                }
            }
            return rstr;
        }

        /// <summary>
        ///     Downloads a robots.txt file and collects its exclusions
        /// </summary>
        /// <param name="sRobotURL">the url of the robots.txt file</param>
        /// <param name="spIPBagRepositoryInfo">Info required to create a web agent</param>
        /// <param name="pasExclusions">An array with all the exclusions </param>
        /// <returns>true if the file was opened and parsed</returns>
        internal virtual bool DownloadRobotsTxt(string sRobotURL, IXPPropertyBag spIPBagRepositoryInfo, XPArrayList pasExclusions)
        {
            // Clearing first means a failed download leaves the caller with an empty list rather
            // than stale entries.
            pasExclusions.Clear();
            WebAgent spWebAgent = new WebAgent();
            spWebAgent.Initialize(ROBOTS_TIMEOUT, spIPBagRepositoryInfo);
            try
            {
                spWebAgent.OpenHttpFile(sRobotURL, false, "");
                bool result = spWebAgent.ParseRobotsTxt(pasExclusions);
                if (!result)
                {
                    logger.Info("CExcludeURL::DownloadRobotsTxt, could not parse robots.txt");
                    return false;
                }
            }
            catch (XPException e)
            {
                // Only XPException is caught here; other exception types reach the caller.
                logger.Info("CExcludeURL::DownloadRobotsTxt, could not open robots.txt MSG: " + e.GetMessage());
                return false;
            }
            return true;
        }
    internal XPArrayList m_asExclusions;
    internal XPArrayList m_asInclusions;
    }
}
