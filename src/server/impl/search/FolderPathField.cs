/*
 * Exposes a document's folder path as a search field backed by index field PT58, and groups search
 * results by folder. extractGroups reads the groups of a partition analysis over ancestors and
 * parses each group label into an admin or catalog folder ID. It opens that folder to get its
 * localized name. It then walks the ranked documents alongside one enumerator per group to record
 * each printed result's rank. Groups whose folder cannot be opened are merged into a final
 * catch-all group, whose query negates the groups that were found. IntArrayList collects the
 * ranks, and GroupInfo carries each group's label, total, drilldown query and ranks.
 */
using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.search
{
    public class FolderPathField : AInternalField, IInternalField, IPTSField
    {
        public const String FOLDER_FIELD_NAME = "PT58";

        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(FolderPathField));

        public FolderPathField()
            : base(PTSConstants.PORTAL_PREFIX + ".folderPath", true, true, PTSFieldType.STRING)
        {
        }

        public override String getPrimaryTextQueryFieldName(String language)
        {
            return FOLDER_FIELD_NAME;
        }

        public override bool getValueExists(ISearchDoc doc, ISearchQueryResponse response, String language)
        {
            return doc.FieldExists(FOLDER_FIELD_NAME);
        }

        public override String getStringValue(ISearchDoc doc, ISearchQueryResponse response, String language)
        {
            // A missing value is reported as PTSNoFieldValueException rather than as an empty
            // string, so callers can test getValueExists first.
            if (!doc.FieldExists(FOLDER_FIELD_NAME))
            {
                PTSearchHelper.ThrowException(new com.dalrilia.server.search.exceptions.PTSNoFieldValueException(_printableName), logger);
            }

            return doc.GetField(FOLDER_FIELD_NAME);
        }

        public override bool supportsAnalysis()
        {
            return true;
        }

        public override ISearchGroupingAnalysis getAnalysis(ISearchService okSearch, int maxGroups)
        {
            // extractGroups expects each group label from this analysis to be a folder ID prefixed
            // with od or dd.
            ISearchGroupingAnalysis analysis = okSearch.CreatePartitionAnalysis("ancestors", maxGroups);
            analysis.SetAllowSearchTokens(true);
            return analysis;
        }

        // ###################################################################
        // FolderPathField::extractGroups
        // ###################################################################

        public override IPTSGroupInfo[] extractGroups(IPTSession session, ISearchService okSearch, String language, ISearchQueryResponse response, ISearchGroupingAnalysis analysis)
        {
            // No response, no analysis or no groups gives null, not an array holding only a
            // catch-all group.
            if (response == null || null == analysis)
            {
                return null;
            }
            ISearchAnalysisGroup[] groups = response.GetAnalysisResults(analysis);
            if (groups == null || 0 == groups.Length)
            {
                return null;
            }

            // get the object for each group.
            // we store this so we can get the localized name
            bool[] groupObjectExists = new bool[groups.Length];
            // groupObjectExists and localizedNames are indexed like groups. numObjectGroups later
            // sets the size of the result array.
            String[] localizedNames = new String[groups.Length];
            int numObjectGroups = 0;
            // The totals of groups whose folder cannot be opened are summed here and later added
            // to the catch-all group's estimate.
            int numNotFoundResults = 0;

            for (int i = 0; i < groups.Length; i++)
            {
                ISearchAnalysisGroup group = groups[i];

                bool isAdminObject = false;
                String label = group.GetLabel();
                // The label prefix picks the catalog: "od12" opens admin folder 12 and "dd34"
                // opens catalog folder 34. Any other prefix is reported as a PTSException.
                if (XPStringUtility.Substring(label, 0, 2).Equals("od"))
                {
                    isAdminObject = true;
                }
                else if (XPStringUtility.Substring(label, 0, 2).Equals("dd"))
                {
                    isAdminObject = false;
                }
                else
                {
                    PTSearchHelper.ThrowException(new com.dalrilia.server.search.exceptions.PTSException(
                            "Invalid folder id supplied for folder name lookup. Folder id should begin with od or dd: " + label, -2147467259), logger);
                }

                // Everything after the two-character prefix is converted to the folder ID.
                String justFolderID = XPStringUtility.Substring(label, 2);
                int objectID = XPConvert.ToInteger(justFolderID);

                IPTObject objectFromGroup = null;
                bool errorOccurred = false;
                if (isAdminObject)
                {
                    try
                    {
                        objectFromGroup = session.GetAdminCatalog().OpenAdminFolder(objectID, false);
                    }
                    catch (Exception e)
                    {
                        errorOccurred = true;
                    }
                }
                else
                {
                    try
                    {
                        objectFromGroup = session.GetCatalog().OpenFolder(objectID, false);
                    }
                    catch (Exception e)
                    {
                        errorOccurred = true;
                    }
                }

                // Exceptions from opening are swallowed, so the group is treated as not found and
                // its total moves to the catch-all group.
                if (errorOccurred || null == objectFromGroup)
                {
                    // this can happen if one user opens a personal folder but another user does not have access to it
                    groupObjectExists[i] = false;
                    numNotFoundResults += extractEstimatedTotal(group.GetTotal());
                }
                else
                {
                    groupObjectExists[i] = true;
                    localizedNames[i] = ((IPTLocalizable)objectFromGroup).GetLocalizedName();
                    numObjectGroups++;
                }
            }

            // For each group, and for the NOT group at the end, assign the
            // internal ranks of the row in the (internal) response to the correct group.
            // (For some reason we can't just use GetDocIDsInGroup)
            IntArrayList[] groupLists = new IntArrayList[groups.Length + 1];
            // Slot groups.Length, one past the last group, is the catch-all slot. Its enumerator
            // walks printed docs that are in no group, and its list also gathers docs from groups
            // whose folder was not found.
            IXPEnumerator[] docInGroupEnums = new IXPEnumerator[groups.Length + 1];
            bool[] hasMore = new bool[groups.Length + 1];

            for (int i = 0; i <= (groups.Length); i++)
            {
                if (i < groups.Length)
                {
                    // Each list is presized from the printed-doc count; a count of 0 becomes
                    // capacity 1 inside IntArrayList.
                    groupLists[i] = new IntArrayList(response.GetNumPrintedDocsInGroup(groups[i]));
                    docInGroupEnums[i] = response.GetPrintedDocsInGroup(groups[i]);
                }
                else
                {
                    groupLists[i] = new IntArrayList(response.GetNumPrintedDocsNotInAnyGroup());
                    docInGroupEnums[i] = response.GetPrintedDocsNotInAnyGroup();
                }
                // Each enumerator is moved to its first doc. A false hasMore[i] means that
                // enumerator has nothing left to match.
                hasMore[i] = docInGroupEnums[i].MoveNext();
            }

            // now, traverse over the list of ranked docs.
            // for each doc, see if it matches the first doc in each group's enumerator.
            // if it does, advance the enumerator and append its internal rank to the group's vector.
            // if not, move on.

            // traverse
            IXPEnumerator rankedDocsEnum = response.GetDocSet().GetEnumerator();
            // currRank is the doc's zero-based position in the ranked doc set. These positions are
            // what GroupInfo stores and passes on to SResultEnumerator.
            int currRank = 0;

            while (rankedDocsEnum.MoveNext())
            {
                ISearchDoc docInRank = (ISearchDoc)rankedDocsEnum.GetCurrent();

                bool found = false;
                // This merge relies on each group enumerator yielding docs in the same order as
                // the ranked doc set. A group's head doc is compared with the current doc and
                // advanced only on a match. A doc that sits in several found groups is added to
                // each of their lists.
                for (int i = 0; i <= (groups.Length); i++)
                {
                    if (hasMore[i])
                    {
                        if (docInRank.Equals(docInGroupEnums[i].GetCurrent()))
                        {
                            if (i < groups.Length && groupObjectExists[i])
                            {
                                // add to vector
                                groupLists[i].Add(currRank);
                            }
                            else
                            {
                                // found keeps a doc from being added to the catch-all list more
                                // than once when it matches several unfound groups, or one of them
                                // and the not-in-any-group enumerator.
                                if (!found)
                                {
                                    groupLists[groups.Length].Add(currRank);
                                    found = true;
                                }
                            }
                            // Advancing only on a match leaves the enumerator's head waiting for
                            // its doc further down the ranking.
                            hasMore[i] = docInGroupEnums[i].MoveNext();
                        }
                    }
                }

                currRank++;
            }

            // convert to a single array and build the objects, ignoring any group
            // where we could not find the portal object
            IPTSGroupInfo[] retGroups = new IPTSGroupInfo[numObjectGroups + 1];
            int retCounter = 0;

            for (int i = 0; i < (groups.Length); i++)
            {
                if (groupObjectExists[i])
                {
                    int[] thisgrouplist = (groupLists[i]).ToIntArray();
                    ISearchAnalysisGroup thisgroup = groups[i];
                    // The group total is passed on as the analysis reported it; only the catch-all
                    // total below is rebuilt as an estimate.
                    retGroups[retCounter] = new GroupInfo(
                        localizedNames[i], // group label
                        thisgroup.GetTotal(), // group total
                        new DrilldownQuery(thisgroup.GetQuery()),
                        response, language,
                        thisgrouplist);
                    retCounter++;
                }
            }

            // build the "not" part
            ISearchBooleanQuery orQuery = okSearch.CreateOrQuery();

            for (int i = 0; i < (groups.Length); i++)
            {
                if (groupObjectExists[i])
                {
                    orQuery.AddClause(groups[i].GetQuery());
                }
            }

            // The estimate adds the unopenable groups' totals to the uncategorized count. For
            // example, 120 and "~ 30" give 150, which is shown as "~ 200" after rounding.
            int notTotal = numNotFoundResults + extractEstimatedTotal(response.GetNumUncategorizedForAnalysis(analysis));
            retGroups[retGroups.Length - 1] = new GroupInfo(
                null, // group name
                "~ " + XPConvert.ToString(roundToOneSigDig(notTotal)),
                new DrilldownQuery(okSearch.CreateNotQuery(orQuery)),
                response, language,
                (groupLists[groups.Length]).ToIntArray());

            return retGroups;
        }

        /// <summary>
        /// Parses a total that may be approximate. Without ~ the whole string is converted; with ~
        /// the first two characters are dropped, so "~ 500" becomes 500, matching the "~ " prefix
        /// built in extractGroups.
        /// </summary>
        private int extractEstimatedTotal(String total)
        {
            if (-1 == XPStringUtility.IndexOf(total, "~"))
            {
                return XPConvert.ToInteger(total);
            }
            return XPConvert.ToInteger(XPStringUtility.Substring(total, 2));
        }

        /// <summary>
        /// Rounds half up to the leading digit. For 1234 there are 4 digits, so the multiplier is
        /// 1000; the remainder 234 is below 500, giving 1000. 1500 gives 2000 and 95 gives 100.
        /// Negative numbers and single digits, 0 included, come back unchanged.
        /// </summary>
        private static int roundToOneSigDig(int rawNumber)
        {
            if (rawNumber < 0)
            {
                return rawNumber;
            }

            int numberSize = 0;
            int numberCounter = rawNumber;
            // Counts decimal digits; 0 has 0 digits here and falls into the unchanged return.
            while (0 != numberCounter)
            {
                numberCounter = numberCounter / 10;
                numberSize++;
            }

            if (numberSize <= 1)
            {
                return rawNumber;
            }

            int multiplier = 1;
            for (int j = 1; j < numberSize; j++)
            {
                multiplier *= 10;
            }
            int remainder = rawNumber % multiplier;
            if (remainder >= multiplier / 2)
            {
                return rawNumber + multiplier - remainder;
            }
            else
            {
                return rawNumber - remainder;
            }
        }
    }

    // ####################################################################
    // GroupInfo
    // ###################################################################

    public class GroupInfo : IPTSGroupInfo
    {
        String _label;
        String _total;
        IPTSQuery _query;
        ISearchQueryResponse _response;
        String _language;
        /// <summary>
        /// _ranks are zero-based positions in the response's doc set, and their count is what
        /// getReturnedCountInGroup reports.
        /// </summary>
        int[] _ranks;
        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(GroupInfo));

        public GroupInfo(String label, String total, IPTSQuery query, ISearchQueryResponse response, String language, int[] ranks)
        {
            // query, response and ranks are required. label may be null, as it is for the
            // catch-all group.
            if (query == null || response == null || null == ranks)
            {
                PTSearchHelper.ThrowException(new com.dalrilia.server.search.exceptions.PTSException("Internal error in GroupInfo constructor: query, response, or rank vector is null", -2147467259), logger);
            }
            _label = label;
            _total = total;
            _query = query;
            _response = response;
            _language = language;
            _ranks = ranks;
        }

        /// <summary>
        /// return the label name of this group, exactly as defined in the analysis
        /// </summary>
        /// <returns></returns>
        public virtual String getGroupLabel()
        {
            return _label;
        }

        /// <summary>
        /// Gets the total number of documents returned by the entire query
        /// that fell within this group.
        /// </summary>
        /// <returns></returns>
        public virtual String getTotalCountInGroup()
        {
            return _total;
        }

        /// <summary>
        /// Gets the number of documents found in this group that
        /// were actually returned in the search result (i.e. that fall within
        /// the search rows)
        /// </summary>
        /// <returns></returns>
        public virtual int getReturnedCountInGroup()
        {
            return _ranks.Length;
        }

        /// <summary>
        /// Returns an enumerator to iterate over the actual results in this group
        /// (the ones that are returned as part of the query result).
        /// </summary>
        public virtual IXPEnumerator getResultsInGroup()
        {
            // Each call builds a new enumerator over the whole doc set and hands the stored ranks
            // to SResultEnumerator.
            return new SResultEnumerator(_response, _response.GetDocSet().GetEnumerator(), _language, _ranks);
        }

        /// <summary>
        /// Returns an IPTSQuery object that can be used to drilldown on this
        /// search result and show only the results in this group.
        /// </summary>
        public virtual IPTSQuery getGroupQuery()
        {
            return _query;
        }
    }

    // ###################################################################
    // IntArrayList
    // ###################################################################
    public class IntArrayList : IXPList
    {
        /// <summary>
        /// Constructs an array list with initial size 10
        /// </summary>
        public IntArrayList()
        {
            // _list is the backing array and _currentSize the number of slots in use; values past
            // _currentSize are stale.
            _list = new int[DEFAULT_INITIAL_SIZE];
            _currentSize = 0;
        }

        /// <summary>
        ///Constructs an array list with initial size
        /// @param initialCapacity the initial capacity that <code>ArrayList</code> holds
        /// </summary>
        public IntArrayList(int initialCapacity)
        {
            if (initialCapacity <= 0)
            {
                // Capacity is clamped to 1 because Expand doubles the length, and a zero-length
                // array would stay at zero, leaving Add to write past its end.
                initialCapacity = 1;
            }
            _list = new int[initialCapacity];
            _currentSize = 0;
        }

        /***************************************************************/
        /// <summary>
        /// _currentSize is the size of the current data
        /// </summary> 
        private void Expand()
        {
            int[] original = _list;
            // Capacity doubles, so 10 grows to 20 and then 40; only the first _currentSize values
            // are copied.
            _list = new int[original.Length * 2];
            for (int i = 0; i < _currentSize; i++)
            {
                _list[i] = original[i];
            }
        }

        /** IXPList implementation **/
        public virtual int Add(int j)
        {
            if (_list.Length == _currentSize)
            {
                Expand();
            }
            // Returns the index the value was written to.
            _list[_currentSize++] = j;

            return _currentSize - 1;
        }

        public virtual int Add(Object obj)
        {
            return Add(XPConvert.ToInteger(obj));
        }

        public virtual void AddRange(IXPCollection collection)
        {
            IXPEnumerator e = collection.GetEnumerator();
            while (e.MoveNext ())
            {
                Add(e.GetCurrent());
            }
        }

        public virtual void Clear()
        {
            // Only the count is reset; the capacity and the old values stay in the array.
            _currentSize = 0;
        }

        public virtual bool Contains(int _value)
        {
            for (int i = 0; i < _currentSize; i++)
            {
                if (_list[i] == _value)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool Contains(Object _value)
        {
            return Contains(XPConvert.ToInteger(_value));
        }

        public virtual bool ContainsAll(IXPCollection collection)
        {
            IXPEnumerator e = collection.GetEnumerator();
            while (e.MoveNext())
            {
                if (!Contains(e.GetCurrent()))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual void Insert(int index, int _value)
        {
            // index may equal _currentSize, which appends. For example, inserting 7 at index 1
            // into [3,5] shifts 5 right and gives [3,7,5].
            if (index < 0 || index > _currentSize)
            {
                throw new XPException("index out of range");
            }
            if (index == _currentSize)
            {
                Add(_value);
            }
            else
            {
                if (_list.Length == _currentSize)
                {
                    Expand();
                }
                // Shifts from the end backwards so that no value is overwritten before it has
                // moved.
                for (int i = (_currentSize - 1); i >= index; i--)
                {
                    _list[i + 1] = _list[i];
                }
                _list[index] = _value;
                _currentSize++;
            }
        }

        public virtual void Insert(int index, Object obj)
        {
            Insert(index, XPConvert.ToInteger(obj));
        }

        public virtual void InsertRange(int index, IXPCollection collection)
        {
            int i = index;
            IXPEnumerator e = collection.GetEnumerator();
            while (e.MoveNext())
            {
                // Each value goes right after the previous one, so the collection's order is kept.
                Insert(i, e.GetCurrent());
                i++;
            }
        }

        public virtual bool IsEmpty()
        {
            return (_currentSize == 0);
        }

        public virtual IXPEnumerator GetEnumerator()
        {
            throw new XPException("Not implemented");
        }

        public virtual int GetSize()
        {
            return _currentSize;
        }

        public virtual void Remove(int _value)
        {
            // Removes every occurrence, not just the first: [4,2,4] with 4 removed becomes [2].
            // Walking backwards means each left shift only moves positions that were already
            // checked.
            for (int i = (_currentSize - 1); i >= 0; i--)
            {
                if (_list[i] == _value)
                {
                    for (int j = i + 1; j < _currentSize; j++)
                    {
                        _list[j - 1] = _list[j];
                    }
                    _currentSize--;
                }
            }
        }

        public virtual void Remove(Object obj)
        {
            Remove(XPConvert.ToInteger(obj));
        }

        /// <summary>
        /// Removes by position and returns the old value boxed as an object.
        /// </summary>
        public virtual Object RemoveAt(int Index)
        {
            if (Index < 0 || Index >= _currentSize)
            {
                throw new XPException("Index out of range");
            }
            int ret = _list[Index];
            for (int j = Index + 1; j < _currentSize; j++)
            {
                _list[j - 1] = _list[j];
            }
            _currentSize--;

            return ret;
        }

        public virtual void RemoveAll(IXPCollection collection)
        {
            IXPEnumerator e = collection.GetEnumerator();
            while (e.MoveNext())
            {
                Remove(e.GetCurrent());
            }
        }

        public virtual void RetainAll(IXPCollection collection)
        {
            throw new XPException("Not implemented");
        }

        /// <summary>
        /// Copies only the used part, so the array length equals GetSize(); GroupInfo uses that
        /// length as its returned count.
        /// </summary>
        public virtual int[] ToIntArray()
        {
            int[] ret = new int[_currentSize];
            for (int i = 0; i < _currentSize; i++)
            {
                ret[i] = _list[i];
            }
            return ret;
        }

        public virtual Object[] ToArray()
        {
            Object[] ret = new Object[_currentSize];
            for (int i = 0; i < _currentSize; i++)
            {
                ret[i] = _list[i];
            }
            return ret;
        }

        public virtual Object[] ToArray(Object[] arr)
        {
            throw new XPException("Not implemented");
        }

        public virtual Object GetElement(int index)
        {
            if (index < 0 || index >= _currentSize)
            {
                throw new XPException("Index out of range");
            }
            return _list[index];
        }

        public virtual int GetElementAsInt(int index)
        {
            if (index < 0 || index >= _currentSize)
            {
                throw new XPException("Index out of range");
            }
            return _list[index];
        }

        public virtual Object SetElement(int index, int _value)
        {
            if (index < 0 || index >= _currentSize)
            {
                throw new XPException("Index out of range");
            }
            // Returns the value that was previously at index.
            int ret = _list[index];
            _list[index] = _value;
            return ret;
        }

        public virtual Object SetElement(int index, Object _value)
        {
            return SetElement(index, XPConvert.ToInteger(_value));
        }

        /** internal implementation **/

        private const int DEFAULT_INITIAL_SIZE = 10;

        private int[] _list;

        private int _currentSize;
    }
}
