using System;
using System.Runtime.InteropServices;

namespace com.dalrilia.server.impl.soap
{
    [Guid("6AAB1F76-3B12-4D68-99AB-7E161B9F6BAB")]
    public interface ISOAPEnvelope
    {
        #region ${METHODS}
        #region ISOAPEnvelope.Restore
        /// <summary>
        /// Rebuilds the envelope from bytes produced by Serialize.
        /// </summary>
        void Restore(Byte[] vSafeArrayText);
        #endregion

        #region ISOAPEnvelope.Serialize
        /// <summary>
        /// Returns the envelope as bytes that Restore can read back.
        /// </summary>
        Byte[] Serialize();
        #endregion

        #region ISOAPEnvelope.LoadFromFile
        void LoadFromFile(String strFileName);
        #endregion

        #region ISOAPEnvelope.SaveToFile
        void SaveToFile(String strFileName);
        #endregion

        #region ISOAPEnvelope.Clear
        /// <summary>
        /// Empties the envelope so it can be reused for another message.
        /// </summary>
        void Clear();
        #endregion

        #region ISOAPEnvelope.GetMethod
        /***************************************************/
        /******************* Method helpers ******************/
        /***************************************************/
        String GetMethod();
        #endregion

        #region ISOAPEnvelope.SetMethod
        /// <summary>
        /// Sets the SOAP method name carried by the envelope.
        /// </summary>
        void SetMethod(String value);
        #endregion
        #region ISOAPEnvelope.GetNamespace
        String GetNamespace();
        #endregion

        #region ISOAPEnvelope.SetNamespace
        /// <summary>
        /// Sets the namespace of the SOAP method.
        /// </summary>
        void SetNamespace(String value);
        #endregion

        #region ISOAPEnvelope.GetRPCEncoded
        /// <summary>
        /// Whether the message uses RPC encoding, given as an int flag.
        /// </summary>
        int GetRPCEncoded();
        #endregion

        #region ISOAPEnvelope.SetRPCEncoded
        void SetRPCEncoded(int value);
        #endregion

        #region ISOAPEnvelope.ReadStringParameter
        /***********************************************/
        /******************* Parameters ****************/
        /***********************************************/
        /// Reads a string parameter
        String ReadStringParameter(String strName);
        #endregion

        #region ISOAPEnvelope.WriteStringParameter
        /// Writes a string parameter
        void WriteStringParameter(String strName, String strvalue);
        #endregion

        #region ISOAPEnvelope.ReadIntegerParameter
        /// Reads an integer parameter
        int ReadIntegerParameter(String strName);
        #endregion

        #region ISOAPEnvelope.WriteIntegerParameter
        /// Writes an integer parameter
        void WriteIntegerParameter(String strName, int lvalue);
        #endregion

        #region ISOAPEnvelope.ReadStringArrayParameter
        /// Reads a string array parameter
        String[] ReadStringArrayParameter(String strName);
        #endregion

        #region ISOAPEnvelope.ReadIntArrayParameter
        /// Reads an integer array parameter
        int[] ReadIntArrayParameter(String strName);
        #endregion

        #region ISOAPEnvelope.WriteStringArrayParameter
        /// Writes a string array parameter
        void WriteStringArrayParameter(String strName, String[] vSafeArrayvalue);
        #endregion

        #region ISOAPEnvelope.WriteIntArrayParameter
        /// Writes an integer array parameter
        void WriteIntArrayParameter(String strName, int[] vSafeArrayvalue);
        #endregion

        #region ISOAPEnvelope.ReadXMLParameter
        /// Reads an XML parameter
        String ReadXMLParameter(String strName);
        #endregion

        #region ISOAPEnvelope.WriteXMLParameter
        /// Writes an XML parameter
        void WriteXMLParameter(String strName, String strType, String strvalue);
        #endregion

        #region ISOAPEnvelope.WriteSOAPFault
        /// <summary>
        /// Replaces the message content with a SOAP fault carrying the given code and description.
        /// </summary>
        void WriteSOAPFault(int lFaultCode, String strDescription);
        #endregion

        #region ISOAPEnvelope.ReadArrayOfStruct
        /// <param name="structureElements">Returns all elements contained in a structure, Throws an exception on error</param>
        /// <param name="strName">Reads a specific array of structures value</param>
        /// <returns>The values of the array</returns>
        String[][] ReadArrayOfStruct(String strName, String[] structureElements);
        #endregion

        #region ISOAPEnvelope.WriteArrayOfStruct
        /// <param name="vSafeArrayColumnNames">The names of the columns in a structure</param>
        /// <param name="vSafeArrayValues">The values of the array of structures - based on column names</param>
        void WriteArrayOfStruct(String strName,
                                String strType,
                                String strNameSpace,
                                String[] vSafeArrayColumnNames,
                                String[][] arrayValues);
        #endregion

        #region ISOAPEnvelope.SetAttributes
        /// <summary>
        /// Sets the attribute text on the envelope.
        /// </summary>
        void SetAttributes(String value);
        #endregion

        #region ISOAPEnvelope.ReadAttribute
        String ReadAttribute(String strName);
        #endregion

        #region ISOAPEnvelope.SelectNode
        /// <summary>
        /// Selects a node by name; SelectNextSibling then moves from this selection to the next
        /// node.
        /// </summary>
        String SelectNode(String strName);
        #endregion

        #region ISOAPEnvelope.SelectNextSibling
        String SelectNextSibling();
        #endregion
        #endregion

    }
}
