/*
 * Holds one bus channel name and its four parts in the form //application@group/machine/user. One
 * constructor splits a full name into the parts, and the others assemble the name from parts, so
 * either way all five fields are set. The static ReceiverChannel helpers build name strings
 * without creating an object. A machine part of "*" is the wildcard that IsMachineNameSpecified
 * reports.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.pmb.impl
{
    public class Channel
    {
        /// <summary>
        /// Placed in the machine position to mean any machine; the three-part constructor and the
        /// two-argument ReceiverChannel both insert it.
        /// </summary>
        public const string STR_WILDCARD = "*";

        private string m_strChannelName;
        private string m_strApplicationName;
        private string m_strGroupName;
        private string m_strMachineName;
        private string m_strUserSpecified;

        public Channel(string strChannelName)
        {
            m_strChannelName = strChannelName;

            int idxAppName =
                XPStringUtility.IndexOf(strChannelName, '@', 2);
            int idxGroupName =
                XPStringUtility.IndexOf(strChannelName,
                                        '/', idxAppName + 1);
            int idxMachineName =
                XPStringUtility.IndexOf(strChannelName,
                                        '/', idxGroupName + 1);

            m_strApplicationName =
                XPStringUtility.Substring(strChannelName, 2, idxAppName);
            m_strGroupName =
                XPStringUtility.Substring(strChannelName,
                                          idxAppName + 1, idxGroupName);
            m_strMachineName =
                XPStringUtility.Substring(strChannelName,
                                          idxGroupName + 1, idxMachineName);
            m_strUserSpecified =
                XPStringUtility.Substring(strChannelName, idxMachineName + 1);
        }

        /// <summary>
        /// Every argument must be non-null, because their lengths are read to size the builder. The
        /// extra 5 covers the leading "//", the '@' and the two '/' separators.
        /// </summary>
        public Channel(string strApplicationName, string strGroupName,
                       string strMachineName, string strUserSpecified)
        {
            m_strApplicationName = strApplicationName;
            m_strGroupName = strGroupName;
            m_strMachineName = strMachineName;
            m_strUserSpecified = strUserSpecified;

            int nMaxLen =
                (strApplicationName.Length + strGroupName.Length +
                 strMachineName.Length + strUserSpecified.Length + 5);
            XPStringBuilder strChannelName = new XPStringBuilder(nMaxLen);
            strChannelName.Append("//");
            strChannelName.Append(m_strApplicationName);
            strChannelName.Append("@");
            strChannelName.Append(strGroupName);
            strChannelName.Append("/");
            strChannelName.Append(strMachineName);
            strChannelName.Append("/");
            strChannelName.Append(strUserSpecified);
            m_strChannelName = strChannelName.ToString();
        }

        public Channel(string strApplicationName, string strGroupName,
                       string strUserSpecified)
            : this(strApplicationName, strGroupName, STR_WILDCARD, strUserSpecified)
        {
        }

        private Channel()
        {
        }

        public static string ReceiverChannel(string strApplicationName,
                                             string strGroupName)
        {
            int nMaxLen =
                (strApplicationName.Length + strGroupName.Length
                 + STR_WILDCARD.Length + 16);
            XPStringBuilder strChannelName = new XPStringBuilder(nMaxLen);
            strChannelName.Append("//");
            strChannelName.Append(strApplicationName);
            strChannelName.Append("@");
            strChannelName.Append(strGroupName);
            strChannelName.Append("/");
            strChannelName.Append(STR_WILDCARD);

            return strChannelName.ToString();
        }

        public static string ReceiverChannel(string strApplicationName,
                                             string strGroupName,
                                             string strMachineName,
                                             string strUserSpecified)
        {
            int nMaxLen;
            // A null user part is allowed: it is left out of the length and the result ends with
            // the trailing '/', as in "//app@grp/host/". The other three arguments must be
            // non-null because their lengths are read.
            if (strUserSpecified != null)
            {
                nMaxLen = strApplicationName.Length + strGroupName.Length
                    + strMachineName.Length + strUserSpecified.Length + 16;
            }
            else
            {
                nMaxLen =
                    (strApplicationName.Length + strGroupName.Length
                     + strMachineName.Length + 16);
            }
            XPStringBuilder strChannelName = new XPStringBuilder(nMaxLen);
            strChannelName.Append("//");
            strChannelName.Append(strApplicationName);
            strChannelName.Append("@");
            strChannelName.Append(strGroupName);
            strChannelName.Append("/");
            strChannelName.Append(strMachineName);
            strChannelName.Append("/");
            if (strUserSpecified != null)
            {
                strChannelName.Append(strUserSpecified);
            }

            return strChannelName.ToString();
        }

        public virtual string GetChannelName()
        {
            return m_strChannelName;
        }

        public virtual string GetApplicationName()
        {
            return m_strApplicationName;
        }

        public virtual string GetGroupName()
        {
            return m_strGroupName;
        }

        /// <summary>
        /// Returns false only when the machine part is exactly "*"; any other value, null included,
        /// counts as specified.
        /// </summary>
        public virtual bool IsMachineNameSpecified()
        {
            if (STR_WILDCARD.Equals(m_strMachineName))
            {
                return false;
            }

            return true;
        }

        public virtual string GetMachineName()
        {
            return m_strMachineName;
        }

        public virtual string GetUserSpecified()
        {
            return m_strUserSpecified;
        }
    }
}
