using System ;
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.server
{
	/// <summary>
	/// Credentials, cookies and headers that single sign-on forwards on the user's behalf to
	/// external servers.
	/// </summary>
	public interface IPTSSOInfo 
	{
		// external sso credentials 
		String GetBasicAuthName() ;
		/// <summary>
		/// Name and password are kept as separate values and are read back separately.
		/// </summary>
		void SetBasicAuthName(String Value) ;

		String GetBasicAuthPassword() ;
		void SetBasicAuthPassword(String Value) ;

		// ref: BasicAuthNameValueCollection
		int GetTotalNumCookies();
		
		// ref: CookieValueCollection 'index' must be between 0 and number of elements (see GetTotalNumCookies) - 1
		IPTCookieInfo GetCookieOfIndex(int lIndex);  

		// Adding cookie only supports SESSION cookies
		void AddSecureSessionCookie(String bstrCookieName, String bstrCookieValue, 
			XPDateTime dtExpires, 
			String bstrPath, String bstrDomain, bool bSecure);

		// Set secure headers
		Object[] GetSecureHeaders();
		/// <summary>
		/// Adds one header per call; GetSecureHeaders returns everything added so far.
		/// </summary>
		void AddOneSecureHeader(String bstrSecureHeader);

	}
}
