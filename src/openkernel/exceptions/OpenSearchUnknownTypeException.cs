namespace com.dalrilia.openkernel.exceptions
{
/**
 * This class is thrown when the type for the data being set is different
 * than what the value is trying to be have set as.  For example, opening
 * a file as a binary file but trying to set the value of the searchable
 * component as a string.
 *
 * Use Cases:  This will be applicable when a variable is set with a value
 * that doesn't have the proper type.
 */
public class OpenSearchUnknownTypeException : OpenSearchException
{
   /// <summary>
   /// Raised when a value is set with a type other than the one the field holds.
   /// </summary>
   public OpenSearchUnknownTypeException(string mesg) : base(mesg)
   {
   }
}
}
