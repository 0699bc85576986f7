/*
 * Initialized from an encrypted token and a session, then returns a card and its data source,
 * either as objects or as IDs.
 */
using System ;
using com.dalrilia.openfoundation.util ;
 

namespace com.dalrilia.server
{
	public interface IPTTokenAccess : IPTUnknown
	{
		void Initialize(String bstrEncryptedToken, IPTSession pSession);
		IPTCard GetCard();
		int GetCardID();
		IPTDataSource GetDataSource();
		int GetDataSourceID();
	}
}
