/*
 * Wraps a synchronized System.Collections.Queue so the pmb listener can enqueue while the receiver
 * thread dequeues.
 */
using System;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.sharedcache.util
{
	public class XPQueue : IXPQueue
	{
		private System.Collections.Queue m_queue;
		public XPQueue()
		{
			m_queue = System.Collections.Queue.Synchronized( new System.Collections.Queue() );
		}
		
		public virtual void Enqueue( Object o )
		{
			m_queue.Enqueue( o );
		}
		
		public virtual Object Dequeue()
		{
			try
			{
				// An empty queue throws InvalidOperationException, which is turned into null here.
				// A null result therefore means empty, and callers need not check IsEmpty first.
				return m_queue.Dequeue();
			}
			catch ( InvalidOperationException )
			{
				return null;
			}
		}
		
		public virtual bool IsEmpty()
		{
			return (m_queue.Count == 0);
		}
		
		public virtual int GetSize()
		{
			return m_queue.Count;
		}
		
		public virtual IXPEnumerator GetEnumerator()
		{
			try
			{
				return new XPEnumerator( m_queue.GetEnumerator() );
			}
			catch( Exception e )
			{
				throw XPException.GetInstance( e );
			}
		}
		
		public virtual void Clear()
		{
			m_queue.Clear();
		}
	}
}
