using System;

namespace com.dalrilia.server.impl.search.spi
{
    /// <summary>
    /// Interface for the PTS event adapter SPI
    /// </summary>
    public interface IPTSEventAdapter
    {
        #region Interface members
        #region IPTSEventAdapter.onBeforeCreate
        /// <summary>
        /// notification of the before create operation.
        /// </summary>
        /// <param name="beforeCreateEvent">the event</param>
        void onBeforeCreate(PTSIndexEvent beforeCreateEvent);
        #endregion
        #region IPTSEventAdapter.onAfterCreate
        /// <summary>
        /// notification of the after create operation.
        /// </summary>
        /// <param name="afterCreateEvent">the event.</param>
        void onAfterCreate(PTSIndexEvent afterCreateEvent);
        #endregion
        #region IPTSEventAdapter.onBeforeUpdate
        /// <summary>
        /// notification of the before update operation.
        /// </summary>
        /// <param name="beforeUpdateEvent">the event</param>
        void onBeforeUpdate(PTSIndexEvent beforeUpdateEvent);
        #endregion
        #region IPTSEventAdapter.onAfterUpdate
        /// <summary>
        /// notification of the after update operation.
        /// </summary>
        /// <param name="afterUpdateEvent">the event</param>
        void onAfterUpdate(PTSIndexEvent afterUpdateEvent);
        #endregion
        #region IPTSEventAdapter.onBeforeDelete
        /// <summary>
        /// notification of the before delete operation.
        /// </summary>
        /// <param name="beforeDeleteEvent">the event</param>
        void onBeforeDelete(PTSIndexEvent beforeDeleteEvent);
        #endregion
        #region IPTSEventAdapter.onAfterDelete
        /// <summary>
        /// notification of the after delete operation.
        /// </summary>
        /// <param name="afterDeleteEvent">the event</param>
        void onAfterDelete(PTSIndexEvent afterDeleteEvent);
        #endregion
        #region IPTSEventAdapter.onBeforeQuery
        /// <summary>
        /// notification of the before query operation.
        /// </summary>
        /// <param name="beforeQueryEvent">the query event</param>
        void onBeforeQuery(PTSQueryEvent beforeQueryEvent);
        #endregion
        #region IPTSEventAdapter.onAfterQuery
        /// <summary>
        /// notification of the after query operation.
        /// </summary>
        /// <param name="afterQueryEvent">the query event</param>
        void onAfterQuery(PTSQueryEvent afterQueryEvent);
        #endregion
        #region IPTSEventAdapter.onBeforeDeleteByQuery
        /// <summary>
        /// notification of the before delete by query operation.
        /// </summary>
        /// <param name="beforeQueryEvent">the query event</param>
        void onBeforeDeleteByQuery(PTSQueryEvent beforeQueryEvent);
        #endregion
        #region IPTSEventAdapter.onAfterDeleteByQuery
        /// <summary>
        /// notification of the after delete by query operation.
        /// </summary>
        /// <param name="afterQueryEvent">the query event</param>
        void onAfterDeleteByQuery(PTSQueryEvent afterQueryEvent);
        #endregion
        #region IPTSEventAdapter.getName
        /// <summary>
        /// gets the name of the adapter.
        /// </summary>
        /// <returns>the name of the adapter</returns>
        String getName();
        #endregion
        #endregion
    }
}
