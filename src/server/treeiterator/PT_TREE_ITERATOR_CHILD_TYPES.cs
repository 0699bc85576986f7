/*
 * Codes for the type of a tree iterator child: node is 1, container 2 and INVALID 4, and 3 is
 * unassigned.
 */
using System;

namespace com.dalrilia.server.treeiterator
{
	
	public sealed class PT_TREE_ITERATOR_CHILD_TYPES
	{
		
		public const System.Int32 PT_TREE_ITERATOR_CHILD_TYPE_NODE = 1;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_TYPE_CONTAINER = 2;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_TYPE_INVALID = 4;
	}
}
