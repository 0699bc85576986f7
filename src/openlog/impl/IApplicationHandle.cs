namespace com.dalrilia.openlog.impl
{
	/// <summary>
	/// IApplicationHandle provides an object that can return the application object that is currently running.
	/// </summary>
	public interface IApplicationHandle
	{
		/// <summary>
		/// This returns the sender application currently running, as read by the log
		/// implementation.
		/// </summary>
		SenderApplication getApplication();

	}
}
