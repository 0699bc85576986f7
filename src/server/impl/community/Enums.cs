namespace com.dalrilia.server.impl.community
{
	/// <summary>
	/// Site map link columns and link kinds, as SiteMapFolderInfoCacheEntry builds the link
	/// results (its linkCols) and as the links store their target class.
	/// </summary>
	public class Enums
	{
		/// <summary>Property IDs of the link result columns.</summary>
		public enum SiteMapLinkColumns
		{
			PT_SITEMAPSCOL_SITEMAPLINKID = 1,
			PT_SITEMAPSCOL_LINKALTNAME = 16,
			PT_SITEMAPSCOL_LINKALTDESC = 32,
			PT_SITEMAPSCOL_TARGET = 262144,
			PT_SITEMAPSCOL_ICON = 524288,
			PT_SITEMAPSCOL_PARENTCOMMUNITYID = 4194304
		}

		/// <summary>The class a link points to, which decides how its access is checked.</summary>
		public enum SiteMapLinkTypeAcl
		{
			PT_USER_CLASSID = PT_CLASSIDS.PT_USER_ID,
			PT_FOLDER_CLASSID = PT_CLASSIDS.PT_CATALOGFOLDER_ID,
			PT_DOCUMENT_CLASSID = PT_CLASSIDS.PT_CATALOGCARD_ID,
			PT_COMMUNITYPAGE_CLASSID = PT_CLASSIDS.PT_PAGE_ID,
			PT_SITEMAPFOLDER_CLASSID = PT_CLASSIDS.PT_SITEMAPFOLDER_ID,
			PT_URL_CLASSID = PT_CLASSIDS.PT_SITEMAPWEBLINK_ID
		}
	}
}
