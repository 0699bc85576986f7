/*
 * Declares log analysis over a start and end XPDateTime and a top-query count, returning the
 * current report as a property bag. Stored reports are listed, fetched and deleted by int ID.
 */
using xp = com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTLogAnalysis : IPTUnknown
	{
		xp.IXPPropertyBag GetCurrentReport();
		xp.XPDateTime GetEndDate();
		void SetEndDate(xp.XPDateTime Value);
		xp.XPDateTime GetStartDate();
		void SetStartDate(xp.XPDateTime Value);
		int GetNumTopQueries();
		void SetNumTopQueries(int Value);
		xp.IXPPropertyBag GetReport(int id);
		IPTQueryResult QueryReportList(IPTSession Session);
		void DeleteReport(int id);
	}
}
