using xp = com.dalrilia.openfoundation.util;
using System;


namespace com.dalrilia.server {
    /// <summary>
    /// This component provides an object-oriented abstraction over the basic
    /// capabilities offered over most data serialization frameworks.
    /// </summary>
	public interface IPTMigrationElement {
        /// <summary>
        /// Return list of dependencies (uuid + human-readable name).
        /// </summary>
        object[][] GetDependencies();

        /// <summary>
        /// Check if all dependencies are satisfied.
        /// </summary>
        object[][] CheckDependencies();

        /// <summary>
        /// Takes a source UUID and the UUID that replaces it, as two strings.
        /// </summary>
        void ApplyDependencyMapping(string strSourceUUID, string strMappedUUID);

        /// <summary>
        /// Get the classid of this object.
        /// </summary>
        int GetClassID();

        /// <summary>
        /// Set the classid of this object.
        /// </summary>
        void SetClassID(int nClassID);

        /// <summary>
        /// Get the destinationfolderID for this object.
        /// </summary>
        int GetFolderID();

        /// <summary>
        /// Set the destination folderID for this object.
        /// </summary>
        void SetFolderID(int nFolderID);

        /// <summary>
        /// Migration Comment for this Object.
        /// </summary>
        string GetMigrationComment();

        /// <summary>
        /// Migration comment for this Object.
        /// </summary>
        void SetMigrationComment(string strMigrationComment);

        void SetRootAsActiveElement();
        /// <summary>
        /// A complex element is opened and closed under the same name, and only the opening call
        /// takes bWriting.
        /// </summary>
        void BeginComplexElement(string strElementName, bool bWriting);
        void EndComplexElement(string strElementName);
        
        /// <summary>
        /// Each simple element type has a Read and a Write; every type except object also has an
        /// Overwrite.
        /// </summary>
        object   ReadSimpleElementAsObject(string strElementName);
        int      ReadSimpleElementAsInt(string strElementName);
        string   ReadSimpleElementAsString(string strElementName);
        xp.XPDateTime ReadSimpleElementAsXPDateTime(string strElementName);
        float    ReadSimpleElementAsFloat(string strElementName);
        double   ReadSimpleElementAsDouble(string strElementName);
        xp.IXPPropertyBag ReadSimpleElementAsIXPPropertyBag(string strElementName) ;

        void WriteSimpleElement(string strElementName, object oValue);
        void WriteSimpleElement(string strElementName, int nValue);
        void WriteSimpleElement(string strElementName, string strValue);
        void WriteSimpleElement(string strElementName, xp.XPDateTime xpdtValue);
        void WriteSimpleElement(string strElementName, float fValue);
        void WriteSimpleElement(string strElementName, double dValue);
        void WriteSimpleElement(string bstrElementName, xp.IXPPropertyBag pbagValue);

        void OverwriteSimpleElement(string strElementName, int nNewValue);
        void OverwriteSimpleElement(string strElementName, string strNewValue);
        void OverwriteSimpleElement(string strElementName, xp.XPDateTime xpdtNewValue);
        void OverwriteSimpleElement(string strElementName, float fNewValue);
        void OverwriteSimpleElement(string strElementName, double dNewValue);
        void OverwriteSimpleElement(string strElementName, xp.IXPPropertyBag pbagNewValue);

        void RemoveElement(string strElementName);
        
        /// <summary>
        /// Object references have the same jagged int shape for reading and writing.
        /// </summary>
        int[][] ReadArrayOfObjectReferences(string strElementName);
        void WriteArrayOfObjectReferences(string strElementName, int[][] iaObjects);
        /// <summary>
        /// Arrays are read by array name and column names, and written with an element name as
        /// well, in flat or jagged form.
        /// </summary>
        object[] ReadArrayAsObject1DArray(string strArrayName, string[] asColumnNames);
        object[][] ReadArrayAsObject2DArray(string strArrayName, string[] asColumnNames);
        void WriteArray(string strArrayName, string strElementName, 
            string[] asColumnNames, object[] oaValues);
        void WriteArray(string strArrayName, string strElementName, 
            string[] asColumnNames, object[][] oaValues);

        /// <summary>
        /// SerializeToXML returns the element as a string, and RestoreFromXML takes such a string.
        /// </summary>
        void RestoreFromXML(string strXML);
        string SerializeToXML();

        bool ChildElementExists(string strElementName);

        /// <summary>
        /// UUID can be set here, while name, description and folder path are read-only.
        /// </summary>
        string GetUUID();
        void SetUUID(string strValue);
        string GetName();
        string GetDescription();
        string GetFolderPath();
        void SetMigrationConfigBagSettings(xp.IXPPropertyBag migrationConfigBag);


    }
}
