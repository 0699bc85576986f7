using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.search.spi
{
    
    /// <summary>
    /// Encapsulate the query and response to a search query event
    /// 
    /// The events themselves are changeable using their setters, and extended in adapters
    /// which will dispatch the events back to where they were generated.
    /// </summary>
    public class PTSQueryEvent
    {
        /// <summary>
        /// There is no setter for request or response, so an adapter can only change the objects
        /// they already point to.
        /// </summary>
        object eventGenerator;
        ISearchQueryRequest request;
        ISearchQueryResponse response;
        /// <summary>
        /// Created in the constructor and never null, so getErrors always returns a list.
        /// </summary>
        XPArrayList errors;
        
        /// <summary>
        /// constructor for the event required the source that generated the events
        /// and the query and responses objects
        /// </summary>
        /// <param name="generator"> the event source (the object that caused the event to occur)</param>
        /// <param name="req">the query object</param>
        /// <param name="resp">the response object</param>
        public PTSQueryEvent(object generator, ISearchQueryRequest req, ISearchQueryResponse resp)
        {
            errors = new XPArrayList();

            eventGenerator = generator;
            request = req;
            response = resp;
        }

        /// <summary>
        /// getter for the event generator
        /// </summary>
        /// <returns>the object that caused the event to occur</returns>
        public virtual System.Object getEventGenerator()
        {
            return eventGenerator;
        }

        /// <summary>
        /// getter for the request
        /// </summary>
        /// <returns>the query object</returns>
        public virtual ISearchQueryRequest getRequest()
        {
            return request;
        }

        /// <summary>
        /// getter for the response
        /// </summary>
        /// <returns>the response</returns>
        public virtual ISearchQueryResponse getResponse()
        {
            return response;
        }

        /// <summary>
        /// a getter for errors in the response ,
        /// </summary>
        /// <returns>the errors list</returns>
        public virtual XPArrayList getErrors()
        {
            return this.errors;
        }

        /// <summary>
        /// a method to add an error that was thrown during the query event
        /// </summary>
        /// <param name="ex">the exception thrown</param>
        public virtual void addError(XPException ex)
        {
            this.errors.Add(ex);
        }

    }

}
