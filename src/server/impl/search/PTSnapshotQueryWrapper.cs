/*
 * Shows a search response through a list of permitted positions, so callers see only a chosen
 * subset of the wrapped results, in the list's order. The constructor stores the wrapped response
 * and the list, and no member changes either field afterwards. Each per-result getter compares the
 * caller's rank with the list size. A rank past the end gets a default value; otherwise the getter
 * reads the list element at that rank and asks the wrapped response for that position. Counts,
 * group data, spelling data and interface lookups go to the wrapped response unmapped, so they
 * describe the full result set.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.server.impl.search
{
	/// <summary>
	/// Rank-based lookups are filtered through m_arSecuredResultIndex, and the remaining members
	/// delegate unchanged to the wrapped response. Every member logs a failure at warning level,
	/// then rethrows it as an XPException. The message names the method and its arguments.
	/// </summary>
	public class PTSnapshotQueryWrapper : com.dalrilia.server.IPTSearchResponse, IPTUnknown
	{
		/// <summary>
		/// The wrapped response is consulted for every field lookup after the rank has been mapped
		/// through m_arSecuredResultIndex. Group-level and spelling queries reach it directly.
		/// </summary>
		internal com.dalrilia.server.IPTSearchResponse m_spUnsecuredResponse;
		/// <summary>
		/// Each element is a position in m_spUnsecuredResponse, and the element's own index is the
		/// rank that callers of this wrapper use. The list order therefore sets the order in which
		/// callers see results.
		/// </summary>
		internal com.dalrilia.openfoundation.util.XPArrayList m_arSecuredResultIndex;

		/// <summary>
		/// Both references are stored as given, with no null check. A null argument only surfaces
		/// later, as a logged and rethrown failure from the first method that uses it.
		/// </summary>
		public PTSnapshotQueryWrapper(com.dalrilia.server.IPTSearchResponse spResponse, com.dalrilia.openfoundation.util.XPArrayList arSecured)
		{
			// Every later call goes through this one object. Nothing here takes a snapshot of it,
			// so each call reads the wrapped response's current state.
			m_spUnsecuredResponse = spResponse;
			// Nothing checks that the elements are valid positions in the wrapped response, or
			// that they are distinct. Each element is forwarded as is when a getter reads it. A
			// duplicate element therefore makes the same underlying result appear at two ranks.
			m_arSecuredResultIndex = arSecured;
		}

		/// <summary>
		/// With an empty list this returns 0, and every rank-based getter below then returns its
		/// default for any non-negative rank. Callers that loop from 0 to this count only ever
		/// reach mapped positions.
		/// </summary>
		public virtual int GetResultsReturned()
		{
			try
			{
				// The returned count is the length of the permitted-position list, not the wrapped
				// response's count. It therefore matches the highest usable rank plus one for
				// every rank-based getter in this class.
				return m_arSecuredResultIndex.GetSize();
			}
			catch (Exception e)
			{
				// The message is built from the caught exception and the method's qualified name.
				// Methods that take arguments also pass each argument's name and value, so the
				// logged text shows the inputs of the failing call.
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultsReturned");
				// The warning is written before the rethrow, so a failure is logged once here even
				// if the caller catches the rethrown exception and carries on.
				logger.Warn(e, errMsg);
				// The original exception is handed to GetInstance along with the message. Callers
				// therefore receive an XPException whatever the underlying exception type was.
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// GetSkipped reports the wrapped response's value and ignores the filtering. For example,
		/// if the wrapped response skipped 10 and the list holds 5 positions, this returns 10 while
		/// GetResultsReturned returns 5.
		/// </summary>
		public virtual int GetSkipped()
		{
			try
			{
				return m_spUnsecuredResponse.GetSkipped();
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetSkipped");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// No path through this method returns a value. A caller that needs a count of visible
		/// results can use GetResultsReturned instead.
		/// </summary>
		public virtual int GetTotalMatches()
		{
			// The correct value for this does not seem to be available from the search snapshot object
			try
			{
				// This method always fails. The thrown exception is caught just below, so a caller
				// gets an XPException wrapping the "Not implemented" error rather than the raw
				// one.
				throw com.dalrilia.server.impl.core.PTBase.ThrowExceptionStatic("Not implemented", unchecked((int)(0x80004001)));
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetTotalMatches");
				// This warning is written on every call, because the method fails every time, so
				// each call adds one log entry.
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The warning code comes unchanged from the wrapped response, so it may reflect results
		/// that the permitted-position list hides.
		/// </summary>
		public virtual int GetWarning()
		{
			try
			{
				return m_spUnsecuredResponse.GetWarning();
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetWarning");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// Spelling data comes from the wrapped response unchanged. The permitted-position list
		/// plays no part here, so these values stay the same however many results are hidden.
		/// </summary>
		public virtual int GetNumMisspelledTokens()
		{
			try
			{
				return m_spUnsecuredResponse.GetNumMisspelledTokens();
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetNumMisspelledTokens");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// nIndex is forwarded without a range check. Any bounds rule is the wrapped response's
		/// own, and a failure there is logged and rethrown here.
		/// </summary>
		public virtual string GetMisspelledToken(int nIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetMisspelledToken(nIndex);
			}
			catch (Exception e)
			{
				// Argument names and values follow the method name in pairs. This call adds one
				// pair, and the two-index methods below add two.
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetMisspelledToken", "nIndex", nIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The index selects a misspelled token in the wrapped response, matching the index passed
		/// to GetMisspelledToken.
		/// </summary>
		public virtual int GetNumCorrections(int nIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetNumCorrections(nIndex);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetNumCorrections", "nIndex", nIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// Both indices are forwarded as is. nMisspellingIndex selects the token, and
		/// nCorrectionIndex selects one of that token's corrections, as counted by
		/// GetNumCorrections.
		/// </summary>
		public virtual string GetCorrectedToken(int nMisspellingIndex, int nCorrectionIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetCorrectedToken(nMisspellingIndex, nCorrectionIndex);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetCorrectedToken", "nMisspellingIndex", nMisspellingIndex, "nCorrectionIndex", nCorrectionIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// This uses the same two indices as GetCorrectedToken and forwards them the same way.
		/// </summary>
		public virtual int GetCorrectionFrequency(int nMisspellingIndex, int nCorrectionIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetCorrectionFrequency(nMisspellingIndex, nCorrectionIndex);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetCorrectionFrequency", "nMisspellingIndex", nMisspellingIndex, "nCorrectionIndex", nCorrectionIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual int GetNumGroups()
		{
			try
			{
				// Group counts, group labels and per-group totals come unfiltered from the wrapped
				// response. They may count results that the permitted-position list hides.
				return m_spUnsecuredResponse.GetNumGroups();
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetNumGroups");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// nGroupIndex is forwarded without mapping. Group indices here are the wrapped response's
		/// own and run alongside GetNumGroups.
		/// </summary>
		public virtual string GetGroupLabel(int nGroupIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetGroupLabel(nGroupIndex);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetGroupLabel", "nGroupIndex", nGroupIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The string is returned exactly as the wrapped response gives it, so any parsing is left
		/// to the caller.
		/// </summary>
		public virtual string GetTotalResultsInGroup(int nGroupIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetTotalResultsInGroup(nGroupIndex);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetTotalResultsInGroup", "nGroupIndex", nGroupIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// This count is unfiltered. A group can report 4 returned results while only 2 of their
		/// positions appear in the permitted-position list.
		/// </summary>
		public virtual int GetReturnedResultsInGroup(int nGroupIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetReturnedResultsInGroup(nGroupIndex);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetReturnedResultsInGroup", "nGroupIndex", nGroupIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The query object is returned as the wrapped response gives it, with no wrapper of this
		/// class around it.
		/// </summary>
		public virtual com.dalrilia.server.IPTSearchQuery GetQueryForGroup(int nGroupIndex)
		{
			try
			{
				return m_spUnsecuredResponse.GetQueryForGroup(nGroupIndex);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetQueryForGroup", "nGroupIndex", nGroupIndex);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// Passing this rank into a field getter of this class maps it a second time. With
		/// permitted positions [0, 3, 7], a wrapped rank of 3 reaches GetFieldsAsInt as rank 3.
		/// That rank equals the list size, so the call returns 0 instead of the data at position 3.
		/// </summary>
		public virtual int GetRank(int nGroup, int nRowWithinGroup)
		{
			try
			{
				// The group and row arguments are passed through without mapping. The rank
				// returned refers to the wrapped response, not to the ranks used by the field
				// getters in this class.
				return m_spUnsecuredResponse.GetRank(nGroup, nRowWithinGroup);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetRank", "nGroup", nGroup, "nRowWithinGroup", nRowWithinGroup);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// This count comes from the wrapped response and may include results that the
		/// permitted-position list leaves out.
		/// </summary>
		public virtual int GetReturnedResultsNotInAnyGroup()
		{
			try
			{
				return m_spUnsecuredResponse.GetReturnedResultsNotInAnyGroup();
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetReturnedResultsNotInAnyGroup");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The query object is passed back unchanged, in the same way as GetQueryForGroup.
		/// </summary>
		public virtual com.dalrilia.server.IPTSearchQuery GetQueryForAllOthers()
		{
			try
			{
				return m_spUnsecuredResponse.GetQueryForAllOthers();
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetQueryForAllOthers");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// rankWithinAllOthers is not mapped either. The result has the same double-mapping issue
		/// as GetRank if it is fed into this class's rank-based getters.
		/// </summary>
		public virtual int GetRankForUncategorizedDoc(int rankWithinAllOthers)
		{
			try
			{
				// This passes straight through, so the returned rank is the wrapped response's own
				// rank and is not translated through the permitted-position list.
				return m_spUnsecuredResponse.GetRankForUncategorizedDoc(rankWithinAllOthers);
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetRankForUncategorizedDoc", "rankWithinAllOthers", rankWithinAllOthers);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The return type is object, and whatever the wrapped response returns is passed on
		/// without conversion.
		/// </summary>
		public virtual object GetTotalResultsNotInAnyGroup()
		{
			try
			{
				return m_spUnsecuredResponse.GetTotalResultsNotInAnyGroup();
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetTotalResultsNotInAnyGroup");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The check bounds only the upper end. A negative rank passes it and goes to GetElement,
		/// and any exception from that call is logged and rethrown as an XPException.
		/// </summary>
		public virtual int GetFieldsAsInt(int nRank, int nPropertyID)
		{
			try
			{
				// Ranks at or beyond the size of the permitted-position list fall outside what
				// this user may see. They return 0 here instead of reaching the wrapped response,
				// so a filtered-out result is never read by accident.
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// A real field value can also be 0, so this result alone does not show whether
					// the rank was out of range. Comparing the rank with GetResultsReturned does.
					return 0;
				}
				else
				{
					// The rank is translated through the permitted-position list. For example,
					// with permitted positions [0, 3, 7], rank 2 reads position 7 of the wrapped
					// response. The stored element goes through XPConvert.ToInteger because the
					// list holds objects.
					return m_spUnsecuredResponse.GetFieldsAsInt(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				// Only the rank is mapped. nPropertyID reaches the wrapped response unchanged, and
				// this message reports the caller's rank, not the mapped position.
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetFieldsAsInt", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual string GetFieldsAsString(int nRank, int nPropertyID)
		{
			try
			{
				// Out-of-range ranks return null instead of reaching the wrapped response. The
				// same rule holds for every reference-returning getter below.
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					// The mapping is the same as in GetFieldsAsInt: the list element at nRank
					// becomes the position passed to the wrapped response.
					return m_spUnsecuredResponse.GetFieldsAsString(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetFieldsAsString", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual com.dalrilia.openfoundation.util.XPDateTime GetFieldsAsXPDateTime(int nRank, int nPropertyID)
		{
			try
			{
				// This uses the same upper-bound check as the other rank-based getters, with null
				// as the out-of-range result.
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					// The XPDateTime comes from the wrapped response at the mapped position and is
					// passed on unchanged.
					return m_spUnsecuredResponse.GetFieldsAsXPDateTime(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetFieldsAsXPDateTime", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual double GetFieldsAsDouble(int nRank, int nPropertyID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// The int literal 0 converts to 0.0 for the double return type. As with the
					// int getters, a real value of 0.0 looks the same.
					return 0;
				}
				else
				{
					// The mapped position and the unchanged property ID go to GetFieldsAsDouble on
					// the wrapped response.
					return m_spUnsecuredResponse.GetFieldsAsDouble(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetFieldsAsDouble", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual object GetFieldsAsObject(int nRank, int nPropertyID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// A null here can mean an out-of-range rank or a null stored value, and the
					// caller cannot tell which from the result alone.
					return null;
				}
				else
				{
					// The object is returned exactly as the wrapped response gives it.
					return m_spUnsecuredResponse.GetFieldsAsObject(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetFieldsAsObject", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The KWIC getters repeat the pattern of the field getters. They make the same range
		/// check, return the same defaults and map the same position, but call the KWIC methods of
		/// the wrapped response.
		/// </summary>
		public virtual int GetKWICFieldsAsInt(int nRank, int nPropertyID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return 0;
				}
				else
				{
					// The position comes from the same list element that GetFieldsAsInt would use
					// for this rank, so both reads refer to one underlying result.
					return m_spUnsecuredResponse.GetKWICFieldsAsInt(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetKWICFieldsAsInt", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual string GetKWICFieldsAsString(int nRank, int nPropertyID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// Out-of-range ranks return null, the same as GetFieldsAsString.
					return null;
				}
				else
				{
					return m_spUnsecuredResponse.GetKWICFieldsAsString(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetKWICFieldsAsString", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual com.dalrilia.openfoundation.util.XPDateTime GetKWICFieldsAsXPDateTime(int nRank, int nPropertyID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// This follows GetFieldsAsXPDateTime: null for ranks past the list, otherwise
					// the mapped position.
					return null;
				}
				else
				{
					return m_spUnsecuredResponse.GetKWICFieldsAsXPDateTime(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetKWICFieldsAsXPDateTime", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual double GetKWICFieldsAsDouble(int nRank, int nPropertyID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// The default is 0.0 here, as with GetFieldsAsDouble.
					return 0;
				}
				else
				{
					return m_spUnsecuredResponse.GetKWICFieldsAsDouble(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetKWICFieldsAsDouble", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual object GetKWICFieldsAsObject(int nRank, int nPropertyID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// As in GetFieldsAsObject, null covers both an out-of-range rank and a null
					// stored value.
					return null;
				}
				else
				{
					return m_spUnsecuredResponse.GetKWICFieldsAsObject(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nPropertyID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetKWICFieldsAsObject", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// The getters from here take only a rank. The single mapped position is their only
		/// argument to the wrapped response.
		/// </summary>
		public virtual string GetResultPath(int nRank)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					// For example, with permitted positions [2, 5], rank 1 reads the path of
					// position 5, and rank 2 returns null.
					return m_spUnsecuredResponse.GetResultPath(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultPath", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual string GetResultApp(int nRank)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					// The mapping and the null default are the same as in GetResultPath.
					return m_spUnsecuredResponse.GetResultApp(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultApp", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual string GetResultSubType(int nRank)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					// The subtype string is read at the mapped position, and the rank check
					// matches the other string getters.
					return m_spUnsecuredResponse.GetResultSubType(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultSubType", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual string GetResultAbsType(int nRank)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					// This follows the same pattern as GetResultSubType, calling GetResultAbsType
					// on the wrapped response.
					return m_spUnsecuredResponse.GetResultAbsType(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultAbsType", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual int GetResultSize(int nRank)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					// A real size can also be 0. Comparing the rank with GetResultsReturned is the
					// way to tell a hidden rank from an empty result.
					return 0;
				}
				else
				{
					return m_spUnsecuredResponse.GetResultSize(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultSize", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual bool GetIsBestBet(int nRank)
		{
			try
			{
				// Ranks beyond the permitted list report false, never a best bet from a
				// filtered-out result.
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return false;
				}
				else
				{
					// Only a rank inside the list reaches the wrapped response, which then answers
					// for the mapped position.
					return m_spUnsecuredResponse.GetIsBestBet(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetIsBestBet", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// ACL strings are read only for positions in the list, and a rank past the end gives null.
		/// </summary>
		public virtual string GetResultACL(int nRank)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					return m_spUnsecuredResponse.GetResultACL(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultACL", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// This uses the same range check and mapping as GetResultACL, calling the folder variant
		/// on the wrapped response.
		/// </summary>
		public virtual string GetResultFolderACL(int nRank)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					return m_spUnsecuredResponse.GetResultFolderACL(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)));
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultFolderACL", "nRank", nRank);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// Only the rank is mapped. nInternalFieldID goes through unchanged, in the same way as
		/// nPropertyID in the field getters.
		/// </summary>
		public virtual string GetResultInternalField(int nRank, int nInternalFieldID)
		{
			try
			{
				if (!(nRank < m_arSecuredResultIndex.GetSize()))
				{
					return null;
				}
				else
				{
					return m_spUnsecuredResponse.GetResultInternalField(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_arSecuredResultIndex.GetElement(nRank)), nInternalFieldID);
				}
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetResultInternalField", "nRank", nRank, "nInternalFieldID", nInternalFieldID);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		/// <summary>
		/// There is nothing to release. Neither the wrapped response nor the permitted-position
		/// list is touched.
		/// </summary>
		public virtual void Clear()
		{
			// After Clear the wrapper behaves exactly as before, since neither field changes.
			try
			{
			}
			catch (Exception e)
			{
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.Clear");
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}

		public virtual object GetInterfaces(string bstrInterface)
		{
			try
			{
				// Interface lookup is delegated to the wrapped response. This works only if that
				// object also implements IPTUnknown; otherwise the cast throws and the failure is
				// logged and rethrown.
				return ((IPTUnknown)this.m_spUnsecuredResponse).GetInterfaces(bstrInterface);
			}
			catch (Exception e)
			{
				// The interface name string is included in the logged message, so a failed lookup
				// shows which name was asked for.
				string errMsg = global::com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTSnapshotQueryWrapper.GetInterfaces", "bstrInterface", bstrInterface);
				logger.Warn(e, errMsg);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(errMsg, e);
			}
		}


		/// <summary>
		/// All members share this logger under the Search component, so warnings from every wrapper
		/// instance go to one place.
		/// </summary>
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.Search, typeof(PTSnapshotQueryWrapper));
	}

}
