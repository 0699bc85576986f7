/*
 * Plain holders for provider metadata: each class keeps public fields that its constructor copies
 * from its arguments as given, with no checks, so null or empty strings pass through unchanged.
 */
using System;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.providers;
using com.dalrilia.server.marshalers;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory.providers
{
    /// <summary>
    /// Fields follow the order of the five rows GetDocumentTypeMapSections returns: section number,
    /// property bag format, name, description, then the fixed list value.
    /// </summary>
    public class FileDocTypeMapSection
    {

	    public int lSection;
	    public int lPropBagFormatID;
	    public string uiSectionName;
	    public string uiSectionDesc;
	    public int lFixedDocumentIdentifierList;

        public FileDocTypeMapSection(int Sec, int Format, string SecName, string SecDesc, int list)
        {
            lSection = Sec;
            lPropBagFormatID = Format;
            uiSectionName = SecName;
            uiSectionDesc = SecDesc;
            lFixedDocumentIdentifierList = list;
        }
    }

    public class HeaderField
    {
	    public string uiName;
	    public string uiDescription;
	    public int dwInfoLevel;

	    protected Boolean bIsDataTime;

        /// <summary>
        /// The last flag goes into a protected field, so only subclasses can read it.
        /// </summary>
        public HeaderField(string name, string desc, int info, Boolean istime)
        {
            uiName = name;
            uiDescription = desc;
            dwInfoLevel = info;
            bIsDataTime = istime;
        }
    }

    /// <summary>
    /// Neither string is trimmed or lowercased, so any lookup on them depends on the caller's form.
    /// </summary>
    public class MIME_Mapping
    {
	    public string sType;
	    public string sExtension;

        public MIME_Mapping(string Type, string Extension)
        {
            sType = Type;
            sExtension = Extension;
        }
    }

}
