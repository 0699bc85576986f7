/*
 * Holds a domain name and a flag for synchronizing all of it.
 */
using System ;

namespace com.dalrilia.server
{
	public interface IPTSyncSingleNTDomain 
	{
		String GetDomainName();
		void SetDomainName(String Value);

		bool GetSynchronizeAll();
		void SetSynchronizeAll(bool Value);
	}
}
