/*
 * Reports a bulk commit's outcome: a code from the constants below, a description, and counts of
 * cards stored and of cards whose full-text indexing failed. A new result reads SUCCESS with "No
 * errors" until SetError overwrites both.
 */
using System;
namespace com.dalrilia.server.impl.directory.utils
{

	public class PTCardBulkSubmitResult
	{
		public const int SUCCESS = 1; // operation fully or partially successful
		public const int FATAL_SEARCH_ENGINE_ERROR = 2; // database serialization error
		public const int UNSPECIFIED_ERROR = 4; // didn't get to database, some other error

	    public virtual int Code()
		{
			return resultCode;
		}

		public virtual String Description()
		{
			return errorDescription;
		}

		public virtual void  SetError(int code, String description, System.Exception e)
		{
			resultCode = code;
			// A null description becomes "Unspecified error", and a given exception's text is
			// appended after a colon.
			errorDescription = (description == null)?"Unspecified error":description;
			if (e != null)
			{
                errorDescription = errorDescription + ": " + e;
			}
		}
		
		private int resultCode = SUCCESS;
		private String errorDescription = "No errors";

		public int[] cardIDsStored;
		public int numCardsSuccessfullyStored = 0;
		public int numCardsWithFullTextIndexingFailure = 0;
		
		public PTCardBulkSubmitResult()
		{
		}
	}
}
