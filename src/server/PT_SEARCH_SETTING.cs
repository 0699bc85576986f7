/*
 * Assigns integer IDs to search request settings in numbered bands: language and locale at 1–2,
 * skip and max results at 10–11, scope filters such as apps, types, folders, object IDs and
 * community at 15–25, result options such as KWIC, spellcheck, best bets, timeout, ordering and
 * returned properties at 30–41, grouping at 50 and 52, gadget and portlet fields at 70–76, and two
 * more at 80 and 82. Because these are const, their numbers are compiled into any code that uses
 * them, so changing one means rebuilding that code.
 */
using System;

namespace com.dalrilia.server
{
	public sealed class PT_SEARCH_SETTING
	{
		public const Int32 PT_SEARCHSETTING_LANGUAGE = 1;
		public const Int32 PT_SEARCHSETTING_LIMITBYLOCALE = 2;
		public const Int32 PT_SEARCHSETTING_SKIPRESULTS = 10;
		public const Int32 PT_SEARCHSETTING_MAXRESULTS = 11;
		public const Int32 PT_SEARCHSETTING_APPS = 15;
		public const Int32 PT_SEARCHSETTING_ABSTYPES = 16;
		public const Int32 PT_SEARCHSETTING_OBJTYPES = 17;
		public const Int32 PT_SEARCHSETTING_DDFOLDERS = 20;
		public const Int32 PT_SEARCHSETTING_ADMINFOLDERS = 21;
		public const Int32 PT_SEARCHSETTING_OBJIDS = 22;
		public const Int32 PT_SEARCHSETTING_INCLUDE_SUBFOLDERS = 23;
		public const Int32 PT_SEARCHSETTING_COMMUNITY_ID = 25;
		public const Int32 PT_SEARCHSETTING_KWIC = 30;
		public const Int32 PT_SEARCHSETTING_SPELLCHECK = 31;
		public const Int32 PT_SEARCHSETTING_BESTBETS = 32;
		public const Int32 PT_SEARCHSETTING_TIMEOUT = 33;
		public const Int32 PT_SEARCHSETTING_QUERYTYPE = 34;
		public const Int32 PT_SEARCHSETTING_ORDERBY = 35;
		public const Int32 PT_SEARCHSETTING_SECURITY = 36;
		public const Int32 PT_SEARCHSETTING_ACCESS_LEVEL = 37;
		public const Int32 PT_SEARCHSETTING_INITIALSEARCHSTRING = 38;
		public const Int32 PT_SEARCHSETTING_THESAURUS = 39;
		public const Int32 PT_SEARCHSETTING_RET_PROPS = 40;
		public const Int32 PT_SEARCHSETTING_INCLUDE_USUAL_FIELDS = 41;
		public const Int32 PT_SEARCHSETTING_GROUPBYPROP = 50;
		/// <summary>
		/// No ID 51 is defined, so the grouping pair is 50 and 52 rather than consecutive numbers.
		/// </summary>
		public const Int32 PT_SEARCHSETTING_MAXNUMGROUPS = 52;

		public const Int32 PT_SEARCHSETTING_GADGET_FIELDS = 70;
		public const Int32 PT_SEARCHSETTING_GADGET_TYPE = 71;
		public const Int32 PT_SEARCHSETTING_GADGET_ALIGNMENT = 72;
		public const Int32 PT_SEARCHSETTING_ASSOC_PORTLET_ID = 73;
		public const Int32 PT_SEARCHSETTING_GADGET_SEARCH_TYPE = 74;
		public const Int32 PT_SEARCHSETTING_ASSOC_COLLAB_PROJECT_ID = 75;
		public const Int32 PT_SEARCHSETTING_USER_IS_GUEST = 76;		
		/// <summary>
		/// These last two IDs, 80 and 82, stand apart from the gadget run 70–76, and 81 is skipped
		/// between them.
		/// </summary>
		public const Int32 PT_SEARCHSETTING_USE_SHORT_TIMEOUT = 80;
		public const Int32 PT_SEARCHSETTING_DOCUMENT_TYPE = 82;

	}
}
