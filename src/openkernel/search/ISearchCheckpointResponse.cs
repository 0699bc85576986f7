namespace com.dalrilia.openkernel.search
{

/** 
 * CheckpointResponse contains the described data members and their associated
 * getters.  To save memory, only one CheckpointResponse object will be provided
 * by the shortcut for each CheckpointRequest object that is constructed.
 */
public interface ISearchCheckpointResponse
{
   /// <summary>
   /// One response object is kept for each request, so a later call can reuse it and change the
   /// values an earlier caller holds.
   /// </summary>
   void Free();

   /**
    * Retrieve whether or not a create process is in progress.
    */
   bool CreateInProgress();

   /**
    * Retrieve whether or not a restore process is in progress.
    */
   bool RestoreInProgress();
   
   /**
    * Retrieve whether or not an abort process is in progress.
    */
   bool AbortInProgress();

   /**
    * Retrieve whether or not a coordinated create process is in progress.
    */
   bool CoordinateCreateInProgress();

   /**
    * Retrieve whether or not a coordinated restore process is in progress.
    */
   bool CoordinateRestoreInProgress();
   
   /**
    * Retrieve whether or not the last request was performed successfully.
    */
   bool LastRequestSuccess();

   /**
    * Retrieve how many successful Creates have been performed since the
    * surrogate node started.
    */
   long GetNumSuccessfulCreates();
   
   /**
    * Retrieve how many unsuccessful Creates have been performed since the
    * surrogate node started.
    */   
   long GetNumUnsuccessfulCreates();  

   /**
    * Retrieve how many successful Restores have been performed since the
    * surrogate node started.
    */   
   long GetNumSuccessfulRestores();  

   /**
    * Retrieve how many unsuccessful Restores have been performed since the
    * surrogate node started.
    */   
   long GetNumUnsuccessfulRestores();  

   /**
    * Retrieve how many successful coordinated Creates have been performed since the
    * surrogate node started.
    */
   long GetNumSuccessfulCoordinateCreates();

   /**
    * Retrieve how many unsuccessful coordinated Creates have been performed since the
    * surrogate node started.
    */   
   long GetNumUnsuccessfulCoordinateCreates();  

   /**
    * Retrieve how many successful coordinated Restores have been performed since the
    * surrogate node started.
    */   
   long GetNumSuccessfulCoordinateRestores();  

   /**
    * Retrieve how many unsuccessful coordinated Restores have been performed since the
    * surrogate node started.
    */   
   long GetNumUnsuccessfulCoordinateRestores();  

   /**
    * Retrieve the coordinator for the cluster that we are talking to.
    */
   string GetCoordinator();

   /**
    * Retrieve the list of nodes in this cluster that are currently performing
    * a checkpoint operation.
    */
   string[] GetNodesInProcess();

   /**
    * Retrieve the number of bytes copied so far during checkpoint process
    * for a particular OpenSearch node. Bytes copied/ bytes total is a good
    * estimate of how far a process has completed. However it is not a linear
    * tranform.  The first bytecopied, bytestotal tuple will be ready within 
    * 30 seconds. A total of '1' is returned if a particular node is not in 
    * restore or create process.
    */
   long GetNumBytesCopiedForNode(string nodeName);

   /**
    * Retrieve the number of total bytes copied so far during checkpoint process 
    * for a particular OpenSearch node. If
    * an error occurs, then the value returned will be -1.
   */
   long GetNumBytesTotalForNode(string nodeName);  
}             
}
