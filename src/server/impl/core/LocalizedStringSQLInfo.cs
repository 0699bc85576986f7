/*
 * Plain holder pairing a class ID with the table and column names for that class's localized name
 * and description strings. The constructor copies each argument into the public field of the same
 * name without validation, so any string may be null.
 */
namespace com.dalrilia.server.impl.core
{

	/// <summary>
	/// @exclude This is an internal class not meant for public consumption.
	/// </summary>
	public class LocalizedStringSQLInfo
	{
	  public int classID;
	  public string tableName;
	  public string objectIDColumnName;
	  public string isLocalizedColumnName;
	  public string langColumnName;
	  public string nameColumnName;
	  public string descColumnName;

	  public LocalizedStringSQLInfo(int classID, string tableName, string objectIDColumnName, string isLocalizedColumnName, string langColumnName, string nameColumnName, string descColumnName)
	  {
		this.classID = classID;
		this.tableName = tableName;
		this.objectIDColumnName = objectIDColumnName;
		this.isLocalizedColumnName = isLocalizedColumnName;
		this.langColumnName = langColumnName;
		this.nameColumnName = nameColumnName;
		this.descColumnName = descColumnName;
	  }

	}

}
