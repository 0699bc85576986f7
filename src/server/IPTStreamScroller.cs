/*
 * Reads a stream block by block, after Initialize sets the block and line sizes.
 */
using System;

namespace com.dalrilia.server
{
	public interface IPTStreamScroller
	{
		void Initialize(Object punkStream, int lBlockBytes, int lAveLineBytes);
		void SeekToStart();
		int SeekToEnd();
		string GetReadBlock(int lBlockIndex);
	}
}
