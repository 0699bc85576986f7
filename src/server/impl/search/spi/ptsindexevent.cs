using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.search.spi
{

    /// <summary>
    /// Encapsulate the search documents and responses to beans events
    /// 
    /// The events themselves are changeable using their setters, and extended in adapters
    /// which will dispatch the events back to where they were generated.
    /// </summary>
    public class PTSIndexEvent
    {
        /// <summary>
        /// Any field may be null; the constructor accepts what it is given without checking.
        /// </summary>
        object eventGenerator;
        com.dalrilia.openkernel.search.ISearchIndexRequest request;
        com.dalrilia.openkernel.search.ISearchIndexResponse response;
        com.dalrilia.openkernel.search.ISearchDocSet docset;
        /// <summary>
        /// Never null, because it is created in the constructor; adapters append to it and the
        /// event generator reads it back afterwards.
        /// </summary>
        XPArrayList errors; //a list of exceptions encountered 

        /// <summary> constructor for the event required the source that generated the events
        /// and the search docset and the request response objects
        /// 
        /// </summary>
        /// <param name="generator">- the event source (the object that caused the event to occur)
        /// </param>
        /// <param name="docset">- the search docset
        /// </param>
        /// <param name="req">- the request object
        /// </param>
        /// <param name="resp">- the response object
        /// </param>
        public PTSIndexEvent(object generator, com.dalrilia.openkernel.search.ISearchDocSet docset, com.dalrilia.openkernel.search.ISearchIndexRequest req, com.dalrilia.openkernel.search.ISearchIndexResponse resp)
        {
            // Created before anything else so that getErrors always returns a list, even an empty
            // one.
            this.errors = new XPArrayList();

            this.eventGenerator = generator;
            this.request = req;
            this.response = resp;
            this.docset = docset;
        }


        /// <summary> getter for the event generator
        /// 
        /// </summary>
        /// <returns> the object that caused the event to occur
        /// </returns>	
        public virtual System.Object getEventGenerator()
        {
            return this.eventGenerator;
        }

        /// <summary> getter for the request
        /// 
        /// </summary>
        /// <returns>- the request object
        /// </returns>	
        public virtual com.dalrilia.openkernel.search.ISearchIndexRequest getRequest()
        {
            return this.request;
        }

        /// <summary> setter for the request
        /// 
        /// </summary>
        /// <param name="req">- a new request object
        /// </param>
        public virtual void setRequest(com.dalrilia.openkernel.search.ISearchIndexRequest req)
        {
            // Lets an adapter replace the request before the operation runs; the generator has to
            // read it back through getRequest to see the replacement.
            this.request = req;
        }

        /// <summary> getter for the response
        /// 
        /// </summary>
        /// <returns> the response
        /// </returns>	
        public virtual com.dalrilia.openkernel.search.ISearchIndexResponse getResponse()
        {
            return this.response;
        }

        /// <summary> getter for errors encountered durring the event
        /// 
        /// </summary>
        /// <returns> the errors list
        /// </returns>	
        public virtual XPArrayList getErrors()
        {
            // Returns the live list, not a copy, so callers can change it.
            return this.errors;
        }

        /// <summary> will add an exception to the list of errors that are encountered during the event
        /// 
        /// </summary>
        /// <param name="ex">- the exception caugth
        /// </param>
        public virtual void addError(XPException ex)
        {
            // Only XPException is accepted, so an adapter that catches any other exception must
            // wrap it before adding it.
            this.errors.Add(ex);
        }
        /// <summary> getter for the docset
        /// 
        /// </summary>
        /// <returns>the docset
        /// </returns>	
        public virtual com.dalrilia.openkernel.search.ISearchDocSet getDocset()
        {
            return this.docset;
        }
    }
}
