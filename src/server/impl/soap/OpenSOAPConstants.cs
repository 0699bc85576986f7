namespace com.dalrilia.server.impl.soap
{

/// <summary>
/// Constants shared by portal objects that use SOAP.
/// </summary>
public class OpenSOAPConstants
{
   /// <summary>
   /// Values passed as integer codes; the two must stay distinct.
   /// </summary>
   public const int RPC_ENCODED = 0x0000;
   public const int DOC_LITERAL = 0x0003;
}

}
