namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Describes one property as its database column, property ID, value type and maximum size; the
	/// constructor stores the arguments unchecked.
	/// </summary>
	public class OMPropInfo
	{
	  public string pszDBColumn;
	  public int nPropID;
	  public System.Type vtPropType;
	  public int nMaxSize;

	  public OMPropInfo(string name, int id, System.Type type, int size)
	  {
		pszDBColumn = name;
		nPropID = id;
		vtPropType = type;
		nMaxSize = size;
	  }
	}
}
