// Start of the UTEvent program: serializes and reads back a login, portlet use, page view, search and doc view event.
public static class Program
{
	public static void Main(string[] args)
	{
		com.dalrilia.usagetracker.openusage.UTEvent.Main(args);
	}
}
