namespace com.dalrilia.server.impl.core.common
{
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPSystem = com.dalrilia.openfoundation.util.XPSystem;
	/// <summary>
	/// A store for a fixed quantity of objects
	/// </summary>
	public class PTTimedObjectStore
	{
		internal object[] m_arrData;
		internal long[] m_arrTime;
		internal int m_iObjectsStored;
		/// <summary>
		/// Constructor
		/// </summary>
		public PTTimedObjectStore()
		{
			// The capacity is fixed at 500 slots; Put throws once all are in use.
			m_arrData = new object[500];
			m_arrTime = new long[500];
			m_iObjectsStored = 0;
		}

		/// <summary>
		/// Put a new object in the next available slot of the store
		/// </summary>
		/// <param name="obj">the new object</param>
		/// <returns>the slot number</returns>
		/// <exception cref="XPException">if the store does not find a free slot</exception>
		public virtual int Put(object obj)
		{
			lock (this)
			{
				// A null cannot be stored, because null marks a free slot; -1 is returned instead.
				if (null == obj)
				{
					return - 1;
				}
				for (int i = 0; i < m_arrData.Length; i++)
				{
					//find the a free slot
					if (null == m_arrData[i])
					{
						m_arrData[i] = obj;
						m_arrTime[i] = XPSystem.GetCurrentTimeMilliSec();
						m_iObjectsStored++;
						return i;
					}
				}
				throw new XPException("No free slots in the Gateway Channel Manager");
			}
		}

		/// <summary>
		/// Retrieve and clear a store from a given slot
		/// </summary>
		/// <param name="i">the slot</param>
		/// <returns>the object in the specified slot</returns>
		public virtual object GetAndClear(int i)
		{
			lock (this)
			{
				// An out-of-range slot yields null and leaves the count unchanged.
				if (i < 0 || i > m_arrData.Length - 1)
				{
					//null object returned
					return null;
				}
				object obj = m_arrData[i];
				m_arrData[i] = null;
				m_arrTime[i] = 0L;
				if (null != obj)
				{
					// The count drops only when the slot was occupied, so clearing an empty slot
					// twice is harmless.
					m_iObjectsStored--;
				}
				return obj;
			}
		}

		/// <summary>
		/// Get a count of the number of objects currently stored in this time manager
		/// </summary>
		/// <returns></returns>
		public virtual int GetNumberOfStoredObjects()
		{
			lock (this)
			{
				return m_iObjectsStored;
			}
		}

		/// <summary>
		/// Retrieve the object in the specified slot
		/// </summary>
		/// <param name="i">the slot</param>
		/// <returns>the object in the specified slot</returns>
		public virtual object GetObject(int i)
		{
			lock (this)
			{
				if (i < 0 || i > m_arrData.Length - 1)
				{
					//null object returned
					return null;
				}
				return m_arrData[i];
			}
		}
		
		/// <summary>
		/// Retrieve the time at which an object was place on the store
		/// </summary>
		/// <param name="i">object slot</param>
		/// <returns>the times of insertion of the object</returns>
		public virtual long GetInsertionTime(int i)
		{
			lock (this)
			{
				if (i < 0 || i > m_arrData.Length - 1)
				{
					return - 1L;
				}
				return m_arrTime[i];
			}
		}

		/// <summary>
		/// Retrieve the store size
		/// </summary>
		/// <returns>the size</returns>
		public virtual int GetSize()
		{
			// fixed at instantiation
			return m_arrData.Length;
		}
		
		/// <summary>
		/// Remove Stale Objects from the store
		/// </summary>
		/// <param name="iTimeoutMs"></param>
		/// <returns></returns>
		public virtual int RemoveStaleObjects(int iTimeoutMs)
		{
			lock (this)
			{
				int ret = 0;
				long lCurrentTime = XPSystem.GetCurrentTimeMilliSec();
				for (int i = 0; i < m_arrData.Length; i++)
				{
					// An object stays when its age equals the timeout exactly; it goes only when
					// the age exceeds it. Empty slots (time 0) are skipped.
					if ((m_arrTime[i] > 0L) && ((lCurrentTime - m_arrTime[i]) > iTimeoutMs))
					{
						// remove from store
						m_arrData[i] = null;
						m_arrTime[i] = 0L;
						m_iObjectsStored--;
						ret++;
					}
				}
				return ret;
			}
		}
	}
}
