using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;

namespace com.dalrilia.server.impl.search.legacy
{
	/// <summary>
	/// <br>Title: </br>
	/// <br>Description:Used to wrap a PTS response as a PTSearchResponse since the plugin api needs some function on it.
	/// This class will also provide backwards compatibility with legacy searching.
	/// (that is, the IPTSQueryResponse needed by the current edition plugin api)</br>
	/// </summary>
    public class LegacySearchResponse : PTBase, IPTSearchResponse
	{
        /// <summary>
        /// Each public method logs its failure as a warning and then rethrows it wrapped in an
        /// XPException. The message includes the method name and its arguments.
        /// </summary>
        private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Search, typeof(LegacySearchResponse));

        private IPTSearchFactory _factory = null;
        private IPTSQueryResponse _response = null;
        private IPTSResult[] _results = null;

		/// <summary>
		/// Constructor
		/// </summary>
        public LegacySearchResponse(IPTSearchFactory factory, IPTSQueryResponse response)
		{
            _factory = factory;
            _response = response;

            int returnedCount = _response.getReturnedCount();
            if (returnedCount > 0)
            {
                _results = new IPTSResult[returnedCount];
                IXPEnumerator enumerator = _response.getResults();
                // The loop is bounded by the enumerator, not by returnedCount. The index check
                // comes before the store so that an extra result raises the inconsistency error
                // instead of writing past the array. If there are fewer results than the count,
                // the trailing slots stay null.
                for (int i = 0; enumerator.MoveNext(); ++i)
                {
                    if (!(i < returnedCount))
                    {
                        // The constructor has no catch, so this exception goes straight to the
                        // caller. It is not wrapped and logged like the exceptions in the other
                        // methods.
                        ThrowException("Number of results returned by getResults() and getReturnedCount() are inconsistent", unchecked((int)(-2147467259)));
                    }
                    _results[i] = (IPTSResult)enumerator.GetCurrent();
                }
            }
            else
            {
                _results = null;
            }
        }

		/// <summary>
		/// This method clears any resources used by the object.
		/// </summary>
		public virtual void Clear()
		{
			try
			{
                // _response is set to null after it is cleared. Any later call that uses _response
                // on this instance will fail and be reported through the usual wrap-and-rethrow
                // path.
                _results = null;
                _response.clear();
                _response = null;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.Clear");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the total number of hits for the query.
		/// </summary>
		public virtual int GetResultsReturned()
		{
			try
			{
                return _response.getReturnedCount();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultsReturned");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the total number of results skipped in the query.
		/// </summary>
		public virtual int GetSkipped()
		{
			try
			{
                // The first result index is one-based. For example, a first index of 11 means 10
                // results were skipped.
                return _response.getFirstResultIndex() - 1;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetSkipped");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the total number of hits for the query.
		/// </summary>
		public virtual int GetTotalMatches()
		{
			try
			{
                return _response.getTotalCount();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetTotalMatches");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method indicates whether a warning occurred during the searching process.
		/// If so, we will return a non zero number that corresponds to the warning.
		/// </summary>
		public virtual int GetWarning()
		{
			try
			{
                // The checks run in a fixed order, and only the first condition that holds is
                // reported. A timed-out query returns 1 even when it is also partial or its
                // wildcard expansion is incomplete.
                if (_response.queryTimedOut())
                    return 1;
                if (_response.wildcardExpansionIncomplete())
                    return 2;
                if (_response.queryIsPartial())
                    return 3;
                return 0;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetWarning");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the total number of 'missspelt and unrecognized tokens' in
		/// a search query.
		/// <br>
		/// If there are no misspellings or unrecognized tokens, this method should return a
		/// 0.
		/// </br>
		/// </summary>
		public virtual int GetNumMisspelledTokens()
		{
			try
			{
                IPTSSpellingCorrection[] corrections = _response.getSpellingCorrections();
                if (null == corrections)
                    return 0;
                else
                    return corrections.Length;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetNumMisspelledTokens");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the misspelled / unrecognized token at a particular index
		/// in GetNumMisspelledTokens.
		/// Indices between 0 and GetNumMisspelledTokens - 1 are valid.
		/// </summary>
		public virtual string GetMisspelledToken(int nIndex)
		{
			try
			{
                IPTSSpellingCorrection[] corrections = _response.getSpellingCorrections();
                if ((null == corrections) || (nIndex < 0) || (nIndex >= corrections.Length))
                {
                    ThrowException("Misspelling index out of range.", unchecked((int)(-2147024809)));
                }
                return corrections[nIndex].getOriginalToken();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetMisspelledToken", "nIndex", nIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the total number of 'corrected tokens' for a particular
		/// misspelling.
		/// </summary>
		public virtual int GetNumCorrections(int nIndex)
		{
			try
			{
                IPTSSpellingCorrection[] corrections = _response.getSpellingCorrections();
                if ((null == corrections) || (nIndex < 0) || (nIndex >= corrections.Length))
                {
                    ThrowException("Misspelling index out of range.", unchecked((int)(-2147024809)));
                }
                return corrections[nIndex].getCorrectedTokens().Length;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetNumCorrections", "nIndex", nIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the corrected token for a particular misspelling at a
		/// particular 'misspelling index' and a particular 'correction index'.
		/// <br>Note:  Indices start at 0 and "end" at 'GetNumCorrections- 1'</br>
		/// </summary>
		public virtual string GetCorrectedToken(int nMisspellingIndex, int nCorrectionIndex)
		{
			try
			{
                IPTSSpellingCorrection[] corrections = _response.getSpellingCorrections();
                if ((null == corrections) || (nMisspellingIndex < 0) || (nMisspellingIndex >= corrections.Length))
                {
                    ThrowException("Misspelling index out of range.", unchecked((int)(-2147024809)));
                }
                if ((nCorrectionIndex < 0) || (nCorrectionIndex >= corrections[nMisspellingIndex].getCorrectedTokens().Length))
                {
                    ThrowException("Correction index out of range.", unchecked((int)(-2147024809)));
                }
                return corrections[nMisspellingIndex].getCorrectedTokens()[nCorrectionIndex];
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetCorrectedToken", "nMisspellingIndex", nMisspellingIndex, "nCorrectionIndex", nCorrectionIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the coorelation strength of the corrected token to
		/// misspelling at a particular 'misspelling index' and a particular 'correction index'.
		/// <br>Note:  Indices start at 0 and "end" at 'GetNumCorrections- 1'</br>
		/// </summary>
		public virtual int GetCorrectionFrequency(int nMisspellingIndex, int nCorrectionIndex)
		{
			try
			{
                IPTSSpellingCorrection[] corrections = _response.getSpellingCorrections();
                if ((null == corrections) || (nMisspellingIndex < 0) || (nMisspellingIndex >= corrections.Length))
                {
                    ThrowException("Misspelling index out of range.", unchecked((int)(-2147024809)));
                }
                if ((nCorrectionIndex < 0) || (nCorrectionIndex >= corrections[nMisspellingIndex].getCorrectedTokens().Length))
                {
                    ThrowException("Correction index out of range.", unchecked((int)(-2147024809)));
                }
                return corrections[nMisspellingIndex].getCorrectionFrequencies()[nCorrectionIndex];
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetCorrectionFrequency", "nMisspellingIndex", nMisspellingIndex, "nCorrectionIndex", nCorrectionIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the number of analysis groups
		/// </summary>
		public virtual int GetNumGroups()
		{
			try
			{
                IPTSGroupInfo[] groups = _response.getGroups();
                if (null == groups)
                    return 0;
                else
                    return groups.Length;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetNumGroups");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Returns an analysis group label.
		/// Analysis group indices up to GetNumGroups() -1 are valid.
		/// </summary>
		public virtual string GetGroupLabel(int nGroupIndex)
		{
			try
			{
                IPTSGroupInfo[] groups = _response.getGroups();
				if ((null == groups) || (groups.Length <= nGroupIndex))
				{
                    ThrowException("invalid group index for analysis groups", unchecked((int)(-2147024809)));
				}
				return groups[nGroupIndex].getGroupLabel();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetGroupLabel", "nGroupIndex", nGroupIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Returns the total number of hits that were not in any analysis group. When
		/// analysis is used, we will return hits not cooresponding to any analysis group as the last group.
		/// </summary>
		public virtual Object GetTotalResultsNotInAnyGroup()
		{
			try
			{
                // When there is no all-others group, this returns the string "0". Otherwise it
                // returns the group's own count value, which is why the return type is Object.
                IPTSGroupInfo allothers = _response.getAllOthersGroup();
                if (null == allothers)
                    return "0";
                else
                    return allothers.getTotalCountInGroup();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetTotalResultsNotInAnyGroup");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Returns the total number of hits for a analysis group.
		/// The nGroupIndex can be from 0 to the number of groups -1 (the last group is the uncategorized group)
		/// </summary>
		public virtual string GetTotalResultsInGroup(int nGroupIndex)
		{
			try
			{
                IPTSGroupInfo[] groups = _response.getGroups();
                if ((null == groups) || (groups.Length <= nGroupIndex))
                {
                    ThrowException("invalid group index for analysis groups", unchecked((int)(-2147024809)));
                }
                return groups[nGroupIndex].getTotalCountInGroup();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetTotalResultsInGroup", "nGroupIndex", nGroupIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Returns the number of hits in a particular group that were retrieved as a
		/// part of the query. These hits are represented by 'rows-within-group'
		/// </summary>
		public virtual int GetReturnedResultsInGroup(int nGroupIndex)
		{
			try
			{
                IPTSGroupInfo[] groups = _response.getGroups();
                if ((null == groups) || (groups.Length <= nGroupIndex))
                {
                    ThrowException("invalid group index for analysis groups", unchecked((int)(-2147024809)));
                }
                return groups[nGroupIndex].getReturnedCountInGroup();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetReturnedResultsInGroup", "nGroupIndex", nGroupIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Returns the search query base parameters that is returning results from one of
		/// the analysis groups.
		/// </summary>
        public virtual IPTSearchQuery GetQueryForGroup(int nGroupIndex)
		{
			try
			{
                IPTSGroupInfo[] groups = _response.getGroups();
				if ((null == groups) || (groups.Length <= nGroupIndex))
				{
                    ThrowException("invalid group index for analysis groups", unchecked((int)(-2147024809)));
				}
                return new QueryWrapper(groups[nGroupIndex].getGroupQuery());
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetQueryForGroup", "nGroupIndex", nGroupIndex);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Returns the ranking for a particular result within a
		/// particular analysis group. o will return results in score order. 
		/// GetRank can therefore be used to determine overall relevancy.
		/// </summary>
		public virtual int GetRank(int nGroup, int nRowWithinGroup)
		{
			try
			{
                IPTSGroupInfo[] groups = _response.getGroups();
                if ((null == groups) || (groups.Length <= nGroup))
                {
                    ThrowException("invalid group index for analysis groups", unchecked((int)(-2147024809)));
                }
                if ((nRowWithinGroup < 0) || (nRowWithinGroup >= groups[nGroup].getReturnedCountInGroup()))
                {
                    ThrowException("Invalid index of result within group", unchecked((int)(-2147024809)));
                }
                IXPEnumerator enumerator = groups[nGroup].getResultsInGroup();
                // The enumerator starts before the first element, so the loop runs nRowWithinGroup
                // + 1 times. For example, row 0 takes one MoveNext and row 2 takes three.
                for (int i = 0; i <= nRowWithinGroup; ++i)
                    enumerator.MoveNext();
                IPTSResult result = (IPTSResult)enumerator.GetCurrent();
                return result.getRank();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetRank", "nGroup", nGroup, "nRowWithinGroup", nRowWithinGroup);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This returns the overall rank of a particular unclassified result.
		/// </summary>
		public virtual int GetRankForUncategorizedDoc(int nRankWithinAllOthers)
		{
			try
			{
                IPTSGroupInfo allOthers = _response.getAllOthersGroup();
                if (null == allOthers)
                {
                    ThrowException("no uncategorized results", unchecked((int)(-2147024809)));
                }
                if ((nRankWithinAllOthers < 0) || (nRankWithinAllOthers >= allOthers.getReturnedCountInGroup()))
                {
                    ThrowException("invalid row within uncategorized group", unchecked((int)(-2147024809)));
                }
                IXPEnumerator enumerator = allOthers.getResultsInGroup();
                // The enumerator is advanced nRankWithinAllOthers + 1 times, so index 0 lands on
                // the first uncategorized result.
                for (int i = 0; i <= nRankWithinAllOthers; ++i)
                    enumerator.MoveNext();
                IPTSResult result = (IPTSResult)enumerator.GetCurrent();
                return result.getRank();
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetRankForUncategorizedDoc", "nRankWithinAllOthers", nRankWithinAllOthers);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

		/// <summary>
		/// Returns the number of hits retrieved as part of the query that were not part
		/// of any analysis group.
		/// </summary>
		public virtual int GetReturnedResultsNotInAnyGroup()
		{
			try
			{
                IPTSGroupInfo allothers = _response.getAllOthersGroup();
                if (null == allothers)
                    return 0;
                else
                    return allothers.getReturnedCountInGroup();
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetReturnedResultsNotInAnyGroup");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Returns the search query base parameters that is returning results not in any
		/// analysis group.
		/// </summary>
        public virtual IPTSearchQuery GetQueryForAllOthers()
		{
			try
			{
                IPTSGroupInfo allothers = _response.getAllOthersGroup();
                if (null == allothers)
                {
                    ThrowException("no all-others group for this response", unchecked((int)(-2147024809)));
                }
                return new QueryWrapper(allothers.getGroupQuery());
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetQueryForAllOthers");
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the value of internal properties (created date, modified date, etc)
		/// of a result.
		/// </summary>
        public virtual Object GetFieldsAsObject(int nRank, int nPropertyID)
		{
			try
			{
                IPTSResult r = findResultByRank(nRank);

                // Property IDs 3 and 4 read the created and last-modified fields as doubles. A
                // missing value returns null, and GetFieldsAsInt and GetFieldsAsDouble turn that
                // null into 0.
                if ((3 == nPropertyID) ||
                    (4 == nPropertyID))
                {                    
                    IPTSField field = null;
                    if (3 == nPropertyID)
                        field = _factory.PortalCollection().Created();
                    else
                        field = _factory.PortalCollection().LastModified();
                    double d = 0;
                    try { d = r.getFieldAsDouble(field); }
                    catch (PTSNoFieldValueException) { return null; }
                    return d;
                }
                else if (56 == nPropertyID)
                {
                    // this is the backup search case, where all results are portal
                    IPTSField field = _factory.PortalCollection().ClassID();
                    String classIDStr = null;
                    try { classIDStr = r.getFieldAsString(field); }
                    catch (PTSNoFieldValueException) { classIDStr = null; }
                    // A missing class ID and one that cannot be parsed both give -1, so callers
                    // cannot tell these two cases apart.
                    if (null == classIDStr)
                        return -1;
                    int classID = -1;
                    try { classID = XPConvert.ToInteger(classIDStr); }
                    catch (System.Exception) { classID = -1; }
                    return classID;
                }
                else
                {
                    // need to handle case where this property is not set.
                    Object result = null;
                    try
                    {
                        IPTSField field = _factory.PortalCollection().Property(nPropertyID);
                        // Checking whether the field exists first means an unset property returns
                        // null instead of going through the exception path.
                        if (r.getFieldExists(field))
                            result = r.getFieldAsObject(field);
                    }
                    catch (PTSNoFieldValueException) { result = null; }
                    return result;
                }
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetFieldsAsObject", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the value of internal properties (created date, modified date, etc)
		/// of a result.
		/// </summary>
		public virtual int GetFieldsAsInt(int nRank, int nPropertyID)
		{
			try
			{
                // A null field value becomes 0 rather than an error.
                Object o = GetFieldsAsObject(nRank, nPropertyID);
                if (o != null)
                    return Global.GetAPIMethodValueAsInt(o);
                else
                    return 0;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetFieldsAsInt", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the value of properties (locations, path, etc)
		/// of a result.
		/// </summary>
		public virtual double GetFieldsAsDouble(int nRank, int nPropertyID)
		{
			try
			{
                // A null field value becomes 0.0 rather than an error.
                Object o = GetFieldsAsObject(nRank, nPropertyID);
                if (o != null)
                    return Global.GetAPIMethodValueAsDouble(o);
                else
                    return 0;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetFieldsAsDouble", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the value of properties (name, desc, etc)
		/// of a result.
		/// </summary>
		public virtual string GetFieldsAsString(int nRank, int nPropertyID)
		{
			try
			{
                return Global.GetAPIMethodValueAsString(GetFieldsAsObject(nRank, nPropertyID));
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetFieldsAsString", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the value of properties (last modified, created, etc)
		/// of a result.
		/// </summary>
		public virtual XPDateTime GetFieldsAsXPDateTime(int nRank, int nPropertyID)
		{
			try
			{
                return Global.GetAPIMethodValueAsXPDateTime(GetFieldsAsObject(nRank, nPropertyID));
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetFieldsAsXPDateTime", "nRank", nRank, "nPropertyID", nPropertyID);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

        /// <summary>
        /// This method returns the highlighted excerpt of a result.
        /// </summary>
        public virtual Object GetKWICFieldsAsObject(int nRank, int nPropertyID)
        {
            try
            {
                IPTSResult r = findResultByRank(nRank);
                String s = r.getFieldAsString(_factory.PortalCollection().Excerpt());
                // The order of these replacements matters. The joined "</excerpt><excerpt>" must
                // be replaced before the single tags, or each boundary would get two separators.
                // For example, "<excerpt>a</excerpt><excerpt>b</excerpt>" becomes " ... a ... b
                // ... ".
                s = replaceTokens(s, "<keyword>", "<span class=\"listHiliteText\">");
                s = replaceTokens(s, "</keyword>", "</span>");
                s = replaceTokens(s, "</excerpt><excerpt>", " ... ");
                s = replaceTokens(s, "</excerpt>", " ... ");
                s = replaceTokens(s, "<excerpt>", " ... ");
                // replaceTokens returns null for a null or empty source, and each later call
                // passes that null along. An empty excerpt therefore ends up here and is returned
                // as "".
                if (null == s)
                    return "";
                return s;
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetKWICFieldsAsObject", "nRank", nRank, "nPropertyID", nPropertyID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        // a version of replace that doesn't use regular expressions, so backslash characters
        // in the source are kept as they are.
        private String replaceTokens(String source, String before, String after)
        {
            // Null and empty input both give null, not "". Callers must handle null.
            if ((source == null) || (0 == source.Length))
                return null;
            // The capacity is only a starting size. The builder can still grow if the replacements
            // are longer than that.
            XPStringBuilder result = new XPStringBuilder(source.Length * 2);
            int pos = XPStringUtility.IndexOf(source, before);
            while (-1 != pos)
            {
                // append everything up to it.
                result.Append(XPStringUtility.Substring(source, 0, pos));
                result.Append(after);
                // trim the source
                source = XPStringUtility.Substring(source, pos + before.Length);
                // continue
                if ((source != null) && (source.Length > 0))
                {
                    pos = XPStringUtility.IndexOf(source, before);
                }
                else
                {
                    // we've hit the end of the source.
                    pos = -1;
                }
            }
            // and the tail end!
            if ((source != null) && (source.Length > 0))
                result.Append(source);
            return result.ToString();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public virtual int GetKWICFieldsAsInt(int nRank, int nPropertyID)
        {
            try
            {
                ThrowException("GetKWICFieldsAsInt not supported.", unchecked((int)(-2147024809)));
                // ThrowException always throws here, but the compiler cannot know that. This
                // return is only there so every code path returns a value.
                return 0;
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetKWICFieldsAsInt", "nRank", nRank, "nPropertyID", nPropertyID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public virtual double GetKWICFieldsAsDouble(int nRank, int nPropertyID)
        {
            try
            {
                ThrowException("GetKWICFieldsAsDouble not supported.", unchecked((int)(-2147024809)));
                return 0;
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetKWICFieldsAsDouble", "nRank", nRank, "nPropertyID", nPropertyID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        /// <summary>
        /// This method returns the highlighted excerpt of a result as a string.
        /// </summary>
        public virtual string GetKWICFieldsAsString(int nRank, int nPropertyID)
        {
            try
            {
                return Global.GetAPIMethodValueAsString(GetKWICFieldsAsObject(nRank, nPropertyID));
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetKWICFieldsAsString", "nRank", nRank, "nPropertyID", nPropertyID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public virtual XPDateTime GetKWICFieldsAsXPDateTime(int nRank, int nPropertyID)
        {
            try
            {
                ThrowException("GetKWICFieldsAsXPDateTime not supported.", unchecked((int)(-2147024809)));
                return null;
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetKWICFieldsAsXPDateTime", "nRank", nRank, "nPropertyID", nPropertyID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

		/// <summary>
		/// This method returns the path for a result.
		/// </summary>
		public virtual string GetResultPath(int nRank)
		{
			try
			{
                IPTSResult r = findResultByRank(nRank);
                return getFieldAsStringOrEmptyString(r, _factory.PortalCollection().FolderPath());
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultPath", "nRank", nRank);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the application for a result.
		/// </summary>
		public virtual string GetResultApp(int nRank)
		{
			try
			{
                IPTSResult r = findResultByRank(nRank);
                String result = getFieldAsStringOrEmptyString(r, _factory.PortalCollection().Application());
                // Only the three known application prefixes are mapped to legacy names. A missing
                // field or any other value gives "".
                if (result.Equals(PTSConstants.PORTAL_PREFIX))
                    return "PTPORTAL";
                if (result.Equals(PTSConstants.COLLAB_PREFIX))
                    return "PTCOLLAB";
                if (result.Equals(PTSConstants.CONTENT_PREFIX))
                    return "PTCONTENT";
                return "";
            }
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultApp", "nRank", nRank);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

        /// <summary>
        /// This method returns the subtype for a portal result.
        /// </summary>
        // Turns out some portlets use the category - which is not there in the backup searcher results...
        public virtual string GetResultSubType(int nRank)
        {
            try
            {
                IPTSResult r = findResultByRank(nRank);
                // This reads the field directly rather than through getFieldAsStringOrEmptyString.
                // If the application field has no value, the call fails instead of returning "".
                String app = r.getFieldAsString(_factory.PortalCollection().Application());
                if (app.Equals(PTSConstants.PORTAL_PREFIX))
                    return getFieldAsStringOrEmptyString(r, _factory.PortalCollection().CategorizableObjectType());
                return "";
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultSubType", "nRank", nRank);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

		/// <summary>
		/// This method returns the abstract type of the result.
		/// </summary>
		public virtual string GetResultAbsType(int nRank)
		{
			try
			{
                IPTSResult r = findResultByRank(nRank);
                return getFieldAsStringOrEmptyString(r, LegacySearchRequest.LEGACY_ABSTRACT_TYPE_FIELD);
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultAbsType", "nRank", nRank);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

        /// <summary>
        /// This method returns the document ACL for the result.
        /// </summary>
        public virtual string GetResultACL(int nRank)
        {
            try
            {
                IPTSResult r = findResultByRank(nRank);
                // This is a direct read, so a missing application field fails the call.
                // Collaboration results take their ACL from the collaboration field, and all other
                // results use the portal read ACL.
                String app = r.getFieldAsString(_factory.PortalCollection().Application());
                if (app.Equals(PTSConstants.COLLAB_PREFIX))
                    return getFieldAsStringOrEmptyString(r, _factory.CollabCollection().ACL());
                return getFieldAsStringOrEmptyString(r, _factory.PortalCollection().ReadACL());
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultACL", "nRank", nRank);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        /// <summary>
        /// This method returns the folder ACL for the result.
        /// </summary>
        public virtual string GetResultFolderACL(int nRank)
        {
            try
            {
                IPTSResult r = findResultByRank(nRank);
                return getFieldAsStringOrEmptyString(r, _factory.PortalCollection().FolderACL());
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultFolderACL", "nRank", nRank);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

		/// <summary>
		/// This method returns the value of an internal field.
		/// </summary>
		public virtual string GetResultInternalField(int nRank, int nInternalFieldID)
		{
			try
			{
                String result = null;
                IPTSResult r = findResultByRank(nRank);
                // The internal field IDs are part of the caller's contract, so they are not in
                // numeric order. ID 12 is handled next to the other portlet fields. A missing
                // value gives "", and an unknown ID throws.
                switch (nInternalFieldID)
                {
                    case 1:
                        // the comma separated list of folders that this object appears in
                        result = getFieldAsStringOrEmptyString(r, _factory.PortalCollection().ParentFolderIDs());
                        break;
                    case 2:
                        result = getFieldAsStringOrEmptyString(r, _factory.PortalCollection().PortletType());
                        break;
                    case 3:
                        result = getFieldAsStringOrEmptyString(r, _factory.PortalCollection().PortletAlignment());
                        break;
                    case 12:
                        result = getFieldAsStringOrEmptyString(r, _factory.PortalCollection().PortletUserInterfaces());
                        break;
                    case 4:
                        result = getFieldAsStringOrEmptyString(r, LegacySearchRequest.LEGACY_BESTBETKEY_FIELD);
                        break;
                    case 5:
                        result = getFieldAsStringOrEmptyString(r, _factory.CollabCollection().PropertiesURLSuffix());
                        break;
                    case 6:
                        result = getFieldAsStringOrEmptyString(r, _factory.CollabCollection().ParentProjectURLSuffix());
                        break;
                    case 7:
                        result = getFieldAsStringOrEmptyString(r, _factory.CollabCollection().IconAltTextID());
                        break;
                    case 8:
                        result = getFieldAsStringOrEmptyString(r, _factory.ContentCollection().LastPublishedUser());
                        break;
                    case 9:
                        result = getFieldAsStringOrEmptyString(r, _factory.ContentCollection().PortletIDs());
                        break;
                    case 10:
                        result = getFieldAsStringOrEmptyString(r, _factory.CollabCollection().PortletOrWSID());
                        break;
                    case 11:
                        result = getFieldAsStringOrEmptyString(r, _factory.CollabCollection().URLPrefix());
                        break;
                    case 13:
                        result = getFieldAsStringOrEmptyString(r, _factory.CollabCollection().ParentProjectName());
                        break;
                    case 14:
                        result = getFieldAsStringOrEmptyString(r, _factory.ContentCollection().WebServiceID());
                        break;
                    default:
                        ThrowException("Unknown internal field ID", unchecked((int)(-2147204351)));
                        break;
                }
                return result;
            }
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultInternalField", "nRank", nRank, "nInternalFieldID", nInternalFieldID);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// This method returns the result size.
		/// </summary>
		public virtual int GetResultSize(int nRank)
		{
			try
			{
                return -1;
			}
			catch (Exception e)
			{
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetResultSize", "nRank", nRank);
				logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
			}
		}
        
        /// <summary>
        /// This method returns a boolean value of whether the result is a best bet.
        /// </summary>
        public virtual bool GetIsBestBet(int nRank)
        {
            try
            {
                IPTSResult r = findResultByRank(nRank);
                // This reads the field directly. A result with no best-bet value makes the call
                // fail rather than return false.
                return r.getFieldAsBoolean(_factory.PortalCollection().IsBestBet());
            }
            catch (Exception e)
            {
                String msg = Global.DescribeFuncForError(e, "PTSearchResponse.GetIsBestBet", "nRank", nRank);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        // returns a specific result, given a rank.
        private IPTSResult findResultByRank( int rank )
        {
            // Rank is a zero-based index into the results, in the order getResults() returned them
            // when the object was constructed.
            if ((rank < 0) || (rank >= _results.Length))
            {
                ThrowException("Invalid rank.", unchecked((int)(-2147024809)));
            }
            return _results[rank];
        }

        // returns the field value as a string, or an empty string if the field has no value
        private String getFieldAsStringOrEmptyString(IPTSResult r, IPTSField f)
        {
            String result = null;
            // Both a missing field value and a null value are normalized to "", so callers never
            // get null from this helper.
            try { result = r.getFieldAsString(f); }
            catch (PTSNoFieldValueException) { result = ""; }
            if (null == result)
                result = "";
            return result;
        }
    }
}
