/*
 * Batches cards for storage through the IPTCrawlUtils passed to the constructor. Submit queues
 * each locked or newly created card and returns true once the batch reaches its byte or card
 * limit. Commit drains the queue and stores the whole batch, and on an empty queue it only logs a
 * message. The queue, its running byte total and the count of object IDs needed change only under
 * the GetSynchronizeLock lock, while Commit's storage work runs outside the lock on a snapshot.
 */
using System;
using com.dalrilia.openfoundation.util;
using PTException = com.dalrilia.server.marshalers.PTException;
using PTBase = com.dalrilia.server.impl.core.PTBase;
using InternalSession = com.dalrilia.server.impl.core.InternalSession;
namespace com.dalrilia.server.impl.directory.utils
{
	public class PTCardBulkSubmit : PTBase , IPTCardBulkSubmit
	{

	        // limits

	    public const int DEFAULT_BULK_IMPORT_BYTE_LIMIT = 1000000;
	    public const int DEFAULT_BULK_IMPORT_CARD_LIMIT = 100;

	    private const int CFG_PARAM_DS_MAX_DOC_SIZE = 36;
	    private const int CFG_PARAM_MIRROR_CARDS = 32;

	        // members

	    protected IPTCrawlUtils m_utils;
        protected IPTSession m_session;
	    protected InternalSession m_internalSession;
	    protected int m_totalBytes = 0;
	    /// <summary>
	    /// Byte total at which Submit asks for a commit, fixed at construction from the requested
	    /// value or from configuration.
	    /// </summary>
	    protected int m_totalBytesLimit = 0;
	    protected int m_totalCardsLimit = 0;
	    /// <summary>
	    /// Number of newly created cards in the queue; Commit passes it to AssignObjectIDs and
	    /// resets it to zero.
	    /// </summary>
	    protected int m_objectIDsNeeded = 0;
	    protected XPArrayList m_listOfCards = new XPArrayList();
	    /// <summary>
	    /// Configured byte limit, shared by all instances; once set it is positive, so the
	    /// parameter is read at most once.
	    /// </summary>
	    protected static int s_totalBytesLimitFromConfig = 0;
	        //
	        // Public methods
	        //
	    public PTCardBulkSubmit(IPTCrawlUtils utils, int bytesLimit)
	    {
	        m_utils = utils;
	        m_internalSession = m_utils.GetInternalSession();
	        m_session = m_internalSession.GetSession();
	        m_totalBytesLimit = ValidatedBytesLimit(bytesLimit);
	        // Passing 0 makes the card limit come from configuration, or 100 if that is not
	        // positive, on every construction.
	        m_totalCardsLimit = ValidatedCardsLimit( 0 );
	    }



	    public virtual bool Submit(IPTCard card)
	    {
	        bool commitRequired = false;
	        // Unlocked cards are refused through ThrowException. Newly created cards get the
	        // current user as owner and the created property set, and count one object ID for
	        // Commit.
	        switch (((IPTServerContext)card).GetLockState())
	        {
	            case PT_LOCKSTATES.PT_UNLOCKED:
	                ThrowException("Storing a Card is allowed only after locking it", unchecked((int) 0x80044008));
	                break;

	            case PT_LOCKSTATES.PT_LOCKED:
	                break;

	            case PT_LOCKSTATES.PT_NEWLYCREATED:
	                m_objectIDsNeeded++;
	                ((IPTServerContext)card).SetOwnerID(m_session.GetSessionInfo().GetCurrentUserID());
	                m_utils.SetCreatedProperty(card);
	                break;
	        }

	        lock (this.GetSynchronizeLock())
	        {
	            m_listOfCards.Add(card);
	            // Example: with a 1,000,000-byte limit and index files of 400,000 bytes, the third
	            // Submit brings the total to 1,200,000 and returns true; the card limit is checked
	            // the same way against the queue size.
	            m_totalBytes += card.GetIndexFile().GetFileSize();
	            commitRequired = (m_totalBytes >= m_totalBytesLimit) || (m_listOfCards.GetSize() >= m_totalCardsLimit);
	        }   // end lock

	        return commitRequired;
	    }

	    public virtual PTCardBulkSubmitResult Commit()
	    {
	        PTCardBulkSubmitResult commitResult = new PTCardBulkSubmitResult();

	        // unload the list and allocate object IDs outside 
	        // of lock, since this involves get/set from the database.

	        IPTCard[] cardsToCommit = null;
	        int objectIDsToAllocate = 0;

	        lock (this.GetSynchronizeLock())
	        {
	            int batchSize = m_listOfCards.GetSize();
	            if (0 == batchSize)
	            {
	                if (null != m_internalSession)
	                {
	                    m_internalSession.JobLogMsg(PT_MSGTYPES.PT_MEDIUM_PRIORITY_MSG, "No cards in this batch were available for storage.");
	                }

	                return commitResult;
	            }

	            cardsToCommit = new IPTCard[batchSize];
	            // The snapshot is taken and the queue cleared in one locked step, so cards
	            // submitted during the storage work below go to the next batch.
	            objectIDsToAllocate = UnloadAndClearList(batchSize, cardsToCommit);
	        }   // end lock
	        
	        try
	        {
	            // A failure here returns UNSPECIFIED_ERROR; the batch has already left the queue,
	            // so a later Commit does not see these cards.
	            m_utils.AssignObjectIDs(cardsToCommit, objectIDsToAllocate);
	            m_utils.CompleteDocURLs(cardsToCommit);
	        }
	        catch( Exception e)
	        {
	            m_utils.LogHiErr("Exception caught in PTCardBulkSubmit.Commit" + e);
	            commitResult.SetError(PTCardBulkSubmitResult.UNSPECIFIED_ERROR, "error committing cards", e);
	            return commitResult;
	        }

	        // Serializing, acting on rejected cards and updating indexing status run in that order
	        // on the same snapshot; a failure in any of them gives FATAL_SEARCH_ENGINE_ERROR,
	        // keeping whatever counts were already set.
	        try
	        {
	            // serialize all cards after unloading the list in member variable.

	            commitResult.numCardsWithFullTextIndexingFailure = m_utils.FullySerializeCards(cardsToCommit);

	            // indexing calls for retracting of rejected cards

	            m_utils.ActOnRejectedCards(cardsToCommit);

	            // indexing status property is set so serialization also called. 

	            commitResult.numCardsSuccessfullyStored = m_utils.UpdateIndexingStatus(cardsToCommit);

	            // release the cards.

	            for (int i = 0; i < cardsToCommit.Length; i++)
	            {
	                if (null != cardsToCommit[i])
	                {
	                    IPTServerContext serverContext = ( IPTServerContext )cardsToCommit[i];
	                    // Only cards still in the PT_LOCKED state are unlocked, and only after
	                    // their indexing status has been written.
	                    if (serverContext.GetLockState() == PT_LOCKSTATES.PT_LOCKED)
	                        serverContext.UnlockObject();

	                    // (don't need to explicitly release new objects that aren't locked)
	                }
	            }
	            m_utils.FillSuccessfulResults(cardsToCommit, commitResult);
	        }
	        catch (Exception e)
	        {
	            m_utils.LogHiErr("Exception caught in PTCardBulkSubmit.Commit" + e);
	            commitResult.SetError(PTCardBulkSubmitResult.FATAL_SEARCH_ENGINE_ERROR, "error indexing cards in the search index", e);
	        }

	        return commitResult;
	    }

	    public virtual int BytesLimit()
	    {
	        return m_totalBytesLimit;
	    }

	        // Private/protected methods

	    private int UnloadAndClearList(int size, IPTCard[] cardsToCommit)
	    {
	        // Copies the queue in order, then resets the byte total and ID count with it; it must
	        // run under the lock, as Commit does.
	        for (int i = 0; i < size; i++)
	        {
	            cardsToCommit[i] = (IPTCard)m_listOfCards.GetElement(i);
	        }
	        m_listOfCards.Clear();
	        m_totalBytes = 0;
	        int allocateCount = m_objectIDsNeeded;
	        m_objectIDsNeeded = 0;
	        return allocateCount;
	    }

	    private int ValidatedBytesLimit(int requested)
	    {
	        // A non-positive request falls back to the cached configured limit. Example: a
	        // configuration value that converts to 0 gives 1,000,000, which is cached so the
	        // parameter is not read again.
	        if (requested <= 0)
	        {
	            if (s_totalBytesLimitFromConfig <= 0)
	            {
	                s_totalBytesLimitFromConfig = XPConvert.ToInteger(m_internalSession.GetServerConfigParameter(CFG_PARAM_DS_MAX_DOC_SIZE));
	                if (s_totalBytesLimitFromConfig <= 0)
	                {
	                    s_totalBytesLimitFromConfig = DEFAULT_BULK_IMPORT_BYTE_LIMIT;
	                }
	            }
	            requested = s_totalBytesLimitFromConfig;
	        }
	        return requested;
	    }

	    private int ValidatedCardsLimit(int requested)
	    {
	        int result = requested;
	        // Unlike the byte limit, the configured card limit is not cached and is read on each
	        // call.
	        if (result <= 0)
	        {
	            result = XPConvert.ToInteger(m_internalSession.GetServerConfigParameter(CFG_PARAM_MIRROR_CARDS));
	            if (result <= 0)
	            {
	                result = DEFAULT_BULK_IMPORT_CARD_LIMIT;
	            }
	        }
	        return result;
	    }

	}
}
