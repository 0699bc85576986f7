namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// One restriction on a column, with an operator and an integer value; pNext chains
	/// restrictions into a singly linked list and starts null.
	/// </summary>
	public class OMQueryRestriction
	{
	  public string pszDBColumn;
	  public int vPropValue;
	  public int nOperator;
	  public OMQueryRestriction pNext;

	  /// <summary>
	  /// The filter argument becomes nOperator and value becomes vPropValue.
	  /// </summary>
	  public OMQueryRestriction(string column, int filter, int value)
	  {
		pszDBColumn = column;
		nOperator = filter;
		vPropValue = value;
		pNext = null;
	  }

	  public virtual void SetValue(int value)
	  {
		vPropValue = value;
	  }
	}
}
