/*
 * Declares audit message queries, discarding of old messages, change-history lookups, switching
 * auditing and global auditing on or off with a mask, and archive path and retention day settings.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAuditManager : IPTUnknown
	{
		/// <summary>
		/// Results are paged by lSkipMsgs and lNumMsgs. Columns come from lPropIDMask, the message
		/// kinds from lAuditTypeMask, and the filter from the jagged vQueryFilter, while sortVal
		/// picks the order.
		/// </summary>
		IPTQueryResult QueryAuditMsgs(int lPropIDMask, int lAuditTypeMask, int lSkipMsgs, int lNumMsgs, System.Object[][] vQueryFilter, int sortVal);
		
		/// <summary>
		/// Two separate cutoff times are taken, and the int result is returned to the caller.
		/// </summary>
		int DiscardOldAuditMsgs(int lAuditTypeMask, com.dalrilia.openfoundation.util.XPDateTime dtCutoffMsgTime, com.dalrilia.openfoundation.util.XPDateTime dtCutoffMsgTimeLog);
		
		/// <summary>
		/// History is scoped to one class ID and an int array of object IDs, and is paged like
		/// QueryAuditMsgs.
		/// </summary>
		IPTQueryResult QueryChangedHistory(int lPropIDMask, int lAuditTypeMask, int lClassID, int[] vsaObjectIDs, int lSkipMsgs, int lNumMsgs);
		
		void  TurnOffAuditing();
		
		void  TurnOnAuditing(int lAuditMask);
		
		void  TurnOffGlobalAuditing();
		
		void  TurnOnGlobalAuditing(int lAuditMask);
		
		int GetAuditingState();
		
		System.String GetArchivePath();
		
		int GetDaysInDB();
		
		int GetDaysInArchive();
		
		void  SetArchivePath(System.String pbstrArchivePath);
		
		void  SetDaysInDB(int lDaysInDB);
		
		void  SetDaysInArchive(int lDaysInArchive);
	}
}
