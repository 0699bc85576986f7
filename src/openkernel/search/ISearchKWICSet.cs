/*
 * Groups the keyword-in-context windows for one result document, as returned by the query
 * response's GetKWICSet. Each getter returns an IXPEnumerator, either over all windows or filtered
 * by field or token.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.search
{
/** interface to group KeyWord In Context window objects
 */
public interface ISearchKWICSet
{
   IXPEnumerator GetKWICsForField(string field);
   IXPEnumerator GetKWICsForToken(string token);
   IXPEnumerator GetMatchingFields();
   IXPEnumerator GetMatchingTokens();
   IXPEnumerator GetKWICs();
   string HighlightFieldInDoc(ISearchDoc doc, string field, string highlighStartTag, string highlightEndTag);
} 
}
