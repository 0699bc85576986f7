/*
 * Read-only pairing of a property ID with a column name; the private fields are set only by the
 * constructor and read through the two getters.
 */
namespace com.dalrilia.server.impl.core
{
	public class PropInfo
	{

	  public PropInfo(int propID, string columnName)
	  {
		this.propID = propID;
		this.columnName = columnName;
	  }

	  public virtual int GetPropID()
	  {
		return propID;
	  }

	  public virtual string GetColumnName()
	  {
		return columnName;
	  }

	  private int propID;

	  private string columnName;
	}
}
