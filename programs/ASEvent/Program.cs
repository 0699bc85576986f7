// Start of the ASEventImpl program: serializes and reads back an analytics login event.
using com.dalrilia.analytics.openusage.impl;

public static class Program
{
	public static void Main(string[] args)
	{
		// The round trip reports itself only through the part's debug log: echo it on the console.
		Logger.setLoggingLevel(Logger.DEBUG);
		Logger.setConsoleLogging(true);
		ASEventImpl.Main(args);
	}
}
