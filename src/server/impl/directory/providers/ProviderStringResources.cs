/*
 * Holds the fixed English text that the file provider code works with. It covers display names and
 * descriptions for providers, accessors and the fields they expose, as well as crawl summaries,
 * file error reasons, setup page prompts and impersonation messages. Every member is a public
 * const string, so callers read each value through the type name and no instance or initialization
 * order is involved. Several values hold composite format items such as {0} and {1}, and these are
 * complete only once they are filled with the matching number of arguments. Because const values
 * are copied into the code that uses them at compile time, a change here reaches other assemblies
 * only after they are rebuilt.
 */
using System;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory.providers
{
	/// <summary>
	/// The class has no members other than constants and the default public constructor the
	/// compiler supplies, so creating an instance gives nothing that the type name does not already
	/// give.
	/// </summary>
	public class ProviderStringResources
    {
        // catalog version 1
        // Root
        public const string IDS_PROJNAME = "FileProvider";

        /// <summary>
        /// The UNIX accessor pair near the end repeats this name and description with UNIX in place
        /// of Windows, so wording changed here is not picked up there.
        /// </summary>
        public const string IDS_FILE_ACCESSOR_NAME = "File Accessor";
        public const string IDS_FILE_ACCESSOR_DESCRIPTION = "The File Accessor is used to generically access all Windows files.  It enables Dalrilia to access file system properties (such as File Name), but does not attempt to extract metadata from the file.";
		/// <summary>
		/// The UNIX provider name further down is a separate constant, so the two providers always
		/// show as distinct names.
		/// </summary>
		public const string IDS_FILE_PROVIDER_NAME = "Windows File System";
		public const string IDS_FILE_PROVIDER_DESCRIPTION = "The File Provider provides access to files in the Windows file system.";
		/// <summary>
		/// From here to the archived pair, each NAME constant is followed by its DESC. Apart from
		/// URL, each of these names contains the word File, so none of them equals an
		/// IDS_OFFICE_PROP_ or IDS_PDF_FIELD_ name below.
		/// </summary>
		public const string IDS_URL_NAME			= "URL";
		public const string IDS_URL_DESC			= "The Universal Resource Locator for the file.";
		public const string IDS_FILE_NAME			= "File Name";
		public const string IDS_FILE_DESC			= "The name of the file.";
		/// <summary>
		/// File Bytes is a different label from IDS_OFFICE_PROP_BYTES (Bytes) and
		/// IDS_PDF_FIELD_FILESIZE (PDF File Size), so three separate size fields can appear side by
		/// side.
		/// </summary>
		public const string IDS_BYTES_NAME			= "File Bytes";
		public const string IDS_BYTES_DESC			= "The size of the file, in bytes.";
		public const string IDS_CREATE_TIME_NAME	= "File Create Time";
		public const string IDS_CREATE_TIME_DESC	= "The time at which the file was created.";
		public const string IDS_LAST_ACCESSED_NAME	= "File Last Accessed";
		public const string IDS_LAST_ACCESSED_DESC	= "The time at which the file was last accessed.";
		public const string IDS_LAST_MODIFIED_NAME	= "File Last Modified";
		public const string IDS_LAST_MODIFIED_DESC	= "The time at which the file was last written to.";
		/// <summary>
		/// This constant and the four attribute names after it are described as indicators, each
		/// covering a single attribute of a file: read-only, compressed, system, hidden or
		/// archived.
		/// </summary>
		public const string IDS_READ_ONLY_NAME		= "Read Only File";
		public const string IDS_READ_ONLY_DESC		= "Indicates if the file has the read-only attribute.";
		public const string IDS_COMPRESSED_NAME		= "Compressed File";
		public const string IDS_COMPRESSED_DESC		= "Indicates if the file is compressed.";
		public const string IDS_SYSTEM_NAME			= "System File";
		public const string IDS_SYSTEM_DESC			= "Indicates if the file is a system file.";
		public const string IDS_HIDDEN_NAME			= "Hidden File";
		public const string IDS_HIDDEN_DESC			= "Indicates if the file is hidden.";
		public const string IDS_ARCHIVED_NAME		= "Archived File";
		public const string IDS_ARCHIVED_DESC		= "Indicates if the file is archived.";
		public const string IDS_DEFAULT_CARD_NAME = "File Provider Card";
		/// <summary>
		/// Unlike the neighbouring values, this one is not readable prose. Any code that matches
		/// against it compares the exact characters, so case and underscores have to stay as they
		/// are.
		/// </summary>
		public const string IDS_SKIP_NAME = "SKIP_THIS_FIELD_WHEN_RESOLVING";

		/// <summary>
		/// The format item {0} takes a field name, so formatting with Title gives Accessor Title.
		/// Passing no argument to String.Format leaves {0} with nothing to fill it and throws
		/// FormatException.
		/// </summary>
		public const string IDS_FIELD_NAME_MODIFIER = "Accessor {0}";

		// DSCrawlOptions
		
		public const string IDS_FILE_CRAWL_DEPTH_DESC_0 = "This crawler will retrieve documents from the '{0}' folder.\r\n";
		/// <summary>
		/// This is one of four depth sentences, chosen by how far a crawl descends: _0 covers the
		/// start folder only, _1 adds one level of children, _MANY covers a set number of levels
		/// and _ALL, further down, has no limit. All four take the folder in {0} and end with CR
		/// LF, so any text written after them starts on a new line.
		/// </summary>
		public const string IDS_FILE_CRAWL_DEPTH_DESC_1 = "This crawler will retrieve documents from the '{0}' folder, and its child folders.\r\n";
		/// <summary>
		/// {0} is the start folder and {1} is the subfolder count. Formatting with C:\Data and 3
		/// gives a sentence ending in proceed through 3 subfolders, followed by CR LF.
		/// </summary>
		public const string IDS_FILE_CRAWL_DEPTH_DESC_MANY = "This crawler will start looking for documents in the '{0}' folder, and proceed through {1} subfolders.\r\n";
		/// <summary>
		/// The single-thread sentence has no format items and no trailing line break, unlike the
		/// depth sentences above it.
		/// </summary>
		public const string IDS_FILE_CRAWL_THREADS_DESC_1 = "It will not attempt concurrent (parallel) access of file system resources.";
		/// <summary>
		/// This takes two arguments, thread count first and sub-crawler count second. Formatting
		/// with 4 and 4 gives using 4 threads (parallel processing of 4 sub-crawlers.). The
		/// parentheses are plain characters, not format syntax.
		/// </summary>
		public const string IDS_FILE_CRAWL_THREADS_DESC_MANY = "It will access file system resources using {0} threads (parallel processing of {1} sub-crawlers.)";
		public const string IDS_OFFICE_ACCESSOR_NAME = "Microsoft Office Accessor";
		public const string IDS_OFFICE_ACCESSOR_DESCRIPTION = "The Microsoft Office Accessor is used to retrieve information from files created using the Microsoft Office productivity suite.  It enables Dalrilia to access properties (such as Author and Title) from Word, Excel, and PowerPoint files.";
		/// <summary>
		/// This is a two-character separator: a semicolon, then a space. Joining a and b with it
		/// gives a; b, the same form used in the Heading Pairs example below. Splitting on the
		/// semicolon alone would leave a leading space on every item after the first.
		/// </summary>
		public const string IDS_OFFICE_VECTORDELIM = "; ";

        // Accessor fields
        public const string IDS_OFFICE_PROP_TITLE = "Title";
        /// <summary>
        /// The Office field names from here on share their text with four PDF field names below:
        /// Title, Subject, Author and Keywords. A lookup by display text alone therefore cannot
        /// tell which accessor a field came from.
        /// </summary>
        public const string IDS_OFFICE_PROP_TITLE_DESC = "The title of the document.  This is often based on the first few lines of the document.";

        public const string IDS_OFFICE_PROP_SUBJECT = "Subject";
        public const string IDS_OFFICE_PROP_SUBJECT_DESC = "The subject of the document.";

        public const string IDS_OFFICE_PROP_AUTHOR = "Author";
        public const string IDS_OFFICE_PROP_AUTHOR_DESC = "The author of the document.  This is often set automatically by Office.";

        public const string IDS_OFFICE_PROP_KEYWORDS = "Keywords";
        public const string IDS_OFFICE_PROP_KEYWORDS_DESC = "Keywords for the document, as defined by the author.";

        public const string IDS_OFFICE_PROP_COMMENTS = "Comments";
        public const string IDS_OFFICE_PROP_COMMENTS_DESC = "All comments that have been added to the document.";

		public const string IDS_OFFICE_PROP_TEMPLATE = "Template";
		public const string IDS_OFFICE_PROP_TEMPLATE_DESC = "The name of the template on which the document is based.";

		public const string IDS_OFFICE_PROP_LASTAUTH = "Last Author";
		public const string IDS_OFFICE_PROP_LASTAUTH_DESC = "The name of the last person who modified the document.";

		public const string IDS_OFFICE_PROP_REVISION = "Revision Number";
		public const string IDS_OFFICE_PROP_REVISION_DESC = "The revision number of the document.";

		/// <summary>
		/// The description fixes the unit as minutes, so whatever fills this field has to supply
		/// minutes for the label to read correctly.
		/// </summary>
		public const string IDS_OFFICE_PROP_EDITTIME = "Edit Time";
		public const string IDS_OFFICE_PROP_EDITTIME_DESC = "The total time that users have spent editing the document, expressed in minutes.";

		public const string IDS_OFFICE_PROP_LASTPRINT = "Last Printed";
		public const string IDS_OFFICE_PROP_LASTPRINT_DESC = "The date and time at which the document was last printed.";

		/// <summary>
		/// Created Date is a different label from IDS_CREATE_TIME_NAME (File Create Time) above and
		/// IDS_PDF_FIELD_CREATION_DATE (Creation Date) below, so the three creation fields stay
		/// apart.
		/// </summary>
		public const string IDS_OFFICE_PROP_CREATETIME = "Created Date";
		public const string IDS_OFFICE_PROP_CREATETIME_DESC = "The date and time at which the document was created.";

		public const string IDS_OFFICE_PROP_LASTSAVE = "Last Saved";
		public const string IDS_OFFICE_PROP_LASTSAVE_DESC = "The date and time at which the document was last saved to disk.";

		public const string IDS_OFFICE_PROP_PAGES = "Pages";
		public const string IDS_OFFICE_PROP_PAGES_DESC = "The number of pages in the document";

		public const string IDS_OFFICE_PROP_WORDS = "Words";
		public const string IDS_OFFICE_PROP_WORDS_DESC = "The number of words in the document.";

		/// <summary>
		/// This count excludes spaces. IDS_OFFICE_PROP_SPACECHARS further down is the count that
		/// includes them, and the two labels differ only by the bracketed suffix.
		/// </summary>
		public const string IDS_OFFICE_PROP_CHARS = "Characters";
		public const string IDS_OFFICE_PROP_CHARS_DESC = "The number of characters in the document, excluding spaces.";

		/// <summary>
		/// The description makes this an indicator of whether a thumbnail exists, not the image
		/// itself.
		/// </summary>
		public const string IDS_OFFICE_PROP_THUMBNAIL = "Thumbnail";
		public const string IDS_OFFICE_PROP_THUMBNAIL_DESC = "Indicates if a thumbnail image of the document is available.";

		public const string IDS_OFFICE_PROP_APPNAME = "Application Name";
		public const string IDS_OFFICE_PROP_APPNAME_DESC = "The name of the application used to create the document, e.g. 'Microsoft Word 8.0.'";

		public const string IDS_OFFICE_PROP_SECURITY = "Document Security";
		public const string IDS_OFFICE_PROP_SECURITY_DESC = "The security attributes of the document.";

		public const string IDS_OFFICE_PROP_CAT = "Category";
		public const string IDS_OFFICE_PROP_CAT_DESC = "The category of the document, as defined by the author.";

		public const string IDS_OFFICE_PROP_TARGET = "Presentation Target";
		public const string IDS_OFFICE_PROP_TARGET_DESC = "The presentation target of the document, e.g. 'On-screen Show.'";

		/// <summary>
		/// Bytes is kept apart from IDS_BYTES_NAME (File Bytes) and IDS_PDF_FIELD_FILESIZE, since
		/// none of the three share text.
		/// </summary>
		public const string IDS_OFFICE_PROP_BYTES = "Bytes";
		public const string IDS_OFFICE_PROP_BYTES_DESC = "The number of bytes occupied by the file.";

		public const string IDS_OFFICE_PROP_LINES = "Lines";
		public const string IDS_OFFICE_PROP_LINES_DESC = "The number of lines in the document";
		
		public const string IDS_OFFICE_PROP_PARA = "Paragraphs";
		public const string IDS_OFFICE_PROP_PARA_DESC = "The number of paragraphs in the document";

		public const string IDS_OFFICE_PROP_SLIDES = "Slides";
		public const string IDS_OFFICE_PROP_SLIDES_DESC = "The number of slides in the document";
		
		public const string IDS_OFFICE_PROP_NOTES = "Notes";
		public const string IDS_OFFICE_PROP_NOTES_DESC = "The number of notes in the document";
		
		public const string IDS_OFFICE_PROP_HIDDENS = "Hidden Slides";
		public const string IDS_OFFICE_PROP_HIDDENS_DESC = "The number of hidden slides  in the document";
		
		public const string IDS_OFFICE_PROP_MMCLIPS = "MMClips";
		public const string IDS_OFFICE_PROP_MMCLIPS_DESC = "The number of multimedia clips in the document";
		
		/// <summary>
		/// This is described as a true/false value, as is IDS_OFFICE_PROP_LINKS below. Neither
		/// label says so itself, so the description carries that meaning.
		/// </summary>
		public const string IDS_OFFICE_PROP_SCALECROP = "Scale Crop";
		public const string IDS_OFFICE_PROP_SCALECROP_DESC = "A true/false value indicating if scale crop is in effect for this document.";
		
		public const string IDS_OFFICE_PROP_HPAIRS = "Heading Pairs";
		/// <summary>
		/// The example alternates a heading type with its count, joined by the same
		/// semicolon-and-space form as IDS_OFFICE_VECTORDELIM. For example, Fonts Used; 5 pairs the
		/// type Fonts Used with the count 5.
		/// </summary>
		public const string IDS_OFFICE_PROP_HPAIRS_DESC = "A delimited list of heading types and counts for this document, e.g. 'Fonts Used; 5; Design Template; 1; Embedded OLE Servers; 1; Slide Titles; 7.'";
		
		public const string IDS_OFFICE_PROP_TITLEPARTS = "Titles Of Parts";
		/// <summary>
		/// This example lists five names, which lines up with the count of 5 given for Fonts Used
		/// in the Heading Pairs example above.
		/// </summary>
		public const string IDS_OFFICE_PROP_TITLEPARTS_DESC = "A delimited list of the names of the items listed in Heading Pairs, e.g. 'Times New Roman; DINEngschrift Alternate; MrsEavesRoman; DINEngschrift; Arial'";
		
		public const string IDS_OFFICE_PROP_MANAGER = "Manager";
		public const string IDS_OFFICE_PROP_MANAGER_DESC = "The manager of the author of the document.";
		
		public const string IDS_OFFICE_PROP_COMPANY = "Company";
		public const string IDS_OFFICE_PROP_COMPANY_DESC = "The company for which the author of the document works.";
		
		public const string IDS_OFFICE_PROP_LINKS = "Links Up To Date";
		public const string IDS_OFFICE_PROP_LINKS_DESC = "A true/false value indicating if the links in this document are up to date.";
		
		public const string IDS_OFFICE_PROP_SPACECHARS = "Characters (with spaces)";
		public const string IDS_OFFICE_PROP_SPACECHARS_DESC = "The number of characters in the document, including spaces.";

		// Error strings for File System Scan Errors
		public const string IDS_FILEERROR_UNKNOWN		= "system error #{0}";
		/// <summary>
		/// The reasons from here down to too many open files are short lowercase phrases without
		/// format items. IDS_FILEERROR_UNKNOWN just above is the one that takes a number: with 5 it
		/// gives system error #5.
		/// </summary>
		public const string IDS_FILEERROR_FILENOTFOUND	= "file not found";
		public const string IDS_FILEERROR_ENCRYPTED		= "file is encrypted";
		public const string IDS_FILEERROR_SHARING		= "sharing violation";
		public const string IDS_FILEERROR_CORRUPT		= "file corrupt";
		public const string IDS_FILEERROR_ACCESS		= "access violation";
		public const string IDS_FILEERROR_LOCKED		= "file is locked";
		public const string IDS_FILEERROR_TOOMANYOPEN	= "too many open files";
		/// <summary>
		/// {0} takes one argument; formatting with IDS_FILEERROR_SHARING gives Could not open file:
		/// sharing violation. IDS_FOLDER_ERROR on the next line has the same shape for folders.
		/// </summary>
		public const string IDS_FILE_ERROR				= "Could not open file: {0}";
		public const string IDS_FOLDER_ERROR			= "Could not open folder: {0}";

		// others
		public const string IDS_FILE_NOTSPECIFIED		= "no file specified";
		public const string IDS_FILE_TEMPORARY			= "file is temporary";
		public const string IDS_NOERROR					= "NO ERROR";

		// catalog version 2
		// Root
		public const string IDS_FOLDER_LEVEL_ERROR = "You cannot crawl an entire machine or network.";
		/// <summary>
		/// This is the unlimited-depth member of the depth sentences near
		/// IDS_FILE_CRAWL_DEPTH_DESC_1. It takes only the folder in {0} and ends in CR LF like the
		/// others.
		/// </summary>
		public const string IDS_FILE_CRAWL_DEPTH_DESC_ALL = "This crawler will retrieve documents from the '{0}' folder, and all descendant folders (child folders, grandchild folders, etc.).\r\n";

		// ConnectionInfo Registry
		public const string IDS_DOCTYPEMAP_SECTION_FILE_NAME = "File";
		public const string IDS_DOCTYPEMAP_SECTION_FILE_DESC = "The File section is used to map documents by File Extension or Name.";

		// Add/Edit sheets
		public const string IDS_FILE_NOFILE = "Please choose a file.";
		public const string IDS_FOLDER_NOFOLDER = "Please choose a folder.";
		public const string IDS_PAGENAME_BFD_0 = "Select File";
		public const string IDS_PAGENAME_CC_0 = "Select Folder";
		/// <summary>
		/// The two format items are the lower and upper bound, in that order. With 1 and 100 it
		/// reads Please enter a value between 1 and 100.
		/// </summary>
		public const string IDS_OUT_OF_RANGE = "Please enter a value between {0} and {1}.";
		/// <summary>
		/// This is a page file name, not prose. IDS_FILE_PROVIDER_JSP_PAGE near the end is written
		/// all in lowercase, so the two names do not share a casing, and exact case matters
		/// wherever file names are case-sensitive.
		/// </summary>
		public const string IDS_FILE_PROVIDER_ASP_PAGE = "FileOpen.asp";
		
		// FileProvider.FileProvider Registry
		public const string IDS_FORMAT_WORD			= "Microsoft Word";
		public const string IDS_FORMAT_EXCEL		= "Microsoft Excel";
		public const string IDS_FORMAT_POWERPOINT	= "Microsoft PowerPoint";
		public const string IDS_FORMAT_OFFICE		= "Microsoft Office";
		/// <summary>
		/// Windows File here and IDS_FORMAT_UNIX_FILE (Unix File) at the end are separate format
		/// names. The latter spells Unix differently from the IDS_UNIX_ names, which use UNIX.
		/// </summary>
		public const string IDS_FORMAT_FILE			= "Windows File";

		// FileProvider.PTFileControl Registry
		public const string IDS_PTFILECONTROL_DS_0_INVALID = "This page is invalid";

		public const string IDS_PAGENAME_DS_0 = "Configure Impersonation";
		public const string IDS_NOTVALID_NOID = "A User Name file has not been chosen.  Please choose a valid NT User Name.";
		public const string IDS_NOTVALID_PASSWORDS_NOMATCH = "The passwords that you have entered do not match each other.  Please double check the Password and Confirm Password fields.";

		// catalog version 3
		public const string IDS_FORMAT_PDF = "Adobe PDF file";
		public const string IDS_PDF_ACCESSOR_NAME = "Adobe PDF Accessor";
		public const string IDS_PDF_ACCESSOR_DESCRIPTION = "The Adobe PDF Accessor enables Dalrilia to incorporate information stored in files stored in the PDF format.";
        /// <summary>
        /// IDS_ENCRYPTED and IDS_PDF_FIELD_ENCRYPTED both hold Encrypted, so comparing text alone
        /// cannot tell which constant produced it.
        /// </summary>
        public const string IDS_ENCRYPTED = "Encrypted";
		/// <summary>
		/// The PDF field names from here on are paired with the DESC constants that follow the
		/// whole group, not placed next to them. Both groups run in the same order, starting with
		/// Version and ending with file size.
		/// </summary>
		public const string IDS_PDF_FIELD_VERSION = "Version";

		public const string IDS_VALID = "The page is valid";
		public const string IDS_DS_MISSINGLOGIN		= "The NT User Name was not supplied.";
		/// <summary>
		/// This takes the user name in {0} and an error value in {1}. Swapping the arguments puts
		/// the error where the name belongs.
		/// </summary>
		public const string IDS_CANT_LOGIN_USER		= "Unable to log in to Windows as user '{0}' (error '{1}'.)  Please check your login and password.";

		public const string IDS_PDF_FIELD_AUTHOR = "Author";
		public const string IDS_PDF_FIELD_CREATOR = "Creator";
		public const string IDS_PDF_FIELD_PRODUCER = "Producer";
		public const string IDS_PDF_FIELD_CREATION_DATE = "Creation Date";
		public const string IDS_PDF_FIELD_MOD_DATE = "Modified Date";
		public const string IDS_PDF_FIELD_TITLE = "Title";
		public const string IDS_PDF_FIELD_SUBJECT = "Subject";
		public const string IDS_PDF_FIELD_KEYWORD = "Keywords";
		public const string IDS_PDF_FIELD_OPTIMIZED = "Optimized";
		public const string IDS_PDF_FIELD_ENCRYPTED = "Encrypted";
		public const string IDS_PDF_FIELD_USER = "User";
		/// <summary>
		/// This is described as the size the PDF reports about itself, which gives it a label of
		/// its own beside File Bytes and Bytes above.
		/// </summary>
		public const string IDS_PDF_FIELD_FILESIZE = "PDF File Size";

		public const string IDS_PDF_FIELD_VERSION_DESC = "The version of PDF in which this document is encoded"; 
		public const string IDS_PDF_FIELD_AUTHOR_DESC = "The author of the document";
		public const string IDS_PDF_FIELD_CREATOR_DESC = "The name of the software used to create the document, e.g. PageMaker 6.0"; 
		public const string IDS_PDF_FIELD_PRODUCER_DESC = "The name of the software used to produce the file, e.g. Acrobat Distiller 3.0 for Macintosh"; 
		public const string IDS_PDF_FIELD_CREATION_DATE_DESC = "The date on which the document was created"; 
		public const string IDS_PDF_FIELD_MOD_DATE_DESC = "The date on which the document was last modified"; 
		public const string IDS_PDF_FIELD_TITLE_DESC = "The title of the document"; 
		public const string IDS_PDF_FIELD_SUBJECT_DESC = "The subject of the document"; 
		public const string IDS_PDF_FIELD_KEYWORD_DESC = "The keywords stored with the document"; 
		public const string IDS_PDF_FIELD_OPTIMIZED_DESC = "Is the storage optimized?"; 
		public const string IDS_PDF_FIELD_ENCRYPTED_DESC = "Is this file encrypted?"; 
		/// <summary>
		/// The inner quotes are escaped with backslashes, so the stored text contains literal
		/// double quotes around user.
		/// </summary>
		public const string IDS_PDF_FIELD_USER_DESC = "Is this a \"user\" file?"; 
		public const string IDS_PDF_FIELD_FILESIZE_DESC = "The size of the file, as reported by the PDF file itself";

		// NT IMPERSONATION HELP:
		public const string IDS_IMPERSONATIONFAILED	= "Dalrilia was unable to impersonate the NT user '{0}.'  The cause for the failure could not be determined.  Please contact your system administrator.";
		public const string IDS_ERROR_IMPERSONATE_CAPTION		= "Error Impersonating User";

		/// <summary>
		/// {0} takes the user name. IDS_DATASOURCE_DESC_NO_IMPERSONATE further down is the same
		/// sentence with no user and no format item.
		/// </summary>
		public const string IDS_DATASOURCE_DESC	= "This data source accesses the file system as the Windows user {0}.";

		/// <summary>
		/// These are lowercase day names, each ending in a comma. Concatenating all seven gives
		/// monday,tuesday, and so on through sunday, with a comma after the last one as well.
		/// </summary>
		public const string IDS_MON	= "monday,";
		public const string IDS_TUE	= "tuesday,";
		public const string IDS_WED	= "wednesday,";
		public const string IDS_THU	= "thursday,";
		public const string IDS_FRI	= "friday,";
		public const string IDS_SAT	= "saturday,";
		public const string IDS_SUN	= "sunday,";

		// users:
		public const string IDS_IMPERSONATIONFAILED_NOPRIV	= "Dalrilia was unable to impersonate the NT user '{0}' because you do not have sufficient privileges (you may need the 'Act as part of the operating system' user right.)  This dialog will access resources as you, rather than as the NT user specified by the Data Source.  Documents that you choose may not be visible to the Dalrilia system, which may result in a failure to import information into Dalrilia.  Please contact your system administrator for more information.";
		/// <summary>
		/// Both impersonation failure texts here take only the user name, in {0}.
		/// </summary>
		public const string IDS_IMPERSONATIONFAILED_BADINFO	= "Dalrilia was unable to impersonate the NT user '{0}' because the Data Source login or password is incorrect.  Please repair the Data Source before importing documents.";

		// users
		public const string IDS_ERROR_NO_PARSE_USER = "The current user ('{0}') does not appear to be a valid NT user name.  Please choose a new user name.";
		public const string IDS_ERROR_TITLE_NO_PARSE_USER = "Invalid User";
		public const string IDS_EVERYONE = "Everyone";
		public const string IDS_DATASOURCE_DESC_NO_IMPERSONATE	= "This data source accesses the file system.";
        /// <summary>
        /// The UNIX provider and accessor texts mirror the Windows ones near the top. The provider
        /// description swaps Windows for UNIX, and the accessor description says all UNIX files.
        /// </summary>
        public const string IDS_UNIX_FILE_PROVIDER_NAME = "UNIX File System";
        public const string IDS_UNIX_FILE_PROVIDER_DESCRIPTION = "The File Provider provides access to files in the UNIX file system.";
        public const string IDS_UNIX_FILE_ACCESSOR_NAME = "UNIX File Accessor";
        public const string IDS_UNIX_FILE_ACCESSOR_DESCRIPTION = "The File Accessor is used to generically access all UNIX files.  It enables Dalrilia to access file system properties (such as File Name), but does not attempt to extract metadata from the file.";
		public const string IDS_FILE_PROVIDER_JSP_PAGE = "fileopen.jsp";
		public const string IDS_FORMAT_UNIX_FILE = "Unix File";
    }
}
