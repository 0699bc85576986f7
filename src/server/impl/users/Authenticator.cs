using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.users.providers;
using IOKCache =  com.dalrilia.openkernel.cache.IOKCache;
using IOKDBRow =  com.dalrilia.openkernel.db.IOKDBRow;
using OpenLogService =  com.dalrilia.openlog.OpenLogService;
using ProvidersFactory =  com.dalrilia.server.impl.core.ProvidersFactory;
using OpenLogger =  com.dalrilia.openlog.OpenLogger;
using PortalLogComponents =  com.dalrilia.server.impl.core.PortalLogComponents;
using PTBase =  com.dalrilia.server.impl.core.PTBase;
using InternalSession =  com.dalrilia.server.impl.core.InternalSession;
using IAuthProvider =  com.dalrilia.server.impl.users.providers.IAuthProvider;
using SSOAuthProvider =  com.dalrilia.server.impl.users.providers.SSOAuthProvider;
using IntrinsicAuthProvider =  com.dalrilia.server.impl.users.providers.IntrinsicAuthProvider;
namespace com.dalrilia.server.impl.users
{
	/// <seealso cref="PTUser"/>
	public sealed class Authenticator:PTBase
	{
		/// <summary>
		/// authenticates the given credentials.
		/// </summary>
		/// <seealso cref="#ClearFromBadLoginList"/>
		/// <seealso cref="#AddToBadLoginList"/>
		/// <param name="userRow">the user row trying to perform login</param>
		/// <param name="sPassword">the user's password, or null if no password is available (SSO mode)</param>
		/// <param name="oSecurityToken">the security token to use for authenticating the user, or
		/// null if no security token is available (local mode).</param>
		/// <param name="session">the user's session</param>
		/// <param name="bAddToBadLoginListOnFailure">
		/// true if bad logon attempts should be recorded for the account, otherwise false
		/// </param>
		/// <returns>true if the account was authenticated, otherwise false
		/// (this method will return false if the operation fails for any reason,
		/// including real failure, timeout, failure to load the provider, etc.)</returns>
		public static bool Authenticate(IOKDBRow userRow, string sPassword, Object oSecurityToken, InternalSession
			 session, bool bAddToBadLoginListOnFailure)
		{
			// StaticInit re-checks the flag under a lock, so concurrent first callers create the
			// caches only once.
			if (!s_bInitialized)
			{
				StaticInit(session);
			}
			int nAuthSourceID = userRow.GetInt("AuthSourceID");
			int nUserID = userRow.GetInt("ObjectID");
			// This is the auth source's modification time, from the PTAuthSources columns the
			// user row carries. RetrieveEntry compares it with the cached entry's timestamp to
			// decide whether to rebuild the providers. It is read with its milliseconds, as the
			// opened auth source gives the cached one; GetDate would drop them.
			long lLastModified = ((XPDateTime)userRow.GetColumn("LastModified")).GetTimeInMilliSeconds
				();
			//  get the auth source's provider
			CacheEntry entry = RetrieveEntry(nAuthSourceID, lLastModified, session);
			// RetrieveEntry never returns null, but a failed load leaves primary null. Auth source
			// 1 always gets a fallback provider here; other sources do not.
			if (entry.primary == null)
			{
				//  failed to find a provider
				logger.Error("Authenticator: no primary auth provider found for user id {0}, auth source id {1}.", (
					long)nUserID, (long)nAuthSourceID);
				return false;
			}
			IAuthProvider p = entry.primary;
			// Only an SSO primary falls back without a token. Any other primary is called with a
			// null token as it is.
			if (p is SSOAuthProvider)
			{
				if (oSecurityToken == null)
				{
					//  without a security token the SSO provider cannot authenticate,
					//  so use the secondary provider instead
					logger.Info("Authenticator: skipping SSO authentication with primary auth provider because no security token was provided."
						);
					if (entry.secondary == null)
					{
						logger.Error("Authenticator: no secondary auth provider found for user id {0}, auth source id {1}."
							, (long)nUserID, (long)nAuthSourceID);
						return false;
					}
					// When a partner was found, the secondary is the auth source's own provider,
					// because AddEntry swapped them.
					p = entry.secondary;
				}
			}
			//  authenticate the user
			if (p.Authenticate(userRow, sPassword, oSecurityToken, session.GetUserInfo(), session))
			{
				logger.Info("Authenticator: authentication succeeded for user id {0}, auth source id {1}."
					, (long)nUserID, (long)nAuthSourceID);
				return true;
			}
			else
			{
				logger.Warn("Authenticator: authentication failed for user id {0}, auth source id {1}."
					, (long)nUserID, (long)nAuthSourceID);
				// Only failures from the provider call are recorded. The earlier returns for a
				// missing provider never reach the bad-login list.
				if (bAddToBadLoginListOnFailure)
				{
					AddToBadLoginList(nUserID, session);
				}
				return false;
			}
		}

		/// <summary>class used for locally caching auth source data
		/// Note: assumes entries will never get flushed from the cache because we don't want to reload
		/// the provider for every authentication. So if an auth source is deleted, the provider will remain
		/// around until server restart.</summary>
		private class CacheEntry
		{
			internal IAuthProvider primary;
			internal IAuthProvider secondary;
			internal long lLastModified;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User
			, typeof(Authenticator));

		/// <summary>retrieve the authentication provider for the given authentication source.
		/// 	</summary>
		/// <param name="nAuthSourceID">the auth source id</param>
		/// <param name="lLastModified">the current date that the authsource was last modified
		/// 	</param>
		/// <param name="session">the session (needed to load the auth source)</param>
		/// <returns>the authentication provider for this auth source. may return null.</returns>
		private static CacheEntry RetrieveEntry(int nAuthSourceID, long lLastModified, 
			InternalSession session)
		{
			CacheEntry entry = (CacheEntry)s_authCache.Find(nAuthSourceID);
			// The entry is rebuilt when it is missing or its timestamp is older than the one
			// passed in. Equal or newer timestamps reuse the cached providers.
			if (entry == null || entry.lLastModified < lLastModified)
			{
				entry = AddEntry(nAuthSourceID, lLastModified, session);
			}
			return entry;
		}

		/// <summary>adds an authentication provider to the cache</summary>
		private static CacheEntry AddEntry(int nAuthSourceID, long lLastModified, InternalSession
			 isession)
		{
			CacheEntry entry = new CacheEntry();
			try
			{
				// The auth source is opened under an impersonated session rather than the caller's
				// own, so the lookup does not depend on the signing-in user.
				IPTSession session = isession.ImpersonateUser(1);
				IPTObjectManager authSources = session.GetAuthSources();
				PTAuthSource authSource = (PTAuthSource)authSources.Open(nAuthSourceID, false);
				// Read before the provider is created, because it decides whether a partner is
				// loaded below.
				int nSyncCapabilities = authSource.GetSupportsSync();
				//  fill in the given provider implementation
				try
				{
					entry.primary = authSource.GetProvider();
				}
				catch (Exception e)
				{
					// A provider failure is only logged. The partner lookup still runs, so a
					// partner can become primary with no secondary behind it.
					logger.Error(e, "Authenticator is unable to create a provider for auth source id {0}."
						, XPConvert.ToString(nAuthSourceID));
				}
				//  see if this auth source is pass-through to another one
				if (nSyncCapabilities == 3 || nAuthSourceID == 1) 
				{
					int nAuthPartnerID = authSource.GetAuthPartnerID();
					// A partner id of 0 means no partner, so the auth source's own provider stays
					// primary.
					if (!(0 == nAuthPartnerID))
					{
						logger.Info("Auth source id {0} is in sync-only mode, loading auth partner id {1}"
							, (long)nAuthSourceID, (long)nAuthPartnerID);
						IAuthProvider partner = null;
						//  need to be careful here not to create recursion (an authsource cannot be chained to itself)
						if (nAuthPartnerID == 3)
						{
							//  use the built-in class name
							partner = ProvidersFactory.CreateAuthSourceProvider("{0BBF2983-0825-4C6F-8D85-71681A7D2B1D}"
								);
						}
						else
						{
							//  saftey check in case the authsource was removed or something weird
							try
							{
								// A failure here is logged and leaves partner null, so the auth
								// source's own provider stays primary.
								PTAuthSource partnerSource = (PTAuthSource)authSources.Open(nAuthPartnerID, false
									);
								partner = partnerSource.GetProvider();
							}
							catch (Exception e)
							{
								logger.Error(e, "Authenticator is unable to open auth partner id {0} for auth source id {1}."
									, XPConvert.ToString(nAuthPartnerID), XPConvert.ToString(nAuthSourceID));
							}
						}
						//  if we found an auth partner, swap the providers (so the primary call can be
						//  used for both calls below)
						if (!(null == partner))
						{
							// The order matters: the own provider must be saved as secondary
							// before primary is overwritten.
							entry.secondary = entry.primary;
							entry.primary = partner;
						}
					}
				}
				// This is set only after everything above succeeds. Any exception leaves it at 0.
				entry.lLastModified = authSource.GetLastModified().GetTimeInMilliSeconds();
			}
			catch (Exception e)
			{
				logger.Error(e, "Authenticator is unable to open auth source id {0}.", XPConvert.ToString(
					nAuthSourceID));
			}
			//  we still need to fall back to the built-in auth source if there are problems with
			//  the existing one but only if the authsource being requested is the built-in one.
			if (nAuthSourceID == 1 && entry.primary == null)
			{
				// The caller's timestamp is used here because the auth source's own date may not
				// have been read.
				entry.primary = new IntrinsicAuthProvider();
				entry.lLastModified = lLastModified;
			}
			//  add the provider to the cache
			s_authCache.InsertNew(nAuthSourceID, entry, true);
			return entry;
		}

		private static bool s_bInitialized = false;

		private static int s_nAuthCacheSize = 1000;
		private static IOKCache s_authCache = null;

		private static int s_nBadLoginCacheSize = 1000;
		private static IOKCache s_badLoginCache = null;

		/// <summary>
		/// inform the server that a (potentially) bad logon attempt has been made for
		/// the given account.
		/// </summary>
		/// <seealso cref="#ClearFromBadLoginList"/>
		/// <param name="nUserID">the internal unique id of the account (user or group) to be locked out</param>
		/// <param name="session">the session to use for connecting to the db, if necessary</param>
		public static void AddToBadLoginList(int nUserID, InternalSession session)
		{
			//  see if bad login tracking is enabled first, return without doing anything if not:
			bool bBadLoginTrackingEnabled = !(0 == XPConvert.ToInteger(session.GetServerConfigParameter
				(14)));
			if (!bBadLoginTrackingEnabled)
			{
				return;
			}
			//  get config parameters
			int nTimeOutInMs = (int)(60000 * XPConvert.ToDouble(session.GetServerConfigParameter
				(11)));
			//min -> ms
			int nMaxCount = XPConvert.ToInteger(session.GetServerConfigParameter(12));
			//  get the user's badlogon list from cache
			XPArrayList badLoginList = (XPArrayList)s_badLoginCache.Find(nUserID);
			if (badLoginList == null)
			{
				badLoginList = new XPArrayList();
			}
			//  remove any expired entries
			XPDateTime nowTime = new XPDateTime();
			// Entries are appended in time order, so expired ones sit at the front. The loop stops
			// at the first one still inside the window.
			for (int i = 0; i < badLoginList.GetSize(); i++)
			{
				XPDateTime prevLoginTime = (XPDateTime)badLoginList.GetElement(i);
				if ((nowTime.GetTimeInMilliSeconds() - prevLoginTime.GetTimeInMilliSeconds()) < nTimeOutInMs)
				{
					//  the list is maintained in chronological order, so we can stop looping at this point:
					break;
				}
				else
				{
					//  the attempt has expired, remove it and keep looking through the list:
					badLoginList.RemoveAt(i);
					// Stepping i back keeps the element that shifted into slot i from being
					// skipped.
					i--;
				}
			}
			if (logger.IsInfoEnabled())
			{
				XPStringBuilder infoMessage = new XPStringBuilder("Recording failed login attempt for user id {0}."
					);
				if (badLoginList.GetSize() > 0)
				{
					infoMessage.Append("  Previous attempts at ");
					for (int i = 0; i < badLoginList.GetSize(); i++)
					{
						if (i > 0)
						{
							infoMessage.Append(", ");
						}
						infoMessage.Append(((XPDateTime)badLoginList.GetElement(i)).ToString());
					}
					infoMessage.Append('.');
				}
				logger.Info(infoMessage.ToString(), (long)nUserID);
			}
			//  track the this attempt
			badLoginList.Add(nowTime);
			//  see if the limit has been reached
			if (badLoginList.GetSize() > nMaxCount)
			{
				//  try to lock the user's account
				PTUser.LockUserAccount(nUserID, "This user has had too many bad logon attempts.", true, session
					);
			}
			//  insert/update the record into cache
			s_badLoginCache.InsertNew(nUserID, badLoginList, nTimeOutInMs, true);
		}

		/// <summary>remove a user's entry from the list of bad login attempts.</summary>
		/// <seealso cref="#AddToBadLoginList"/>
		/// <param name="nUserID">the internal id of the account</param>
		public static void ClearFromBadLoginList(int nUserID)
		{
			// Erasing the entry resets the count, so the next failure starts a fresh window.
			s_badLoginCache.Erase(nUserID);
		}

		/// <summary>initialize any static variables</summary>
		private static void StaticInit(InternalSession session)
		{
			lock (typeof(Authenticator))
			{
				// This second check is needed because another thread may have finished
				// initializing while this one waited for the lock.
				if (s_bInitialized)
				{
					return;
				}
				//  create the auth sources cache
				s_authCache = InternalSession.GetCachingService().CreateCache(s_nAuthCacheSize, "AuthSourceCache");
				//  create the bad login cache
				s_badLoginCache = InternalSession.GetCachingService().CreateCache(s_nBadLoginCacheSize
					, "BadLoginCache");
				// The flag is set last, so callers that skip the lock never see it set before both
				// caches exist.
				s_bInitialized = true;
			}
		}
	}
}
