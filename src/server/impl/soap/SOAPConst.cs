/*
 * Gathers the fixed strings and numbers used to write SOAP messages as text. These cover element
 * and namespace-prefix names, XML punctuation, type and attribute names, schema URIs, entity
 * escapes and type codes. All members are static, so they are read without an instance.
 */
using System;

namespace com.dalrilia.server.impl.soap
{

internal sealed class SOAPConst {
                            
  /// <summary>
  /// The four SOAP 1.1 fault code names. SOAP_NUM_FAULTS is 4 to match this length, and
  /// FAULT_VERSION_MISMATCH (0) is the index of "VersionMismatch".
  /// </summary>
  internal static String[] strFaultTypes = { "VersionMismatch", 
     "MustUnderstand", "Client", "Server"};

  /// <summary>
  /// strSOAPPrefix "SOAP-ENV" is the prefix bound by strSOAPEnvelopeAttributes. Envelope, Body and
  /// Fault elements written with it therefore resolve to the SOAP envelope namespace.
  /// </summary>
  internal const String   strEnvelope = "Envelope";	                  internal const String   strBody	= "Body";		      
  internal const String   strFault = "Fault";	                          internal const String   strSOAPPrefix =	"SOAP-ENV";	        
  internal const String   strPTNSArray =	"SOAP-ENC";	                  internal const String   strPTNS = "PT";		                  
  internal const String   strPTNSStruct =	"PT-S";		      
  internal const String   strXMLDeclaration = 
    "<?xml version='1.0' encoding='UTF-8'?>";

  /// <summary>
  /// faultcode, faultstring and detail are the child element names of a SOAP Fault.
  /// </summary>
  internal const String   strFaultCode = "faultcode";	                  internal const String   strFaultString =  "faultstring";	    
  internal const String   strDetail =	"detail";	                       
  internal const int      SOAP_NUM_FAULTS = 0x0004;	                    
  internal const int      FAULT_VERSION_MISMATCH = 0x0000;	            
  internal const String   strNEWLINE = ("\r\n");	                       
  internal const String   strLeftAngleEnd = ("</");	                     
  internal const String   strNullString = ("");			                 
  internal const String   strSpace = (" ");	                           
  internal const String   strLeftAngleStart = ("<");                    
  internal const String   strRightAngle = (">");	                       
  internal const String   strLeftSquareBracket = ("[");	               
  internal const String   strRightSquareBracket = ("]");	             
  internal const String   strSlash = ("/");	                           
  internal const String   strColon = (":");		                         
  internal const String   strEqual = ("=");	                           
  internal const String   strDblQuotes = ("\"");	                       
  internal const String   strDot = (".");	                             
  internal const String   strComma = (",");		                         
  internal const String   strZero = ("0");	                                                                                            
  /// <summary>
  /// xsi and xsd match the prefixes declared in strSOAPEnvelopeAttributes, so an attribute such as
  /// xsi:type="xsd:string" can be built from these pieces.
  /// </summary>
  internal const String   strXSI = ("xsi");	                             
  internal const String   strType = ("type");	                           
  internal const String   strXSD = ("xsd");	                             
  internal const String   strString = ("string");	                       
  internal const String   strInt = ("int");                              
  internal const String   strArray = ("Array");	                         
  internal const String   strArrayType = ("arrayType");	                 
  internal const String   strArrayPosition = ("position");	             
  internal const String   strValue = ("Value");                          
  internal const String   strItem = ("Item");                            
  internal const String   strID = ("id");                               
  internal const String   strHREF = ("href");	                           
  internal const String   strXMLNS = ("xmlns");      
  internal const String   SOAPBaseURI = ("http://schemas.xmlsoap.org/soap/");
  /// <summary>
  /// Unlike its neighbours this is static readonly rather than const, so it is read at run time and
  /// not copied into callers at compile time.
  /// </summary>
  internal static readonly String EncodingURI =
    ("http://schemas.xmlsoap.org/soap/encoding/");
        
  internal const String   strSOAPEnvelopeAttributes =
    "xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
    "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
    "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"";

  /// <summary>
  /// Entity forms of the five XML-reserved characters &lt;, &gt;, ", ' and &amp;, for escaping text
  /// and attribute values.
  /// </summary>
  internal const String   strXMLEntity_lt = "&lt;";
  internal const String   strXMLEntity_gt = "&gt;";
  internal const String   strXMLEntity_quot = "&quot;";
  internal const String   strXMLEntity_apos = "&apos;";
  internal const String   strXMLEntity_amp = "&amp;";

  // Variant Type Codes
  internal const int      VT_ARRAY = 0x0008;
  internal const int      VT_I4  = 0x0002;  
  internal const int      VT_STR    = 0x0001;            
  internal const int      VT_DATE = 0x0003;
}

}
