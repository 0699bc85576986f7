namespace com.dalrilia.openkernel.search
{

/** Document Search Object
 * 
 * This class models the properties of a single index document.  It defines
 * the content that will be made searchable, and the method by which an 
 * analyzer should try to parse this object into searchable tokens.  
 * Documents will also have several descriptive attributes they may contain, 
 * although some attributes are required for all documents.  
 * 
 */
public interface ISearchDoc
{
  /// <summary>
  /// Ids and types together identify a document; two documents with the same pair count as equal.
  /// </summary>
  void Free();
  /** Compare the id and type of this object to the id and type of 
   * another Document. Used when we add objects to a Doc Set, to see
   * if we need to replace the old object that already exists in the Doc Set.
   * Although we don't enforce it, Assertion: true == DocEquals(A,B) iff 
   * A.getId().equals(B.getId()) && A.getType().equals(B.getType()) 
   */
   bool Equals(object obj);

   /**
    * @return The unique id for this search document.
    */
   string GetId();

   /** @return The type of this search document.
   */
   string GetType();
   
  /** Query the server for the id of the partition holding this document.
   * This method may go back to the server to make the query, so it may
   * throw an exception.
   * @return The index of the partition that holds this document.
   */
   int GetPartitionID();

   /** Query the server for the node responsible for this document.
    * This method may go back to the server to make the query, so it may
    * throw an exception.
    * @return The name of the node holding this document.
    */
   string GetNodeName();
    
  /**
   * Removes a field from the Document.
  */
   void RemoveField(string fieldName);
   /// <summary>
   /// The numeric checks tell which typed setter and getter apply to a field.
   /// </summary>
   bool FieldExists(string fieldName);
   bool FieldIsNumeric(string fieldName);
   bool FieldIsInt32Numeric(string fieldName);
   bool FieldIsFloatNumeric(string fieldName);
   bool FieldIsInt32MMapNumeric(string fieldName);
   bool FieldIsFloatMMapNumeric(string fieldName);

   /* Retrieve the value of the metadata field from the provided document.
    * The format of the field is of the type "KeyField=FieldData=100;" for
    * the metadata sent to the search server.
    * This method will return FieldData, which is an XML String representation
    * of the data being sent.  To retrieve an attribute, this string must
    * be parsed as XML.
    * @param fieldName The string representation of the field.
    */
   string GetField(string fieldName);

   // Value = OR
   void AddTokens(string fieldName, string rawTokenString);

   // Value = OR
   void AddTokens(string fieldName, string rawTokenString, string language);

   // Value = AND
   void AppendTokens(string fieldName, string rawTokenString);

   /// <summary>
   /// The language decides how the tokens in the field are analysed.
   /// </summary>
   void SetLanguage(string fieldName, string language);

   // Value = AND
   void AddPhrase(string fieldName, string rawTokenString, string language);

   // Value = Phrase treated as one token
   void AppendPhrase(string fieldName, string rawTokenString);

   /// <summary>
   /// Takes the tokens from a file, not from a string; the service's GetMaxExternalFieldBytes sets
   /// a size limit.
   /// </summary>
   void AddExternalTokens(string fieldName, string fileName);

   void AddExternalTokens(string fieldName, string fileName, string language);

  /** Truncate a given field's tokens to the specified number of tokens.
   * Note that this method creates a client-side document summary.  Unless
   * the document object is constructed after this call, you will not get
   * an updated view of this document after updating the index.
   */
   void Summarize(string destFieldName, string sourceFieldName, int maxLen);

  /** Get document summary. 
  */
   string GetSummary(string fieldName);

  /** Get the path of a field from the server (esp. used for external tokens)
   */
   string GetExternalFilePath(string fieldName);

   /// <summary>
   /// Numeric values are only readable from the server through the matching typed getter.
   /// </summary>
   void SetNumericField(string fieldName, float value);

   void SetFloatNumericField(string fieldName, float value);

   void SetInt32NumericField(string fieldName, int value);

   void SetFloatMMapNumericField(string fieldName, float value);

   void SetInt32MMapNumericField(string fieldName, int value);

  /** Removes a numeric field from the server.
    * This takes a field name, which is a valid numeric (or int32) field.
  */
   void RemoveFieldFromServer(string fieldName);

  /**
   * Retrieves a valid numeric field from the server.
   */  
   float GetNumericField(string fieldName);

  /**
   * Retrieves a valid numeric field from the server.
   */  
   float GetFloatNumericField(string fieldName);

  /**
   * Retrieves a valid Int32 field from the server.
   */  
   int GetInt32NumericField(string fieldName);

   /** Get all field names in this ISearchDoc object.
    */
    string[] GetFieldNames();

  /** Get all tags in this ISearchDoc object.
   */  
    string[] GetTags();
}             
}
