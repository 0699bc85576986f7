/*
 * Builds a log analysis request for a date range over a connection. It lets the caller set the log
 * directory, query tag and number of top queries on the native request, and runs it with Execute,
 * which wraps the native result in a PRFLogAnalysisResponse.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFLogAnalysisRequest = com.dalrilia.openkernel.IRFLogAnalysisRequest;
	
	/// <summary>
	/// Log analysis request bound to a connection and wrapping a native request.
	/// </summary>
	public class PRFLogAnalysisRequest : PRFProxy, ISearchLogAnalysisRequest
	{
		private PRFConnection _con;
		private IRFLogAnalysisRequest _peer;

		public PRFLogAnalysisRequest(ISearchConnection con, int startYear, int startMonth, int startDay, int endYear, int endMonth, int endDay)
		{
			_con = con as PRFConnection;
			// Both System.DateTime values are built inside the lambda given to Call. An impossible
			// date, such as month 13 or day 31 of a 30-day month, raises
			// ArgumentOutOfRangeException there, before any native request exists.
			_peer = Call(() => new IRFLogAnalysisRequest(PRFConnection.Peer(con), new System.DateTime(startYear, startMonth, startDay), new System.DateTime(endYear, endMonth, endDay)));
		}

		override public void Free()
		{
		}

		public virtual void SetLogDir(System.String logDir) { _peer.SetLogDir(logDir); }
		public virtual void SetQueryTag(System.String queryTag) { _peer.SetQueryTag(queryTag); }
		public virtual void SetNumTopQueries(int numTopQueries) { _peer.SetNumTopQueries(numTopQueries); }

		public virtual ISearchLogAnalysisResponse Execute()
		{
			return new PRFLogAnalysisResponse(Call(() => _peer.Execute()));
		}
	}
}
