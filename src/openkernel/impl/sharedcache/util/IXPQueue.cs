/*
 * Declares a first-in, first-out queue of objects with size, emptiness check, enumeration and
 * clearing.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.sharedcache.util
{	
	///<summary>
	/// General FIFO-style Queue interface
	///</summary>
	public interface IXPQueue
	{
		void Enqueue(Object o);
		Object Dequeue();
		bool IsEmpty();
		int GetSize();
		IXPEnumerator GetEnumerator();
		void Clear();
    }
}
