namespace com.dalrilia.server.impl.directory
{
	/// <summary>
	/// Allows job code to find out whether a shutdown has been requested.
	/// </summary>
	public interface IPTJobKilled
	{
		#region ${METHODS}
		#region IPTJobKilled.IsShutdownRequested
		/// <returns> true if a shutdown has been requested </returns>
        bool IsShutdownRequested();
        #endregion
		#endregion
	}
}
