// Start of the ConfigVerify program: ConfigVerify <configfolder> <contextname> checks the database, a Guest
// login and the search server of that configuration.
public static class Program
{
	public static void Main(string[] args)
	{
		com.dalrilia.server.impl.test.ConfigVerify.Main(args);
	}
}
