/*
 * Builds SOAP envelopes as indented XML text and reads received ones through a SOAPParser. On the
 * write side, the first Write call (or Serialize) runs StartEnvelope, which opens Envelope, Body
 * and a method element from the method name, namespace, attributes and encoding style set so far.
 * Each Write appends a parameter element to the shared builder, and Serialize closes the open
 * elements, encodes the text as UTF-8 and marks the envelope read-only. On the read side, Restore
 * or LoadFromFile loads bytes into the parser and sets the read-only flag, after which Serialize
 * returns those bytes and GetMethod and GetNamespace answer from the parser. Every public method
 * catches exceptions, logs a warning and rethrows them wrapped by XPException.GetInstance.
 */
namespace com.dalrilia.server.impl.soap {
    /// <summary>
    /// An instance holds one envelope at a time; building another one needs Clear, which resets the
    /// flags and replaces the parser but keeps the chosen encoding style.
    /// </summary>
    public class SOAPEnvelope : ISOAPEnvelope {
        /// <summary>
        /// Read-side parser; it only gets content from Restore or LoadFromFile, and Clear swaps in
        /// a fresh one.
        /// </summary>
        private SOAPParser m_SOAPParser;
        /// <summary>
        /// Text of the envelope being built; it stays null until StartEnvelope creates it, so it
        /// exists only after the first write or Serialize.
        /// </summary>
        private com.dalrilia.openfoundation.util.XPStringBuilder m_strmXML;
        /// <summary>
        /// Set once StartEnvelope has written the opening elements; from then on SetRPCEncoded
        /// throws, and later writes append to the same text.
        /// </summary>
        private bool m_bEnvelopeStarted = false;
        /// <summary>
        /// Set by CompleteEnvelopeBody so the closing tags are written only once.
        /// </summary>
        private bool m_bEnvelopeCompleted = false;
        /// <summary>
        /// True after Restore, LoadFromFile or the first Serialize. It makes Serialize return
        /// m_vtEnvelope without rebuilding, makes GetMethod and GetNamespace read from the parser,
        /// and makes SetMethod, SetNamespace and SaveToFile throw.
        /// </summary>
        private bool m_bReadOnly = false;
        /// <summary>
        /// Chosen by SetRPCEncoded; when true, elements carry xsi:type and SOAP-ENC array
        /// attributes and the method element gets the PT prefix.
        /// </summary>
        private bool m_bRPCEncoded = false;
        /// <summary>
        /// Bytes of the envelope: the loaded input on the read side, or the UTF-8 text produced by
        /// the first Serialize on the write side.
        /// </summary>
        private byte[] m_vtEnvelope = null;
        /// <summary>
        /// Used twice, by StartEnvelope for the method start tag and by CompleteEnvelopeBody for
        /// its closing tag, so both tags match only if it does not change between the first write
        /// and Serialize.
        /// </summary>
        private string m_MethodName = "";
        /// <summary>
        /// Defaults to the empty string rather than null, so StartEnvelope always emits an xmlns
        /// declaration on the method element, with an empty value if SetNamespace was never called.
        /// </summary>
        private string m_NameSpace = "";
        /// <summary>
        /// Raw attribute text pasted into the method start tag as given by SetAttributes.
        /// </summary>
        private string m_Attributes = "";
        public SOAPEnvelope() {
            // Only the parser is created here; the XML builder waits for StartEnvelope, so a new
            // instance has no envelope text at all.
            m_SOAPParser = new SOAPParser();
        }
        /// <summary>
        /// Switches the instance to the read side. The flag is set before LoadBinary, so it stays
        /// set even if parsing fails. The array reference itself is stored, so a later Serialize
        /// returns this same array rather than rebuilt text.
        /// </summary>
        public virtual void Restore(byte[] arrayText) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        m_bReadOnly = true;
                        m_vtEnvelope = arrayText;
                        m_SOAPParser.LoadBinary(m_vtEnvelope);
                    }
                    catch (System.Exception e) {
                        // DescribeFuncForError receives the method name followed by argument name
                        // and value pairs to build the text that is logged and then passed to
                        // XPException.GetInstance with the original exception; the same pattern
                        // closes every public method.
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.Restore", "arrayText", arrayText });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Finishes and encodes a built envelope on the first call, then returns the cached bytes:
        /// CompleteEnvelopeBody sets m_bReadOnly, so every later call skips straight to the return.
        /// </summary>
        public virtual byte[] Serialize() {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        if (!m_bReadOnly) {
                            // Runs even when nothing was written, so an envelope with no
                            // parameters still gets its declaration, Envelope, Body and an empty
                            // method element.
                            StartEnvelope();
                            // Closes the method, Body and Envelope elements and sets m_bReadOnly;
                            // all parameter writes therefore have to happen before the first
                            // Serialize, since the bytes are not rebuilt afterwards.
                            CompleteEnvelopeBody();
                            // UTF-8 matches the encoding named in the XML declaration that
                            // StartEnvelope writes.
                            m_vtEnvelope = com.dalrilia.openfoundation.util.XPEncoding.GetBytes(m_strmXML.ToString(), "UTF-8");
                        }

                        // On the read side this is the array given to Restore or the bytes read by
                        // LoadFromFile; on the write side it is the array encoded by the first
                        // call.
                        return m_vtEnvelope;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.Serialize" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Marks the envelope read-only before loading, so the flag stays set even if loading
        /// fails. m_vtEnvelope is filled with the file's bytes, so Serialize afterwards returns
        /// the loaded envelope.
        /// </summary>
        public virtual void LoadFromFile(System.String strFileName) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        m_bReadOnly = true;
                        // The parser loads the file before the bytes are read; if loading throws,
                        // m_vtEnvelope keeps its previous value although m_bReadOnly is already
                        // true.
                        m_SOAPParser.LoadFromFile(strFileName);
                        m_vtEnvelope = System.IO.File.ReadAllBytes(strFileName);
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.LoadFromFile", "strFileName", strFileName });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        public virtual void SaveToFile(System.String strFileName) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        // Because Serialize marks the envelope read-only and this check comes
                        // first, saving works only on a built envelope that has not been
                        // serialized yet, and only once.
                        if (m_bReadOnly)
                            throw new OpenSoapException("Can't save a file from a previously restored envelope ");
                        // Called for its side effect of filling m_vtEnvelope; the return value is
                        // not needed.
                        Serialize();
                        com.dalrilia.openfoundation.io.XPFileOutputStream strmFile = new com.dalrilia.openfoundation.io.XPFileOutputStream(strFileName);
                        strmFile.Write(m_vtEnvelope);
                        strmFile.Close();
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.SaveToFile", "strFileName", strFileName });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the instance to its just-constructed state for a new envelope. m_bRPCEncoded is
        /// not reset, so the encoding style carries over, and SetRPCEncoded works again because
        /// m_bEnvelopeStarted is false.
        /// </summary>
        public virtual void Clear() {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        // Dropping the builder makes the next write run StartEnvelope from
                        // scratch, with a new declaration and opening elements.
                        m_strmXML = null;
                        m_bEnvelopeStarted = false;
                        m_bEnvelopeCompleted = false;
                        m_bReadOnly = false;
                        m_vtEnvelope = null;
                        m_MethodName = "";
                        m_NameSpace = "";
                        m_Attributes = "";
                        m_SOAPParser = new SOAPParser();
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.Clear" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Answers from the parser whenever m_bReadOnly is set, which also includes an envelope
        /// built here after Serialize; otherwise it returns the value given to SetMethod, empty by
        /// default.
        /// </summary>
        public virtual System.String GetMethod() {
            System.String strValue = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        if (m_bReadOnly) {
                            strValue = m_SOAPParser.GetMethodName();
                        }
                        else {
                            strValue = m_MethodName;
                        }
                        return strValue;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.GetMethod" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Has to be called before the first write, because StartEnvelope copies the name into the
        /// method start tag only once, while CompleteEnvelopeBody rereads it for the closing tag.
        /// </summary>
        public virtual void SetMethod(System.String value) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        if (m_bReadOnly)
                            throw new OpenSoapException("Can't change values on a previously restored envelope ");
                        m_MethodName = value;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.SetMethod", "value", value });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Asks the parser for the named element with type code 1 and casts the result to string.
        /// </summary>
        public virtual System.String ReadStringParameter(System.String strName) {
            System.String strValue = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            // Parser failures are rewrapped with the element name so the message
                            // says which parameter failed; the outer handler then logs and wraps
                            // them again.
                            strValue = ((System.String)m_SOAPParser.ParseXMLContentAsType(strName, 1));
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for attribute '" + strName + "'", e);
                        }
                        return strValue;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.ReadStringParameter", "strName", strName });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Appends one element at indent 6 inside the method element. The value is escaped by
        /// PTXMLEncode, while the name is only validated. In RPC mode, name "city" and value
        /// "A&amp;B" give &lt;city  xsi:type="xsd:string" &gt;A&amp;amp;B&lt;/city&gt;.
        /// </summary>
        public virtual void WriteStringParameter(System.String strName, System.String strValue) {
            System.String strAttributes = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        ValidateElementName(strName);
                        // StartEnvelope must run before Indent because it creates m_strmXML on the
                        // first write.
                        StartEnvelope();
                        Indent(m_strmXML, 6);
                        // Null or empty values come back unchanged and become a self-closing
                        // element in WriteSimpleNode.
                        strValue = PTXMLEncode(strValue);
                        if (m_bRPCEncoded) {
                            strAttributes = ConstructAttribute("xsi", "type", "xsd", "string");
                            WriteSimpleNode(m_strmXML, null, strName, strAttributes, strValue);
                        }
                        else {
                            WriteSimpleNode(m_strmXML, null, strName, null, strValue);
                        }
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.WriteStringParameter", "strName", strName, "strValue", strValue });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// The parser result for type code 2 is converted by XPConvert.ToInteger; an exception from
        /// either the parser or the conversion becomes an OpenSoapException naming the element.
        /// </summary>
        public virtual int ReadIntegerParameter(System.String strName) {
            int retVal;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            retVal = (int)(com.dalrilia.openfoundation.util.XPConvert.ToInteger(m_SOAPParser.ParseXMLContentAsType(strName, 2)));
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for attribute '" + strName + "'", e);
                        }
                        return (int)retVal;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.ReadIntegerParameter", "strName", strName });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Same layout as WriteStringParameter, but the int goes through the int overload of
        /// WriteSimpleNode, so no escaping step is needed; without RPC encoding, name "count" and
        /// 42 give &lt;count &gt;42&lt;/count&gt;.
        /// </summary>
        public virtual void WriteIntegerParameter(System.String strName, int lvalue) {
            System.String strAttributes = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        // Null gets its own message here before ValidateElementName runs.
                        if (null == ((System.Object)strName)) {
                            throw new OpenSoapException("ISOAPEnvelope.WriteIntegerParameter() cannot accept a null strName.");
                        }
                        ValidateElementName(strName);
                        StartEnvelope();
                        Indent(m_strmXML, 6);
                        if (m_bRPCEncoded) {
                            strAttributes = ConstructAttribute("xsi", "type", "xsd", "int");
                            WriteSimpleNode(m_strmXML, null, strName, strAttributes, lvalue);
                        }
                        else {
                            WriteSimpleNode(m_strmXML, null, strName, null, lvalue);
                        }
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.WriteIntegerParameter", "strName", strName, "lvalue", lvalue });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Type code 1 + 8 is the value Write1DArray maps to xsd:string, and the parser result is
        /// cast to string[].
        /// </summary>
        public virtual System.String[] ReadStringArrayParameter(System.String strName) {
            System.String[] retVal;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            retVal = ((System.String[])m_SOAPParser.ParseXMLContentAsType(strName, 1 + 8));
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for attribute '" + strName + "'", e);
                        }
                        return retVal;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.ReadStringArrayParameter" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Type code 2 + 8 is the value Write1DArray maps to xsd:int, and the parser result is cast
        /// to int[].
        /// </summary>
        public virtual int[] ReadIntArrayParameter(System.String strName) {
            int[] retVal;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            retVal = ((int[])m_SOAPParser.ParseXMLContentAsType(strName, 2 + 8));
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for attribute '" + strName + "'", e);
                        }
                        return retVal;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.ReadIntArrayParameter" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Non-empty arrays go through Handle1DArray and Write1DArray, one child element per item.
        /// A null array and a zero-length array both produce a single empty element, which in RPC
        /// mode declares arrayType xsd:string[0].
        /// </summary>
        public virtual void WriteStringArrayParameter(System.String strName, System.String[] arrayValues) {
            System.String strTempName = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        ValidateElementName(strName);
                        StartEnvelope();
                        if (arrayValues != null && arrayValues.Length != 0) {
                            Handle1DArray(strName, arrayValues);
                        }
                        else {
                            // The name is escaped here for the empty-array element, as
                            // Write1DArray does for the non-empty case.
                            strTempName = PTXMLEncode(strName);
                            m_strmXML.Append("<").Append(strTempName);
                            if (m_bRPCEncoded) {
                                m_strmXML.Append(" ").Append("xmlns").Append(":").Append("SOAP-ENC").Append("=").Append("\"").Append(SOAPConst.EncodingURI).Append("\"");
                                m_strmXML.Append(" ").Append("xsi").Append(":").Append("type").Append("=");
                                m_strmXML.Append("\"").Append("SOAP-ENC").Append(":").Append("Array").Append("\"");
                                m_strmXML.Append(" ").Append("SOAP-ENC").Append(":").Append("arrayType").Append("=").Append("\"").Append("xsd").Append(":");
                                m_strmXML.Append("string").Append("[").Append("0").Append("]").Append("\"");
                            }
                            m_strmXML.Append(">");
                            // The closing tag follows the start tag directly, with no child
                            // elements between them.
                            WriteComplexElementEnd(m_strmXML, null, strTempName);
                            m_strmXML.Append("\r\n");
                        }
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.WriteStringArrayParameter", "strName", strName, "arrayValues", arrayValues });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Same layout as WriteStringArrayParameter; for non-empty input Handle1DArray turns the
        /// ints into strings and the arrayType becomes xsd:int[n], and an empty array declares
        /// xsd:int[0].
        /// </summary>
        public virtual void WriteIntArrayParameter(System.String strName, int[] arrayValues) {
            System.String strTempName = null;
            System.String strMethodName = null;
            try {
                ValidateElementName(strName);
                StartEnvelope();
                if (arrayValues != null && arrayValues.Length != 0) {
                    Handle1DArray(strName, arrayValues);
                }
                else {
                    strTempName = PTXMLEncode(strName);
                    m_strmXML.Append("<").Append(strTempName);
                    if (m_bRPCEncoded) {
                        m_strmXML.Append(" ").Append("xmlns").Append(":").Append("SOAP-ENC").Append("=").Append("\"").Append(SOAPConst.EncodingURI).Append("\"");
                        m_strmXML.Append(" ").Append("xsi").Append(":").Append("type").Append("=");
                        m_strmXML.Append("\"").Append("SOAP-ENC").Append(":").Append("Array").Append("\"");
                        m_strmXML.Append(" ").Append("SOAP-ENC").Append(":").Append("arrayType").Append("=").Append("\"").Append("xsd").Append(":");
                        m_strmXML.Append("int").Append("[").Append("0").Append("]").Append("\"");
                    }
                    m_strmXML.Append(">");
                    WriteComplexElementEnd(m_strmXML, null, strTempName);
                    m_strmXML.Append("\r\n");
                }
            }
            catch (System.Exception e) {
                strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.WriteIntArrayParameter", "strName", strName, "arrayValues", arrayValues });
                logger.Warn(e, strMethodName);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
            }
        }
        /// <summary>
        /// Returns the named element's XML as text from the parser instead of a converted value.
        /// </summary>
        public virtual System.String ReadXMLParameter(System.String strName) {
            System.String strXML = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            strXML = m_SOAPParser.GetXML(strName);
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for attribute '" + strName + "'", e);
                        }
                        return strXML;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.ReadXMLParameter", "strName", strName });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Writes strValue verbatim, without PTXMLEncode, so it becomes markup and must already be
        /// well-formed XML. strType matters only in RPC mode, where "Address" gives
        /// xsi:type="xsd:Address".
        /// </summary>
        public virtual void WriteXMLParameter(System.String strName, System.String strType, System.String strValue) {
            System.String strAttributes = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        ValidateElementName(strName);
                        StartEnvelope();
                        Indent(m_strmXML, 6);
                        // An empty strType leaves out the type attribute even in RPC mode.
                        if (m_bRPCEncoded && 0 < strType.Length) {
                            strAttributes = ConstructAttribute("xsi", "type", "xsd", strType);
                            WriteSimpleNode(m_strmXML, null, strName, strAttributes, strValue);
                        }
                        else {
                            WriteSimpleNode(m_strmXML, null, strName, null, strValue);
                        }
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.WriteXMLParameter", "strName", strName, "strType", strType, "strValue", strValue });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Writes a fault body: the method element is named Fault with an empty namespace, followed
        /// by faultcode and faultstring children. The name and namespace reach the start tag only
        /// if this call is the one that starts the envelope, so it must come before any other
        /// write.
        /// </summary>
        public virtual void WriteSOAPFault(int lFaultCode, System.String strDescription) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        if (null == ((System.Object)strDescription)) {
                            throw new OpenSoapException("ISOAPEnvelope.WriteSOAPFault() cannot accept a null strDescription.");
                        }
                        // lFaultCode indexes SOAPConst.strFaultTypes, so only 0 through 3 are
                        // accepted; -1 or 4 throws.
                        if (lFaultCode < 0 || lFaultCode >= 4) {
                            throw new OpenSoapException("Error in SOAPEnvelope.WriteSOAPFaultinvalid arg lFaultCode = " + lFaultCode);
                        }
                        m_MethodName = "Fault";
                        m_NameSpace = "";
                        StartEnvelope();
                        Indent(m_strmXML, 6);
                        WriteComplexElementStart(m_strmXML, "SOAP-ENV", "faultcode", "");
                        // The code is written as element content: the SOAP-ENV prefix, a colon,
                        // then the table entry for lFaultCode.
                        m_strmXML.Append("SOAP-ENV").Append(":").Append(SOAPConst.strFaultTypes[lFaultCode]);
                        WriteComplexElementEnd(m_strmXML, "SOAP-ENV", "faultcode");
                        m_strmXML.Append("\r\n");
                        Indent(m_strmXML, 6);
                        WriteComplexElementStart(m_strmXML, "SOAP-ENV", "faultstring", "");
                        // Only the description needs escaping; the fault code text comes from the
                        // fixed table.
                        strDescription = PTXMLEncode(strDescription);
                        m_strmXML.Append(strDescription);
                        WriteComplexElementEnd(m_strmXML, "SOAP-ENV", "faultstring");
                        m_strmXML.Append("\r\n");
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.WriteSOAPFault", "lFaultCode", lFaultCode, "strDescription", strDescription });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Same source rule as GetMethod: the parser while m_bReadOnly is set, otherwise the value
        /// from SetNamespace, empty by default.
        /// </summary>
        public virtual System.String GetNamespace() {
            System.String strValue = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        if (m_bReadOnly) {
                            strValue = m_SOAPParser.GetNamespace();
                        }
                        else {
                            strValue = m_NameSpace;
                        }
                        return strValue;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.GetNamespace" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Rejects null, unlike SetMethod; like SetMethod, it must be called before the first write
        /// to reach the method start tag.
        /// </summary>
        public virtual void SetNamespace(System.String value) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        if (null == ((System.Object)value)) {
                            throw new OpenSoapException("ISOAPEnvelope.SetNamespace() cannot accept a null value.");
                        }
                        if (m_bReadOnly) {
                            throw new OpenSoapException("Can't change values on a previously restored envelope ");
                        }
                        m_NameSpace = value;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.SetNamespace", "value", value });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Passes type code 9, the same as 1 + 8, and the member names in structureElements to the
        /// parser, then casts the result to String[][], the shape WriteArrayOfStruct takes as
        /// input.
        /// </summary>
        public virtual System.String[][] ReadArrayOfStruct(System.String strName, System.String[] structureElements) {
            System.String[][] retVal;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            retVal = ((System.String[][])m_SOAPParser.ParseXMLContentAsType(strName, 9, structureElements));
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for attribute '" + strName + "'", e);
                        }
                        return retVal;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.ReadArrayOfStruct" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Writes an outer array element holding one struct element per row of arrayValues, each
        /// with one string member per entry of strColumnNames, in that order. strColumnNames must
        /// be non-null because its Length is read first; a null arrayValues writes an empty array
        /// element.
        /// </summary>
        public virtual void WriteArrayOfStruct(System.String strName, System.String strType, System.String strNameSpace, System.String[] strColumnNames, System.String[][] arrayValues) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        int lStructColumnCount;
                        int lArrayStructCount = 0;
                        int lArrayColumnCount = 0;
                        int iRowIndex;
                        int iColumnIndex;
                        com.dalrilia.openfoundation.util.XPStringBuilder strmAttributes;
                        System.String strColumnValue;
                        System.String strColumnName;
                        System.String strStructElementAttributes;
                        System.String strSchemaElementAttributes;
                        StartEnvelope();

                        // Only the first row's length is compared with the column names; for
                        // example, three names and a first row of two values throw here.
                        lStructColumnCount = strColumnNames.Length;
                        if (arrayValues != null) {
                            lArrayStructCount = arrayValues.Length;
                            if (arrayValues.Length != 0) {
                                lArrayColumnCount = arrayValues[0].Length;
                                if (lArrayColumnCount != lStructColumnCount) {
                                    throw new OpenSoapException("Number of column names (" + lStructColumnCount + ") does not equal number of structure columns [][ " + lArrayColumnCount + " ]");
                                }
                            }
                        }
                        // Name and type are escaped once and reused for every tag; column names
                        // and strNameSpace are written as given.
                        strName = PTXMLEncode(strName);
                        strType = PTXMLEncode(strType);

                        Indent(m_strmXML, 6);

                        strmAttributes = new com.dalrilia.openfoundation.util.XPStringBuilder();

                        strStructElementAttributes = null; // The attributes associated with the struct
                        strSchemaElementAttributes = null; // The attributes associated with the string member elements of the struct

                        // RPC mode collects the namespace declarations, the SOAP-ENC:Array type
                        // and an arrayType such as PT-S:Order[3] for three rows into
                        // strmAttributes. It also prepares the xsi:type attributes for struct and
                        // member elements once, for use in the loops below.
                        if (m_bRPCEncoded) {
                            strmAttributes.Append(ConstructAttribute("xmlns", "SOAP-ENC", "", SOAPConst.EncodingURI));
                            strmAttributes.Append(ConstructAttribute("xmlns", "PT-S", "", strNameSpace));
                            strmAttributes.Append(ConstructAttribute("xsi", "type", "SOAP-ENC", "Array"));
                            strSchemaElementAttributes = ConstructAttribute("xsi", "type", "xsd", "string"); 
                            strStructElementAttributes = ConstructAttribute("xsi", "type", "PT-S", strType);
                            com.dalrilia.openfoundation.util.XPStringBuilder strTypeWithArrayBrackets = new com.dalrilia.openfoundation.util.XPStringBuilder(strType);
                            strTypeWithArrayBrackets.Append("[");
                            strTypeWithArrayBrackets.Append(lArrayStructCount);
                            strTypeWithArrayBrackets.Append("]");
                            strmAttributes.Append(ConstructAttribute("SOAP-ENC", "arrayType", "PT-S", strTypeWithArrayBrackets.ToString()));
                        }
                        // The outer array element is in the default name space....the env
                        WriteComplexElementStart(m_strmXML, null, strName, strmAttributes.ToString());
                        m_strmXML.Append("\r\n");

                        if (arrayValues != null) {
                            for (iRowIndex = 0; iRowIndex < lArrayStructCount; iRowIndex++) {
                                Indent(m_strmXML, 8);
                                if (m_bRPCEncoded) {
                                    WriteComplexElementStart(m_strmXML, "PT-S", strType, strStructElementAttributes);
                                }
                                else {
                                    // Without RPC encoding the struct element has no prefix; a
                                    // non-null strNameSpace is declared on it as the default
                                    // namespace, giving a tag like <Order  xmlns="..."> with two
                                    // spaces after the name.
                                    WriteComplexElementStart(m_strmXML, null, strType, strStructElementAttributes, strNameSpace);
                                }
                                m_strmXML.Append("\r\n");
                                for (iColumnIndex = 0; iColumnIndex < lStructColumnCount; iColumnIndex++) {
                                    strColumnName = strColumnNames[iColumnIndex];
                                    strColumnValue = arrayValues[iRowIndex][iColumnIndex];
                                    Indent(m_strmXML, 10);
                                    // Each cell is escaped; a null or empty cell becomes a
                                    // self-closing member element.
                                    strColumnValue = PTXMLEncode(strColumnValue);
                                    WriteSimpleNode(m_strmXML, null, strColumnName, strSchemaElementAttributes, strColumnValue);
                                }

                                Indent(m_strmXML, 8);
                                if (m_bRPCEncoded) {
                                    WriteComplexElementEnd(m_strmXML, "PT-S", strType);
                                }
                                else {
                                    WriteComplexElementEnd(m_strmXML, null, strType);
                                }
                                m_strmXML.Append("\r\n");
                            }
                        }

                        Indent(m_strmXML, 6);
                        // Closes the outer element at indent 6. A null arrayValues also reaches
                        // this point, leaving an array element with no structs.
                        WriteComplexElementEnd(m_strmXML, null, strName);
                        m_strmXML.Append("\r\n");
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.WriteArrayOfStruct", "strName", strName, "strType", strType, "strNameSpace", strNameSpace, "strColumnNames", strColumnNames, "arrayValues", arrayValues });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Stores raw text that StartEnvelope inserts after the method name in its start tag. It is
        /// neither escaped nor checked against m_bReadOnly, and it takes effect only if set before
        /// the first write.
        /// </summary>
        public virtual void SetAttributes(System.String value) {
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        m_Attributes = value;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.SetAttributes", "value", value });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Delegates the lookup to the parser and returns its string unchanged; failures carry the
        /// attribute name.
        /// </summary>
        public virtual System.String ReadAttribute(System.String strName) {
            System.String strValue = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            strValue = m_SOAPParser.GetAttribute(strName);
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for attribute '" + strName + "'", e);
                        }
                        return strValue;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.ReadAttribute", "strName", strName });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Delegates to the parser and returns its string result; the error message names the node.
        /// </summary>
        public virtual System.String SelectNode(System.String strName) {
            System.String strValue = null;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            strValue = m_SOAPParser.SelectNode(strName);
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for node '" + strName + "'", e);
                        }
                        return strValue;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.SelectNode", "strName", strName });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Takes no argument, so the node it moves from is whatever state m_SOAPParser holds; Clear
        /// replaces the parser and with it that state.
        /// </summary>
        public virtual System.String SelectNextSibling() {
            System.String strValue;
            System.String strMethodName = null;
            lock(this){
                {
                    try {
                        try {
                            strValue = m_SOAPParser.SelectNextSibling();
                        }
                        catch (System.Exception e) {
                            throw new OpenSoapException("Error parsing SOAP XML for current node sibling", e);
                        }
                        return strValue;
                    }
                    catch (System.Exception e) {
                        strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.SelectNextSibling" });
                        logger.Warn(e, strMethodName);
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Reports the style with the same ints SetRPCEncoded takes: 0 when RPC encoded, 3
        /// otherwise, so passing the result back keeps the setting. A new instance reports 3.
        /// </summary>
        public virtual int GetRPCEncoded() {
            System.String strMethodName = null;
            try {
                if (m_bRPCEncoded)
                    return 0;
                return 3;
            }
            catch (System.Exception e) {
                strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.GetRPCEncoded" });
                logger.Warn(e, strMethodName);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
            }
        }
        /// <summary>
        /// Only 0 turns RPC encoding on; any other value, such as 1 or 3, turns it off.
        /// </summary>
        public virtual void SetRPCEncoded(int value) {
            System.String strMethodName = null;
            try {
                // Blocked once StartEnvelope has run, because the method element and any
                // parameters already written used the old style; Clear lifts the block.
                if (m_bEnvelopeStarted) {
                    throw new OpenSoapException("You cannot change the encoding style once you have written an attribute");
                }
                m_bRPCEncoded = value == 0;
            }
            catch (System.Exception e) {
                strMethodName = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, new System.Object[] { "SOAPEnvelope.SetRPCEncoded", "value", value });
                logger.Warn(e, strMethodName);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMethodName, e);
            }
        }
        /// <summary>
        /// Opens the envelope once: the XML declaration, SOAP-ENV:Envelope with its soap, xsi and
        /// xsd namespace declarations, SOAP-ENV:Body at indent 2, and the method element at indent
        /// 4. It reads the method name, attributes, namespace and encoding style at this moment,
        /// and only the method name is read again later, for the closing tag.
        /// </summary>
        private void StartEnvelope() {
            if (m_bEnvelopeStarted) {
            }
            else {
                m_bEnvelopeStarted = true;
                m_strmXML = new com.dalrilia.openfoundation.util.XPStringBuilder(1024);
                m_strmXML.Append("<?xml version='1.0' encoding='" + "UTF-8" + "'?>").Append("\r\n");
                WriteComplexElementStart(m_strmXML, "SOAP-ENV", "Envelope", "xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"");
                m_strmXML.Append("\r\n");
                Indent(m_strmXML, 2);
                WriteComplexElementStart(m_strmXML, "SOAP-ENV", "Body", "");
                m_strmXML.Append("\r\n");
                Indent(m_strmXML, 4);
                // In RPC mode the method element uses the PT prefix and binds the namespace to
                // xmlns:PT; otherwise the namespace becomes the default one. With no namespace or
                // attributes set, method "Get" gives <Get  xmlns=""> without RPC encoding.
                if (m_bRPCEncoded) {
                    WriteComplexElementStart(m_strmXML, "PT", m_MethodName, m_Attributes, m_NameSpace);
                }
                else {
                    WriteComplexElementStart(m_strmXML, null, m_MethodName, m_Attributes, m_NameSpace);
                }
                m_strmXML.Append("\r\n");
            }
        }
        /// <summary>
        /// Writes the three closing tags once, in the reverse order of StartEnvelope: the method
        /// element with the same prefix choice, then Body, then Envelope. Setting m_bReadOnly here
        /// makes later Serialize calls return the cached bytes. StartEnvelope must have run first
        /// because m_strmXML is used directly.
        /// </summary>
        private void CompleteEnvelopeBody() {
            if (m_bEnvelopeCompleted) {
            }
            else {
                m_bEnvelopeCompleted = true;
                m_bReadOnly = true;
                Indent(m_strmXML, 4);
                if (m_bRPCEncoded) {
                    WriteComplexElementEnd(m_strmXML, "PT", m_MethodName);
                }
                else {
                    WriteComplexElementEnd(m_strmXML, null, m_MethodName);
                }
                m_strmXML.Append("\r\n");
                Indent(m_strmXML, 2);
                WriteComplexElementEnd(m_strmXML, "SOAP-ENV", "Body");
                m_strmXML.Append("\r\n");
                WriteComplexElementEnd(m_strmXML, "SOAP-ENV", "Envelope");
                m_strmXML.Append("\r\n");
                m_bEnvelopeCompleted = true;
            }
        }
        /// <summary>
        /// Checks three things: the name is non-empty, it has no space character, and its first
        /// character is an ASCII letter or underscore. For example, "_id" and "id2" pass, while
        /// "2id" and "my id" fail.
        /// </summary>
        private void ValidateElementName(System.String name) {
            if (null == ((System.Object)name) || 0 == name.Length) {
                throw new OpenSoapException("Error in CEnvelope::ValidateElementName: length is zero.");
            }
            // Only the space character is tested; characters after the first are otherwise
            // unrestricted here.
            if (!(- 1 == com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(name, " "))) {
                throw new OpenSoapException("Error in Envelope.ValidateElementName: name " + name + "cannot contain spaces.");
            }
            char c = com.dalrilia.openfoundation.util.XPStringUtility.CharAt(name, 0);
            if ((c < 'a' || c > 'z') && (c < 'A' || c > 'Z') && c != '_') {
                throw new OpenSoapException("Error in CEnvelope::ValidateElementName: name " + name + " must begin with: [a-z]|[A-z]|_");
            }
        }
        /// <summary>
        /// String arrays pass straight through with type code 1 + 8, which Write1DArray turns into
        /// xsd:string.
        /// </summary>
        private void Handle1DArray(System.String strName, System.String[] values) {
            Write1DArray(1 + 8, strName, values);
        }
        /// <summary>
        /// Ints are converted to text first so one writer serves both element types; code 2 + 8
        /// selects xsd:int in Write1DArray.
        /// </summary>
        private void Handle1DArray(System.String strName, int[] values) {
            System.String[] strValues = new System.String[values.Length];
            for (int i = 0; i < values.Length; i++) {
                strValues[i] = com.dalrilia.openfoundation.util.XPConvert.ToString((int)values[i]);
            }
            Write1DArray(2 + 8, strName, strValues);
        }
        /// <summary>
        /// Writes the array element at indent 6 and one child per value at indent 8. Each child is
        /// named after the unescaped varName plus "Value" and gets the PT prefix in RPC mode. For
        /// "ids" holding 4 and 7 in RPC mode, the children are &lt;PT:idsValue
        /// &gt;4&lt;/PT:idsValue&gt; and &lt;PT:idsValue &gt;7&lt;/PT:idsValue&gt;, with arrayType
        /// xsd:int[2].
        /// </summary>
        internal virtual void Write1DArray(long lType, System.String varName, System.String[] vValues) {
            int arraySize = vValues.Length;
            System.String strName = PTXMLEncode(varName);
            Indent(m_strmXML, 6);
            m_strmXML.Append("<").Append(strName);
            if (m_bRPCEncoded) {
                m_strmXML.Append(" ").Append("xmlns").Append(":").Append("SOAP-ENC").Append("=");
                m_strmXML.Append("\"").Append(SOAPConst.EncodingURI).Append("\"");
                m_strmXML.Append(" ").Append("xsi").Append(":").Append("type").Append("=");
                m_strmXML.Append("\"").Append("SOAP-ENC").Append(":").Append("Array").Append("\"");
                m_strmXML.Append(" ").Append("SOAP-ENC").Append(":").Append("arrayType").Append("=").Append("\"").Append("xsd").Append(":");
                if (1 + 8 == lType) {
                    m_strmXML.Append("string");
                }
                if (2 + 8 == lType) {
                    m_strmXML.Append("int");
                }
                // The bracketed size is the item count, equal to the number of child elements
                // written below.
                m_strmXML.Append("[").Append(arraySize);
                m_strmXML.Append("]").Append("\"");
            }
            m_strmXML.Append(">").Append("\r\n");

            System.String strValueName = varName + "Value";
            for (int i = 0; i < arraySize; i++) {
                Indent(m_strmXML, 8);
                System.String strValue = PTXMLEncode(vValues[i]);
                // Passing an empty attribute string gives a full start and end pair for non-empty
                // values and a self-closing tag such as <PT:idsValue/> for empty ones.
                WriteSimpleNode(m_strmXML, m_bRPCEncoded ? "PT" : null, strValueName, "", strValue);
            }
            Indent(m_strmXML, 6);
            // The closing tag has no prefix, matching the start tag written above.
            WriteComplexElementEnd(m_strmXML, null, strName);
            m_strmXML.Append("\r\n");
        }
        /// <summary>
        /// Builds one attribute with a space on each side, so the results can be concatenated
        /// directly. A null or empty pXSD drops the value prefix. ("xsi", "type", "xsd", "int")
        /// gives xsi:type="xsd:int" with a space before and after.
        /// </summary>
        private System.String ConstructAttribute(System.String pXSI, System.String pType, System.String pXSD, System.String pValue) {
            com.dalrilia.openfoundation.util.XPStringBuilder strmAttribute = new com.dalrilia.openfoundation.util.XPStringBuilder(" ");
            strmAttribute.Append(pXSI);
            strmAttribute.Append(":");
            strmAttribute.Append(pType);
            strmAttribute.Append("=");
            strmAttribute.Append("\"");
            if (null != ((System.Object)pXSD) && pXSD.Length != 0) {
                strmAttribute.Append(pXSD);
                strmAttribute.Append(":");
            }
            strmAttribute.Append(pValue);
            strmAttribute.Append("\"");
            strmAttribute.Append(" ");

            return ((System.String)strmAttribute.ToString());
        }
        /// <summary>
        /// Appends n spaces; the loop runs from 1 to n inclusive, so 6 gives six spaces and 0 or
        /// less gives none.
        /// </summary>
        private static void Indent(com.dalrilia.openfoundation.util.XPStringBuilder OutStream, int n) {
            for (int i = 1; !(i > n); i++) {
                OutStream.Append(" ");
            }
        }
        /// <summary>
        /// Passes a null namespace, so no xmlns attribute is added.
        /// </summary>
        private static void WriteComplexElementStart(com.dalrilia.openfoundation.util.XPStringBuilder OutStream, System.String Prefix, System.String Name, System.String Attributes) {
            WriteComplexElementStart(OutStream, Prefix, Name, Attributes, null);
        }
        /// <summary>
        /// Always appends a space after the name, so a tag with no attributes looks like
        /// &lt;SOAP-ENV:Body &gt;. Attributes are appended raw. A non-null Namespace, even an empty
        /// one, adds xmlns or xmlns:Prefix with that value; a null one adds nothing.
        /// </summary>
        private static void WriteComplexElementStart(com.dalrilia.openfoundation.util.XPStringBuilder OutStream, System.String Prefix, System.String Name, System.String Attributes, System.String Namespace) {
            OutStream.Append("<");
            if (!(null == ((System.Object)Prefix))) {
                OutStream.Append(Prefix).Append(":");
            }
            OutStream.Append(Name).Append(" ");
            if (null != ((System.Object)Attributes)) {
                OutStream.Append(Attributes);
            }
            if (!(null == ((System.Object)Namespace))) {
                OutStream.Append(" ").Append("xmlns");
                if (!(null == ((System.Object)Prefix))) {
                    OutStream.Append(":").Append(Prefix);
                }
                OutStream.Append("=").Append("\"").Append(Namespace).Append("\"");
            }
            OutStream.Append(">");
        }
        /// <summary>
        /// Uses the same prefix handling as the start tag; callers pass the same prefix and name to
        /// keep the tags paired.
        /// </summary>
        private static void WriteComplexElementEnd(com.dalrilia.openfoundation.util.XPStringBuilder OutStream, System.String Prefix, System.String Name) {
            OutStream.Append("</");
            if (!(null == ((System.Object)Prefix))) {
                OutStream.Append(Prefix).Append(":");
            }
            OutStream.Append(Name).Append(">");
        }
        /// <summary>
        /// Converts the int with XPConvert.ToString and then takes the string path below.
        /// </summary>
        private static void WriteSimpleNode(com.dalrilia.openfoundation.util.XPStringBuilder OutStream, System.String Prefix, System.String Tag, System.String Attributes, int value) {
            WriteSimpleNode(OutStream, Prefix, Tag, Attributes, com.dalrilia.openfoundation.util.XPConvert.ToString(value));
        }
        /// <summary>
        /// Writes one line, either a self-closing tag or a start tag, the value and an end tag, and
        /// then a line break. The value is appended as given, so callers escape text before passing
        /// it in.
        /// </summary>
        private static void WriteSimpleNode(com.dalrilia.openfoundation.util.XPStringBuilder OutStream, System.String Prefix, System.String Tag, System.String Attributes, System.String Value) {
            //If the value of an xml node is an empty string we should create an empty node.  Otherwise we create an
            //element that wraps the empty string.
            if (null == ((System.Object)Value) || (0 == Value.Length)) {
                OutStream.Append("<");
                if (!(null == ((System.Object)Prefix))) {
                    OutStream.Append(Prefix).Append(":");
                }
                OutStream.Append(Tag);
                if (null != ((System.Object)Attributes)) {
                    OutStream.Append(Attributes);
                }
                // The self-closing form has no space before the slash when Attributes is null or
                // empty, as in <note/>.
                OutStream.Append("/").Append(">");
            }
            else {
                WriteComplexElementStart(OutStream, Prefix, Tag, Attributes);
                OutStream.Append(Value);
                WriteComplexElementEnd(OutStream, Prefix, Tag);
            }
            OutStream.Append("\r\n");
        }
        private static System.String PTXMLEncode(System.String strArg) {
            if (null == ((System.Object)strArg) || 0 == strArg.Length) {
                return strArg;
            }
            int lSize = strArg.Length;
            // The buffer is sized for the worst case of every character growing to six, the length
            // of "&quot;". For example, a 10-character input reserves 60 characters.
            int lEstimatedStrLength = "&quot;".Length;
            com.dalrilia.openfoundation.util.XPStringBuilder strmRetVal = new com.dalrilia.openfoundation.util.XPStringBuilder(lSize * lEstimatedStrLength);
            for (int i = 0; i < lSize; i++) {
                char ch = com.dalrilia.openfoundation.util.XPStringUtility.CharAt(strArg, i);
                // Keeps tab, LF, CR, U+0020 to U+D7FF and U+E000 to U+FFFD; surrogate halves fall
                // outside these ranges, so characters above U+FFFF are dropped along with the
                // control characters.
                if (ch == '\t' || ch == '\n' || ch == '\r' || (ch >= ' ' && ch <= '\ud7ff') || (ch >= '\ue000' && ch <= '\ufffd')) {
                    System.String strSubst = null;
                    switch (ch) {
                        case '&':
                            strSubst = "&amp;";
                            break;
                        case '<':
                            strSubst = "&lt;";
                            break;
                        case '>':
                            strSubst = "&gt;";
                            break;
                        // This case leaves strSubst null, so '=' is copied unchanged like any
                        // character without a case.
                        case '=':
                            break;
                    }
                    if (null == ((System.Object)strSubst)) {
                        strmRetVal.Append(ch);
                    }
                    else {
                        strmRetVal.Append(strSubst);
                    }
                }
            }
            return ((System.String)strmRetVal.ToString());
        }
        /// <summary>
        /// A single logger shared by every instance, filed under the WebService log component; each
        /// public method's catch block writes a warning to it before rethrowing.
        /// </summary>
        private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.WebService, typeof(SOAPEnvelope));
    }
}
