/*
 * Caches one page's display and placement attributes so callers need not reopen the page object.
 * Initialize fills an entry fully by opening the page through the session; InitializeLite fills it
 * partly from values the caller already has. In the partial state only the ID, name, description
 * and ACL hold real values. Each getter for the other attributes that takes a session first runs
 * the full Initialize, which clears the partial flag so later calls read the stored fields. Name
 * and description are returned through the localization cache, with the stored values passed
 * along.
 */
using System;
using System.Data.OleDb;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.search.providers;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.marshalers;


namespace com.dalrilia.server.impl.community
{
	public class PageInfoCacheEntry : DalriliaObjectCacheEntry
	{
		/// <summary>
		/// Class ID under which GetName and GetDescription look up localized strings for this page.
		/// </summary>
		private const int PAGE_CLASS_ID = 514;

		/// <summary>
		/// True after InitializeLite and false after Initialize; the lazy getters below test it to
		/// decide whether a full load is needed.
		/// </summary>
		private bool m_bIsPartialInit = false;
		private int m_nPageID = -1;
		private String m_strPageName;
		private String m_strPageDesc;
		private IPTAccessList m_ptACL;
		private XPDateTime m_dtPageLastModified;
		private int m_nPageType;
		private int m_nPageTemplateID;
		private bool m_bInheritPageTemplate;
		private bool m_bIsNotDeletable;
		private int m_nContainerClassID;
		private int m_nContainerObjectID;
		private bool m_bIsFirstPageInContainer;

		public virtual bool Initialize(int nPageID, InternalSession internalsession)
		{
			IPTPage ptipt = (IPTPage)internalsession.GetSession().GetPages().Open(nPageID, false);
			m_dtPageLastModified = (XPDateTime)ptipt.GetLastModified();
			// A missing last-modified date is logged and replaced by Global.INVALID_DATE, so
			// callers get INVALID_DATE rather than null.
			if (null == m_dtPageLastModified)
			{
				logger.Warn("PageInfoCacheEntry.Initialize : Last modified date of Page " + nPageID + " is null. ");
				m_dtPageLastModified = Global.INVALID_DATE;
			}
			m_nPageID = nPageID;
			m_strPageName = ptipt.GetName();
			m_strPageDesc = ptipt.GetDescription();
			m_ptACL = ptipt.GetACL();
			// A topic position of 0 marks the first page in its container; any other position
			// gives false.
			m_bIsFirstPageInContainer = (0 == ptipt.GetTopicPos()) ? true : false;
			m_nPageType = ptipt.GetPageType();
			m_nPageTemplateID = ptipt.GetPageTemplateID();
			m_bInheritPageTemplate = ptipt.GetInheritPageTemplate();
			m_bIsNotDeletable = ptipt.GetNotDeletable();
			// The container is looked up from the page's admin folder; index 0 of the returned
			// array holds the container class ID and index 1 its object ID.
			int[] arrContainerInfo = PTBasePageContainer.GetContainerFromFolder(ptipt.GetAdminFolderID(), internalsession);
			m_nContainerClassID = arrContainerInfo[0];
			m_nContainerObjectID = arrContainerInfo[1];
			m_bIsPartialInit = false;
			return true;
		}
		//Initialize cutdown page info cache entry
		public virtual bool InitializeLite(int nPageID, String strName, String strDesc, PTAccessList ptACL)
		{
			// Only the four supplied values are stored. The page type, template, deletable flag
			// and container fields keep their defaults until a lazy getter triggers Initialize.
			m_nPageID = nPageID;
			m_strPageName = strName;
			m_strPageDesc = strDesc;
			m_ptACL = ptACL;
			m_dtPageLastModified = Global.INVALID_DATE;
			m_bIsPartialInit = true;
			return true;
		}
		public override int GetObjectID()
		{
			return m_nPageID;
		}
		public override String GetName(InternalSession internalsession)
		{
			String strLocalizedValue = null;
			strLocalizedValue = PTLocalizable.GetLocalizedNameFromCacheStatic(PAGE_CLASS_ID, m_nPageID, true, internalsession, m_strPageName);
			return strLocalizedValue;
		}
		public override String GetDescription(InternalSession internalsession)
		{
			String strLocalizedValue = null;
			strLocalizedValue = PTLocalizable.GetLocalizedDescriptionFromCacheStatic(PAGE_CLASS_ID, m_nPageID, true, internalsession, m_strPageDesc);
			return strLocalizedValue;
		}
		public override IPTAccessList GetACL()
		{
			return m_ptACL;
		}
		/// <summary>
		/// The date is not loaded lazily: for a partially initialized entry this returns
		/// INVALID_DATE until some other getter has forced a full load.
		/// </summary>
		public virtual XPDateTime GetPageLastModified()
		{
			return m_dtPageLastModified;
		}
		//Get Cutdown attribute values
		public virtual int GetPageType(InternalSession ptIS)
		{
			// On the first call after InitializeLite this opens the page through the session; once
			// Initialize has cleared the flag, later calls only read the field.
			if (m_bIsPartialInit)
			{
				this.Initialize(m_nPageID, ptIS);
			}
			return m_nPageType;
		}
		public virtual int GetPageTemplateID(InternalSession ptIS)
		{
			if (m_bIsPartialInit)
			{
				this.Initialize(m_nPageID, ptIS);
			}
			return m_nPageTemplateID;
		}
		public virtual bool GetInheritPageTemplate(InternalSession ptIS)
		{
			if (m_bIsPartialInit)
			{
				this.Initialize(m_nPageID, ptIS);
			}
			return m_bInheritPageTemplate;
		}
		public virtual bool GetIsNotDeletable(InternalSession ptIS)
		{
			if (m_bIsPartialInit)
			{
				this.Initialize(m_nPageID, ptIS);
			}
			return m_bIsNotDeletable;
		}
		public virtual int GetContainerClassID(InternalSession ptIS)
		{
			if (m_bIsPartialInit)
			{
				this.Initialize(m_nPageID, ptIS);
			}
			return m_nContainerClassID;
		}
		public virtual int GetContainerObjectID(InternalSession ptIS)
		{
			if (m_bIsPartialInit)
			{
				this.Initialize(m_nPageID, ptIS);
			}
			return m_nContainerObjectID;
		}
		public virtual bool GetIsFirstPageInContainer(InternalSession ptIS)
		{
			if (m_bIsPartialInit)
			{
				this.Initialize(m_nPageID, ptIS);
			}
			return m_bIsFirstPageInContainer;
		}
		/// <summary>
		/// Returns the stored name without the localization lookup that GetName uses.
		/// </summary>
		public override string GetPrimaryName()
		{
			return this.m_strPageName;
		}
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTPageInfo));
	}
}
