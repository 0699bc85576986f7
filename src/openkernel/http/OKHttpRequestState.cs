namespace com.dalrilia.openkernel.http
{
	/// <summary> Enum class for the status of an HTTP request.  There are two states you can poll:
	/// any status, and a terminal status.
	/// 
	/// Any Status: This variable monitors the current activity of the system.  A request 
	/// constantly changes its value as it is passed from the request queue to the 
	/// DNS resolution subsystem, to the connection subsystem, to the response
	/// subsystem, to its final destination.
	/// 
	/// The terminal status: This variable concerns the disposition of the request only
	/// if that request has reached a final status from which it will never
	/// proceed.
	/// </summary>
	
	public class OKHttpRequestState
	{
		
		/// <summary>
		/// Not terminal: the status before submission.
		/// </summary>
		public static readonly OKHttpRequestState INITIALIZING                  = new OKHttpRequestState(-1, "Request object has not been submitted.");
		public static readonly OKHttpRequestState RESOLVING_HOSTNAME            = new OKHttpRequestState(0, "Waiting for the DNS resolution to complete.");
		public static readonly OKHttpRequestState CONNECTING_TO_HOST            = new OKHttpRequestState(1, "Trying to establish a socket connection to the remote host.");
		public static readonly OKHttpRequestState SENDING_REQUEST_HEADERS       = new OKHttpRequestState(2, "Sending request headers to the remote host.");
		public static readonly OKHttpRequestState SENDING_REQUEST_BODY          = new OKHttpRequestState(3, "Sending request body to the remote host.");
		public static readonly OKHttpRequestState WAITING_FOR_RESPONSE          = new OKHttpRequestState(4, "Waiting for the response from the remote host.");
		public static readonly OKHttpRequestState RECEIVING_RESPONSE_HEADERS    = new OKHttpRequestState(5, "Receiving response data from the remote host.");
		public static readonly OKHttpRequestState RECEIVING_RESPONSE_BODY       = new OKHttpRequestState(6, "Receiving response body from the remote host.");
		public static readonly OKHttpRequestState DONE                          = new OKHttpRequestState(7, "Processing of this request has completed successfully.", true);
		/// <summary>
		/// ERROR and CANCELED share ID 8, so the ID alone cannot tell them apart; compare the
		/// instances instead.
		/// </summary>
		public static readonly OKHttpRequestState ERROR                         = new OKHttpRequestState(8, "There was an error while processing this request.", true);
		public static readonly OKHttpRequestState CANCELED                      = new OKHttpRequestState(8, "The request was canceled by the client.", true);
		/// <summary>
		/// Terminal for this request even though a follow-on request continues the work.
		/// </summary>
		public static readonly OKHttpRequestState LINKED                        = new OKHttpRequestState(9, "Processing of this request has completed successfully and another request was issued.", true);
		/// <summary>
		/// Marked terminal because control passes to the client while the body is still streaming.
		/// </summary>
		public static readonly OKHttpRequestState STREAMING                     = new OKHttpRequestState(10, "The body of the response is being streamed through. Control passed to the client app.", true);
		
		private int m_iStatusID;
		private System.String m_strDescription;
		private bool m_bIsTerminalState;
		
		private OKHttpRequestState()
		{
		}
		
		/// <summary>
		/// Creates a non-terminal state.
		/// </summary>
		public OKHttpRequestState(int iStatusID, System.String strDescription) : this(iStatusID, strDescription, false)
		{
		}
		
		public OKHttpRequestState(int iStatusID, System.String strDescription, bool bIsTerminalState)
		{
			m_iStatusID = iStatusID;
			m_strDescription = strDescription;
			m_bIsTerminalState = bIsTerminalState;
		}
		
		public virtual int GetStatusID()
		{
			return m_iStatusID;
		}
		
		public virtual System.String GetStatusDescription()
		{
			return m_strDescription;
		}
		
		public virtual bool IsTerminalState()
		{
			return m_bIsTerminalState;
		}
	}
}
