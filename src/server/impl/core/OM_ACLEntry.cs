namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Pairs a group ID with its access level and a name, stored unchecked.
	/// </summary>
	public class OM_ACLEntry
	{
	  public int nGroupID;
	  public int nAccessLevel;
	  public string pszName;

	  public OM_ACLEntry(int group, int access, string name)
	  {
		nGroupID = group;
		nAccessLevel = access;
		pszName = name;
	  }
	}
}
