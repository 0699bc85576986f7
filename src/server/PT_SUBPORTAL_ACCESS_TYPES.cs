/*
 * Defines My Pages, communities and directory access as bits 1, 2 and 4.
 */
using System;

namespace com.dalrilia.server
{
	public sealed class PT_SUBPORTAL_ACCESS_TYPES
	{
		public const Int32 PT_SUBPORTAL_MYPAGES_ACCESS = 1;
		public const Int32 PT_SUBPORTAL_COMMUNITIES_ACCESS = 2;
		public const Int32 PT_SUBPORTAL_DIRECTORY_ACCESS = 4;
	}
}
