/*
 * A search exception built from a message alone, with no chained exception.
 */
namespace com.dalrilia.openkernel.exceptions
{
public class OpenSearchTokenizerException : OpenSearchException
{
   public OpenSearchTokenizerException(string mesg) : base(mesg)
   {
   }
}
}
