using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.server.impl.portlet.transformers
{
    /// <summary>
    /// Rewrites portlet markup and records the redirect resources it finds in the given redirect
    /// spaces.
    /// </summary>
    public interface ITransformer
    {
        #region ${METHODS}
        #region ITransformer.Transform
        ///Do the work of transforming, creating new registrations while performing the transforms.
        ///Markup is the only argument that changes for successive calls to Transform
        /// Returns a NameValuePair[] containing twoRedirectSpaces. The first is
        /// a PrivateRedirectSpace - it contains resource information from
        /// <a href redirects in the content (only resources to which this is positive,
        /// at wcAccessRead are turned into private resources - local resources only).
        /// The second is a PrivateRedirectSpace containing <meta> refresh resources
        /// found in the content
        XPArrayList Transform(string sMarkup
            , string sSourceURL
            , string sUniqueID
            , string sStartFunction
            , IOKRedirectSpace spRedirectSpace
            , IOKRedirectSpace spRefreshSpace);
        #endregion
        #region ITransformer.GetType
        /// <summary>
        /// Identifies which kind of transformer this is.
        /// </summary>
        int GetType();
        #endregion
        #endregion
    }
}
