/*
 * Builds the text excerpts shown for a search result from the keyword-in-context windows that the
 * response holds for the fields PT2 and PT50. SeparateOutPhraseExcerpts splits each field's
 * windows into phrase and non-phrase lists. getStringValue then offers them to
 * AddExcerptsToDisplayString in a fixed order of preference until _maxNumExcerpts windows have
 * been written. One list of token arrays is shared across those calls so the same token array is
 * not shown twice. Each window is wrapped in excerpt tags, and matched terms inside it are marked
 * with keyword tags.
 */
using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.search;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.search
{
    //
    // * NOTE: all uses of "KWIC" prior to this note are deprecated
    // * KWIC = KeyWord In Context.
    // * It's being replaced with the term "Context Window".
    // 

    public class ExcerptField : AInternalField, IInternalField, IPTSField
    {
        /// <summary>
        /// Each chosen window is wrapped in this pair, so the result is a run of excerpt elements
        /// with no separator and no enclosing root element.
        /// </summary>
        private const String EXCERPT_START = "<excerpt>";
        private const String EXCERPT_END = "</excerpt>";

        /// <summary>
        /// Passed to every KWIC as its highlight tags, so matched terms inside a window come out
        /// wrapped in this pair.
        /// </summary>
        private const String KEYWORD_START = "<keyword>";
        private const String KEYWORD_END = "</keyword>";

        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(ExcerptField));
        private int _maxNumExcerpts;

        public ExcerptField(int maxNumExcerpts)
            : base("com.dalrilia.textExcerpt", false, true, PTSFieldType.STRING)
        {
            // A zero or negative count is rejected through PTSearchHelper.ThrowException, so the
            // budget arithmetic in getStringValue starts from a positive cap.
            if (!(maxNumExcerpts > 0))
            {
                PTSearchHelper.ThrowException(new com.dalrilia.server.search.exceptions.PTSInvalidArgumentException("maxNumExcerpts must be greater than 0."), logger);
            }

            _maxNumExcerpts = maxNumExcerpts;
        }

        public override String getStringValue(ISearchDoc doc, ISearchQueryResponse response, String language)
        {
            // Initialize the return string
            XPStringBuilder returnString = new XPStringBuilder();

            //Store the exceprts for Portal and Document documents
            IXPList phraseExcerptWindows = new XPArrayList();
            // Windows and token arrays are kept in parallel lists: the i-th token array belongs to
            // the i-th window, and AddExcerptsToDisplayString reads both through one shared index.
            IXPList phraseExcerptTokens = new XPArrayList();
            IXPList nonPhraseExcerptWindows = new XPArrayList();
            IXPList nonPhraseExcerptTokens = new XPArrayList();

            // The lists ending in 2 hold the same phrase and non-phrase split for the PT50 field.
            IXPList phraseExcerptWindows2 = new XPArrayList();
            IXPList phraseExcerptTokens2 = new XPArrayList();
            IXPList nonPhraseExcerptWindows2 = new XPArrayList();
            IXPList nonPhraseExcerptTokens2 = new XPArrayList();

            // Get the Context Windows ("KWICs") from the search result
            ISearchKWICSet excerptSet = response.GetKWICSet(doc);

            // Separate out the phrases and non-phrase excerpts
            SeparateOutPhraseExcerpts(excerptSet.GetKWICsForField("PT2"),
                phraseExcerptWindows, phraseExcerptTokens, nonPhraseExcerptWindows, nonPhraseExcerptTokens
                );

            SeparateOutPhraseExcerpts(excerptSet.GetKWICsForField("PT50"),
                phraseExcerptWindows2, phraseExcerptTokens2, nonPhraseExcerptWindows2, nonPhraseExcerptTokens2
                );

            // numPrinted counts across all four passes, and each pass is offered only the budget
            // that remains.
            int numPrinted = 0;

            //Add the phrase excerpts first
            IXPList tokenSetsAlreadyFound = new XPArrayList();
            // Windows are preferred in this order: phrase windows from PT2, phrase windows from
            // PT50, then non-phrase windows from PT2 and from PT50. For example, with a cap of 3
            // and two PT2 phrase windows, the PT50 phrase pass is offered 1 slot. If that slot is
            // filled, the non-phrase passes are never reached. tokenSetsAlreadyFound is shared by
            // all passes, so a token array used in an earlier pass is skipped in later ones.
            numPrinted += AddExcerptsToDisplayString(phraseExcerptWindows, phraseExcerptTokens, returnString, _maxNumExcerpts - numPrinted, tokenSetsAlreadyFound);
            if (numPrinted < _maxNumExcerpts)
            {
                numPrinted += AddExcerptsToDisplayString(phraseExcerptWindows2, phraseExcerptTokens2, returnString, _maxNumExcerpts - numPrinted, tokenSetsAlreadyFound);
                if (numPrinted < _maxNumExcerpts)
                {
                    numPrinted += AddExcerptsToDisplayString(nonPhraseExcerptWindows, nonPhraseExcerptTokens, returnString, _maxNumExcerpts - numPrinted, tokenSetsAlreadyFound);
                    if (numPrinted < _maxNumExcerpts)
                    {
                        AddExcerptsToDisplayString(nonPhraseExcerptWindows2, nonPhraseExcerptTokens2, returnString, _maxNumExcerpts - numPrinted, tokenSetsAlreadyFound);
                    }
                }
            }

            if (0 == returnString.GetLength())
            {
                return "";
            }

            return returnString.ToString();
        }

        private void SeparateOutPhraseExcerpts(IXPEnumerator allExcerpts, IXPCollection phraseExcerptWindows, IXPCollection phraseExcerptTokens, IXPCollection nonPhraseExcerptWindows, IXPCollection nonPhraseExcerptTokens)
        {
            while (allExcerpts.MoveNext())
            {
                ISearchKWIC kwic = (ISearchKWIC)allExcerpts.GetCurrent();
                // The highlight tags are set before the context string is read, so the stored
                // window text carries the keyword markup.
                kwic.SetHighlightTags(KEYWORD_START, KEYWORD_END);
                ISearchContextWindow contextWindow = kwic.GetContextWindow();
                String contextString = contextWindow.GetContextString();
                // Each KWIC goes into exactly one pair of lists, which keeps each window list the
                // same length as its token list.
                if (contextWindow.ContainsPhrase())
                {
                    phraseExcerptWindows.Add(contextString);
                    phraseExcerptTokens.Add(kwic.GetTokens());
                }
                else
                {
                    nonPhraseExcerptWindows.Add(contextString);
                    nonPhraseExcerptTokens.Add(kwic.GetTokens());
                }
            }
        }

        private int AddExcerptsToDisplayString(IXPList kwicWindowsToAdd, IXPList kwicTokensToAdd, XPStringBuilder displayString, int maxExcerptsToAdd, IXPList tokenSetsAlreadyFound)
        {
            IXPEnumerator tokenSetEnum = kwicTokensToAdd.GetEnumerator();

            // We're keeping track of which index we're at 
            // instead of calling kwicWindowsToAdd.remove(0) every time we add one
            // because ArrayList.remove(index) is fairly slow because it calls System.arrayCopy on all the elements above the given index.
            int currentIndex = 0;
            int numAdded = 0;
            // currentIndex advances for every token array, skipped ones included, so it stays
            // aligned with the window list.
            while (tokenSetEnum.MoveNext())
            {
                if (TokensNotYetFound((String[])tokenSetEnum.GetCurrent(), tokenSetsAlreadyFound)) {
                    displayString.Append(EXCERPT_START).Append(kwicWindowsToAdd.GetElement(currentIndex)).Append(EXCERPT_END);
                    numAdded++;
                    // Returns as soon as the budget is used up. Callers always pass at least 1,
                    // because each pass runs only while numPrinted is below the cap.
                    if (numAdded >= maxExcerptsToAdd)
                    {
                        return numAdded;
                    }
                }
                currentIndex++;
            }
            return numAdded;
        }

        /// <summary>
        /// Checks and records in one step: an array not seen before is appended to
        /// tokenSetsAlreadyFound before true is returned, so a later call with the same array
        /// returns false.
        /// </summary>
        private bool TokensNotYetFound(String[] tokensForKWIC, IXPList tokenSetsAlreadyFound)
        {
             IXPEnumerator foundTokenSetEnum =tokenSetsAlreadyFound.GetEnumerator();

            while (foundTokenSetEnum.MoveNext())
            {
                String[] foundTokens = (String[])foundTokenSetEnum.GetCurrent();
                // Applied to arrays, == compares references, so this matches only the same array
                // instance, not a different array with equal contents.
                if (foundTokens == tokensForKWIC)
                {
                    return false;
                }
            }

            // none of the current set of tokens have been found, so add the new set of tokens to the list
            tokenSetsAlreadyFound.Add(tokensForKWIC);
            return true;
        }
    }
}
