/*
 * Performs one data transfer to a confirmed requester on its own thread: it raises the manager's
 * sending flag, sends every cache entry, sends the completion status and then lowers the flag.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.sharedcache.load;
using com.dalrilia.openkernel.impl.sharedcache.messages;

namespace com.dalrilia.openkernel.impl.sharedcache.load
{
    /// <summary>
    /// Sends all the useful data after the load manager identifies server candidate.
    /// </summary>
    public class LoadManagerRunnable : IXPRunnable
    {
        LoadManager m_loadManager;
        String m_receiverNode;
        String m_receiverName;

        public LoadManagerRunnable(LoadManager loadManager, String receiverNode, String receiverName)
        {
            this.m_loadManager = loadManager;
            this.m_receiverNode = receiverNode;
            this.m_receiverName = receiverName;
        }

        public virtual void run()
        {
            m_loadManager.SetSendingData(true);

            m_loadManager.SendAllMessages(m_receiverNode, m_receiverName);

            // Completion goes out only after all entries, and its arrival is what clears the
            // requester's receiving flag.
            m_loadManager.SentMessageToMember(m_receiverNode, m_receiverName, LoadDataMessage.STATUS_SERVER_TRANSFER_COMPLETE);

            m_loadManager.SetSendingData(false);
        }
    }
}
