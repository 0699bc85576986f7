/*
 * Extends the public session contract so internal server code can reach the InternalSession that
 * backs a session.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.users.providers;

namespace com.dalrilia.server.impl.core
{
    public interface IInternalPTSession : IPTSession, IPTUnknown
    {
        #region ${METHODS}
        #region IInternalPTSession.GetInternalSession
        InternalSession GetInternalSession();
        #endregion
        #endregion
    }
}
