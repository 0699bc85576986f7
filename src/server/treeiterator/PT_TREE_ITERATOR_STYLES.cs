/*
 * Output style codes for the tree iterator: plain text is 0 and HTML 1, and INVALID, 2, comes one
 * past them.
 */
using System;

namespace com.dalrilia.server.treeiterator
{
	
	public sealed class PT_TREE_ITERATOR_STYLES
	{
		
		public const System.Int32 PT_TREE_ITERATOR_STYLE_PLAIN_TEXT = 0;
		public const System.Int32 PT_TREE_ITERATOR_STYLE_HTML = 1;
		public const System.Int32 PT_TREE_ITERATOR_STYLE_INVALID = 2;
	}
}
