/*
 * A cluster-wide status snapshot from a cluster status request: nodes, partitions, per-partition
 * state arrays, transaction IDs, disk use and restore progress. The cluster state ints line up
 * with the CLUSTER_ constants in OpenSearchConstants.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchClusterStatusResponse
{
  void Free();

  int GetNumNodes();

  int GetNumPartitions();

  ISearchNode[] GetNodeInfo();

  int GetClusterQueryState();

  int GetClusterIndexState();

  int[] GetPartitionQueryStates();

  int[] GetPartitionIndexStates();

  /// <summary>
  /// Takes a transaction ID, such as the one from ISearchIndexResponse.GetTransactionID.
  /// </summary>
  bool IsSearchable(ISearchTransactionID testTID);

  ISearchTransactionID GetClusterLexiconTID();

  ISearchTransactionID GetClusterDocsetTID();

  ISearchTransactionID GetLatestCheckpointTID();

  long GetKbytesUsed();

  long GetKbytesFree();

  string GetClusterHome();

  string GetNamedRestoreToPath();

  string GetNamedRestoreProgress();
}             
}
