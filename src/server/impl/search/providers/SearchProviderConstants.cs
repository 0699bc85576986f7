/*
 * Names and values for the federated BasicSearch SOAP exchange: action and namespace URIs, request
 * argument names, reply element names, and the HTTP method and header strings for the POST. The
 * reply element names match the strings PTFederatedSearchResponse.Initialize reads from the
 * envelope.
 */
using System;
namespace com.dalrilia.server.impl.search.providers
{
	public class SearchProviderConstants
	{
		/// <summary>
		/// Same key PTFederatedSearchResponse passes to the web service to get the base URL for
		/// resolving result URLs.
		/// </summary>
		public const string PT_PROPBAG_HTTPSWS_SEARCHURL = "PTC_HTTPSWS_SEARCHURL";
		/// <summary>
		/// Equals PT_SOAP_ACTION followed by Search. and PT_SOAP_WSDL_METHODS_BASICSEARCH, and also
		/// PT_SOAP_NAMESPACE_SEARCH joined by a dot to that method name.
		/// </summary>
		public static readonly string PT_SOAP_ACTIONURIS_SEARCH_BASICSEARCH = "urn:dalrilia-com:Search.BasicSearch";
		public const int g_lTokenLifeTime = 10;
		public const string PT_SOAP_NAMESPACE_SCHEMA = "http://www.dalrilia.com/xmlschemas/sws/";
		public const string PT_SOAP_NAMESPACE_SEARCH = "urn:dalrilia-com:Search";
		public const string PT_SOAP_ACTION = "urn:dalrilia-com:";
		public const string PT_SOAP_WSDL_METHODS_BASICSEARCH = "BasicSearch";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_SEARCHSTRING = "SearchString";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_REQUESTINGPORTAL = "RequestingPortal";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_REQUESTINGPORTALPASSWORD = "RequestingPortalPassword";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_REQUESTINGUSER = "RequestingUser";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_NUMBERTOSKIP = "NumberToSkip";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_MAXIMUMRETURN = "MaximumReturn";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_USERPREFS = "UserPreferences";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_USERINFO = "UserInfo";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_USERID = "UserID";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_FEDERATEDPORTALID = "FederatedPortalID";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_ADMINSETTINGS = "Settings";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_LOGINTOKEN = "LoginToken";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_PORTALUUID = "PortalUUID";
		public const string PT_SOAP_SEARCH_PROVIDER_WSDL_ARGS_SOAPAPIURL = "SoapApiUrl";
		/// <summary>
		/// BasicSearchResult is the node the response selects first, and the four names after it
		/// are read beneath that node.
		/// </summary>
		public const string PT_SEARCH_WSDL_RETVAL = "BasicSearchResult";
		public const string PT_SEARCH_WSDL_TOTALNUMBERHITS = "TotalNumberOfHits";
		public const string PT_SEARCH_WSDL_SEARCHRESULTLIST = "SearchResultList";
		public const string PT_SEARCH_WSDL_SKIPPED = "NumberSkipped";
		public const string PT_SEARCH_WSDL_ERRORCODE = "ResultCode";
		public const string PT_SEARCH_WSDL_ERRORMESSAGE = "ResultMessage";
		public const string g_sURLPrefix = "http://";
		public const string g_sSecureURLPrefix = "https://";
		public const string g_sMethod = "POST";
		public const string g_sContentTypeHeaderName = "Content-Type";
		public const string g_sContentTypeHeaderValue = "text/xml; charset=\"UTF-8\"";
		public const string g_sNoCacheHeaderName = "Cache-Control";
		public const string g_sNoCacheHeaderValue = "no-cache\r\nPragma: no-cache";
		public const string g_sActionHeaderName = "SOAPAction";
	}
}
