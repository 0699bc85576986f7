/*
 * A status snapshot of a single node, returned by a status request. It covers directories, process
 * ID, total, live and dead document counts, archive and merge counters, size, hit and miss counts
 * for the token, index and docset caches, memory, version, connections, uptime, recent errors, and
 * the node's name, partition and state.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchStatusResponse
{
   void Free();

   string GetInstallDirectory();

   string GetCurrentDirectory();

   string GetIndexDirectory();

   string GetProcessID();

   long GetNumTotalDocuments();

   long GetNumLiveDocuments();

   long GetNumDeadDocuments();

   bool GetReadOnlyFlag();

   long GetNumStaticArchives();

   long GetNumDynamicArchives();

   long GetNumStaticDynamicMerges();

   long GetNumStagingStaticMerges();

   long GetNumStaticStaticMerges();

   long GetNumStaticCleanMerges();

   long GetTokenCacheSize();

   long GetTokenCacheHits();

   long GetTokenCacheMisses();

   long GetIndexCacheSize();

   long GetIndexCacheHits();

   long GetIndexCacheMisses();

   long GetDocsetCacheSize();

   long GetDocsetCacheHits();

   long GetDocsetCacheMisses();

   long GetDocsetSize();

   long GetTotalPhysicalMem();

   long GetAvailablePhysicalMem();

   string GetVersion();

   long GetConnections();

   string GetUptime();

   int GetTotalErrors();

   /// <summary>
   /// Messages and timestamps come back as two separate arrays, while GetTotalErrors reports its
   /// own int count.
   /// </summary>
   string[] GetErrorMessages();

   string[] GetErrorTimestamps();

   string GetNodeName();

   int GetPartitionID();

   string GetNodeState();
}             
}
