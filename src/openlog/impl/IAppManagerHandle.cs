namespace com.dalrilia.openlog.impl
{
	/// <summary>
	/// IAppManagerHandle provides an object that tells whether the current application is running on the sender.
	/// </summary>
	public interface IAppManagerHandle
	{
		/// <summary>
		/// This reports whether the current application is running on the sender side.
		/// </summary>
		bool isRunningOnSender();

	}
}
