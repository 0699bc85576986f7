namespace com.dalrilia.openkernel.http
{
	/// <summary> Http status codes, organized by:
	/// 
	///   status code
	///   numeric constant identifying the status code
	///   http phrase associated with the status code
	///   reason phrase that describes the status code
	///   
	///  Derived from the HTTP 1.0 specification.
	/// 
	///  Nomenclature of the classes:
	/// 
	/// 
	///  Class one(1xx):    Informational
	///  Class two(2xx):    Success
	///  Class three(3xx):  Redirection
	///  Class four(4xx):   Client Error
	///  Class five(5xx):   Server Error
	/// </summary>
	/// 
	
	public class OKHttpResponseCode
	{
		
		// Information codes (100 - 199).
		// These indicate that the recipient of the request should simply continue.
		/// <summary>HttpResponse vocabluary for Continue. </summary>
		public const int CONTINUE = 100;
		
		// Success codes(200 - 299)
		// Indicates that the recipient of the request successfully performed some action which was requested.
		/// <summary>HttpResponse vocabluary for OK. </summary>
		public const int OK = 200;
		/// <summary>HttpResponse vocabluary for Created. </summary>
		public const int CREATED = 201;
		/// <summary>HttpResponse vocabluary for Accepted. </summary>
		public const int ACCEPTED = 202;
		/// <summary>HttpResponse vocabluary for Partial. </summary>
		public const int PARTIAL = 203;
		/// <summary>HttpResponse vocabluary for No Content. </summary>
		public const int NO_CONTENT = 204;
		/// <summary>HttpResponse vocabluary for Reset Content. </summary>
		public const int RESET_CONTENT = 205;
		/// <summary>HttpResponse vocabluary for Partial Content. </summary>
		public const int PARTIAL_CONTENT = 206;

		// Redirection codes(300-399)
		// indicates that further action must be taken in order to carry out the requested action
		/// <summary>HttpResponse vocabluary for Ambiguous. </summary>
		public const int AMBIGUOUS = 300;
		/// <summary>HttpResponse vocabluary for Redirect. </summary>
		public const int REDIRECT = 301;
		/// <summary>HttpResponse vocabluary for Temporary Redirect. </summary>
		public const int TEMP_REDIRECT = 302;
		/// <summary>HttpResponse vocabluary for Redirecting with a Different Method. </summary>
		public const int REDIRECT_METHOD = 303;
		/// <summary>HttpResponse vocabluary for Not Modified. </summary>
		public const int NOT_MODIFIED = 304;
		/// <summary>HttpResponse vocabluary for Use Proxy. </summary>
		public const int USE_PROXY = 305;
		/// <summary>HttpResponse vocabluary for Redirecting while Preserving HTTP Verb. </summary>
		public const int REDIRECT_KEEP_VERB = 307;
		
		// Client Error codes(400 - 499)
		// This indicates some client error due to bad syntax of the authorization requirement failure
		/// <summary>HttpResponse vocabluary for Bad Request. </summary>
		public const int BAD_REQUEST = 400;
		/// <summary>HttpResponse vocabluary for Access Denied. </summary>
		public const int AUTH_REQUIRED = 401;
		/// <summary>HttpResponse vocabluary for Payment Required. </summary>
		public const int PAYMENT_REQ = 402;
		/// <summary>HttpResponse vocabluary for Forbidden. </summary>
		public const int FORBIDDEN = 403;
		/// <summary>HttpResponse vocabluary for Not Found. </summary>
		public const int NOT_FOUND = 404;
		/// <summary>HttpResponse vocabluary for Method Not Allowed. </summary>
		public const int BAD_METHOD = 405;
		/// <summary>HttpResponse vocabluary for Not acceptable. </summary>
		public const int NONE_ACCEPTABLE = 406;
		/// <summary>HttpResponse vocabluary for Proxy Authentication Required. </summary>
		public const int PROXY_AUTH_REQ = 407;
		/// <summary>HttpResponse vocabluary for Request Time-Out. </summary>
		public const int REQUEST_TIMEOUT = 408;
		/// <summary>HttpResponse vocabluary for Conflict. </summary>
		public const int CONFLICT = 409;
		/// <summary>HttpResponse vocabluary for Gone. </summary>
		public const int GONE = 410;
		/// <summary>HttpResponse vocabluary for Length Required. </summary>
		public const int LENGTH_REQUIRED = 411;
		/// <summary>HttpResponse vocabluary for Precondition Failed. </summary>
		public const int PRECOND_FAILED = 412;
		/// <summary>HttpResponse vocabluary for Request Entity Too Large. </summary>
		public const int REQUEST_TOO_LARGE = 413;
		/// <summary>HttpResponse vocabluary for Request-URI Too Long. </summary>
		public const int URI_TOO_LONG = 414;
		/// <summary>HttpResponse vocabluary for Unsupported Media Type. </summary>
		public const int UNSUPPORTED_MEDIA = 415;
		/// <summary>HttpResponse vocabluary for Requested Range Not Satisfiable. </summary>
		public const int REQUESTED_RANGE_NOT_SATISFIABLE = 416;
		/// <summary>HttpResponse vocabluary for Expectation Failed. </summary>
		public const int EXPECTATION_FAILED = 417;
		/// <summary>HttpResponse vocabluary for Retry With. </summary>
		public const int RETRY_WITH = 449;
		
		
		// Server Error codes(500 - 599)
		// The server has failed to fulfill an apparently valid request.
		/// <summary>HttpResponse vocabluary for Server Error. </summary>
		public const int SERVER_ERROR = 500;
		/// <summary>HttpResponse vocabluary for Not Implemented. </summary>
		public const int NOT_IMPLEMENTED = 501;
		/// <summary>HttpResponse vocabluary for Bad Gateway. </summary>
		public const int BAD_GATEWAY = 502;
		/// <summary>HttpResponse vocabluary for Service Unavailable. </summary>
		public const int SERVICE_NA = 503;
		/// <summary>HttpResponse vocabluary for Gateway Timeout. </summary>
		public const int GATEWAY_TIMEOUT = 504;
		/// <summary>HttpResponse vocabluary for HTTP version not supported. </summary>
		public const int VERSION_NOT_SUP = 505;

		/// <summary>
		/// Treats every code from 400 up as an error, including unknown codes above 505; 1xx to 3xx
		/// are not errors.
		/// </summary>
		public static bool IsError(int iResponseCode)
		{
			return ((iResponseCode >= OKHttpResponseCode.BAD_REQUEST));
		}
	}
}
