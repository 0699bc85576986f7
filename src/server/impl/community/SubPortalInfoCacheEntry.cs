/*
 * Holds a read-once copy of one subportal's name, description, access list and display settings
 * for the cache. Initialize fills every field from the subportal, which it opens through an
 * impersonated session. The getters then return those stored values without reading the subportal
 * again, so later changes to it are not seen by this entry.
 */
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.community
{
	public class SubPortalInfoCacheEntry : DalriliaObjectCacheEntry
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(SubPortalInfoCacheEntry));
		/// <summary>
		/// -1 marks an entry that Initialize has not yet filled, and it is the guard that stops a
		/// second initialization.
		/// </summary>
		private int m_nSubPortalID = -1;
		private string m_strSubPortalName;
		private string m_strSubPortalDesc;
		private int m_nHeaderID = 0;
		private int m_nFooterID = 0;
		private int m_nAccessType = 0;
		private int m_nDefaultFirstPageType = 0;
		private int m_nFirstPageID = 0;
		private int m_nNavigationScheme = 0;
		private int m_nMandatoryLinksID = 0;
		private int m_nRRAccessType = 0;
		private string m_strStyleSheet = null;
		private bool m_bLayoutEnabled = true;
		private string m_strLayoutOptions = null;
		private IPTAccessList m_ptACL;
		public virtual bool Initialize(int nSubPortalID, InternalSession internalsession)
		{
			// Initializing a second time throws rather than overwriting an entry the cache may
			// already hand out.
			if (-1 != this.m_nSubPortalID)
			{
				throw base.ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
			}
			// The subportal is read through the session returned by
			// DangerousImpersonateUserLight(1), not through the caller's own session.
			IPTSession iPTSession = internalsession.DangerousImpersonateUserLight(1);
			IPTSubPortal iPTSubPortal = (IPTSubPortal)iPTSession.GetSubPortals().Open(nSubPortalID, false);
			// The ID is stored only after Open returns, so if opening throws, the entry stays at
			// -1 and can still be initialized.
			this.m_nSubPortalID = nSubPortalID;
			this.m_strSubPortalName = iPTSubPortal.GetName();
			this.m_strSubPortalDesc = iPTSubPortal.GetDescription();
			this.m_ptACL = iPTSubPortal.GetACL();
			this.m_nHeaderID = iPTSubPortal.GetHeaderID();
			this.m_nFooterID = iPTSubPortal.GetFooterID();
			this.m_nAccessType = iPTSubPortal.GetAccessType();
			this.m_nDefaultFirstPageType = iPTSubPortal.GetDefaultFirstPageType();
			this.m_nFirstPageID = iPTSubPortal.GetDefaultFirstPage();
			this.m_nNavigationScheme = iPTSubPortal.GetNavigationScheme();
			this.m_nMandatoryLinksID = iPTSubPortal.GetMandatoryLinksID();
			this.m_nRRAccessType = iPTSubPortal.GetRelatedResourcesAccessType();
			this.m_strStyleSheet = iPTSubPortal.GetStyleSheet();
			this.m_bLayoutEnabled = iPTSubPortal.GetLayoutEnabled();
			this.m_strLayoutOptions = iPTSubPortal.GetLayoutOptions();
			return true;
		}
		public override int GetObjectID()
		{
			return this.m_nSubPortalID;
		}
		/// <summary>
		/// The session argument is ignored, and the name cached by Initialize is returned.
		/// </summary>
		public override string GetName(InternalSession internalsession)
		{
			return this.m_strSubPortalName;
		}
		public override string GetDescription(InternalSession internalsession)
		{
			return this.m_strSubPortalDesc;
		}
		public override IPTAccessList GetACL()
		{
			return this.m_ptACL;
		}
		public virtual int GetAccessType()
		{
			return this.m_nAccessType;
		}
		public virtual int GetDefaultFirstPageType()
		{
			return this.m_nDefaultFirstPageType;
		}
		public virtual int GetFirstPageID()
		{
			return this.m_nFirstPageID;
		}
		public virtual int GetFooterID()
		{
			return this.m_nFooterID;
		}
		public virtual int GetHeaderID()
		{
			return this.m_nHeaderID;
		}
		public virtual int GetMandatoryLinksID()
		{
			return this.m_nMandatoryLinksID;
		}
		public virtual int GetNavigationScheme()
		{
			return this.m_nNavigationScheme;
		}
		public virtual int GetRRAccessType()
		{
			return this.m_nRRAccessType;
		}
		public virtual string GetStyleSheet()
		{
			return this.m_strStyleSheet;
		}
		public virtual bool GetLayoutEnabled()
		{
			return this.m_bLayoutEnabled;
		}
		public virtual string GetLayoutOptions()
		{
			return this.m_strLayoutOptions;
		}
		/// <summary>
		/// Returns the same value as GetObjectID.
		/// </summary>
		public virtual int GetSubPortalID()
		{
			return this.m_nSubPortalID;
		}
		/// <summary>
		/// Returns the same cached name as GetName, through the base type and without a session.
		/// </summary>
		public override string GetPrimaryName()
		{
			return this.m_strSubPortalName;
		}
	}
}
