/*
 * Holds one remote portal's BasicSearch reply and serves it through the search response interface.
 * Initialize reads the hit total, skip count, result code, message and result list from the SOAP
 * envelope. GatewayOpenDocumentURLs then rewrites each result's document URL so that URLs inside
 * the web service's gateway space point through the portal gateway. The field getters read the
 * stored table by rank and property ID, and the typed getters convert that object through Global
 * helpers. Counts and the table are only set during Initialize, so it must run before any getter.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.soap;
namespace com.dalrilia.server.impl.search.providers
{
	public class PTFederatedSearchResponse : PTBase, IPTSearchResponse, IPTUnknown
	{
		internal static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTFederatedSearchResponse));
		/// <summary>
		/// Remote hit total from TotalNumberOfHits; it can differ from m_lResultsReturned, which
		/// counts only the rows actually held in the table.
		/// </summary>
		private int m_lTotalMatches;
		private int m_lResultsReturned;
		private int m_lSkipped;
		/// <summary>
		/// Copied from the reply's ResultCode and ResultMessage and returned unchanged by
		/// GetErrorCode and GetErrorMessage.
		/// </summary>
		private int m_lErrorCode;
		private string m_bstrtErrorMessage;
		/// <summary>
		/// Result table indexed by field row first, then by rank. Rows 0 to 3 back property IDs 1,
		/// 2, 5 and 53, and row 2 holds the document URLs that GatewayOpenDocumentURLs rewrites. It
		/// stays null when the envelope has no result list.
		/// </summary>
		private object[][] m_saSearchResults;
		/// <summary>
		/// Session kept by Initialize; GatewayOpenDocumentURLs opens the web service and the
		/// content server through it.
		/// </summary>
		private IPTSession m_spSession;
		public PTFederatedSearchResponse()
		{
		}
		/// <summary>
		/// Does nothing, so the counts and table stay as Initialize left them.
		/// </summary>
		public virtual void Clear()
		{
		}
		public virtual string GetCorrectedToken(int nMisspellingIndex, int nCorrectionIndex)
		{
			return null;
		}
		public virtual int GetCorrectionFrequency(int nMisspellingIndex, int nCorrectionIndex)
		{
			return 0;
		}
		public virtual double GetFieldsAsDouble(int nRank, int nPropertyID)
		{
			try
			{
				// Rank and property checks happen in GetFieldsAsObject. A failure there is logged
				// and wrapped once there, then logged and wrapped again here under this method's
				// name.
				return Global.GetAPIMethodValueAsDouble(this.GetFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetFieldsAsDouble",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual int GetFieldsAsInt(int nRank, int nPropertyID)
		{
			try
			{
				return Global.GetAPIMethodValueAsInt(this.GetFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetFieldsAsInt",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual object GetFieldsAsObject(int nRank, int nPropertyID)
		{
			try
			{
				// Valid ranks run from 0 to m_lResultsReturned - 1. With 3 results, ranks 0 to 2
				// pass and ranks -1 or 3 fail. With no results the upper bound is -1, so every
				// rank fails.
				if (0 > nRank || this.m_lResultsReturned - 1 < nRank)
				{
					this.ThrowException("PTFederatedSearchResponse::get_Fields INVALID Rank: " + nRank + ", for range 0 to " + (this.m_lResultsReturned - 1), -2147024809);
				}
				// Property IDs map to table rows: 1 to row 0, 2 to row 1, 5 to row 2 (the document
				// URL) and 53 to row 3. Any other ID throws.
				switch (nPropertyID)
				{
				case 1:
					return this.m_saSearchResults[0][nRank];
				case 2:
					return this.m_saSearchResults[1][nRank];
				case 5:
					return this.m_saSearchResults[2][nRank];
				case 53:
					return this.m_saSearchResults[3][nRank];
				default:
					throw this.ThrowException("PTFederatedSearchResponse::get_Fields INVALID Property Requested: " + nPropertyID, -2147024809);
				}
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetFieldsAsObject",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual string GetFieldsAsString(int nRank, int nPropertyID)
		{
			try
			{
				return Global.GetAPIMethodValueAsString(this.GetFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetFieldsAsString",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual XPDateTime GetFieldsAsXPDateTime(int nRank, int nPropertyID)
		{
			try
			{
				return Global.GetAPIMethodValueAsXPDateTime(this.GetFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetFieldsAsXPDateTime",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual string GetGroupLabel(int nGroupIndex)
		{
			return null;
		}
		public virtual bool GetIsBestBet(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual double GetKWICFieldsAsDouble(int nRank, int nPropertyID)
		{
			try
			{
				return Global.GetAPIMethodValueAsDouble(this.GetKWICFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetKWICFieldsAsDouble",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual int GetKWICFieldsAsInt(int nRank, int nPropertyID)
		{
			try
			{
				return Global.GetAPIMethodValueAsInt(this.GetKWICFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetKWICFieldsAsInt",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		/// <summary>
		/// Reads the same rows with the same ID mapping as GetFieldsAsObject, so KWIC values equal
		/// the plain field values.
		/// </summary>
		public virtual object GetKWICFieldsAsObject(int nRank, int nPropertyID)
		{
			try
			{
				if (0 > nRank || this.m_lResultsReturned - 1 < nRank)
				{
					this.ThrowException("PTFederatedSearchResponse::get_KWICFields INVALID Rank: " + nRank + ", for range 0 to " + (this.m_lResultsReturned - 1), -2147024809);
				}
				switch (nPropertyID)
				{
				case 1:
					return this.m_saSearchResults[0][nRank];
				case 2:
					return this.m_saSearchResults[1][nRank];
				case 5:
					return this.m_saSearchResults[2][nRank];
				case 53:
					return this.m_saSearchResults[3][nRank];
				default:
					throw this.ThrowException("PTFederatedSearchResponse::get_KWICFields INVALID Property Requested: " + nPropertyID, -2147024809);
				}
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetKWICFieldsAsObject",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual string GetKWICFieldsAsString(int nRank, int nPropertyID)
		{
			try
			{
				return Global.GetAPIMethodValueAsString(this.GetKWICFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetKWICFieldsAsString",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual XPDateTime GetKWICFieldsAsXPDateTime(int nRank, int nPropertyID)
		{
			try
			{
				return Global.GetAPIMethodValueAsXPDateTime(this.GetKWICFieldsAsObject(nRank, nPropertyID));
			}
			catch (System.Exception ex)
			{
				string msg = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFederatedSearchResponse.GetKWICFieldsAsXPDateTime",
					"nRank",
					nRank,
					"nPropertyID",
					nPropertyID
				});
				PTFederatedSearchResponse.logger.Warn(ex, msg);
				throw XPException.GetInstance(msg, ex);
			}
		}
		public virtual string GetMisspelledToken(int nIndex)
		{
			return null;
		}
		public virtual int GetNumCorrections(int nIndex)
		{
			return 0;
		}
		public virtual int GetNumGroups()
		{
			return 0;
		}
		public virtual int GetNumMisspelledTokens()
		{
			return 0;
		}
		public virtual IPTSearchQuery GetQueryForAllOthers()
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual IPTSearchQuery GetQueryForGroup(int nGroupIndex)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual int GetRank(int nGroup, int nRowWithinGroup)
		{
			return 0;
		}
		public virtual int GetRankForUncategorizedDoc(int rankWithinAllOthers)
		{
			return 0;
		}
		public virtual string GetResultACL(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual string GetResultAbsType(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual string GetResultApp(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual string GetResultFolderACL(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual string GetResultInternalField(int nRank, int nInternalFieldID)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual string GetResultPath(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual int GetResultSize(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual string GetResultSubType(int nRank)
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual int GetResultsReturned()
		{
			return this.m_lResultsReturned;
		}
		public virtual int GetReturnedResultsInGroup(int nGroupIndex)
		{
			return 0;
		}
		/// <summary>
		/// GetNumGroups reports no groups, so every returned result counts as outside any group.
		/// </summary>
		public virtual int GetReturnedResultsNotInAnyGroup()
		{
			return this.m_lResultsReturned;
		}
		public virtual int GetSkipped()
		{
			return this.m_lSkipped;
		}
		public virtual int GetTotalMatches()
		{
			return this.m_lTotalMatches;
		}
		public virtual string GetTotalResultsInGroup(int nGroupIndex)
		{
			return null;
		}
		public virtual object GetTotalResultsNotInAnyGroup()
		{
			return null;
		}
		public virtual int GetWarning()
		{
			throw this.ThrowException("Not implemented", -2147467263);
		}
		public virtual int GetErrorCode()
		{
			return this.m_lErrorCode;
		}
		public virtual string GetErrorMessage()
		{
			return this.m_bstrtErrorMessage;
		}
		public virtual void Initialize(ISOAPEnvelope spEnvelope, IXPPropertyBag spWebServiceSettings, int lWebServiceID, int lFederatedPortalID, IPTState vAppData, IPTSession spSession)
		{
			// The parameter reads below name children of BasicSearchResult, so this selection
			// comes before them.
			spEnvelope.SelectNode("BasicSearchResult");
			this.m_lTotalMatches = spEnvelope.ReadIntegerParameter("TotalNumberOfHits");
			this.m_lSkipped = spEnvelope.ReadIntegerParameter("NumberSkipped");
			this.m_lErrorCode = spEnvelope.ReadIntegerParameter("ResultCode");
			this.m_bstrtErrorMessage = spEnvelope.ReadStringParameter("ResultMessage");
			// Inverted so the table is indexed by field and then by rank, which is how the getters
			// and GatewayOpenDocumentURLs index it.
			string[][] vaSearchResults = Global.InvertStringArray(spEnvelope.ReadArrayOfStruct("SearchResultList", PTFederatedSearchProvider.SEARCH_STRUCTS.m_vtBasicSearch));
			// Stored before GatewayOpenDocumentURLs runs, because that method reads the session.
			this.m_spSession = spSession;
			int resultCount = 0;
			// Reset to 0 so that a null result list leaves a response with no valid ranks and a
			// null table.
			this.m_lResultsReturned = resultCount;
			if (null != vaSearchResults)
			{
				try
				{
					this.m_saSearchResults = vaSearchResults;
					if (this.m_saSearchResults.Length > 0)
					{
						// The count comes from the length of the first field row. For example, a
						// list of 4 results gives rows of length 4, so 4 is stored.
						resultCount = this.m_saSearchResults[0].Length;
					}
					// Set before gatewaying because that loop runs over m_lResultsReturned
					// entries.
					this.m_lResultsReturned = resultCount;
					this.GatewayOpenDocumentURLs(spWebServiceSettings, lWebServiceID, lFederatedPortalID, vAppData);
				}
				catch (System.Exception e)
				{
					// Failures from reading the table and failures from gatewaying URLs both reach
					// this handler.
					this.ThrowException(e, "PTFederatedSearchResponse::Initialize: Search result array was not empty, but could not read dimensions.", -2147467259);
				}
			}
		}
		/// <summary>
		/// Rewrites row 2 of the result table in place. Each document URL is resolved against the
		/// web service's search URL; if it falls within the gateway prefixes, it is replaced with a
		/// portal gateway URL.
		/// </summary>
		private void GatewayOpenDocumentURLs(IXPPropertyBag spWebServiceSettings, int lWebServiceID, int lFederatedPortalID, IPTState vAppData)
		{
			// Stays empty if the content server lookup throws an XPException or yields no server.
			// Prefixes are then canonicalized on their own instead of being combined with it.
			string remoteServerUrl = "";
			IPTWebService webService = (IPTWebService)this.m_spSession.GetWebServices().Open(lWebServiceID, false);
			try
			{
				int remoteServerID = webService.GetRemoteServerID();
				IPTGadgetContentServer contentServer = (IPTGadgetContentServer)this.m_spSession.GetGadgetContentServers().Open(remoteServerID, false);
				if (null != contentServer)
				{
					remoteServerUrl = contentServer.GetURL();
				}
			}
			catch (XPException)
			{
			}
			string[] sVals = new string[0];
			// Gateway prefixes are loaded from the PTC_HTTPGADGET_PROXYSPACE entry of the web
			// service settings.
			sVals = Global.ConvertObjectArrayToStringArray(PTBasePersist.PXARRAY1D_LOAD(spWebServiceSettings, "PTC_HTTPGADGET_PROXYSPACE", sVals));
			IOKRedirectSpace redirectSpace = InternalSession.GetHttpService().CreateRedirectSpace();
			// Each prefix that converts is added to the redirect space. One that doesn't convert
			// is logged and left out, so URLs under it are not gatewayed.
			for (int i = sVals.Length - 1; i >= 0; i--)
			{
				string prefix = sVals[i];
				XPStringBuilder prefixBuilder = new XPStringBuilder();
				bool converted;
				if (remoteServerUrl == null || remoteServerUrl.Length == 0)
				{
					converted = URIComparator.CanonicalizeURI(prefix, prefixBuilder);
				}
				else
				{
					converted = URIComparator.CombineURIs(remoteServerUrl, prefix, prefixBuilder);
				}
				if (converted)
				{
					string standardPrefix = prefixBuilder.ToString();
					redirectSpace.AddPrefix(InternalSession.GetHttpService().CreateUrl(standardPrefix));
					sVals[i] = standardPrefix;
				}
				else
				{
					// The position is reported 1-based, so the first prefix is place 1.
					PTFederatedSearchResponse.logger.Warn("Warning: The gateway space contains an URL, '{0}', that could not be made into a standard URL. Remote Server URL: [{1}]; place in the gateway prefix array: " + (i + 1), prefix, remoteServerUrl);
				}
			}
			string gatewayUri = vAppData.GetAsString("GATEWAY_URI");
			string secureGatewayUri = vAppData.GetAsString("SECURE_GATEWAY_URI");
			// Base for resolving relative result URLs, read under the same key as
			// SearchProviderConstants.PT_PROPBAG_HTTPSWS_SEARCHURL.
			string baseUrl = webService.GetAbsoluteURL("PTC_HTTPSWS_SEARCHURL");
			PTFederatedSearchResponse.logger.Info("PTFederatedSearchProvider::GatewayOpenDocumentURLs: Read base URL from the web service (for relative URL resolution): '{0}'.", baseUrl);
			for (int j = 0; j < this.m_lResultsReturned; j++)
			{
				string documentUrl = (string)this.m_saSearchResults[2][j];
				XPStringBuilder urlBuilder = new XPStringBuilder();
				// The combined URL, not the raw one, is what gets stored, including when no
				// gateway prefix matches.
				URIComparator.CombineURIs(baseUrl, documentUrl, urlBuilder);
				string combinedUrl = urlBuilder.ToString();
				string originalUrl = combinedUrl;
				try
				{
					if (redirectSpace.Match(InternalSession.GetHttpService().CreateUrl(combinedUrl)))
					{
						string gatewayUrl = combinedUrl;
						// Only a URL starting with https: at index 0 takes the secure gateway URI;
						// all others take the plain one.
						if (XPStringUtility.IndexOf(gatewayUrl, "https:") == 0)
						{
							gatewayUrl = Global.AssembleGatewayURI(secureGatewayUri, lFederatedPortalID, 46, 0, 0, gatewayUrl);
						}
						else
						{
							gatewayUrl = Global.AssembleGatewayURI(gatewayUri, lFederatedPortalID, 46, 0, 0, gatewayUrl);
						}
						this.m_saSearchResults[2][j] = gatewayUrl;
					}
					else
					{
						this.m_saSearchResults[2][j] = originalUrl;
					}
				}
				catch (System.Exception)
				{
					// If matching or building the gateway URL throws, the result keeps the
					// combined URL and the loop continues with the next result.
					PTFederatedSearchResponse.logger.Warn("Warning: Unable to gateway URL: " + originalUrl);
					this.m_saSearchResults[2][j] = originalUrl;
				}
			}
		}
	}
}
