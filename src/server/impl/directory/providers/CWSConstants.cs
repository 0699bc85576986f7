/*
 * Holds fixed integer codes and strings: status results, child-request hints, document-format
 * selectors, metadata field names and document-type URI segments. The only computed values are the
 * URI segment array and its length.
 */
using System;
namespace com.dalrilia.server.impl.directory.providers
{
	public class CWSConstants
	{
        public const int CWS_STATUS_OK = 0;
        public const int CWS_STATUS_NO_LONGER_EXISTS = 1;
        public const int CWS_STATUS_TEMP_UNAVAILABLE = 2;
        public const int CWS_STATUS_ACCESS_DENIED = 3;
        public const int CWS_STATUS_NOT_INITIALIZED = 4;
        public const int CWS_STATUS_NOT_MODIFIED = 5;

        /// <summary>
        /// Child-request codes run 0 to 4 and reuse the same numbers as the status codes, so an int
        /// alone does not say which kind it is.
        /// </summary>
        public const int CWS_CHILD_REQUEST_RANDOM_ACCESS = 0;
        public const int CWS_CHILD_REQUEST_HINT_ALL_DOCUMENTS = 1;
        public const int CWS_CHILD_REQUEST_HINT_ALL_CONTAINERS = 2;
        public const int CWS_CHILD_REQUEST_HINT_ALL_CHILDREN = 3;
        public const int CWS_CHILD_REQUEST_HINT_RESERVED = 4;

        public const int CWS_DOCUMENT_FORMAT_INDEX = 0;
        public const int CWS_DOCUMENT_FORMAT_DISPLAY = 1;
        public const int CWS_DOCUMENT_FORMAT_RESERVED = 2;

        public const String c_lpctstrMetaDataField_Name = "Name";
        public const String c_lpctstrMetaDataField_Description = "Description";
        public const String c_lpctstrMetaDataField_FileName = "File Name";
        public const String c_lpctstrMetaDataField_ContentType = "Content Type";
        public const String c_lpctstrMetaDataField_URL = "URL";
        public const String c_lpctstrMetaDataField_ImageUUID = "Image UUID";

        public const String c_lpctstrDocTypeURI_Base = "http://www.dalrilia.example/dtm/";
        public const String c_lpctstrDocTypeURI_File = "file";
        public const String c_lpctstrDocTypeURI_MIME = "mime";
        public const String c_lpctstrDocTypeURI_Exchange = "exch";
        public const String c_lpctstrDocTypeURI_Notes = "note";
        public const String c_lpctstrDocTypeURI_Documentum = "dctm";
        public const String c_lpctstrDocTypeURI_URI = "uri";

        /// <summary>
        /// Entry order here puts Notes before Exchange, unlike the declarations above. A segment's
        /// index is its position, so index 2 is "note" and index 3 is "exch".
        /// </summary>
        public static readonly String[] c_DTM_Map_ID_URI = {
		    c_lpctstrDocTypeURI_File,
		    c_lpctstrDocTypeURI_MIME,
		    c_lpctstrDocTypeURI_Notes,
		    c_lpctstrDocTypeURI_Exchange,
		    c_lpctstrDocTypeURI_Documentum,
		    c_lpctstrDocTypeURI_URI,
        };
        /// <summary>
        /// Gives 6 for the current array. It must stay after the array, because static initializers
        /// run in text order and reading the array earlier would hit null.
        /// </summary>
        public static readonly int c_lNumSections_DTM_Map = (c_DTM_Map_ID_URI.Length);
    }
}
