/*
 * Drives replication in a loop: take a batch of keys, broadcast it if it is non-empty, sleep for
 * m_sleepDelayMS, and after a non-empty batch ask for a version cleanup. With a limit of 10 keys
 * and a 500 ms delay, at most 10 keys go out per cycle, about 20 per second at most, and any
 * further keys wait in the queue.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.sharedcache.replication;

namespace com.dalrilia.openkernel.impl.sharedcache.replication
{
    /// <summary>
    /// Responsible for sending all the reviceived messages after a sleep delay period.
    /// </summary>
    public class ReplicationManagerRunnable : IXPRunnable
    {
        ReplicationManager m_replicationManager;
        private int m_sleepDelayMS;
        private bool m_run = true;

        public ReplicationManagerRunnable(ReplicationManager replicationManager, int sleepDelayMS)
        {
            this.m_replicationManager = replicationManager;
            this.m_sleepDelayMS = sleepDelayMS;
        }

        public virtual void run()
        {
            while (m_run)
            {
                XPHashtable messageKeys = m_replicationManager.GetMessageKeysForSend();
                if (0 < messageKeys.GetSize())
                {
                    m_replicationManager.SendAllMessages(messageKeys);
                }
                XPThread.Sleep(this.m_sleepDelayMS);
                if (0 < messageKeys.GetSize())
                {
                    m_replicationManager.CleanupDeletedVersionInfo();
                }
            }
        }
    }
}
