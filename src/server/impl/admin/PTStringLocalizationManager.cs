/*
 * Passes batches of localized strings, selected by language, between callers and the shared
 * PTLocalizedStrings cache. Downloads and uploads both use the session held by the manager. A
 * failure signalled by the cache is turned into an error; that error, and any exception, is logged
 * with the call's arguments and rethrown as an XPException.
 */
namespace com.dalrilia.server.impl.admin {
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.openlog;

    public class PTStringLocalizationManager : PTBase, IPTStringLocalizationManager, IPTUnknown {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTStringLocalizationManager));

        private InternalSession m_internalSession;
        public PTStringLocalizationManager(InternalSession internalSession) {
            this.m_internalSession = internalSession;
        }

        public virtual object[][] GetLocalizedStrings(string[] languages)
        {
            try
            {
                object[][] result = PTLocalizedStrings.g_cacheLocalizedStrings.DownloadStringsForTranslation(m_internalSession, languages);
                // A null result from the cache download is the only failure signal checked here,
                // and it is turned into an error with a fixed code.
                if(result == null)
                {
                    throw this.ThrowException("Error in PTStringLocalizationManager::GetLocalizedStrings, call to g_cacheLocalizedStrings.DownloadStringsForTranslation failed", -2147467259);
                }

                return result;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTStringLocalizationManager.GetLocalizedStrings", "languages",
                        languages);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual void SetLocalizedStrings(string[] languages, object[][] localizedStrings)
        {
            try
            {
                // The upload reports failure by returning false, and the catch block below then
                // wraps that error with the languages and the submitted strings.
                if (!PTLocalizedStrings.g_cacheLocalizedStrings.UploadTranslatedStrings(m_internalSession, languages, 
                        localizedStrings))
                {
                    this.ThrowException("Error in PTStringLocalizationManager::SetLocalizedStrings, call to " +
                        "g_cacheLocalizedStrings.UploadTranslatedStrings failed", -2147467259);
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTStringLocalizationManager.SetLocalizedStrings", "languages", 
                        languages, "localizedStrings", localizedStrings);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }
    }
}
