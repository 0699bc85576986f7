using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core.common;	

namespace com.dalrilia.server.impl.core.common
{
	/// <summary>
	/// Simple data object which holds metadata which describes a specific URL.
	/// </summary>
	public class URIInfo
	{

		#region Private/internal members
		/// <summary>
		/// The URI which this object is describing.
		/// </summary>
		internal System.String m_sURI;

		/// <summary>
		/// Instance of a URI parser, which gives us information about the various segments within the URI.
		/// </summary>
		internal URIParser m_pURIParser;

		/// <summary>
		/// Cached, recomputable value of the URI's authority.
		/// </summary>
		internal System.String m_UrlAuthority = null;

		/// <summary>
		/// Cached, recomputable value of the URI's path.
		/// </summary>
		internal System.String m_UrlPath = null;

		/// <summary>
		/// Cached, recomputable boolean which indicates if this URI is pointing at a secure protocol.
		/// Currently this only activates for HTTPS.
		/// </summary>
		internal System.Boolean m_bSecure = false;

		/// <summary>Recomputes various internal, cached vars of the URIInfo
		/// </summary>
		public URIInfo(System.String sURI)
		{
			// Only the address is stored here; authority and path are parsed on first use and then
			// cached, while the secure flag is computed right away.
			m_sURI = sURI;

			m_pURIParser = new URIParser(m_sURI);
			// Every index getter on the parser stays at -1 until this runs, so it must come before
			// any populate method reads them.
			m_pURIParser.FindURIReferenceEnd();

			InternalPopulateSecure();
		}


		#endregion

		#region URIInfo Logic


		/// <summary>
		/// Returns a string representation of the authority for this URL. The authority is assumed to be everything
		/// after the protocol up until the path, and is thus all lower-cased and stripped of any trailing
		/// colons.
		/// </summary>
		/// <returns>The authority, as a string.</returns>
		public virtual System.String Authority()
		{
			// Null marks "not yet computed"; an empty authority is cached as "", so it is never
			// recomputed.
			if (m_UrlAuthority == null)
			{
				logger.Debug("URIInfo.Authority() - first time getting authority, populating authority for URI: {0}" , m_sURI);
				InternalPopulateAuthority();
			}
			logger.Debug("URIInfo.Info() - authority for URI '{0}' is '{1}'" , m_sURI , m_UrlAuthority);

			return m_UrlAuthority;
		}

		/// <summary>
		/// Internal method that populates the authority part of a URI. This is used to cache data.
		/// 
		/// Authority is defined as everything to the right of a double slash delimiter ("//") until the 
		/// next single slash ("/") is eached. If the authority ends with a colon, the colon is removed.
		/// </summary>
		private void  InternalPopulateAuthority()
		{
			int nAuthStart = m_pURIParser.getAuthStart();
			int nAuthEnd = m_pURIParser.getAuthEnd();

			//if auth start is -1 this means that the authority defaults to being ""
			if (nAuthStart == - 1)
			{
				m_UrlAuthority = "";
				return;
			}

			//get the data
			System.String sRawAuthority = XPStringUtility.Substring(m_sURI, nAuthStart, nAuthEnd);

			//drop the colon
			if (sRawAuthority.Length > 0 && XPStringUtility.CharAt(sRawAuthority, sRawAuthority.Length - 1) == ':')
			{
				// Only one trailing colon is removed, so a port such as ":80" stays part of the
				// authority.
				sRawAuthority = XPStringUtility.Substring(sRawAuthority, 0, sRawAuthority.Length - 1);
			}

			//lowercase it
			sRawAuthority = XPStringUtility.ToLowerCase(sRawAuthority);


			//output the authority
			m_UrlAuthority = sRawAuthority;
		}



		/// <summary>
		/// Returns a string representation of the path of this URL. The path is assumed to start after the first
		/// occurance of the single slash ("/") delimiter. The path runs up to the last single slash.
		/// </summary>
		/// <returns>The path, as a string.</returns>
		public virtual System.String Path()
		{
			if (m_UrlPath == null)
			{
				logger.Debug("URIInfo.Path() - first time getting authority, populating path for URI: {0}" , m_sURI);
				InternalPopulatePath();
			}
			logger.Info("URIInfo.Path() - path for URI '{0}' is '{1}'" , m_sURI , m_UrlPath);

			return m_UrlPath;
		}

		/// <summary>
		/// Internal method that populates the path part of a URI. This is used to cache data.
		/// 
		/// Path is defined as everything from the start of the path up to the last single slash ("/").
		/// </summary>
		private void  InternalPopulatePath()
		{
			int nPathStart = m_pURIParser.getPathStart();
			int nPathEnd = m_pURIParser.getPathEnd();

			if (nPathStart == - 1  ||  nPathStart == nPathEnd)
			{
				logger.Debug("URIInfo.InternalPopulatePath() - no explicit path found, using path '/' for URI: {0}" , m_sURI);

				//we always know that it should be / if there isn't already a path.
				m_UrlPath = "/";
			}
			else
			{
				//else try to remove everything after the last slash for a path
				int nLastSlashPos = XPStringUtility.LastIndexOf(XPStringUtility.Substring(m_sURI, 0, nPathEnd), '/');

				if (nLastSlashPos == nPathStart)
				{
					m_UrlPath = "/";
				}
				else
				{
					m_UrlPath = XPStringUtility.Substring(m_sURI, nPathStart, nLastSlashPos);
				}
			}
		}



		/// <summary>
		/// Determines if this URI possibly represents a secure protocol such as HTTPS.
		/// 
		/// Grabs everything left of the colon (":") and remove any whitespace to determine if the
		/// scheme is per se secure. Right now HTTPS is the only protocol deemed secure.
		/// </summary>
		/// <returns><c>true</c> if the URI came from a secure protocol. At present this only supports HTTPS.</returns>
		public virtual System.Boolean IsSecure()
		{
			return m_bSecure;
		}

		/// <summary>
		/// Initializes the cached, internal boolean which describes if this URIInfo object
		/// points to a secure URL.
		/// </summary>
		private void  InternalPopulateSecure()
		{
			//from here we try to parse a protocol (URLs of form proto://remainder)
			int nColonPost = XPStringUtility.IndexOf(m_sURI, ':');
			// An address with no colon, such as a relative path, never counts as secure.
			if (nColonPost == - 1)
			{
				m_bSecure = false;
			}
			else
			{

				//grab everything left of the colon and remove any whitespace
				System.String sProtocol = XPStringUtility.Substring(m_sURI, 0, nColonPost);
				// Whitespace around the scheme is trimmed before the case-insensitive compare, so
				// " https" still counts as secure.
				sProtocol = XPStringUtility.Trim(sProtocol);

				//https is considered secure.
				if (XPStringUtility.CompareIgnoreCase("HTTPS", sProtocol) == 0)
				{
					m_bSecure = true;
				}
				else
				{
					m_bSecure = false;
				}
			}
		}

		#endregion
		
	    #region Types
		private static OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Core,typeof(com.dalrilia.server.impl.core.common.URIInfo));
		#endregion
	}
}
