/*
 * Authenticates by user ID and password, and kills a job by ID given a timeout in seconds.
 */
namespace com.dalrilia.server
{
	public interface IPTJobDispatcherService
	{
		void Authenticate(int ptidUserID, string bstrUserPasswd);
		void KillJob(int ptidJobID, int nSoftKillTimeoutInSeconds);
	}
}
