namespace com.dalrilia.server.impl.admin
{
	public partial class PTUpgradeSeedRowInfo
	{
		// The two 5.0 seed sections are not in the tree (only the 4.5/5.0 server config rows and
		// the 6.0 rows are): an upgrade checks and inserts no 5.0 seed rows outside PTSERVERCONFIG.
		private static PTUpgradeSeedRowInfo[] Get50SeedInfo1()
		{
			return new PTUpgradeSeedRowInfo[0];
		}

		private static PTUpgradeSeedRowInfo[] Get50SeedInfo2()
		{
			return new PTUpgradeSeedRowInfo[0];
		}
	}
}
