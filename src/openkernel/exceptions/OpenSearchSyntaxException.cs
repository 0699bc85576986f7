namespace com.dalrilia.openkernel.exceptions
{
/**
 * This class indicates that the query the user provided could not be parsed.
 * This is not like the parse exception in that this is a more user-oriented
 * error.  Things like mismatched parenthesis in a string search query
 * are something the might be common and this exception should be thrown to
 * indicate that.
*/

public class OpenSearchSyntaxException : OpenSearchException
{
   /// <summary>
   /// Meant for errors the user can fix in the query text, such as mismatched parentheses.
   /// </summary>
   public OpenSearchSyntaxException(string mesg) : base(mesg)
   {
   }
}
}
