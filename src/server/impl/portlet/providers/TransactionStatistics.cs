/*
 * Collects response-time and outcome counters for one category and instance of transaction.
 * SubmitTransactionResult updates the count, minimum, maximum, sum, last time, last result and
 * per-outcome tallies while holding a lock on the instance. The getters read those fields
 * directly. The average is computed on request as sum divided by count.
 */
using System;

using com.dalrilia.openkernel.counters;

namespace com.dalrilia.server.impl.portlet.providers
{
	/// <summary>
	/// This class is a utility class to calculate statistics for a certain type of
	/// transaction (like File Download, Background Remote Request,...)
	/// </summary>
	public class TransactionStatistics : IOKCounterCategoryInstance
    {
        /// <summary>
        /// Set only by the constructor and returned by GetCategoryName and GetCategoryInstanceName.
        /// </summary>
        internal string m_categoryName;
        internal string m_instanceName;

        #region IOKCounterCategoryInstance Members

        public virtual IOKCounterCategory getCategory()
        {
            return null;
        }

        public virtual object[] getCounters()
        {
            return null;
        }

        public virtual string getInstanceDescription()
        {
            return null;
        }

        public virtual string getInstanceName()
        {
            return null;
        }

        #endregion
        /// <summary>
        /// All counters stay 0 until the first submission.
        /// </summary>
        internal long m_NumOperations = 0;
		internal long m_MinTime = 0;
		internal long m_MaxTime = 0;
		internal long m_SumTime = 0;
		internal long m_LastTime = 0;
		/// <summary>
		/// Stays UNDEFINED until the first SubmitTransactionResult.
		/// </summary>
		internal OpenTransactionResult m_LastResult = OpenTransactionResult.UNDEFINED;
		internal long m_NumErrors = 0;
		internal long m_NumTimeouts = 0;
        internal long m_NumSuccesses = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		public TransactionStatistics(string categoryName, string instanceName)
		{
			m_categoryName = categoryName;	
			m_instanceName = instanceName;
		}

		public virtual String GetCategoryName()
		{
			return m_categoryName;
		}

		public virtual String GetCategoryDescription()
		{
			return "transaction statistics";
		}

		public virtual String GetCategoryInstanceName()
		{
			return m_instanceName;
		}

		public virtual String GetCategoryInstanceDescription()
		{
			return "transaction statistics instance";
		}

		/// <summary>
		/// Method that submits a transaction result to the statistics.
		/// This method should be called when a transaction is complete.
		/// </summary>
		/// <param name="responseTime">Total time elapsed while the transaction was busy.</param>
		/// <param name="result">Value that indicates whether the transaction was succesfull.
		/// For use: OK, ERROR, TIMEOUT or UNDEFINED.</param>
		public virtual void SubmitTransactionResult(long responseTime, OpenTransactionResult result) 
		{
			// Locking the instance keeps concurrent submissions from interleaving their updates to
			// sum, count and extremes.
			lock(this) 
			{
				// The first submission seeds min and max; otherwise the initial 0 would remain the
				// minimum forever.
				if (m_NumOperations == 0) 
				{
					m_MinTime = responseTime;
					m_MaxTime = responseTime;
					m_SumTime = responseTime;
				}
				else 
				{
					m_SumTime += responseTime;
					if (responseTime < m_MinTime)
						m_MinTime = responseTime;
					if (responseTime > m_MaxTime)
						m_MaxTime = responseTime;
				}
				// For times 30, 10 and 20 this gives count 3, min 10, max 30, sum 60, last 20 and
				// average 20.
				m_NumOperations++;
				m_LastResult = result;
				m_LastTime = responseTime;

				// Results are compared with the shared static instances. UNDEFINED raises the
				// operation count but none of the three outcome tallies.
				if (result.Equals(OpenTransactionResult.OK)) 
				{
					m_NumSuccesses++;
				}
				else if (result.Equals(OpenTransactionResult.ERROR)) 
				{
					m_NumErrors++;
				}
				else if (result.Equals(OpenTransactionResult.TIMEOUT)) 
				{
					m_NumTimeouts++;
				}
			}
		}

		public virtual long GetCounterNumOperations() 
		{
			return m_NumOperations;
		}

		public virtual long GetCounterMinTransactionTime()
		{
			return m_MinTime;
		}

		public virtual long GetCounterMaxTransactionTime()
		{
			return m_MaxTime;
		}

		/// <summary>
		/// Integer division truncates: sum 10 over 3 operations gives 3. With no operations it
		/// returns 0 rather than dividing by zero.
		/// </summary>
		public virtual long GetCounterAvgTimePerOperation()
		{
			if (m_NumOperations == 0) return 0;
			return m_SumTime / m_NumOperations;
		}

		public virtual long GetCounterLastTransactionTime()
		{
			return m_LastTime;
		}

		public virtual long GetCounterNumTransactionErrors()
		{
			return m_NumErrors;
		}

		public virtual long GetCounterNumTransactionTimeouts()
		{
			return m_NumTimeouts;
		}

		public virtual long GetCounterNumTransactionSuccesses()
		{
			return m_NumSuccesses;
		}

		public virtual OpenTransactionResult GetLastTransactionResult()
		{
			return m_LastResult;
		}

		/// <summary>
		/// Restores every counter and the last result to their initial values.
		/// </summary>
		private void Reset()
		{
			m_NumOperations = 0;
			m_LastResult = OpenTransactionResult.UNDEFINED;
			m_MinTime = 0;
			m_MaxTime = 0;
			m_SumTime = 0;
			m_LastTime = 0;
			m_NumErrors = 0;
			m_NumTimeouts = 0;
			m_NumSuccesses = 0;
		}

    }
}
