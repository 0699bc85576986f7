/*
 * Wraps one subportal, chosen by the ID given to Init, and answers property reads for the session
 * stored with it. Init stores the ID and session and asks SubPortalInfoCache for the entry once.
 * Every getter except GetObjectID then fetches the entry again through
 * GetSecuredSubPortalInfoCacheObj and reads one value from it while holding the object's
 * synchronize lock. Each getter turns any failure into a logged warning and an XPException
 * wrapping the original. GetStyleSheet alone has a second source: the header gadget's admin
 * settings, used when the entry has no stylesheet.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.portlet;
namespace com.dalrilia.server.impl.community
{
	public class PTSubPortalInfo : PTBase, IPTSubPortalInfo
	{

        /// <summary>
        /// Special instance of the OpenLogger so that messages are traceable to their class
        /// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTSubPortalInfo));
		
		/// <summary>
		/// Set only by Init and zero until then. GetObjectID returns it, and every cache lookup
		/// uses it as the key.
		/// </summary>
		private int m_nSubPortalID = 0;
		/// <summary>
		/// Session used for every cache lookup and passed to GetName. It is null until Init runs.
		/// </summary>
		private InternalSession m_ptInternalSession = null;

		public PTSubPortalInfo () {}

		/// <summary>
		/// Must run before any getter, since the getters read both fields. The cache call's result
		/// is not kept, so a missing entry is not reported here; it surfaces on the first getter
		/// that needs the entry.
		/// </summary>
		public virtual void Init(int nSubPortalID, InternalSession ptInternalSession)
		{

			m_nSubPortalID = nSubPortalID;
            m_ptInternalSession = ptInternalSession;
			SubPortalInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nSubPortalID, m_ptInternalSession);
		}
		
		

        /// <summary>
        /// Returns the stored ID without consulting the cache, so it does not depend on the
        /// session's access to the subportal.
        /// </summary>
        public virtual int GetObjectID() {
			try {
                lock (GetSynchronizeLock()) {
                    return m_nSubPortalID;
                }

        } catch( Exception ex ) {
            // Builds a message from the exception and the function name, logs it as a warning,
            // then rethrows it wrapped in XPException. Every getter below ends with the same catch
            // block.
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetObjectID" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        public virtual String GetName() {
			try {
                lock (GetSynchronizeLock()) {
                    // Unlike the integer getters, the name call passes the session to the entry.
                    return GetSecuredSubPortalInfoCacheObj().GetName(m_ptInternalSession);
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetName" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        public virtual int GetHeaderID() {
			try {
                lock (GetSynchronizeLock()) {
                    return GetSecuredSubPortalInfoCacheObj().GetHeaderID();
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetHeaderID" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        public virtual int GetFooterID() {
			try {
                lock (GetSynchronizeLock()) {
                    return GetSecuredSubPortalInfoCacheObj().GetFooterID();
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetFooterID" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        public virtual int GetAccessType() {
			try {
                lock (GetSynchronizeLock()) {
                    return GetSecuredSubPortalInfoCacheObj().GetAccessType();
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetAccessType" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        public virtual int GetDefaultFirstPageType() {
			try {
                lock (GetSynchronizeLock()) {
                    return GetSecuredSubPortalInfoCacheObj().GetDefaultFirstPageType();
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetDefaultFirstPageType" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        public virtual int GetDefaultFirstPageID() {
			try {
                lock (GetSynchronizeLock()) {
                    // The interface name DefaultFirstPageID maps to the entry's GetFirstPageID.
                    return GetSecuredSubPortalInfoCacheObj().GetFirstPageID();
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetDefaultFirstPageID" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        public virtual int GetNavigationScheme() {
			try {
                lock (GetSynchronizeLock()) {
                    return GetSecuredSubPortalInfoCacheObj().GetNavigationScheme();
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetNavigationScheme" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }
    
        public virtual int GetMandatoryLinksID()
        {
            try {
                lock (GetSynchronizeLock()) {
                    return GetSecuredSubPortalInfoCacheObj().GetMandatoryLinksID();
                }

            } catch( Exception ex ) {
                string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetMandatoryLinksID" );
                logger.Warn( ex, error );
                throw XPException.GetInstance(error, ex);
            }
        }

	    public virtual int GetRelatedResourcesAccessType()
	    {
			try {
                lock (GetSynchronizeLock()) {
                    // Reads the entry's RR access type.
                    return GetSecuredSubPortalInfoCacheObj().GetRRAccessType();
                }

        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetRelatedResourcesAccessType" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
	    }
	    public virtual String GetStyleSheet()
		{
			try {
                string strStyleSheet = null;
                lock (GetSynchronizeLock()) {
                    // A stylesheet on the entry that is neither null nor empty is returned at
                    // once, while the lock is still held.
                    strStyleSheet = GetSecuredSubPortalInfoCacheObj().GetStyleSheet();
                    if (null != strStyleSheet && !strStyleSheet.Equals("")) {
                        return strStyleSheet;
                    }
                }
                // The lock is released from here on, and GetHeaderID takes it again itself.
                // Starting from an empty string means every fallback failure yields "" rather than
                // null.
                strStyleSheet = "";
                int nHeaderID = GetHeaderID();
                // A header ID of zero or below skips the gadget lookup. For example, header ID 0
                // returns "".
                if (nHeaderID > 0) {
                    try {

                        // The gadget entry comes from GadgetCache subject to the end-user cache
                        // timeout, and its gadget is cast to the admin-settings interface.
                        GadgetCacheEntry GadgetCEntry = (GadgetCacheEntry) GadgetCache.CACHE_INSTANCE.FindOrCreateEntryNewerThan( nHeaderID, m_ptInternalSession, GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds );
                        IPTAdminSettings HeaderGadget = (IPTAdminSettings) GadgetCEntry.GetGadget();

                        // The value is taken from Res[1][0]. A failed cast, a missing element or
                        // any other exception here is swallowed and leaves the empty string.
                        object[][] Res = HeaderGadget.LookupAdminGadgetSettings("Portal%u002dStyle");
                        strStyleSheet = (string)Res[1][0];
                    } catch (Exception) { //do nothing: we need to remain backwards compatible
                    }
                }

                return strStyleSheet;
        } catch( Exception ex ) {
            string error = Global.DescribeFuncForError( ex, "PTSubPortalInfo.GetStyleSheet" );
						logger.Warn( ex, error );
						throw XPException.GetInstance(error, ex);
        }
			  }

        /// <summary>
        /// Looks the entry up again on every call instead of holding a reference, so each getter
        /// sees the cache's current contents. A null result is passed to ThrowException with an
        /// insufficient-access message, and the caller's catch block logs and wraps it.
        /// </summary>
        private SubPortalInfoCacheEntry GetSecuredSubPortalInfoCacheObj()
        {
            SubPortalInfoCacheEntry ent = (SubPortalInfoCacheEntry)SubPortalInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nSubPortalID, m_ptInternalSession);
            if (null == ent)
            {
                ThrowException("Error in retrieving Dalrilia object cache: user doesn't have sufficient access to the subportal.", unchecked((int)0x80070005));
            }
            return ent;
        }


        /// <summary>
        /// The layout flag and the layout options string come from the same cache entry as the
        /// other settings.
        /// </summary>
        public virtual bool GetLayoutEnabled()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetSecuredSubPortalInfoCacheObj().GetLayoutEnabled();
                }

            }
            catch (Exception ex)
            {
                String error = Global.DescribeFuncForError(ex, "PTSubPortalInfo.GetLayoutEnabled");
                logger.Warn(ex, error);
                throw XPException.GetInstance(error, ex);
            }
        }

        public virtual String GetLayoutOptions()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetSecuredSubPortalInfoCacheObj().GetLayoutOptions();
                }

            }
            catch (Exception ex)
            {
                String error = Global.DescribeFuncForError(ex, "PTSubPortalInfo.GetLayoutOptions");
                logger.Warn(ex, error);
                throw XPException.GetInstance(error, ex);
            }
        }
    }
}
