/*
 * Zero-based indices 0 to 8 for the fields of a tree iterator child's info, from the identifier
 * through the additional data at 8.
 */
using System;

namespace com.dalrilia.server.treeiterator
{
	
	public sealed class PT_TREE_ITERATOR_CHILD_INFO
	{
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_IDENTIFIER = 0;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_TYPE = 1;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_NAME = 2;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_DESC = 3;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_CHILDCOUNT = 4;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_IMAGE_UUID = 5;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_OPEN_IMAGE_UUID = 6;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_BROWSEABLE_URL = 7;
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_ADDL = 8;
		/// <summary>
		/// At 9, this is one past the last field index, so it also equals the number of fields.
		/// </summary>
		public const System.Int32 PT_TREE_ITERATOR_CHILD_INFO_INVALID = 9;
	}
}
