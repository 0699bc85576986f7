/*
 * Declares a community that holds pages, members, subcommunities, mandatory group members, owner
 * info, tab order, a site map root, template, header and footer IDs, and flags for disabling the
 * site map and inheriting the template.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTCommunity : IPTPageContainer, IPTPreferencesContext, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		/// <summary>
		/// AddPage returns the new page's int ID, which RemovePage, OpenPage and the ResetPage*
		/// methods take as nPageID.
		/// </summary>
		int AddPage(System.String strPageName, int nPageType, int nPageTemplateID, int nFromCommunityTemplate);
		
		void  RemovePage(int nPageID);
		
		IPTMyPortal OpenPage(int nPageID);
		
		IPTQueryResult QueryMembers(int nMemberType);
		
		IPTQueryResult QuerySubcommunities();
		
		/// <summary>
		/// Adding a mandatory group member needs a member type, but removing one needs only the
		/// group ID.
		/// </summary>
		void  AddMandatoryGroupMember(int nGroupID, int nMemberType);
		
		void  RemoveMandatoryGroupMember(int nGroupID);
		
		System.String GetOwnerInfo();
		
		void  SetOwnerInfo(System.String strOwnerInfo);
		
		int GetMandatoryTabOrder();
		
		void  SetMandatoryTabOrder(int nMandatoryTabOrder);
		
		void  ResetPageName(int nPageID, System.String strPageName);
		
		void  ResetPageURL(int nPageID, System.String strURL);
		
		void  ResetPageType(int nPageID, int nPageType);
		
		IPTSiteMapFolder GetSiteMapRoot();
		
		void  ResetPagePageTemplateID(int nPageID, int nPageTemplateID);
		
		int GetCommunityTemplateID();
		
		void  SetCommunityTemplateID(int nCommunityTemplateID);
		
		int GetHeaderID();
		
		void  SetHeaderID(int nHeaderID);
		
		int GetFooterID();
		
		void  SetFooterID(int nFooterID);
		
		bool GetSiteMapDisabled();
		
		void  SetSiteMapDisabled(bool bValue);
		
		bool GetInheritCommunityTemplate();
		
		void  SetInheritCommunityTemplate(bool bInheritCommunityTemplate);
	}
}
