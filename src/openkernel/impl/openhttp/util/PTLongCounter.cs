/*
 * Holds a named long value whose reads and updates are each serialized on the instance's monitor.
 * Increment, decrement, add and set cannot interleave, and every mutator except SetValue returns
 * the new value.
 */
using System;

namespace com.dalrilia.openkernel.impl.openhttp.util
{
	/// <summary>
	/// Simple thread-safe long counter.
	/// </summary>
	public class PTLongCounter
	{
		private long m_Value   	= 0l;
		private string 	m_strName;

		public PTLongCounter(String strName)
		{
			m_Value   = 0L;
			m_strName = strName;
		}

		public virtual long GetValue()
		{
			lock (this)
			{
				return m_Value;
			}
		}

		public virtual long Increment()
		{
			lock (this)
			{
				return ++m_Value;
			}
		}

		public virtual long Decrement()
		{
			lock (this)
			{
				return --m_Value;
			}
		}

		public virtual long Add(long addValue)
		{
			lock (this)
			{
				m_Value += addValue;
					return m_Value;
			}
		}

		public virtual void  SetValue(long value)
		{
			lock (this)
			{
				m_Value = value;
			}
		}

		public virtual String GetName()
		{
			// The name is set only in the constructor, so it is read without locking.
			return m_strName;
		}
	}
}
