/*
 * Adds an ASCII-only lowercase conversion to the inherited character utilities.
 */
using XPCharacterUtility = com.dalrilia.openfoundation.util.XPCharacterUtility;

namespace com.dalrilia.openkernel.xp
{
  public class PTCharacterUtility : XPCharacterUtility
  {
       
    public static char ToLowerCase(char ch)
    {
      if (ch >= 'A' && ch <= 'Z')
      {
        // For example, 'C' minus 'A' is 2, and adding 'a' gives 'c'.
        return (char)((ch - 'A') + 'a');
      }
			
      // OTHERWISE
      return ch;
    }
  }
}
