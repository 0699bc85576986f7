namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// The lock state of an object's server context (IPTServerContext.GetLockState): a stored
	/// object is unlocked (0) or locked (1), a new unsaved one is local (2). ServerOnly is a
	/// lock the server holds for itself, which no lock token reports.
	/// </summary>
	public enum LockingState
	{
		Unlocked = 0,
		Locked = 1,
		Local = 2,
		ServerOnly = 3
	}
}
