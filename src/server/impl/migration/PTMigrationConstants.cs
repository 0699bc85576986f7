using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.migration
{
    /// <summary>This class provides several constants related to the execution of migration.
    /// It being a class rather than an interface affords the ability not to pollute the object hierarchy,
    /// while allowing all classes the ability to gain access to the constants.
    /// <p>The constant variables are logically divided into 3 categories:</p>
    /// <ul>
    ///   <li>Constants relating to XML Schema for the migration package;
    ///   <li>Constants relating to Portal object properties which are examined during migration;
    ///   <li>Constants relating to MigrationCriteria objects.
    /// </ul>
    /// </summary>

    public class PTMigrationConstants
    {

        /// <summary>Defines the type attribute that describes the type of subordinate nodes. In DOM. e.g. <PT:PROPERTY PT:NAME="x" PT:TYPE="string">abc</PT:PROPERTY></summary>
        public const System.String g_strType = "xsi:type";

        /// <summary>Defines the static array type attribute value -- The type attribute value of PROPERTY elements when its value represents an array </summary>
        public const System.String g_strArrayType = "PT:Array";

        /// <summary>Defines the date type attribute value -- The type attribute value of PROPERTY elements when its value represents a Date </summary>
        public const System.String g_strDateType = "xsd:date";

        /// <summary>Defines the static string type attribute value -- The type attribute value of PROPERTY elements when its value represents a String </summary>
        public const System.String g_strStringType = "xsd:string";

        /// <summary>Defines the static integer type attribute value -- The type attribute value of PROPERTY elements when its value represents an integer </summary>
        public const System.String g_strIntegerType = "xsd:int";

        /// <summary>Defines the static float type attribute value -- The type attribute value of PROPERTY elements when its value represents a float </summary>
        public const System.String g_strFloatType = "xsd:float";

        /// <summary>Defines the static double type attribute value -- The type attribute value of PROPERTY elements when its value represents a double </summary>
        public const System.String g_strDoubleType = "xsd:double";

        /// <summary>Defines the array dimension attribute that describes the dimensions of arrays. e.g.[n][m] </summary>
        public const System.String g_strArrayDims = "PT:ArrayDims";

        /// <summary>Defines the property bag type attribute value -- Used when migrating a Community Page</summary>
        public const System.String g_strPropertyBagType = "PT:PropertyBag";

        /// <summary>Defines the true value of a boolean.</summary>
        public const System.String g_strTrue = "True";

        /// <summary>Defines the tag name of a global dependency array element</summary>
        public const System.String g_strGlobalDependencyArrayElement = "GDEPENDENCYARRAY";

        /// <summary>Defines the tag name of a dependency array element</summary>
        public const System.String g_strDependencyArrayElement = "DEPENDENCYARRAY";

        /// <summary>Defines the tag name of a dependency type element</summary>
        public const System.String g_strDependencyTypeElement = "DEPTYPE";

        /// <summary>Defines the tag name of a dependency roid element</summary>
        public const System.String g_strDependencyUUIDElement = "UUID";

        /// <summary>Defines the tag name of a dependency name element</summary>
        public const System.String g_strDependencyNameElement = "NAME";

        /// <summary>Defines the tag name of a dependency class ID element</summary>
        public const System.String g_strDependencyClassIDElement = "CLASSID";

        /// <summary>Defines the tag name of a dependency index element</summary>
        public const System.String g_strDependencyIndexElement = "INDEX";

        /// <summary>Defines the tag name of a dependency package-index element</summary>
        public const System.String g_strPackageDependencyIndexElement = "GINDEX";

        /// <summary>Defines the tag name of a dependency element</summary>
        public const System.String g_strDependencyElement = "DEPENDENCY";

        /// <summary>Defines the tag name of a dependency reference element</summary>
        public const System.String g_strDependencyRefElement = "DEPENDENCYREF";

        /// <summary>Defines the tag name of a class id element</summary>
        public const System.String g_strClassIDElement = "CLASSID";

        /// <summary>Defines the tag name of the element used to store the folder in which a remote portlet
        /// should be placed.  It will be a PTDOMDocumentFragment containing a valid dependency.</summary>
        public const System.String g_strFolderElement = "FOLDERID";

        /// <summary>Defines the tag name of the element used to store the comment provided to the destination at migration.</summary>
        public const System.String g_strMigrationCommentElement = "MIGRATIONCOMMENT";

        /// <summary>Defines the tag name of a global dependency reference element</summary>
        public const System.String g_strGlobalDependencyRefElement = "GDEPENDENCYREF";
        /// <summary>Defines the tag name of a alternateid element</summary>
        public const System.String g_strAlternateIDElement = "ALTERNATEID";
        /// <summary>Defines the tag name of a MWSData RemoteData element</summary>
        public const System.String g_strMWSDataRemoteDataElement = "REMOTEDATA";

        /// <summary>
        /// Unlike the constants around it this is static readonly rather than const, so its value
        /// is read at run time instead of being copied into referencing code at compile time.
        /// </summary>
        public static readonly System.String g_strPortalVersionDirective = "<PORTALVERSION xsi:type=\"xsd:string\">6.50.000</PORTALVERSION>";

        /// <summary>Defines the strXML directive to place at the head of XML files, to be consistent in creating
        /// migration XML files.</summary>
        public const System.String g_strXMLDirective = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";



        /// <summary>Defines the XMLText employed to create a Dependency from the 5 components. 0=int Index, 1= UUID, 2= Name, 3= ClassID , and 4 = AlternateID </summary>
        public const System.String g_strXMLDependency = "<DEPENDENCY>" + "<INDEX xsi:type=\"xsd:int\">{0}</INDEX>" + "<UUID xsi:type=\"xsd:string\">{1}</UUID>" + "<NAME xsi:type=\"xsd:string\">{2}</NAME>" + "<CLASSID xsi:type=\"xsd:int\">{3}</CLASSID>" + "{4}" + "</DEPENDENCY>";

        /// <summary>Defines the XMLText employed to create a AlternateID within a dependency. 0=AlternateIDValue </summary>
        public const System.String g_strXMLAlternateID = "<ALTERNATEID xsi:type=\"xsd:string\">{0}</ALTERNATEID>";

        /// <summary>Defines the XMLText employed to create a empty PTObject XML File   </summary>
        public const System.String g_strXMLEmptyPTObject = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + "<PTOBJECT>" + "</PTOBJECT>";

        //   The following fields are used when migrating objects that are data driven.  you specify in the mirrorsource.xml
        //   viewattribute 'Data' which description describes the root path of the first path from the DOM through
        //   which to examine each object in the db.  During this decomposition, we encounter two types of paths:
        //   Relative paths, and fields within the objects base.  We have defined a base path, and 3 possiblerelative paths
        //   for all data-driven objects.

        /// <summary>Defines the base path of any data driven decomposition. </summary>
        public const System.String g_strBasePath = "BASE";

        /// <summary>Defines the relative path from any base node to a node containing the UUID of the object  </summary>
        public const System.String g_strRelativeUUIDPath = "UUID";

        /// <summary>Defines the relative path from any base node to a node containing the Name of the object  </summary>
        public const System.String g_strRelativeNamePath = "NAME";

        /// <summary>Defines the relative path from any base node to a node containing the description of the object  </summary>
        public const System.String g_strRelativeDescPath = "DESCRIPTION";

        //                   Migration Creator fields

        /// <summary>Defines the tag of the migration creator attribute name that the IS_MIRROR_SOURCE path should be found in </summary>
        public const System.String g_strMCMirrorSourcePath = "PTMIGRATION_MIRROR_SOURCE_PATH";

        /// <summary>Defines the tag of the migration creator attribute name that the default folder to migrate objects to </summary>
        public const System.String g_strMCDefaultFolder = "PTMIGRATION_DEFAULT_FOLDER";

        // defines whether or not the parent folders for migrating objects should be exported along,
        // and if so, their ACLs. (Boolean 'False' is default).
        /// <summary> Tag for the export parent folder setting for the portlet instance </summary>
        public const System.String ExportParentFolders = "PTMIGRATION_EXPORT_PARENT_FOLDERS";


        /// <summary>Defines the tag name of a migration package element</summary>
        public const System.String g_strMigrationPackageElement = "MIGRATIONPACKAGE";

        /// <summary>Defines the tag name of a portal UUID element</summary>
        public const System.String g_strPortalUUIDElement = "PORTALUUID";

        /// <summary>Defines the tag name of a portal version element</summary>
        public const System.String g_strPortalVersionElement = "PORTALVERSION";

        /// <summary>Defines the tag name of a object array element</summary>
        public const System.String g_strObjectArrayElement = "OBJECTARRAY";

        /// <summary>Defines the tag name of a userdata element</summary>
        public const System.String g_strUserDataElement = "USERDATA";

        /// <summary>Defines the tag name of a MWSDataArray element</summary>
        public const System.String g_strMWSDataArrayElement = "MWSDATAARRAY";

        /// <summary>Defines the XMLText employed to create a PortalUUID Directive    </summary>
        public const System.String g_strPortalUUIDDirective = "<PORTALUUID xsi:type=\"xsd:string\">{0}</PORTALUUID>";

        /// <summary>Defines the XMLText employed to signal that a string that was written as raw XML must be converted by decoding rather than by appending</summary>
        public const System.String g_strEncodingTag = "_PTENC";
        /// <summary>
        /// Escaped form of the encoding tag, so literal _PTENC in data can be told apart from the
        /// marker itself.
        /// </summary>
        public const System.String g_strEncodedEncodingTag = "_PTENC0_";

        /// <summary>Defines the XMLText employed to begin a global dependency array   </summary>
        public const System.String g_strGlobalDependencyArrayBegin = "<GDEPENDENCYARRAY>";

        /// <summary>Defines the XMLText employed to end a global dependency array   </summary>
        public const System.String g_strGlobalDependencyArrayEnd = "</GDEPENDENCYARRAY>";

        /// <summary>Defines the XMLText employed to begin UserData </summary>
        public const System.String g_strUserDataBegin = "<USERDATA>";

        /// <summary>Defines the XMLText employed to end UserData </summary>
        public const System.String g_strUserDataEnd = "</USERDATA>";

        /// <summary>Defines the XMLText employed to begin an object array   </summary>
        public const System.String g_strObjectArrayBegin = "<OBJECTARRAY>";

        /// <summary>Defines the XMLText employed to end an Object Array    </summary>
        public const System.String g_strObjectArrayEnd = "</OBJECTARRAY>";

        /// <summary>Defines the XMLText employed to begin a dependency array   </summary>
        public const System.String g_strDependencyBegin = "<DEPENDENCY>";

        /// <summary>Defines the XMLText employed to end an dependency    </summary>
        public const System.String g_strDependencyEnd = "</DEPENDENCY>";
        /// <summary>Defines the XMLText employed to begin a Migration Package </summary>
        public const System.String g_strMigrationPackageBegin =
                "<MIGRATIONPACKAGE xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:PT=\"http://schemas.example/5.0/migration\">";

        /// <summary>Defines the XMLText employed to end a Migration Package </summary>
        public const System.String g_strMigrationPackageEnd = "</MIGRATIONPACKAGE>";

        /// <summary>Defines the XMLText employed to begin a MWSDataArray element </summary>
        public const System.String g_strMWSDataArrayBegin = "<MWSDATAARRAY>";

        /// <summary>Defines the XMLText employed to end a MWSDataArray element </summary>
        public const System.String g_strMWSDataArrayEnd = "</MWSDATAARRAY>";

        /// <summary>Defines the XMLText employed to begin a MWSData element </summary>
        public const System.String g_strMWSDataBegin = "<MWSDATA>";

        /// <summary>Defines the XMLText employed to end a MWSData element </summary>
        public const System.String g_strMWSDataEnd = "</MWSDATA>";

        /// <summary>External flags that indicate what migration actions are to take place.</summary>
        public const System.String IMPORT_ACLS_FLAG = "PT_MIGRATEFLAG_IMPORT_ACLS";

        /// <summary> Default timeout for waiting for a remote destination to respond to a callback, in milliseconds</summary>
        /// <since> Portal 6.1.3</since>
        public const int DEFAULT_REMOTE_MIGRATION_TIMEOUT_MS = 60000;

        /// <summary>Retry the call once if a request to a remote destination times out but the communcation with the remote required a propogation of the remote request</summary>
        /// <since> Portal 6.1.3</since>
        public const int DEFAULT_REMOTE_MIGRATION_RETRYCOUNT = 1;

        /// <summary>Namespace in which to resolve remote migration services through the transport registry</summary>
        /// <since> Portal 6.1.3</since>
        public const System.String DEFAULT_REMOTE_MIGRATION_NAMESPACE = "com.dalrilia.remote.services.migration.";
        /// <summary>Remote interface name for telling a migration source that migration has begun</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String METHODNAME_BEGIN_MIGRATION_AT_SOURCE = "OnBeginMigrationAtSource";
        /// <summary>Remote interface name for telling a migration destination that migration has finished</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String METHODNAME_END_MIGRATION_AT_DESTINATION = "OnEndMigrationAtDestination";
        /// <summary>Portal UUID parameter to remote service calls</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_PORTALUUID = "PortalUUID";
        /// <summary>Portlet UUID parameter to remote service calls</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_PORTLETUUID = "PortletUUID";
        /// <summary>AdminPrefs parameter to remote service calls</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_ADMINPREFS = "AdminPrefs";
        /// <summary>Pref parameter to remote service calls</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_PREF = "Pref";
        /// <summary>Pref parameter namespace to set values into.</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_PREFNAMESPACE = "PTPref";
        /// <summary>Pref parameter rowset's column name for AdminPrefs' pref name or Pref's value name column</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMCOLUMN_NAME = "name";
        /// <summary>Pref parameter rowset's column name for Pref's pref value column</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMCOLUMN_VALUE = "value";
        /// <summary>portlet-data parameter to remote service calls</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_PORTLETDATA = "PortletData";
        /// <summary>Community UUID parameter to remote service calls</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_COMMUNITYUUID = "CommunityUUID";
        /// <summary>CommunityPrefs parameter to remote service calls</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_COMMUNITYPREFS = "CommunityPrefs";
        /// <summary>Output parameter to PTMigration Begin Callback</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_BEGIN_MIGRATION_AT_SOURCE_RESPONSE = "OnBeginMigrationAtSourceResponse";
        /// <summary>Output parameter in response to PTMigration OnEndMigration Callback</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String PARAMNAME_END_MIGRATION_AT_DESTINATION_RESPONSE = "OnEndMigrationAtDestinationResponse";
        /// <summary>SSO wants to use this for the ALTERNATEID to seed resolution at the destination even if the database id's don't match</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String SSO_INTRINSIC_UUID = "{SSO-INTRINSIC-UUID}";
        /// <summary> Identifies the remote data as being a snapshot from MWS collaboration </summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String MWS_REMOTEDATA_COLLABORATION = "COLLABORATION";
        /// <summary> Identifies the remote data as being a publication-reference snapshot from MWS </summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String MWS_REMOTEDATA_PUBLISHER = "PUBLISHER";
        /// <summary>Test remote data for null string object.  null will mean the same as UNKNOWN</summary>
        /// <since> Portal 6.1.3 </since>
        public const System.String MWS_REMOTEDATA_UNKNOWN = "UNKNOWN";
        /// <summary>Names of the migration configuration bag flags that select whether ACLs and extended
        /// object data (EOD) are exported and imported; the objects read them with PXINT_LOAD, default 1.</summary>
        public const System.String PT_MIGRATEFLAG_EXPORT_ACLS = "PT_MIGRATEFLAG_EXPORT_ACLS";
        public const System.String PT_MIGRATEFLAG_EXPORT_EOD = "PT_MIGRATEFLAG_EXPORT_EOD";
        public const System.String PT_MIGRATEFLAG_IMPORT_ACLS = "PT_MIGRATEFLAG_IMPORT_ACLS";
        public const System.String PT_MIGRATEFLAG_IMPORT_EOD = "PT_MIGRATEFLAG_IMPORT_EOD";
    }


}
