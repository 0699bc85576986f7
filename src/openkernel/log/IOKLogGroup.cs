namespace com.dalrilia.openkernel.log
{
	/// <summary>
	/// A named group of log components and groups, whose levels are switched together.
	/// </summary>
	public interface IOKLogGroup
	{
		System.String GetName();
		bool AddComponent(IOKLogComponent component);
		bool AddComponents(IOKLogComponent[] components);
		bool AddGroup(IOKLogGroup group);
		bool AddGroups(IOKLogGroup[] groups);
		void Enable(IOKLogLevel level, bool enable);
		void EnableAllLevels(bool enable);
	}
}
