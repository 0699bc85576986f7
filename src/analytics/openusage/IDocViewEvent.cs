/*
 * Document-view event contract that adds a document id, a query id string and a
 * collaboration-document flag to the portal properties.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public interface IDocViewEvent : IASPortalEvent, IASEvent
	{
		int getDocId();
		void setDocId(int docID);
		String getQueryId();
		void setQueryId(String str);
		bool isCollabDoc();
		void setCollabDoc(bool isCollabDoc);
	}
}
