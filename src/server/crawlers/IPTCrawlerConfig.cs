/*
 * Supplies crawler tuning values: minimum, maximum and default thread counts for processing and
 * pulling, maximum batch size, empty-batch timeout, process queue capacity, fetch and process pool
 * sizes, queued-task limits, keep-alive times, and whether temp files are deleted.
 */
namespace com.dalrilia.server.crawlers
{
    public interface IPTCrawlerConfig
    {
        int getMaxProcessingThreads();
        int getMaxPullingThreads();
        int getMinProcessingThreads();
        int getMinPullingThreads();
        int getDefaultProcessingThreads();
        int getDefaultPullingThreads();
        int getMaxBatchSize();
        long getMaxEmptyBatchTimeout();
        int getProcessQueueCapacity();
        long getKeepAliveTimeFetch();
        long getKeepAliveTimeProcess();
        int getMaxFetchPoolSize();
        int getMaxFetchQueuedTasks();
        int getMaxProcessPoolSize();
        int getMaxProcessQueuedTasks();
        int getMinFetchPoolSize();
        int getMinProcessPoolSize();
        bool shouldDeleteTempFiles();
    }
}
