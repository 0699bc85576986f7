/*
 * Counting semaphore guarded by a private lock object. acquire blocks until enough permits exist.
 * tryAcquire waits up to a millisecond timeout. release adds permits and wakes one waiter.
 */
using XPSystem = com.dalrilia.openfoundation.util.XPSystem;

namespace com.dalrilia.openkernel.xp
{
	public class PTSemaphore
	{
		private long m_lValue	= 0L;

		private object	m_objLock				= new object();		

		public PTSemaphore(long lValue)
		{
			m_lValue	= lValue;
		}

		public virtual void acquire()
		{
			acquire(1);
		}

		public virtual void acquire(long permits)
		{
			lock (m_objLock)
			{
				// Loops because a woken waiter may still find too few permits.
				while (m_lValue < permits)
				{
					System.Threading.Monitor.Wait(m_objLock);
				}
				
				m_lValue -= permits;
			}
		}

		public virtual bool tryAcquire(long permits, int iTimeout)
		{
			long lStartTime = XPSystem.GetCurrentTimeMilliSec();

			lock (m_objLock)
			{
				while (m_lValue < permits)
				{	
					// The remaining time is measured from the call's start, so repeated wakeups
					// don't extend the deadline. With a 100 ms timeout and 30 ms elapsed, it waits
					// 70.
					int remainingTimeout = (int)(iTimeout - (XPSystem.GetCurrentTimeMilliSec()- lStartTime));
					
					if (remainingTimeout > 0)
					{
						System.Threading.Monitor.Wait(m_objLock, remainingTimeout);
					}
					else
					{
						break;
					}
				}

				if (m_lValue < permits)
				{
					return false;
				}
			
				m_lValue -= permits;

				return true;
			}

		}

		public virtual bool tryAcquire(int iTimeout)
		{
			return tryAcquire(1L, iTimeout);
		}		
		
		public virtual void release(long permits)
		{
			lock (m_objLock)
			{
				m_lValue += permits;
		
				System.Threading.Monitor.Pulse(m_objLock);
			}
		}

		public virtual void release()
		{
			// by default, release just 1		
			release(1);
		}
	}
}
