namespace com.dalrilia.server.impl.users.providers
{
	using System;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using IXPEnumerator = com.dalrilia.openfoundation.util.IXPEnumerator;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPDocument = com.dalrilia.openfoundation.xml.dom.XPDocument;
	using XPElement = com.dalrilia.openfoundation.xml.dom.XPElement;
	using XPBuilder = com.dalrilia.openfoundation.xml.dom.XPBuilder;

	/// <summary>
	/// 
	/// 			AWSMemberList is a list of results from an IAuthProvider.
	/// 			These lists can be of type GROUP (containing group names), USER
	/// 			(containing user loginnames), or MEMBER (containing unique names
	/// 			and flags for whether they are groups).
	/// 			The constructor takes a list of Raw XML strings, where each entry is an 
	/// 			XML Document whose root element is SecureObject and contains the 
	/// 			following attributes:
	/// 			Name = an alternate name for the object (may often be the same as the loginname)
	/// 			AuthName = the identifier for this user.
	/// 			UniqueName = the unique name of the object.
	/// 
	/// 			UniqueName may return the full DN of a user, which is generally implemented in
	/// 			the AuthSources that scan directory services. For sources such as SQL, however, we
	/// 			do not have a way to return a DN.  In those cases, unique name may typically
	/// 			just be the login name (AuthName).
	/// 
	/// 			Example XML Document in String form (this string would be the contents of ONE
	/// 			of the Raw XML strings to be passed in):
	/// 				"&lt;SecureObject Name="ProvPerson" AuthName="ProvPerson"/&gt;"
	/// 			
	/// 			For a MEMBER type list:
	/// 			GroupUniqueName = the unique group name.  If it is set, this member is a group
	/// 			and the group unique name is returned as its unique name; otherwise this
	/// 			member is a user.
	/// </summary>
	public class AWSMemberList : IMemberList
	{
		private const System.String SECUREOBJECTTAG = "SecureObject";
		private const System.String NAMEATTR = "Name";
		private const System.String AUTHNAMEATTR = "AuthName";
		private const System.String UNIQUENAMEATTR = "UniqueName";
		private const System.String GROUPUNIQUENAMEATTR = "GroupUniqueName";
		
		/// <summary>Returns the number of users in the list.</summary>
		virtual public int GetCount()
		{
			return m_aNames.Length;
		}
		
		/// <summary>Indicates whether ANY members are in the list at all.</summary>
		virtual public bool HasMore()
		{
			// This only reports whether the list is non-empty. It does not track a read position.
			return m_aNames.Length > 0;
		}
		
		/// <summary>Reads Raw XML, provided from an AWS, and populates the list.</summary>
		/// <param name="aNames">Array of xml strings.  See class doc above for format.
		/// </param>
		public AWSMemberList(System.String[] aNames, AWSMemberList.ListType type)
		{
			// A null array becomes an empty list, so the count is 0 and any indexed getter throws
			// from Init.
			if (aNames == null)
				m_aNames = new System.String[0];
			else
				m_aNames = aNames;
			
			m_type = type;
			// For USER and GROUP lists this flag is fixed by the list type. Only MEMBER lists
			// reset it per row in Init.
			m_bIsGroup = m_type == ListType.GROUP;
		}
		
		virtual public bool IsGroup(int i)
		{
			/// <summary>Return one row from the list.
			/// 
			/// </summary>
			/// <param name="i">is the index to the array, where the first entry (0)
			/// is the first entry added.
			/// </param>
			Init(i);
			return m_bIsGroup;
		}
		
		virtual public System.String GetUniqueName(int i)
		{
			Init(i);
			return m_sUniqueName;
		}
		
		virtual public System.String GetAuthName(int i)
		{
			Init(i);
			return m_sAuthName;
		}
		
		virtual public System.String GetLoginName(int i)
		{
			Init(i);
			return m_sLoginName;
		}
		
		/// <summary>
		/// Instances are compared by reference. The private constructor keeps the set to these
		/// three values.
		/// </summary>
		public sealed class ListType
		{
			private ListType()
			{
				return ;
			}
			
			public static readonly ListType USER = new ListType();
			public static readonly ListType GROUP = new ListType();
			public static readonly ListType MEMBER = new ListType();
		}

		private static readonly OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.User, typeof(AWSMemberList));
		
		private readonly System.String[] m_aNames;
		private readonly ListType m_type;
		private System.String m_sUniqueName;
		private System.String m_sAuthName;
		private System.String m_sLoginName;
		private bool m_bIsGroup;
		/// <summary>
		/// Starts at -1 so the first call for any valid index parses its row.
		/// </summary>
		private int m_nCurrent = - 1;


		private void  Init(int i)
		{
			// Consecutive getters for the same index parse the XML only once.
			if (i == m_nCurrent)
			{
				return ;
			}
			if (i >= m_aNames.Length)
			{
				throw new XPException("AWSMemberList: no member at position " + i + "; list only contains " + m_aNames.Length + " elements.");
			}

			// Cleared before parsing, so a row with an invalid root or missing attributes never
			// reports the previous row's names.
			m_sLoginName = m_sUniqueName = m_sAuthName = null;
			XPDocument doc = com.dalrilia.openfoundation.xml.dom.XPBuilder.LoadDocumentFromString(m_aNames[i]);
			
			XPElement root = doc.GetDocumentElement();
			
			if (root == null || !SECUREOBJECTTAG.Equals(root.GetTagName()))
			{
				logger.Error("AWSMemberList: member " + i + "has an invalid root element. Raw XML: " + m_aNames[i]);
				return ;
			}
			
			// Set only after the root is validated. An invalid row is therefore parsed again on
			// every call and keeps returning null names.
			m_nCurrent = i;
			
			if (m_type == ListType.MEMBER)
			{
				//Assume it's a user:
				m_bIsGroup = false;
				
				//If GROUPUNIQUENAME is set,
				//this member is a group.  Set the uniqueName
				//and it's a group.
				System.String groupUNQName = root.GetAttribute(GROUPUNIQUENAMEATTR);
				// A group member returns here with only its unique name. Its auth and login names
				// stay null.
				if (groupUNQName != null && groupUNQName.Length > 0)
				{
					m_sUniqueName = groupUNQName;
					m_bIsGroup = true;
					return ;
				}
			}
			
			// Users, and every row of USER or GROUP lists, take all three names from the
			// attributes.
			m_sUniqueName = root.GetAttribute(UNIQUENAMEATTR);
			m_sAuthName = root.GetAttribute(AUTHNAMEATTR);
			m_sLoginName = root.GetAttribute(NAMEATTR);
		}
	}
}
