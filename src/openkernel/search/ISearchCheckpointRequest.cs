namespace com.dalrilia.openkernel.search
{

/** 
 * ISearchCheckpointRequest is an interface to the kernel-shortcut, allowing access to
 * the Create, Restore, and Commit functions that are supported in the OpenSearch server.
 */
public interface ISearchCheckpointRequest
{
   /// <summary>
   /// Free ends the use of this object; do not use it again afterwards.
   /// </summary>
   void Free();


   /**
    * Returns a CheckpointResponse in which all members are set to false/0/null, 
    * since no actions are being taken.
    */
   ISearchCheckpointResponse Create();

   /**
    * Default value of readOnly is false
    */
   ISearchCheckpointResponse Create(bool readOnly);

   /**
    * The Restore() function will use the path on the server that was previously 
    * used to Create() a store.  The client does not know the context of the call,
    * so it is the client's responsibility to make sure that the constructed
    * SearchCheckpointRequest object has the same properties as the object that
    * made the Create() request.
    */
   ISearchCheckpointResponse Restore();

   /**
    * The Restore() function will use the provided path to restore from, wherever
    * it may be, whether or not it was created using Create() or not.
    */
   ISearchCheckpointResponse Restore(string path);

   /**
    * Commit() will commit the changes to the server since the constructor of the 
    * class was called.  This ensures that no two objects of this class
    * can be committed at a single time.
    */
   ISearchCheckpointResponse Commit();

   /**
    * This is an experimental function, and may not be available in future
    * versions of the OpenSearch Kernel Tools.
    */
   ISearchCheckpointResponse Abort();

  /**
   * Find out the status of a OpenSearch cluster's checkpoint operation. This 
   * includes the status of Create and Restore operations. If a create operation
   * is in progress, it is not possible to do a restore operation, and vice versa.
   * An abort operation will cause create/restore in progress flags to be cleared.
   * If another surrogate node started a restore operation, then the AllRestoreStatus
   * can be retrieved.
   */
  ISearchCheckpointResponse Status();
}
}
