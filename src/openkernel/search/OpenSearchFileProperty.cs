/*
 * A file property from an extractor; isUserDefined returns true exactly when propName is non-null.
 */
namespace com.dalrilia.openkernel.search
{
public class OpenSearchFileProperty
{
   public virtual bool isUserDefined()
   {
      return (propName != null);
   }

   public int         propId    = 0;
   public string      propName  = null;
   public string      propValue = null;
}             
}
