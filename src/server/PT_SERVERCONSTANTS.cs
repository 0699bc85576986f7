/*
 * Fixes object-ID ranges and length and count limits for folders, names, pages, URLs and personal
 * portal items.
 */
namespace com.dalrilia.server
{
	public sealed class PT_SERVERCONSTANTS
	{
		/// <summary>
		/// The ID ranges are contiguous: intrinsic objects take 1–50 (0x32), read-only intrinsic
		/// objects 51–99 (0x33–0x63), and ordinary objects run from 100 (0x64) up to 0x7FFFFFF0,
		/// which is 15 below int.MaxValue.
		/// </summary>
		public const int PT_MIN_INTRINSIC_OBJECTID = 0x00000001;
		public const int PT_MAX_INTRINSIC_OBJECTID = 0x00000032;
		public const int PT_MIN_READONLYINTRINSIC_OBJECTID = 0x00000033;
		public const int PT_MAX_READONLYINTRINSIC_OBJECTID = 0x00000063;
		public const int PT_MIN_OBJECTID = 0x00000064;
		public const int PT_MAX_OBJECTID = 0x7FFFFFF0;

		public const int PT_MAX_ADMIN_FOLDER_DEPTH = 10;
		/// <summary>
		/// Admin folder names have a UI limit of 63 and a separate server limit of 255.
		/// </summary>
		public const int PT_MAX_ADMIN_FOLDERNAMELENGTH_UI = 63;
		public const int PT_MAX_ADMIN_FOLDERNAMELENGTH_SERVER = 255;
		public const int PT_MAX_FOLDERDEPTH = 28;
		public const int PT_MAX_FOLDERNAMELENGTH = 63;
		public const int PT_MAX_CARDNAMELENGTH = 255;
		public const int PT_MAX_NAMELENGTH = 255;
		public const int PT_MAX_DESCRIPTIONLENGTH = 255;
		public const int PT_MAX_PASSWORDSIZE = 20;

		public const int PT_MAX_PAGENAMELENGTH = 255;
		public const int PT_MAX_URLLENGTH = 255;
		public const int PT_MAX_MYPORTAL_GADGETS = 200;
		public const int PT_MAX_MYPORTAL_FOLDERTOPICS = 500;
		public const int PT_MAX_MYPORTAL_PUBTOPICS = 100;
		public const int PT_MAX_MYPORTAL_PAGES = 50;
		public const int PT_MAX_COMMUNITY_PAGES = 25;
		public const int PT_MAX_MYPORTAL_CARDSTOSHOW = 100;
		public const int PT_MAX_MYPREFS_VALUECOLUMNSIZE = 255;
	}
}
