/*
 * Indexes a map entry: section ID at 0, identifier at 1, invalid at 2.
 */
using System;

namespace com.dalrilia.server
{
	public sealed class PT_SUGG_DOC_TYPE_MAP_ENTRIES_INDICES
	{
		public const Int32 PT_ACSDTM_SECTION_ID = 0;
		public const Int32 PT_ACSDTM_IDENTIFIER = 1;
		public const Int32 PT_ACSDTM_INVALID	 = 2;
		
	}
}
