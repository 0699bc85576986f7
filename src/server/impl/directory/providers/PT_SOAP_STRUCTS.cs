/*
 * Names the members of the SOAP WSDL structures and gives each member a fixed column index. The
 * single shared instance builds one name array per structure, listing member names in index order.
 * Each array's length therefore equals that structure's _COLUMNS constant; the child document
 * array has four entries, and CHILDDOCUMENT_TYPEID is 3, which points at "typeID".
 */
namespace com.dalrilia.server.impl.directory.providers
{
    public class PT_SOAP_STRUCTS
    {
        public const string c_bstrtDomain = "domain";
        public const string c_bstrtName = "name";
        public const string c_bstrtLocation = "location";
        public const string c_bstrtDisplayName = "displayName";
        public const string c_bstrtTypeNamespace = "typeNameSpace";
        public const string c_bstrtTypeID = "typeID";
        public const string c_bstrtValue = "value";
        public const string c_bstrtTitle = "title";
        public const string c_bstrtInstructions = "instructions";
        public const string c_bstrtImageURI = "imageURI";
        public const string c_bstrtHelpURI = "helpURI";

        /// <summary>
        /// Column indexes into m_vtACLEntry, with COLUMNS equal to its length of 2.
        /// </summary>
        public const int PT_SOAP_WSDL_STRUCT_ACLENTRY_DOMAIN = 0;
        public const int PT_SOAP_WSDL_STRUCT_ACLENTRY_NAME = 1;
        public const int PT_SOAP_WSDL_STRUCT_ACLENTRY_COLUMNS = 2;

        public const int PT_SOAP_WSDL_STRUCT_CHILDCONTAINER_LOCATION = 0;
        public const int PT_SOAP_WSDL_STRUCT_CHILDCONTAINER_DISPLAYNAME = 1;
        public const int PT_SOAP_WSDL_STRUCT_CHILDCONTAINER_COLUMNS = 2;

        public const int PT_SOAP_WSDL_STRUCT_CHILDDOCUMENT_LOCATION = 0;
        public const int PT_SOAP_WSDL_STRUCT_CHILDDOCUMENT_DISPLAYNAME = 1;
        public const int PT_SOAP_WSDL_STRUCT_CHILDDOCUMENT_TYPENAMESPACE = 2;
        public const int PT_SOAP_WSDL_STRUCT_CHILDDOCUMENT_TYPEID = 3;
        public const int PT_SOAP_WSDL_STRUCT_CHILDDOCUMENT_COLUMNS = 4;

        public const string PT_SOAP_WSDL_STRUCT_NAMEDVALUE = "NamedValue";
        public const int PT_SOAP_WSDL_STRUCT_NAMEDVALUE_NAME = 0;
        public const int PT_SOAP_WSDL_STRUCT_NAMEDVALUE_VALUE = 1;
        public const int PT_SOAP_WSDL_STRUCT_NAMEDVALUE_COLUMNS = 2;

        public const string PT_SOAP_WSDL_STRUCT_XUIPAGE = "XUIPage";
        public const int PT_SOAP_WSDL_STRUCT_XUIPAGE_TITLE = 0;
        public const int PT_SOAP_WSDL_STRUCT_XUIPAGE_INSTRUCTIONS = 1;
        public const int PT_SOAP_WSDL_STRUCT_XUIPAGE_IMAGEURI = 2;
        public const int PT_SOAP_WSDL_STRUCT_XUIPAGE_HELPURI = 3;
        public const int PT_SOAP_WSDL_STRUCT_XUIPAGE_COLUMNS = 4;

        public string[] m_vtACLEntry;
        public string[] m_vtChildContainer;
        public string[] m_vtChildDocument;
        public string[] m_vtNamedValue;
        public string[] m_vtXUIPage;

        /// <summary>
        /// Created by the first GetInstance call and then returned by every later call.
        /// </summary>
        private static PT_SOAP_STRUCTS m_Instance = null;

        public static PT_SOAP_STRUCTS GetInstance()
        {
            if (null == m_Instance)
            {
                m_Instance = new PT_SOAP_STRUCTS();
            }

            return m_Instance;
        }

        /// <summary>
        /// Private, so GetInstance is the only way to obtain these arrays.
        /// </summary>
        private PT_SOAP_STRUCTS()
        {
            m_vtACLEntry = new string[] { c_bstrtDomain, c_bstrtName };
            m_vtChildContainer = new string[] { c_bstrtLocation, c_bstrtDisplayName };
            m_vtChildDocument = new string[] { c_bstrtLocation, c_bstrtDisplayName, c_bstrtTypeNamespace, c_bstrtTypeID};
            m_vtNamedValue = new string[] { c_bstrtName, c_bstrtValue };
            m_vtXUIPage = new string[] { c_bstrtTitle, c_bstrtInstructions, c_bstrtImageURI, c_bstrtHelpURI };
        }
    }

    /// <summary>
    /// Pairs a document type map section ID with the entry string to be mapped into that section.
    /// </summary>
    public class SOAPDocTypeMapEntry
    {
        public int lSection;
        public string szEntry;

        public SOAPDocTypeMapEntry(int SectionID, string strEntry)
        {
            lSection = SectionID;
            szEntry = strEntry;
        }
    }
}
