/*
 * Describes the portal categories field and turns a search response's grouping results into group
 * summaries. extractGroups takes the analysis groups from the response and marks each one as
 * displayed. It then walks the full document set once, advancing one iterator per group plus one
 * for documents in no group, and records each document's position in every group that printed it.
 * It returns one GroupInfo per displayed group, followed by a final uncategorized entry. That
 * entry's drilldown is NOT (OR of the displayed groups' queries), and its count is a rounded
 * estimate.
 */
using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;

namespace com.dalrilia.server.impl.search
{
	public class CategoriesField : AInternalField, IInternalField
	{

        public const String SEARCH_FIELD_NAME = "PT558";
	public CategoriesField() : base(PTSConstants.PORTAL_PREFIX + ".categories", true, true, PTSFieldType.STRING)
		{
		}

		public override String getPrimaryTextQueryFieldName(String language)
		{
			return SEARCH_FIELD_NAME;
		}

		/// <summary>
		/// Presence is checked on the document itself; the response and language are not used.
		/// </summary>
		public override bool getValueExists(ISearchDoc doc, ISearchQueryResponse response, String language)
		{
			return doc.FieldExists(SEARCH_FIELD_NAME);
		}

		/// <summary>
		/// A missing value is reported as PTSNoFieldValueException carrying the printable name; no
		/// null or empty fallback is returned.
		/// </summary>
		public override String getStringValue(ISearchDoc doc, ISearchQueryResponse response, String language)
		{
			if (!doc.FieldExists(SEARCH_FIELD_NAME))
			{
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			return doc.GetField(SEARCH_FIELD_NAME);
		}

		public override bool supportsAnalysis()
		{
			return true;
		}

		/// <summary>
		/// No analysis object is built here; extractGroups returns null when it is given a null
		/// analysis.
		/// </summary>
		public override ISearchGroupingAnalysis getAnalysis(ISearchService okSearch, int maxGroups)
		{
			return null;
		}

		public override IPTSGroupInfo[] extractGroups(IPTSession session, ISearchService okSearch, String language, ISearchQueryResponse response, ISearchGroupingAnalysis analysis)
		{
			if (null == response || null == analysis)
			{
				logger.Debug("Response or analysis is null");
				return null;
			}

			ISearchAnalysisGroup[] groups = response.GetAnalysisResults(analysis);
			// A null or empty group array ends the method with null, so callers must handle a null
			// result as well as a filled array.
			if (groups == null || 0 == groups.Length)
			{
				logger.Debug("No groups returned");
				return null;
			}

			// first, let's determine how many groups we will display
			bool[] groupIsDisplayed = new bool[groups.Length];
			String[] location = new String[groups.Length];
			int countResultsInDisplayedGroups = 0;
			int numDisplayedGroups = 0;
			for (int i = 0; i < groups.Length; i++)
			{
				ISearchAnalysisGroup currentGroup = groups[i];

				// Every group is marked displayed, so numDisplayedGroups ends equal to
				// groups.Length, while the later loops still filter on groupIsDisplayed.
				// countResultsInDisplayedGroups is never increased and stays 0.
				groupIsDisplayed[i] = true;
				location[i] = currentGroup.GetLabel();
				numDisplayedGroups++;
			}
			// Slot groups.Length is the extra bucket for documents in no group; each list holds
			// positions within the full document set.
			IntArrayList[] printedDocPositionsUsingNonUnquotedLocationString = new IntArrayList[groups.Length + 1];

			// Traverse all the docs in the result set.  Each time we see a doc that's in a displayed group,
			// we record it.
			IXPEnumerator[] printableIterators =  new IXPEnumerator[groups.Length + 1];
			bool[] printableHasNext = new bool[groups.Length + 1];

            // Each iterator is advanced once up front, so printableHasNext[i] tells whether it
            // currently points at a document.
            for (int i = 0; i <= groups.Length; i++)
			{
				if (i < groups.Length)
				{
					printedDocPositionsUsingNonUnquotedLocationString[i] = new IntArrayList(response.GetNumPrintedDocsInGroup(groups[i]));
					printableIterators[i] = response.GetPrintedDocsInGroup(groups[i]);
				}
				else
				{
					printedDocPositionsUsingNonUnquotedLocationString[i] = new IntArrayList(response.GetNumPrintedDocsNotInAnyGroup());
					printableIterators[i] = response.GetPrintedDocsNotInAnyGroup();
				}
				printableHasNext[i] = printableIterators[i].MoveNext();
			}

			IXPEnumerator totalSetItr = response.GetDocSet().GetEnumerator();
			int uniqueDocCounter = 0;

			// This merge walk advances a group's iterator only when that iterator's current
			// document equals the current document of the full set. Each group's printed documents
			// must therefore come in full-set order. Example: the set is A, B, C and group 0
			// prints A, C. At A, slot 0 records 0 and the iterator moves to C; at B nothing
			// matches; at C, slot 0 records 2.
			while (totalSetItr.MoveNext())
			{
				ISearchDoc currentTotalDoc = (ISearchDoc) totalSetItr.GetCurrent();
				bool hasAddedToUncategorized = false;


				for (int i = 0; i <= groups.Length; i++)
				{
					if (printableHasNext[i])
					{
						if (currentTotalDoc.Equals((ISearchDoc) printableIterators[i].GetCurrent()))
						{
							if (i < groups.Length && groupIsDisplayed[i])
							{
								printedDocPositionsUsingNonUnquotedLocationString[i].Add(uniqueDocCounter);
							}
							else
							{
								// doc is in a printed uncategorized doc or "others" category.  In either case, it goes in the uncategorized group
								if (!hasAddedToUncategorized)
								{
									printedDocPositionsUsingNonUnquotedLocationString[groups.Length].Add(uniqueDocCounter);
									hasAddedToUncategorized = true;
								}
							}

							printableHasNext[i] = printableIterators[i].MoveNext();
						}
					}
				}
				// Every document in the set is counted, printed or not, so the recorded positions
				// index the full set.
				uniqueDocCounter++;
			}

			// We're done printing documents, so let's write group info now.

			IPTSGroupInfo[] results = new IPTSGroupInfo[numDisplayedGroups + 1];
			int groupsOutputSoFar = 0;
			for (int i = 0; i < groups.Length; i++)
			{
				if (groupIsDisplayed[i])
				{
					ISearchAnalysisGroup currentGroup = groups[i];
					results[groupsOutputSoFar++] = new GroupInfo(location[i], currentGroup.GetTotal(), new DrilldownQuery(currentGroup.GetQuery()), response, language, printedDocPositionsUsingNonUnquotedLocationString[i].ToIntArray());
				}
			}

			ISearchBooleanQuery displayedGroupsQuery = okSearch.CreateOrQuery();
			for (int i = 0; i < groups.Length; i++)
			{
				if (groupIsDisplayed[i])
				{
					displayedGroupsQuery.AddClause(groups[i].GetQuery());
				}
			}

			// Because countResultsInDisplayedGroups stays 0, the estimate is just the
			// uncategorized count parsed from the response.
			int estimatedUncategorizedCount = countResultsInDisplayedGroups + extractEstimatedTotal(response.GetNumUncategorizedForAnalysis(analysis));

			// The label is null, and the count text is "~ " followed by the estimate rounded to
			// one significant digit; for example, 1234 becomes "~ 1000".
			results[results.Length - 1] = new GroupInfo(null, "~ " + XPConvert.ToString(roundToOneSigDig((int) estimatedUncategorizedCount)), new DrilldownQuery(okSearch.CreateNotQuery(displayedGroupsQuery)), response, language, printedDocPositionsUsingNonUnquotedLocationString[groups.Length].ToIntArray());
			return results;
		}

		/// <summary>
		/// Accepts a plain integer string, or one containing "~", in which case the number is read
		/// from index 2 onward; for example, "~ 350" gives 350. Text that does not parse is left to
		/// XPConvert.ToInteger.
		/// </summary>
		private int extractEstimatedTotal(String total)
		{
			if (-1 == XPStringUtility.IndexOf(total, "~"))
			{
				return XPConvert.ToInteger(total);
			}
			else
			{
				return XPConvert.ToInteger(XPStringUtility.Substring(total, 2));
			}
		}

		/// <summary>
		/// Negative values and single digits come back unchanged; 0 counts as zero digits and is
		/// also returned as is. Halves round up: 95 has two digits, powerOfTen 10 and remainder 5,
		/// so it becomes 100.
		/// </summary>
		private static int roundToOneSigDig(int rawNumber)
		{
			if (rawNumber < 0)
			{
				return rawNumber;
			}

			// count the number of digits
			int numDigits = 0;
			for (int num = rawNumber; 0 != num; num = num / 10, numDigits++);

			if (numDigits <= 1)
			{
				return rawNumber;
			}

			int powerOfTen = 1;
			for (int i = 1; i < numDigits; i++)
			{
				powerOfTen = powerOfTen * 10;
			}

			// for example, if there are 1234 results in all displayed groups, numDigits = 4, powerOfTen = 1000, and modulusOmega = 234
			int modulusOmega = rawNumber % powerOfTen;
			if (modulusOmega >= powerOfTen / 2)
			{
				// round up, so 1534 -> 2000, 1634 -> 2000, etc
				return rawNumber + powerOfTen - modulusOmega;
			}

			// round down, so 1234 -> 1000, 1434 -> 1000, etc
			return rawNumber - modulusOmega;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search,typeof(CategoriesField));
	}
}
