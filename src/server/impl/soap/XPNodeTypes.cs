/*
 * Node type codes that the SOAP parser compares with GetNodeType() results. The values follow the
 * W3C DOM nodeType numbering, and as short constants they serve as case labels in
 * convertDOMToString.
 */
namespace com.dalrilia.server.impl.soap
{
  public sealed class XPNodeTypes
  {
    public const short ELEMENT_NODE = 1;
    public const short ATTRIBUTE_NODE = 2;
    public const short TEXT_NODE = 3;
    public const short CDATA_SECTION_NODE = 4;
    public const short ENTITY_REFERENCE_NODE = 5;
    public const short ENTITY_NODE = 6;
    public const short PROCESSING_INSTRUCTION_NODE = 7;
    public const short COMMENT_NODE = 8;
    public const short DOCUMENT_NODE = 9;
    public const short DOCUMENT_TYPE_NODE = 10;
    public const short DOCUMENT_FRAGMENT_NODE = 11;
    public const short NOTATION_NODE = 12;
  }
}
