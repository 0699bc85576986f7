/*
 * Authenticates users with single-use tokens held in a process-wide cache instead of passwords.
 * GetSecureToken creates the cache on first use, inserts a fresh random hex token with a timeout
 * and returns it. Authenticate accepts a login only if it can erase the supplied token from that
 * cache, so each token works once. All state is static and shared by every instance, and the
 * per-instance Initialize does nothing.
 */
using System;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.authsource.sso;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.users.providers
{
    public class SSOAuthProvider : PTBase, IAuthProvider, IPTSSOAuthTokenGenerator
    {
        public const string STR_CLSID = "{0BBF2983-0825-4C6F-8D85-71681A7D2B1D}";
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.AuthProvider, typeof(SSOAuthProvider));
        /// <summary>
        /// Passed to InsertNew as the timeout of each token.
        /// </summary>
        private static long s_lTokenTimeout = 15000;
        private static XPSecureRandom s_r = null;
        private static int s_nTokenCacheSize = 1000;
        private static bool s_bInitialized = false;
        private static IOKCache s_tokenCache = null;

        /// <summary>
        /// Ignores the user row and the password; only the token decides. It throws until
        /// StaticInit has run, which GetSecureToken triggers.
        /// </summary>
        public virtual bool Authenticate(IOKDBRow userRow, string sPassword, object oSecurityToken, IPTUserInfo ptUserInfo, InternalSession session)
        {
            if (!s_bInitialized)
            {
                throw ThrowException("SSOAuthProvider not initialized.", unchecked((int)0x80044003));
            }
            if (s_tokenCache.Erase(XPConvert.ToString(oSecurityToken)))
            {
                return true;
            }
            throw ThrowException("Invalid SSO security token", unchecked((int)0x80004005));
        }
        public virtual void ChangePassword(int nUserID, string sOldPassword, string sNewPassword, InternalSession session)
        {
            ThrowException("SSOAuthProvider does not support changing passwords.", unchecked((int)0x80004001));
        }
        public virtual bool SupportsChangePassword()
        {
            return false;
        }
        public virtual void Initialize(IXPPropertyBag pbagConfigurationInfo, IPTWebService webService)
        {
        }

        /// <summary>
        /// Locking on the type means concurrent first calls create only one cache, and later calls
        /// return at once.
        /// </summary>
        public static void StaticInit()
        {
            lock (typeof(SSOAuthProvider))
            {
                if (s_bInitialized)
                {
                    return;
                }
                s_tokenCache = InternalSession.GetCachingService().CreateCache(s_nTokenCacheSize, "SSOSecureTokenCache");
                s_bInitialized = true;
                s_r = new XPSecureRandom();
            }
        }
        public virtual string GetSecureToken()
        {
            try
            {
                if (!s_bInitialized)
                {
                    StaticInit();
                }
                string sKey = null;
                // Keys are drawn again until one is absent from the cache, so a token still held
                // is never handed out a second time.
                do
                {
                    sKey = s_r.NextHex();
                } while (s_tokenCache.Find(sKey) != null);
                // The token is stored as both key and value; only the key's presence is checked
                // later.
                s_tokenCache.InsertNew(sKey, sKey, s_lTokenTimeout);
                return sKey;
            }
            catch (Exception e)
            {
                // Any failure, including cache creation, is logged and rethrown wrapped with a
                // description of the call.
                string sError = Global.DescribeFuncForError(e, "SSOAuthProvider.GetSecureToken");
                logger.Warn(e, sError);
                throw XPException.GetInstance(sError, e);
            }
        }
    }
}
