/*
 * Builds an in-memory directory of generated groups and users for sync tests, and rejects every
 * password login. Initialize reads the tree sizes from the configuration, then builds a tree of
 * groups under TOP. When the ring size is at least 1, it also builds a ring of group trees and
 * adds the ring's first group under TOP, so the membership graph contains a cycle. Every group
 * gets its own generated users, and addgroup fills m_users, m_groups and m_members together. The
 * nested MemberList serves these lists and derives unique and auth names with suffixes that
 * GetMembers strips back off.
 */
using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.users.providers
{
	
	/// <summary> This is a test provider that exports multiple groups and multiple users.
	/// 
	/// All group and user names are unique generated since they must be so.
	/// 
	/// Users' names are of the form:
	/// U#_GroupName
	/// 
	/// 
	/// 
	/// </summary>
    public class TestProvider : IAuthProvider, ISyncProvider
    {
        
        /// <summary>
        /// These are the branch factor and depth of the main tree. The c-prefixed fields do the
        /// same for the ring, with m_csize giving its number of groups, and m_nusers is the number
        /// of users per group.
        /// </summary>
        private int m_tbranch = 2;
        private int m_tdepth = 2;
        private int m_csize = 3;
        private int m_cbranch = 1;
        private int m_cdepth = 1;
        private int m_nusers = 5;
        
        // A global user list
        private XPArrayList m_users;
        /// <summary>
        /// Group names in the order addgroup registers them, which puts children before their
        /// parent.
        /// </summary>
        private XPArrayList m_groups;
        /// <summary>
        /// Maps a plain group name, without suffix, to the list of its member groups and users.
        /// </summary>
        private XPHashtable m_members;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.AuthProvider, typeof(TestProvider));
        
        /// <summary>
        /// Always returns false, so no user can log in through this provider.
        /// </summary>
        public virtual bool Authenticate(IOKDBRow userRow, System.String sPassword, System.Object oSecurityToken, IPTUserInfo ptUserInfo, InternalSession session)
        {
            return false;
        }

        public virtual void ChangePassword(int nUserID, System.String sOldPassword, System.String sNewPassword, InternalSession session)
        {
        }

        public virtual bool SupportsChangePassword()
        {
            return false;
        }

        public virtual IMemberList GetGroups()
        {
            return new MemberList(this.m_groups);
        }
        
        public virtual IMemberList GetUsers()
        {
            return new MemberList(this.m_users);
        }
        
        /// <summary>
        /// Strips the "-UNIQUE" suffix that GetUniqueName adds, so "SUB0-UNIQUE" becomes "SUB0". A
        /// match at index 0 is not stripped, and an unknown name yields an empty list.
        /// </summary>
        public virtual IMemberList GetMembers(System.String sUniqueGroupName)
        {
            int n = XPStringUtility.IndexOf(sUniqueGroupName, ("-UNIQUE"));
            System.String s = null;
            if (n > 0)
            {
                s = XPStringUtility.Substring(sUniqueGroupName, 0, (n) - (0));
            }
            else
            {
                s = sUniqueGroupName;
            }
            XPArrayList mlist = (XPArrayList)m_members.GetElement(s);
            return new MemberList(mlist);
        }
        
        /// <summary> Reads the tree settings from the property bag and builds the groups and users.</summary>
        public virtual void Initialize(IXPPropertyBag pbagConfigurationInfo, IPTWebService webService)
        {
                        
            // All reads share one try block: if one key fails, the values read before it are kept
            // and the rest keep their defaults.
            try
            {
                m_tbranch = pbagConfigurationInfo.ReadAsInt("tbranch");
                m_tdepth = pbagConfigurationInfo.ReadAsInt("tdepth");
                m_csize = pbagConfigurationInfo.ReadAsInt("csize");
                m_cbranch = pbagConfigurationInfo.ReadAsInt("cbranch");
                m_cdepth = pbagConfigurationInfo.ReadAsInt("cdepth");
                this.m_nusers = pbagConfigurationInfo.ReadAsInt("nusers");
            }
            catch (System.Exception e)
            {
                logger.Error(e, "TestProvider: unable to load settings from the property bag. Using default settings.");
            }
            logger.Info("TestProvider settings: m_tbranch=" + this.m_tbranch + "; m_tdepth=" + this.m_tdepth + "; m_csize=" + this.m_csize + "; m_cbranch=" + this.m_cbranch + "; m_cdepth=" + this.m_cdepth + "; m_nusers=" + this.m_nusers);
            
            // The lists are recreated on each call, so calling Initialize again rebuilds the
            // directory from scratch.
            this.m_users = new XPArrayList();
            this.m_groups = new XPArrayList();
            this.m_members = new XPHashtable();
            
            // With the defaults (branch 2, depth 2), TOP holds SUB0 and SUB1, and each of those
            // holds two leaf groups such as SUB0_0, for 7 groups in all.
            System.String gtop = maketree(null, this.m_tbranch, this.m_tdepth);
            System.String gc = makecirc();
            if (gc != null)
            {
                addmember(gtop, gc);
            }
        }
        
        /// <summary> There is nothing to do here</summary>
        public virtual void Shutdown()
        {
        }
        
        /// <summary>
        /// Builds m_csize trees named CIRCLE0, CIRCLE1 and so on. Each CIRCLEi gets CIRCLE(i-1) as
        /// a member, and CIRCLE0 gets the last one. With 3: CIRCLE1 holds CIRCLE0, CIRCLE2 holds
        /// CIRCLE1, and CIRCLE0 holds CIRCLE2. With 1, CIRCLE0 becomes a member of itself.
        /// </summary>
        private System.String makecirc()
        {
            if (this.m_csize < 1)
            {
                return null;
            }

            System.String[] groups = new System.String[this.m_csize];
            for (int i = 0; i < this.m_csize; i++)
            {
                groups[i] = maketree("CIRCLE" + i, this.m_cbranch, this.m_cdepth);
                if (i > 0)
                {
                    addmember(groups[i], groups[i - 1]);
                }
            }
            addmember(groups[0], (System.String) groups[this.m_csize - 1]);
            return groups[0];
        }
        
        /// <summary> Add a member to a group.</summary>
        /// <param name="sParent">the group</param>
        /// <param name="sChild">the group's member, an user or another group</param>
        private void  addmember(System.String sParent, System.String sChild)
        {
            
            // The parent must already be in m_members; every caller passes a name returned by
            // maketree, which registers it.
            XPArrayList group = (XPArrayList)this.m_members.GetElement(sParent);
            group.Add(sChild);
        }
        
        /// <summary> Make up a tree of groups.</summary>
        /// <param name="s">a prefix for group names</param>
        /// <param name="branch">the branch the tree</param>
        /// <param name="level">the level of the tree</param>
        /// <returns> The top level group's name.
        /// 
        /// </returns>
        private System.String maketree(System.String s, int branch, int level)
        {
            
            XPArrayList members = new XPArrayList();
            System.String tmp;
            // Only the root gives its children the prefix SUB; deeper names append "_" and the
            // index, for example CIRCLE0 becomes CIRCLE0_0.
            if (s == null)
            {
                s = "TOP";
                tmp = "SUB";
            }
            else
            {
                tmp = s + "_";
            }
            // Groups at level 0 are leaves and hold only users.
            if (level > 0)
            {
                for (int i = 0; i < branch; i++)
                {
                    members.Add(this.maketree(tmp + i, branch, level - 1));
                }
            }
            return addgroup(s, members);
        }
        
        /// <summary> Add the group name, its generated users and all its members.</summary>
        /// <param name="sName">the name of the group</param>
        /// <param name="members">the members of the group</param>
        private System.String addgroup(System.String sName, XPArrayList members)
        {
            // User names start with "U", which MemberList.IsGroup relies on; the group names built
            // here start with TOP, SUB or CIRCLE. With 5 users the names run from U0_TOP to
            // U4_TOP.
            for (int i = 0; i < this.m_nusers; i++)
            {
                System.String uname = "U" + i + "_" + sName;
                members.Add(uname);
                this.m_users.Add(uname);
            }
            this.m_members.PutElement(sName, members);
            this.m_groups.Add(sName);
            return sName;
        }

        private class MemberList : IMemberList
        {
            private XPArrayList m_list;
            
            public MemberList(XPArrayList list)
            {
                m_list = list;
                // A null list, as returned for an unknown group, is served as an empty one.
                if (list == null)
                    m_list = new XPArrayList();
            }

            public virtual int GetCount()
            {
                return this.m_list.GetSize();
            }

            public virtual bool IsGroup(int i)
            {
                System.String str = (System.String) this.m_list.GetElement(i);
                return !XPStringUtility.StartsWith(str, ("U"));
            }

            public virtual System.String GetUniqueName(int i)
            {
                System.String str = (System.String) this.m_list.GetElement(i);
                return (str + "-UNIQUE");
            }

            public virtual System.String GetAuthName(int i)
            {
                System.String str = (System.String) this.m_list.GetElement(i);
                return (str + "-AUTH");
            }

            public virtual System.String GetLoginName(int i)
            {
                System.String str = (System.String) this.m_list.GetElement(i);
                return (str);
            }

            /// <summary>
            /// Always returns false, so every member is delivered in a single batch.
            /// </summary>
            public virtual bool HasMore()
            {
                return false;
            }
        }
    }
}
