namespace com.dalrilia.openkernel.util
{
	/// <summary>
	/// A package of SQL statements: each row is {flag, vendor, key, statement}, the form
	/// OpenQueryHelper reads.
	/// </summary>
	public interface IPkgSQL
	{
		string[][] RegisterQueries();
	}
}
