/*
 * Builds the fixed list of 118 seed rows for the upgrade from 6.0. Each row names a table and
 * lists its columns, and each column item carries a value string, a flag, a small integer and a
 * second flag. Every row and item is tagged 6d. The rows come in clusters around one object: a
 * main row such as PTPAGES, PTJOBS, PTGADGETS or PTWEBSERVICES, then companion rows in
 * PTSEARCHSTATUS, PTOBJECTPROPERTIES, the security tables, PTMIGRATION and PTADMINFOLDEROBJECTS
 * that repeat its OBJECTID and CLASSID. Later clusters point back at earlier ones by id. For
 * example, web service 30 names server 30, gadget 30 names web service 30, and object 110 names
 * gadget 30 as its HEADERID. Get60SeedInfo allocates the array, fills each slot by index and
 * returns it, with no state kept beyond that array.
 */
namespace com.dalrilia.server.impl.admin {
	/// <summary>
	/// PTUpgradeSeedRowInfo class used in creating seed data
	/// </summary>
	public partial class PTUpgradeSeedRowInfo {
		///<summary>
		/// Data used when upgrading from 6.0 to later releases.
		///</summary>
		private static PTUpgradeSeedRowInfo[] Get60SeedInfo(){
			// The length must equal the number of slots assigned below, which are indexes 0
			// through 117 with no gaps. Adding a row without raising the size throws
			// IndexOutOfRangeException at the new assignment. Raising the size without filling the
			// new slot leaves a null element in the returned array. The simplest way to add a row
			// is to append it at index 118 and bump the size to 119, so the existing slot numbers,
			// which several comments below cite, stay valid.
			PTUpgradeSeedRowInfo[] aSeedInfo = new PTUpgradeSeedRowInfo[118];
			// Each row pairs a table name and 6d with one item per column, and each item gives the
			// column name, 6d, a value string, a flag, an integer and a second flag. Text, GUID
			// and XML values carry their own single quotes, while numbers and NULL are bare. In
			// this array the first flag is set only where the value string is empty. The integer
			// is broadly 0 for quoted text, 1 for numbers, 2 for the time columns and 3 for GUIDs
			// and XML. This page 51 row flags only OBJECTID with the final argument.
			aSeedInfo[0] = new PTUpgradeSeedRowInfo("PTPAGES", 6d, new PTUpgradeSeedItemInfo[] { 
																									new PTUpgradeSeedItemInfo("OBJECTID", 6d, "51", false, 1, true),
																									new PTUpgradeSeedItemInfo("FOLDERID", 6d, "200", false, 1, false),
																									new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("NAME", 6d, "'Global Page'", false, 0, false),
																									new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'This page is used to get portlet content on all pages except my pages and community pages.'", false, 0, false),
																									new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																									new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																									new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																									new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("TOPICPOS", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("PAGETYPE", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("PAGETEMPLATEID", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("INHERITPAGETEMP", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("NOTDELETABLE", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("MARKEDFORDELETE", 6d, "0", false, 1, false)
																								}
				);
				// Search status companion for page 51. CLASSID 514 is the class paired with pages
				// 51 and 52 in every companion row of their clusters. Both CLASSID and OBJECTID
				// carry the final flag, while STATUS does not. LASTMODIFIED_T has an empty value
				// with the first flag set, in the same form as CREATED and LASTMODIFIED in the
				// page row.
				aSeedInfo[1] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "51", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Places page 51 in folder 200, the same FOLDERID written in its PTPAGES row. The
				// two values are separate literals, so changing the folder in one row leaves the
				// other as it was.
				aSeedInfo[2] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "51", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "200", false, 1, false)
																												 }
				);
				// First of two security rows for page 51. OBJECTID, CLASSID and GROUPID all carry
				// the final flag. GROUPID is the only one of them that differs from the next slot,
				// so the two rows are told apart by group: here group 1 with ACCESSLEVEL 1.
				aSeedInfo[3] = new PTUpgradeSeedRowInfo("PTPAGESECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "51", false, 1, true),
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																												new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											}
				);
				// Second security row for page 51, giving group 51 ACCESSLEVEL 1. Group 51 recurs
				// in most security clusters below, usually paired with a group 1 row for the same
				// object and class.
				aSeedInfo[4] = new PTUpgradeSeedRowInfo("PTPAGESECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "51", false, 1, true),
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																												new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											}
				);
				// Migration row for page 51. Unlike the other tables, PTMIGRATION leaves the final
				// flag off OBJECTID and CLASSID and sets it on UUID. The UUID is a braced, quoted
				// value with integer 3. Each PTMIGRATION row in this array carries a different
				// UUID.
				aSeedInfo[5] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																										new PTUpgradeSeedItemInfo("OBJECTID", 6d, "51", false, 1, false),
																										new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, false),
																										new PTUpgradeSeedItemInfo("UUID", 6d, "'{701195E9-DA1F-4103-B9B4-9C1083183C87}'", false, 3, true)
																									}
				);
				// Page 52, laid out column for column like page 51, in the same folder 200, with
				// PAGETYPE 1 and NOTDELETABLE 1. Slots 7 to 11 mirror slots 1 to 5 with 52 in
				// place of 51, apart from one access level.
				aSeedInfo[6] = new PTUpgradeSeedRowInfo("PTPAGES", 6d, new PTUpgradeSeedItemInfo[] { 
																									new PTUpgradeSeedItemInfo("OBJECTID", 6d, "52", false, 1, true),
																									new PTUpgradeSeedItemInfo("FOLDERID", 6d, "200", false, 1, false),
																									new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("NAME", 6d, "'Diagnostic Page'", false, 0, false),
																									new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'This page is used to check the status of the remote servers.'", false, 0, false),
																									new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																									new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																									new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																									new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("TOPICPOS", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("PAGETYPE", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("PAGETEMPLATEID", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("INHERITPAGETEMP", 6d, "0", false, 1, false),
																									new PTUpgradeSeedItemInfo("NOTDELETABLE", 6d, "1", false, 1, false),
																									new PTUpgradeSeedItemInfo("MARKEDFORDELETE", 6d, "0", false, 1, false)
																								}
				);
				// Search status companion for page 52, identical to slot 1 except for OBJECTID.
				aSeedInfo[7] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "52", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Places page 52 in folder 200 under class 514, matching the FOLDERID in its
				// PTPAGES row.
				aSeedInfo[8] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "52", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "200", false, 1, false)
																												 }
				);
				// Group 1 gets ACCESSLEVEL 15 on page 52, while the same group has only 1 on page
				// 51. Apart from OBJECTID, this is the only value that separates the two page
				// clusters' security rows.
				aSeedInfo[9] = new PTUpgradeSeedRowInfo("PTPAGESECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "52", false, 1, true),
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																												new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											}
				);
				// Group 51 keeps ACCESSLEVEL 1 on page 52, the same as on page 51.
				aSeedInfo[10] = new PTUpgradeSeedRowInfo("PTPAGESECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "52", false, 1, true),
																												 new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, true),
																												 new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												 new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											 }
				);
				// Migration row for page 52, with its own UUID. As in slot 5, OBJECTID and CLASSID
				// are left unflagged.
				aSeedInfo[11] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "52", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{C51873AE-9ADB-4d27-AE86-AD2B2A8B9B76}'", false, 3, true)
																										}
				);
				// Starts the cluster for object 102, whose companion rows use CLASSID 58, and only
				// OBJECTID carries the final flag. COMMANDLINE1 is the only command line with a
				// value. Its inner double quotes are C# escapes inside the single-quoted literal.
				// COMMANDLINE2 to COMMANDLINE8 are bare NULL with integer 0. The PTJOBLISTS row at
				// slot 22 refers back to this object by class 58 and id 102.
				aSeedInfo[12] = new PTUpgradeSeedRowInfo("PTEXTOPERATIONS", 6d, new PTUpgradeSeedItemInfo[] { 
																													new PTUpgradeSeedItemInfo("OBJECTID", 6d, "102", false, 1, true),
																													new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false),
																													new PTUpgradeSeedItemInfo("NAME", 6d, "'Bulk Subscriber'", false, 0, false),
																													new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'This is an external operation that subscribes users to communities and groups. It is run by the Bulk Subscribe Editor.'", false, 0, false),
																													new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																													new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																													new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																													new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																													new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																													new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																													new PTUpgradeSeedItemInfo("IMAGEUUID", 6d, "NULL", false, 3, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE1", 6d, "'\"BulkSubscriber.bat\" <security_token>'", false, 0, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE2", 6d, "NULL", false, 0, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE3", 6d, "NULL", false, 0, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE4", 6d, "NULL", false, 0, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE5", 6d, "NULL", false, 0, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE6", 6d, "NULL", false, 0, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE7", 6d, "NULL", false, 0, false),
																													new PTUpgradeSeedItemInfo("COMMANDLINE8", 6d, "NULL", false, 0, false),
																													new PTUpgradeSeedItemInfo("RUNASUSER", 6d, "'NOUSER'", false, 0, false),
																													new PTUpgradeSeedItemInfo("RUNASPASSWORD", 6d, "'NOPASSWORD'", false, 0, false)
																												}
				);
				// Files object 102 in folder 6, the folder also used by jobs 8, 7 and 9 below.
				aSeedInfo[13] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "102", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "58", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false)
																												 }
				);
				// Property bag for object 102. PROPERTIES1 holds an empty PTBAG document and
				// PROPERTIES2 holds a single space. PAGENUMBER carries the final flag along with
				// OBJECTID and CLASSID. Objects 30 and 32 further down use PAGENUMBER 0, 1, 2 and
				// up to 3 to spread one bag over several rows of this table.
				aSeedInfo[14] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "102", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "58", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Gives only group 1 access to object 102, at ACCESSLEVEL 15; unlike the page
				// clusters, no group 51 row follows.
				aSeedInfo[15] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "102", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "58", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Migration row for object 102 under class 58.
				aSeedInfo[16] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "102", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "58", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{023D32EA-207E-4384-B7B3-2F48A1E44312}'", false, 3, true)
																										}
				);
				// Job 8 in folder 6, whose companion rows use class 256. LASTRUNTIME is a bare
				// NULL with integer 2. NEXTRUNTIME has an empty value with the first flag set, the
				// same form as CREATED and LASTMODIFIED.
				aSeedInfo[17] = new PTUpgradeSeedRowInfo("PTJOBS", 6d, new PTUpgradeSeedItemInfo[] { 
																										new PTUpgradeSeedItemInfo("OBJECTID", 6d, "8", false, 1, true),
																										new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false),
																										new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("NAME", 6d, "'Bulk Subscriptions'", false, 0, false),
																										new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'This job subscribes users in bulk to the communities and portlets set in the Bulk Subscribe editor.'", false, 0, false),
																										new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																										new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																										new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																										new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("LASTRUNTIME", 6d, "NULL", false, 2, false),
																										new PTUpgradeSeedItemInfo("NEXTRUNTIME", 6d, "", true, 2, false)
			}
				);
				// Search status for job 8. CLASSID 256 is also the class of jobs 7 and 9 in all of
				// their companion rows.
				aSeedInfo[18] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "8", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Job 8's bag fits entirely in PROPERTIES1, with a LOGLEVEL entry and a SCHEDULE
				// object. PROPERTIES2 is the single-space filler and PAGENUMBER is 0.
				aSeedInfo[19] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "8", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><I N=\"LOGLEVEL\">3</I><O N=\"SCHEDULE\"><I N=\"TYPE\">0</I><I N=\"RECURRENCE\">1</I><I N=\"BLOCKEDTIMES\">0</I></O></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Migration row for job 8 under class 256.
				aSeedInfo[20] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "8", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{75B705AC-1915-0399-C83A-288E79118000}'", false, 3, true)
																										}
				);
				// Files job 8 in folder 6, matching the FOLDERID in its PTJOBS row.
				aSeedInfo[21] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "8", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false)
																												 }
				);
				// Links job 8 to object 102: OPCLASSID 58 and OPOBJECTID 102 match the cluster in
				// slots 12 to 16. JOBID and LISTINDEX are the flagged columns, and this job has a
				// single entry at LISTINDEX 0.
				aSeedInfo[22] = new PTUpgradeSeedRowInfo("PTJOBLISTS", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("JOBID", 6d, "8", false, 1, true),
																											new PTUpgradeSeedItemInfo("OPCLASSID", 6d, "58", false, 1, false),
																											new PTUpgradeSeedItemInfo("OPOBJECTID", 6d, "102", false, 1, false),
																											new PTUpgradeSeedItemInfo("LISTINDEX", 6d, "0", false, 1, true)
																										}
				);
				// Security row for job 8, giving group 1 ACCESSLEVEL 15; no other group is listed
				// for this job.
				aSeedInfo[23] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "8", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Job 7, built like job 8 with the same folder, owner and time columns but a
				// different name and description. Object id 7 is also used by the PTGADGETS row at
				// slot 42, so companion rows for the two objects differ only in CLASSID: 256 here
				// and 43 there.
				aSeedInfo[24] = new PTUpgradeSeedRowInfo("PTJOBS", 6d, new PTUpgradeSeedItemInfo[] { 
																										new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																										new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false),
																										new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("NAME", 6d, "'Dynamic Membership Update Agent'", false, 0, false),
																										new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'This job updates dynamic Dalrilia group memberships'", false, 0, false),
																										new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																										new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																										new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																										new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("LASTRUNTIME", 6d, "NULL", false, 2, false),
																										new PTUpgradeSeedItemInfo("NEXTRUNTIME", 6d, "", true, 2, false)
			}
				);
				// Search status for job 7 under class 256.
				aSeedInfo[25] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Job 7's bag holds only a SCHEDULE object. Apart from its TYPE value, it is the
				// same text as job 9's bag at slot 105. The escaped double quotes inside do not
				// clash with the surrounding single quotes.
				aSeedInfo[26] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><O N=\"SCHEDULE\"><D N=\"START\">1/1/1999 12:00:00</D><I N=\"TYPE\">3</I><I N=\"BLOCKEDTIMES\">0</I><D N=\"STOP\">1/1/2999 12:00:00</D><I N=\"CONTINUEONERRORS\">1</I><I N=\"RECURRENCE\">1</I></O></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Migration row for job 7 under class 256.
				aSeedInfo[27] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{4AECEB0E-3661-4067-B5FA-53704AE22F8E}'", false, 3, true)
																										}
				);
				// Files job 7 in folder 6.
				aSeedInfo[28] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false)
																												 }
				);
				// Job list entry for job 7 at LISTINDEX 0. It names OPOBJECTID 105 with OPCLASSID
				// 0, unlike the class 58 entries given to jobs 8 and 9.
				aSeedInfo[29] = new PTUpgradeSeedRowInfo("PTJOBLISTS", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("JOBID", 6d, "7", false, 1, true),
																											new PTUpgradeSeedItemInfo("OPCLASSID", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("OPOBJECTID", 6d, "105", false, 1, false),
																											new PTUpgradeSeedItemInfo("LISTINDEX", 6d, "0", false, 1, true)
																										}
				);
				// Security row for job 7, giving group 1 ACCESSLEVEL 15.
				aSeedInfo[30] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Activity 43. The PTACTIVITIES row has no folder, owner or time columns, only
				// NAME, DESCRIPTION and a quoted URI string, and only OBJECTID is flagged.
				aSeedInfo[31] = new PTUpgradeSeedRowInfo("PTACTIVITIES", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "43", false, 1, true),
																												new PTUpgradeSeedItemInfo("NAME", 6d, "'Access Experience Rules Manager'", false, 0, false),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Allows users to access Experience Rules Manager'", false, 0, false),
																												new PTUpgradeSeedItemInfo("URI", 6d, "'uri://uri.dalrilia.com/activity/access/subportalrulesmanager'", false, 0, false)
																											}
				);
				// Migration row for activity 43, under CLASSID 6.
				aSeedInfo[32] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "43", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "6", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{BA00F6A0-873C-427e-AD9B-17E7AF7AABE1}'", false, 3, true)
																										}
				);
				// Grants activity 43 to group 1. Both columns carry the final flag, and the table
				// has no access level column.
				aSeedInfo[33] = new PTUpgradeSeedRowInfo("PTACTIVITYSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																													new PTUpgradeSeedItemInfo("ACTIVITYID", 6d, "43", false, 1, true),
																													new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true)
																												}
				);
				// User type 0 and its text description; TYPE is the flagged column.
				aSeedInfo[34] = new PTUpgradeSeedRowInfo("PTUSERTYPES", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("TYPE", 6d, "0", false, 1, true),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Regular'", false, 0, false)
																											}
				);
				// User type 1. The PTUSERS row at slot 111 sets USERTYPE 1, the value defined
				// here.
				aSeedInfo[35] = new PTUpgradeSeedRowInfo("PTUSERTYPES", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("TYPE", 6d, "1", false, 1, true),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Guest'", false, 0, false)
																											}
				);
				// Profile page 1 in folder 4, with POSITION 0 and ISPRIVATE 1. DESCRIPTION is a
				// bare NULL with integer 0, the text kind, rather than a quoted string. Its
				// companion rows use CLASSID 59.
				aSeedInfo[36] = new PTUpgradeSeedRowInfo("PTPROFILEPAGES", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "1", false, 1, true),
																												new PTUpgradeSeedItemInfo("POSITION", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("ISPRIVATE", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("FOLDERID", 6d, "4", false, 1, false),
																												new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("NAME", 6d, "'Credential Vault'", false, 0, false),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "NULL", false, 0, false),
																												new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																												new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false)
																											}
				);
				// Migration row for profile page 1 under class 59. OBJECTID 1 appears again at
				// slot 110, paired with CLASSID 514 and a different UUID.
				aSeedInfo[37] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "59", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{EA168862-2F0C-4009-B732-B9CA56EE62A1}'", false, 3, true)
																										}
				);
				// Property bag for profile page 1. It holds one PT_PROFILEPAGE_SECTIONS array
				// entry whose DIMS and MAX0 values are written as shown, in a single column on
				// page 0.
				aSeedInfo[38] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "1", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "59", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><A N=\"PT_PROFILEPAGE_SECTIONS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Security pair for profile page 1: group 51 at ACCESSLEVEL 1 here and group 1 at
				// 15 in the next slot. The pair is listed in the opposite order from the page
				// clusters.
				aSeedInfo[39] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "59", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											  }
				);
				// Group 1 at ACCESSLEVEL 15 on profile page 1.
				aSeedInfo[40] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "59", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Maps PROPERTYID 26 to a quoted ATTRIBUTE name, and both columns carry the final
				// flag. No other row in this array uses property 26.
				aSeedInfo[41] = new PTUpgradeSeedRowInfo("PTUSERINFOMAP", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("PROPERTYID", 6d, "26", false, 1, true),
																												new PTUpgradeSeedItemInfo("ATTRIBUTE", 6d, "'IMUser'", false, 0, true),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 3, false)
																											}
				);
				// Gadget 7, the first of three PTGADGETS rows. IMAGEUUID and PROVIDERCLSID share
				// one GUID, which the bag at slot 43 repeats as BROWSERCLSID. It sets WEBSERVICEID
				// 2 and TEMPLATEID 5, while gadgets 30 and 32 use WEBSERVICEID 30 and 32 and
				// TEMPLATEID 0. This row also lists no FLAGS or UUID column, both of which those
				// two gadgets include.
				aSeedInfo[42] = new PTUpgradeSeedRowInfo("PTGADGETS", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																											new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false),
																											new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("NAME", 6d, "'Community Links Portlet'", false, 0, false),
																											new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Community Links Portlet'", false, 0, false),
																											new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																											new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("IMAGEUUID", 6d, "'{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("PROVIDERCLSID", 6d, "'{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("ALIGNMENT", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("GADGETTYPE", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("MANDATORYORDER", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("TEMPLATEID", 6d, "5", false, 1, false),
																											new PTUpgradeSeedItemInfo("WEBSERVICEID", 6d, "2", false, 1, false)
																										}
				);
				// Bag for gadget 7 under class 43, split across two columns. PROPERTIES1 ends
				// partway through a closing tag, and PROPERTIES2 starts with the rest of that tag.
				// Only PROPERTIES1 followed directly by PROPERTIES2 gives a well-formed document,
				// so an edit to one half has to keep that boundary in step with the other.
				aSeedInfo[43] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><O N=\"ADMINSETTINGS\"><I N=\"PTC_ADMINGADGETSETTINGS_NUMPREFS\">0</I><I N=\"PTC_PBAGFORMAT\">9000</I></O><O N=\"PROVIDERINFO\"/><S N=\"BROWSERCLSID\">{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}</'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'S><S N=\"UUID\">{FF54A4FD-76F4-49f2-A152-93D78244BF94}</S></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Search status for gadget 7 under class 43.
				aSeedInfo[44] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Gadget security for gadget 7: group 1 at ACCESSLEVEL 15. The next slot gives
				// group 51 ACCESSLEVEL 3, the same pair used for gadgets 30 and 32.
				aSeedInfo[45] = new PTUpgradeSeedRowInfo("PTGADGETSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 3 on gadget 7.
				aSeedInfo[46] = new PTUpgradeSeedRowInfo("PTGADGETSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "3", false, 1, false)
																											  }
				);
				// Migration row for gadget 7 under class 43.
				aSeedInfo[47] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{809D891A-B0D8-4fdc-B440-173CBEE14F43}'", false, 3, true)
																										}
				);
				// Files gadget 7 in folder 201. Every server, web service and gadget cluster below
				// uses that same folder.
				aSeedInfo[48] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "7", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false)
																												 }
				);
				// Server 30 under class 48. Object id 30 is reused by the web service at slot 55
				// (class 47) and the gadget at slot 63 (class 43). Across this array, OBJECTID
				// alone does not single out an object; only the pair with CLASSID does.
				aSeedInfo[49] = new PTUpgradeSeedRowInfo("PTGCSERVERS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false),
																												new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("NAME", 6d, "'Imageserver Server'", false, 0, false),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Imageserver serving static tag files'", false, 0, false),
																												new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																												new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("PROVIDERCLSID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false)
																											}
				);
				// Group 1 at ACCESSLEVEL 15 on server 30.
				aSeedInfo[50] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 1 on server 30.
				aSeedInfo[51] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											  }
				);
				// Single-page bag for server 30. The URL entry holds a bracketed token that this
				// method writes as shown and does not replace. Server 31 at slot 78 carries the
				// identical bag text.
				aSeedInfo[52] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><I N=\"SENDUSERBASICAUTHENTICATION\">0</I><I N=\"CONTENTSRV\">0</I><S N=\"URL\">[imageserverbaseurl]</S></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Migration row for server 30 under class 48.
				aSeedInfo[53] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{29F0B64A-74B3-11D9-AAC8-91EC5E497716}'", false, 3, true)
																										}
				);
				// Files server 30 in folder 201.
				aSeedInfo[54] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false)
																												 }
				);
				// Web service 30, whose GADGETSERVERID 30 points at the server row at slot 49.
				// USERINTERFACES is a bare NULL here, while web service 32 gives it a quoted
				// value. ENABLED is 1, and the PROVIDERCLSID GUID is the one the servers use.
				aSeedInfo[55] = new PTUpgradeSeedRowInfo("PTWEBSERVICES", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																											new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false),
																											new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("NAME", 6d, "'Navigation Header Web Service'", false, 0, false),
																											new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Web Service for the Header portlet using Navigation Tags file on the imageserver.'", false, 0, false),
																											new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																											new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("ENABLED", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("DISABLEDMSG", 6d, "'This portlet has been temporarily disabled.'", false, 0, false),
																											new PTUpgradeSeedItemInfo("GADGETSERVERID", 6d, "30", false, 1, false),
																											new PTUpgradeSeedItemInfo("USERINTERFACES", 6d, "NULL", false, 0, false),
																											new PTUpgradeSeedItemInfo("CARDSUBMITTYPE", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("PROVIDERCLSID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("PERSONALIZATION", 6d, "0", false, 1, false)
																										}
				);
				// First of three property pages for web service 30 under class 47. The bag runs
				// across PAGENUMBER 0, 1 and 2, and each row splits its share between PROPERTIES1
				// and PROPERTIES2. The cuts fall inside tags and even inside element names.
				// Joining page 0's two columns, then page 1's, then page 2's rebuilds the
				// document. Here PROPERTIES1 ends on a lone opening angle bracket that PROPERTIES2
				// completes.
				aSeedInfo[56] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><O N=\"PROVIDERINFO\"><A N=\"PTC_HTTPGADGET_USERINFOSETTINGS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><I N=\"PTC_HTTPGADGET_SENDCOMMUNITYACL\">0</I><I N=\"PTC_HTTPGADGET_SENDPAGEID\">0</I><'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'I N=\"PTC_HTTPGADGET_MINC\">0</I><I N=\"PTC_HTTPGADGET_SENDTIMEZONE\">0</I><I N=\"PTC_HTTPGADGET_TIMEOUT\">5000</I><I N=\"PTC_HTTP_SESSION\">0</I><S N=\"PTC_HTTPGADGET_URL\">dalrilia/portal/private/tagnav/header.html</S><S N=\"PTC_HTTPGADGET_SUMMARYURL\"></S><S N=\"PT'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Page 1 of the bag. PROPERTIES1 picks up mid-name where page 0's PROPERTIES2
				// stopped, and PROPERTIES2 finishes the element value that PROPERTIES1 left open.
				// Any fragment can change length, but the text must still read as one document
				// when concatenated in page and column order.
				aSeedInfo[57] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'C_HTTPGADGET_PREFSURL\"></S><S N=\"PTC_HTTPGADGET_ADMINPREFSURL\"></S><A N=\"PTC_HTTPGADGET_PROXYSPACE\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><I N=\"PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION\">0</I><I N=\"PTC_HTTPGADGET_HIDEERR\">1</I><I N=\"PTC_PBAGFORMAT\">6001'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'</I><S N=\"PTC_HTTPGADGET_MIGRATIONURL\"></S><I N=\"PTC_HTTPCWS_SUPPORTSACLIMPORT\">0</I><S N=\"PTC_HTTPGADGET_HELPURL\"></S><I N=\"PTC_HTTPGADGET_LOGINTOKENVALID\">5</I><A N=\"PTC_HTTPGADGET_ACTIVITYRIGHTS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><I N=\"PTC_HTTPCWS'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "1", false, 1, true)
																													}
				);
				// Last page of web service 30's bag. It closes the PROVIDERINFO object and the bag
				// itself at the end of PROPERTIES2.
				aSeedInfo[58] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'_SUPPORTSMIRRORING\">0</I><A N=\"PTC_HTTPGADGET_COMMUNITYPREFS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><A N=\"PTC_HTTPGADGET_USERPREFS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><S N=\"PTC_HTTPGADGET_CONFIGURL_USER\"></S><I N=\"PTC_HTTPGADGET_SENDLOGINTOKEN\">0</I>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'<S N=\"PTC_HTTPGADGET_ADMINPREFSURL_TEMPLT\"></S><S N=\"PTC_HTTPGADGET_CONFIGURL_ADMIN\"></S><I N=\"PTC_HTTPGADGET_MAXC\">1728000</I><S N=\"PTC_HTTPGADGET_COMMUNITYPREFSURL\"></S><I N=\"PTC_HTTPGADGET_GATEWAYTIMEOUT\">20000</I></O></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "2", false, 1, true)
																													}
				);
				// Group 1 at ACCESSLEVEL 15 on web service 30.
				aSeedInfo[59] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 1 on web service 30.
				aSeedInfo[60] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											  }
				);
				// Migration row for web service 30 under class 47.
				aSeedInfo[61] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{23E1AA8E-74B3-11D9-AAC8-91EC5E497716}'", false, 3, true)
																										}
				);
				// Files web service 30 in folder 201.
				aSeedInfo[62] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false)
																												 }
				);
				// Gadget 30, tied to web service 30 through WEBSERVICEID. Unlike gadget 7, it
				// lists FLAGS and a bare NULL UUID and has GADGETTYPE 0 and MANDATORYORDER 4. Its
				// IMAGEUUID and PROVIDERCLSID use the GUID shared with servers 30 and 31. Object
				// 110 at slot 70 names this gadget as its HEADERID.
				aSeedInfo[63] = new PTUpgradeSeedRowInfo("PTGADGETS", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																											new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false),
																											new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("NAME", 6d, "'Navigation Tags Header Portlet'", false, 0, false),
																											new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Header portlet showing Navigation Tags'", false, 0, false),
																											new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																											new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("IMAGEUUID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("PROVIDERCLSID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("ALIGNMENT", 6d, "3", false, 1, false),
																											new PTUpgradeSeedItemInfo("GADGETTYPE", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("FLAGS", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "NULL", false, 3, false),
																											new PTUpgradeSeedItemInfo("MANDATORYORDER", 6d, "4", false, 1, false),
																											new PTUpgradeSeedItemInfo("TEMPLATEID", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("WEBSERVICEID", 6d, "30", false, 1, false)
																										}
				);
				// Gadget security for gadget 30: group 1 at ACCESSLEVEL 15.
				aSeedInfo[64] = new PTUpgradeSeedRowInfo("PTGADGETSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 3 on gadget 30, the same as on gadget 7.
				aSeedInfo[65] = new PTUpgradeSeedRowInfo("PTGADGETSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "3", false, 1, false)
																											  }
				);
				// Bag for gadget 30 under class 43. PROPERTIES1 stops just before the closing
				// angle bracket of the PROVIDERINFO start tag, and PROPERTIES2 supplies that
				// bracket and the end of the document. Gadget 32 at slot 93 uses the same two
				// fragments.
				aSeedInfo[66] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><S N=\"BROWSERCLSID\">{61266621-F525-11D3-9BE3-0050DAC4C6FA}</S><O N=\"ADMINSETTINGS\"><I N=\"PTC_PBAGFORMAT\">9000</I><I N=\"PTC_ADMINGADGETSETTINGS_NUMPREFS\">0</I></O><O N=\"PROVIDERINFO\"'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'></O></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Search status for gadget 30 under class 43.
				aSeedInfo[67] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Migration row for gadget 30 under class 43.
				aSeedInfo[68] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{E5301EE2-74B2-11D9-AAC8-91EC5E497716}'", false, 3, true)
																										}
				);
				// Files gadget 30 in folder 201.
				aSeedInfo[69] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "30", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false)
																												 }
				);
				// Object 110 in folder 5, whose companion rows use class 8. HEADERID 30 matches
				// gadget 30, and FOOTERID is 0. FIRSTPAGEID is a bare NULL paired with integer 1,
				// so in this array NULL appears under the numeric kind as well as the text, time
				// and GUID kinds. NAVIGATIONSCHEME is a negative number, written as given.
				aSeedInfo[70] = new PTUpgradeSeedRowInfo("PTSUBPORTALS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "110", false, 1, true),
																												new PTUpgradeSeedItemInfo("FOLDERID", 6d, "5", false, 1, false),
																												new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("NAME", 6d, "'Tag Navigation Experience Definition'", false, 0, false),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'This specifies the settings for the default Experience Definition.'", false, 0, false),
																												new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																												new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("HEADERID", 6d, "30", false, 1, false),
																												new PTUpgradeSeedItemInfo("FOOTERID", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("ACCESSTYPE", 6d, "7", false, 1, false),
																												new PTUpgradeSeedItemInfo("FIRSTPAGETYPE", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("FIRSTPAGEID", 6d, "NULL", false, 1, false),
																												new PTUpgradeSeedItemInfo("NAVIGATIONSCHEME", 6d, "-9", false, 1, false),
																												new PTUpgradeSeedItemInfo("MANDATORYLINKSID", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("RRACCESSTYPE", 6d, "31", false, 1, false)
																											}
				);
				// Migration row for object 110 under class 8.
				aSeedInfo[71] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "110", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "8", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{226A33F1-B328-7171-D513-1D4A2DC43000}'", false, 3, true)
																										}
				);
				// Files object 110 in folder 5, matching its FOLDERID.
				aSeedInfo[72] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "110", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "8", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "5", false, 1, false)
																												 }
				);
				// Group 1 at ACCESSLEVEL 15 on object 110.
				aSeedInfo[73] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "110", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "8", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 1 on object 110.
				aSeedInfo[74] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "110", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "8", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											  }
				);
				// Server 31, a second class 48 server with the same columns and PROVIDERCLSID as
				// server 30. Web service 32 points at it through GADGETSERVERID 31.
				aSeedInfo[75] = new PTUpgradeSeedRowInfo("PTGCSERVERS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "31", false, 1, true),
																												new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false),
																												new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("NAME", 6d, "'Imageserver Server 2'", false, 0, false),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Common Opener & Tag Login Portlet'", false, 0, false),
																												new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																												new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("PROVIDERCLSID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false)
																											}
				);
				// Group 1 at ACCESSLEVEL 15 on server 31.
				aSeedInfo[76] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "31", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 1 on server 31.
				aSeedInfo[77] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "31", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											  }
				);
				// Bag for server 31, the same text as server 30's bag at slot 52, bracketed token
				// included.
				aSeedInfo[78] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "31", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><I N=\"SENDUSERBASICAUTHENTICATION\">0</I><I N=\"CONTENTSRV\">0</I><S N=\"URL\">[imageserverbaseurl]</S></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Migration row for server 31. Its UUID differs from server 30's, so the two class
				// 48 migration rows differ in the flagged UUID column.
				aSeedInfo[79] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "31", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{29F0B64A-74B3-11D9-AAC8-91EC5E497717}'", false, 3, true)
																										}
				);
				// Files server 31 in folder 201.
				aSeedInfo[80] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "31", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "48", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false)
																												 }
				);
				// Web service 32, served by server 31 through GADGETSERVERID. USERINTERFACES holds
				// a quoted value here rather than NULL. The remaining columns follow web service
				// 30.
				aSeedInfo[81] = new PTUpgradeSeedRowInfo("PTWEBSERVICES", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																											new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false),
																											new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("NAME", 6d, "'Tag Login Web Service'", false, 0, false),
																											new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Tag Login Web Service'", false, 0, false),
																											new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																											new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("ENABLED", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("DISABLEDMSG", 6d, "'This portlet has been temporarily disabled.'", false, 0, false),
																											new PTUpgradeSeedItemInfo("GADGETSERVERID", 6d, "31", false, 1, false),
																											new PTUpgradeSeedItemInfo("USERINTERFACES", 6d, "'<http://www.dalrilia.com/uis/section508>'", false, 0, false),
																											new PTUpgradeSeedItemInfo("CARDSUBMITTYPE", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("PROVIDERCLSID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("PERSONALIZATION", 6d, "0", false, 1, false)
																										}
				);
				// First of four bag pages for web service 32. The content repeats web service 30's
				// bag except for the URL entry, but the cuts fall at different points. Here page
				// 0's PROPERTIES2 ends right after the URL element, so pages of the two objects do
				// not line up fragment for fragment.
				aSeedInfo[82] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><O N=\"PROVIDERINFO\"><A N=\"PTC_HTTPGADGET_USERINFOSETTINGS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><I N=\"PTC_HTTPGADGET_SENDCOMMUNITYACL\">0</I><I N=\"PTC_HTTPGADGET_SENDPAGEID\">0</I><'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'I N=\"PTC_HTTPGADGET_MINC\">0</I><I N=\"PTC_HTTPGADGET_SENDTIMEZONE\">0</I><I N=\"PTC_HTTPGADGET_TIMEOUT\">5000</I><I N=\"PTC_HTTP_SESSION\">0</I><S N=\"PTC_HTTPGADGET_URL\">dalrilia/portal/private/taglogin/loginportlet.html</S>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Page 1 of the bag. PROPERTIES1 ends inside an element name and PROPERTIES2
				// completes it, so this page is not a complete fragment on its own.
				aSeedInfo[83] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<S N=\"PTC_HTTPGADGET_SUMMARYURL\"></S><S N=\"PT'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'C_HTTPGADGET_PREFSURL\"></S><S N=\"PTC_HTTPGADGET_ADMINPREFSURL\"></S><A N=\"PTC_HTTPGADGET_PROXYSPACE\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><I N=\"PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION\">0</I><I N=\"PTC_HTTPGADGET_HIDEERR\">1</I><I N=\"PTC_PBAGFORMAT\">6001'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "1", false, 1, true)
																													}
				);
				// Page 2 holds the same text that web service 30 carries in its page 1 PROPERTIES2
				// and page 2 PROPERTIES1, shifted by one column.
				aSeedInfo[84] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'</I><S N=\"PTC_HTTPGADGET_MIGRATIONURL\"></S><I N=\"PTC_HTTPCWS_SUPPORTSACLIMPORT\">0</I><S N=\"PTC_HTTPGADGET_HELPURL\"></S><I N=\"PTC_HTTPGADGET_LOGINTOKENVALID\">5</I><A N=\"PTC_HTTPGADGET_ACTIVITYRIGHTS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><I N=\"PTC_HTTPCWS'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'_SUPPORTSMIRRORING\">0</I><A N=\"PTC_HTTPGADGET_COMMUNITYPREFS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><A N=\"PTC_HTTPGADGET_USERPREFS\"><I N=\"DIMS\">1</I><I N=\"MAX0\">-1</I></A><S N=\"PTC_HTTPGADGET_CONFIGURL_USER\"></S><I N=\"PTC_HTTPGADGET_SENDLOGINTOKEN\">0</I>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "2", false, 1, true)
																													}
				);
				// Page 3 closes the bag in PROPERTIES1. PROPERTIES2 is left as a single space, the
				// same filler the single-page bags use.
				aSeedInfo[85] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<S N=\"PTC_HTTPGADGET_ADMINPREFSURL_TEMPLT\"></S><S N=\"PTC_HTTPGADGET_CONFIGURL_ADMIN\"></S><I N=\"PTC_HTTPGADGET_MAXC\">1728000</I><S N=\"PTC_HTTPGADGET_COMMUNITYPREFSURL\"></S><I N=\"PTC_HTTPGADGET_GATEWAYTIMEOUT\">20000</I></O></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "3", false, 1, true)
																													}
				);
				// Group 1 at ACCESSLEVEL 15 on web service 32.
				aSeedInfo[86] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 1 on web service 32.
				aSeedInfo[87] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "1", false, 1, false)
																											  }
				);
				// Migration row for web service 32 under class 47.
				aSeedInfo[88] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{09A889A4-D510-447f-9CD1-8B1D1A6A2A0F}'", false, 3, true)
																										}
				);
				// Files web service 32 in folder 201.
				aSeedInfo[89] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "47", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false)
																												 }
				);
				// Gadget 32, laid out like gadget 30 but with ALIGNMENT 1 and WEBSERVICEID 32,
				// which ties it to the web service at slot 81.
				aSeedInfo[90] = new PTUpgradeSeedRowInfo("PTGADGETS", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																											new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false),
																											new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("NAME", 6d, "'Tag Login Portlet'", false, 0, false),
																											new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Tag Login Portlet'", false, 0, false),
																											new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																											new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																											new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("IMAGEUUID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("PROVIDERCLSID", 6d, "'{61266621-F525-11D3-9BE3-0050DAC4C6FA}'", false, 3, false),
																											new PTUpgradeSeedItemInfo("ALIGNMENT", 6d, "1", false, 1, false),
																											new PTUpgradeSeedItemInfo("GADGETTYPE", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("FLAGS", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "NULL", false, 3, false),
																											new PTUpgradeSeedItemInfo("MANDATORYORDER", 6d, "4", false, 1, false),
																											new PTUpgradeSeedItemInfo("TEMPLATEID", 6d, "0", false, 1, false),
																											new PTUpgradeSeedItemInfo("WEBSERVICEID", 6d, "32", false, 1, false)
																										}
				);
				// Group 1 at ACCESSLEVEL 15 on gadget 32.
				aSeedInfo[91] = new PTUpgradeSeedRowInfo("PTGADGETSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Group 51 at ACCESSLEVEL 3 on gadget 32.
				aSeedInfo[92] = new PTUpgradeSeedRowInfo("PTGADGETSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "3", false, 1, false)
																											  }
				);
				// Bag for gadget 32: the same two fragments as gadget 30's at slot 66.
				aSeedInfo[93] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																														new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																														new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><S N=\"BROWSERCLSID\">{61266621-F525-11D3-9BE3-0050DAC4C6FA}</S><O N=\"ADMINSETTINGS\"><I N=\"PTC_PBAGFORMAT\">9000</I><I N=\"PTC_ADMINGADGETSETTINGS_NUMPREFS\">0</I></O><O N=\"PROVIDERINFO\"'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "'></O></PTBAG>'", false, 3, false),
																														new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													}
				);
				// Migration row for gadget 32 under class 43.
				aSeedInfo[94] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, false),
																											new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, false),
																											new PTUpgradeSeedItemInfo("UUID", 6d, "'{6ED48701-72CA-47de-9746-ED988AB6A7CB}'", false, 3, true)
																										}
				);
				// Files gadget 32 in folder 201.
				aSeedInfo[95] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "32", false, 1, true),
																													 new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																													 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "201", false, 1, false)
																												 }
				);
				// Property 80 in folder 200, whose companion rows use class 36. VALUETYPE 72 and
				// REFCLASS 33 are plain numbers. PICKTABLE is NULL with the text kind and CARDPROP
				// is NULL with the numeric kind. The PTPROPCLASSMAP row at slot 102 attaches this
				// property to class 43.
				aSeedInfo[96] = new PTUpgradeSeedRowInfo("PTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "80", false, 1, true),
																												new PTUpgradeSeedItemInfo("FOLDERID", 6d, "200", false, 1, false),
																												new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("NAME", 6d, "'Snapshot Query Reference'", false, 0, false),
																												new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Snapshot Query being referenced a portlet'", false, 0, false),
																												new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																												new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("VALUETYPE", 6d, "72", false, 1, false),
																												new PTUpgradeSeedItemInfo("HREF", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("SEARCHABLE", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("READONLYVALUE", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("REFCLASS", 6d, "33", false, 1, false),
																												new PTUpgradeSeedItemInfo("MULTIVALUED", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("VISIBLE", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("MANDATORY", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("PICKTYPE", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("PICKTABLE", 6d, "NULL", false, 0, false),
																												new PTUpgradeSeedItemInfo("CARDPROP", 6d, "NULL", false, 1, false)
																											}
				);
				// Search status for property 80 under class 36.
				aSeedInfo[97] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "36", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "80", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Group 51 at ACCESSLEVEL 3 on property 80; group 1 follows at 15 in the next
				// slot.
				aSeedInfo[98] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "80", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "36", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "51", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "3", false, 1, false)
																											  }
				);
				// Group 1 at ACCESSLEVEL 15 on property 80.
				aSeedInfo[99] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "80", false, 1, true),
																												  new PTUpgradeSeedItemInfo("CLASSID", 6d, "36", false, 1, true),
																												  new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												  new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											  }
				);
				// Migration row for property 80 under class 36.
				aSeedInfo[100] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "80", false, 1, false),
																											 new PTUpgradeSeedItemInfo("CLASSID", 6d, "36", false, 1, false),
																											 new PTUpgradeSeedItemInfo("UUID", 6d, "'{9FFE2F8D-FA7C-8DA2-FAF0-23B2CA344000}'", false, 3, true)
																										 }
				);
				// Files property 80 in folder 200, the folder pages 51 and 52 also use.
				aSeedInfo[101] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "80", false, 1, true),
																													  new PTUpgradeSeedItemInfo("CLASSID", 6d, "36", false, 1, true),
																													  new PTUpgradeSeedItemInfo("FOLDERID", 6d, "200", false, 1, false)
																												  }
				);
				// Maps property 80 to CLASSID 43, the class of the gadget clusters above. Both ids
				// are flagged, and LASTMODIFIED_T uses the empty-value form.
				aSeedInfo[102] = new PTUpgradeSeedRowInfo("PTPROPCLASSMAP", 6d, new PTUpgradeSeedItemInfo[] { 
																												 new PTUpgradeSeedItemInfo("PROPERTYID", 6d, "80", false, 1, true),
																												 new PTUpgradeSeedItemInfo("CLASSID", 6d, "43", false, 1, true),
																												 new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											 }
				);
				// Job 9, the third class 256 job. Unlike jobs 8 and 7, its NEXTRUNTIME is a bare
				// NULL with the first flag clear, rather than an empty value with the flag set.
				aSeedInfo[103] = new PTUpgradeSeedRowInfo("PTJOBS", 6d, new PTUpgradeSeedItemInfo[] { 
																										 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "9", false, 1, true),
																										 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false),
																										 new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																										 new PTUpgradeSeedItemInfo("NAME", 6d, "'Weekly Search Log Reporting'", false, 0, false),
																										 new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'This job generates a summary report on searches run using the search server logs for the previous week'", false, 0, false),
																										 new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																										 new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																										 new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																										 new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																										 new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																										 new PTUpgradeSeedItemInfo("LASTRUNTIME", 6d, "NULL", false, 2, false),
																										 new PTUpgradeSeedItemInfo("NEXTRUNTIME", 6d, "NULL", false, 2, false)
																									 }
				);
				// Search status for job 9 under class 256.
				aSeedInfo[104] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												 new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																												 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "9", false, 1, true),
																												 new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												 new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											 }
				);
				// Job 9's bag is the same text as job 7's at slot 26, apart from the TYPE value
				// inside SCHEDULE.
				aSeedInfo[105] = new PTUpgradeSeedRowInfo("PTOBJECTPROPERTIES", 6d, new PTUpgradeSeedItemInfo[] { 
																														 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "9", false, 1, true),
																														 new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																														 new PTUpgradeSeedItemInfo("PROPERTIES1", 6d, "'<?xml version=\"1.0\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><O N=\"SCHEDULE\"><D N=\"START\">1/1/1999 12:00:00</D><I N=\"TYPE\">5</I><I N=\"BLOCKEDTIMES\">0</I><D N=\"STOP\">1/1/2999 12:00:00</D><I N=\"CONTINUEONERRORS\">1</I><I N=\"RECURRENCE\">1</I></O></PTBAG>'", false, 3, false),
																														 new PTUpgradeSeedItemInfo("PROPERTIES2", 6d, "' '", false, 3, false),
																														 new PTUpgradeSeedItemInfo("PAGENUMBER", 6d, "0", false, 1, true)
																													 }
				);
				// Migration row for job 9 under class 256.
				aSeedInfo[106] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "9", false, 1, false),
																											 new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, false),
																											 new PTUpgradeSeedItemInfo("UUID", 6d, "'{7108C7F4-ED5C-4d07-B04A-09400B1B5393}'", false, 3, true)
																										 }
				);
				// Files job 9 in folder 6.
				aSeedInfo[107] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "9", false, 1, true),
																													  new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																													  new PTUpgradeSeedItemInfo("FOLDERID", 6d, "6", false, 1, false)
																												  }
				);
				// Job list entry for job 9 at LISTINDEX 0, naming an operation with class 58 and
				// object 100.
				aSeedInfo[108] = new PTUpgradeSeedRowInfo("PTJOBLISTS", 6d, new PTUpgradeSeedItemInfo[] { 
																											 new PTUpgradeSeedItemInfo("JOBID", 6d, "9", false, 1, true),
																											 new PTUpgradeSeedItemInfo("OPCLASSID", 6d, "58", false, 1, false),
																											 new PTUpgradeSeedItemInfo("OPOBJECTID", 6d, "100", false, 1, false),
																											 new PTUpgradeSeedItemInfo("LISTINDEX", 6d, "0", false, 1, true)
																										 }
				);
				// Group 1 at ACCESSLEVEL 15 on job 9.
				aSeedInfo[109] = new PTUpgradeSeedRowInfo("PTOBJECTSECURITY", 6d, new PTUpgradeSeedItemInfo[] { 
																												   new PTUpgradeSeedItemInfo("OBJECTID", 6d, "9", false, 1, true),
																												   new PTUpgradeSeedItemInfo("CLASSID", 6d, "256", false, 1, true),
																												   new PTUpgradeSeedItemInfo("GROUPID", 6d, "1", false, 1, true),
																												   new PTUpgradeSeedItemInfo("ACCESSLEVEL", 6d, "15", false, 1, false)
																											   }
				);
				// A migration row for OBJECTID 1 under CLASSID 514, the class of the page
				// clusters. It stands alone in this array, with no companion rows for that pair.
				aSeedInfo[110] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "1", false, 1, false),
																											 new PTUpgradeSeedItemInfo("CLASSID", 6d, "514", false, 1, false),
																											 new PTUpgradeSeedItemInfo("UUID", 6d, "'{BD2263FF-4D85-4c69-A62A-FC1A0631A2AA}'", false, 3, true)
																										 }
				);
				// User 4 in folder 3, with AUTHSOURCEID 1 and USERTYPE 1, the type defined at slot
				// 35. AUTHUNIQUENAME is the same GUID that slot 113 uses as this user's migration
				// UUID, though here it is written with integer 0. Slots 112 to 117 all build on
				// this user.
				aSeedInfo[111] = new PTUpgradeSeedRowInfo("PTUSERS", 6d, new PTUpgradeSeedItemInfo[] { 
																										new PTUpgradeSeedItemInfo("OBJECTID", 6d, "4", false, 1, true),
																										new PTUpgradeSeedItemInfo("FOLDERID", 6d, "3", false, 1, false),
																										new PTUpgradeSeedItemInfo("OWNERID", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("NAME", 6d, "'Nobody'", false, 0, false),
																										new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'Least-privileged user that is not a member of the Everyone group.'", false, 0, false),
																										new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "0", false, 1, false),
																										new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																										new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																										new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																										new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("AUTHSOURCEID", 6d, "1", false, 1, false),
																										new PTUpgradeSeedItemInfo("PASSWORD", 6d, "'<NOBODY_PASSWORD_HASH>'", false, 0, false),
																										new PTUpgradeSeedItemInfo("NAMECRC_A", 6d, "966674980", false, 1, false),
																										new PTUpgradeSeedItemInfo("NAMECRC_B", 6d, "1492064295", false, 1, false),
																										new PTUpgradeSeedItemInfo("LOGINNAME", 6d, "'Nobody'", false, 0, false),
																										new PTUpgradeSeedItemInfo("AUTHUNIQUENAME", 6d, "'{6206935F-9115-6D93-69FD-458C190F0000}'", false, 0, false),
																										new PTUpgradeSeedItemInfo("USERTYPE", 6d, "1", false, 1, false)
																									}
				);
				// Search status for user 4 under CLASSID 1.
				aSeedInfo[112] = new PTUpgradeSeedRowInfo("PTSEARCHSTATUS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("CLASSID", 6d, "1", false, 1, true),
																												new PTUpgradeSeedItemInfo("OBJECTID", 6d, "4", false, 1, true),
																												new PTUpgradeSeedItemInfo("STATUS", 6d, "1", false, 1, false),
																												new PTUpgradeSeedItemInfo("LASTMODIFIED_T", 6d, "", true, 2, false)
																											}
				);
				// Migration row for user 4. Its UUID equals the AUTHUNIQUENAME in the PTUSERS row,
				// and both are plain literals, so changing one without the other puts them out of
				// step.
				aSeedInfo[113] = new PTUpgradeSeedRowInfo("PTMIGRATION", 6d, new PTUpgradeSeedItemInfo[] { 
																											 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "4", false, 1, false),
																											 new PTUpgradeSeedItemInfo("CLASSID", 6d, "1", false, 1, false),
																											 new PTUpgradeSeedItemInfo("UUID", 6d, "'{6206935F-9115-6D93-69FD-458C190F0000}'", false, 3, true)
																										 }
				);
				// Files user 4 in folder 3, matching its FOLDERID.
				aSeedInfo[114] = new PTUpgradeSeedRowInfo("PTADMINFOLDEROBJECTS", 6d, new PTUpgradeSeedItemInfo[] { 
																													  new PTUpgradeSeedItemInfo("OBJECTID", 6d, "4", false, 1, true),
																													  new PTUpgradeSeedItemInfo("CLASSID", 6d, "1", false, 1, true),
																													  new PTUpgradeSeedItemInfo("FOLDERID", 6d, "3", false, 1, false)
																												  }
				);
				// Links user 4 to group -4 with ISSTATIC 1 and ISDYNAMIC 0; USERID and GROUPID are
				// the flagged pair.
				aSeedInfo[115] = new PTUpgradeSeedRowInfo("PTUSERLINKS", 6d, new PTUpgradeSeedItemInfo[] { 
																												new PTUpgradeSeedItemInfo("USERID", 6d, "4", false, 1, true),
																												new PTUpgradeSeedItemInfo("GROUPID", 6d, "-4", false, 1, true),
																												new PTUpgradeSeedItemInfo("ISDYNAMIC", 6d, "0", false, 1, false),
																												new PTUpgradeSeedItemInfo("ISSTATIC", 6d, "1", false, 1, false)
																											}
				);
				// Records group -4, the group from the previous slot, as both CHILDID and
				// PARENTID; both columns are flagged.
				aSeedInfo[116] = new PTUpgradeSeedRowInfo("PTGROUPSINGROUPS", 6d, new PTUpgradeSeedItemInfo[] { 
																													 new PTUpgradeSeedItemInfo("CHILDID", 6d, "-4", false, 1, true),
																													 new PTUpgradeSeedItemInfo("PARENTID", 6d, "-4", false, 1, true)
																												 }
				);
				// Page 103, owned by user 4 and given FOLDERID -4, the group id used in the two
				// slots before it. It lists a bare NULL UUID that pages 51 and 52 leave out, sets
				// ISLOCALIZED 1, and has NOTDELETABLE 0 where those pages have 1.
				aSeedInfo[117] = new PTUpgradeSeedRowInfo("PTPAGES", 6d, new PTUpgradeSeedItemInfo[] { 
																										 new PTUpgradeSeedItemInfo("OBJECTID", 6d, "103", false, 1, true),
																										 new PTUpgradeSeedItemInfo("FOLDERID", 6d, "-4", false, 1, false),
																										 new PTUpgradeSeedItemInfo("OWNERID", 6d, "4", false, 1, false),
																										 new PTUpgradeSeedItemInfo("NAME", 6d, "'Home Page'", false, 0, false),
																										 new PTUpgradeSeedItemInfo("DESCRIPTION", 6d, "'The Home Page'", false, 0, false),
																										 new PTUpgradeSeedItemInfo("ISLOCALIZED", 6d, "1", false, 1, false),
																										 new PTUpgradeSeedItemInfo("LANG", 6d, "'en'", false, 0, false),
																										 new PTUpgradeSeedItemInfo("CREATED", 6d, "", true, 2, false),
																										 new PTUpgradeSeedItemInfo("LASTMODIFIED", 6d, "", true, 2, false),
																										 new PTUpgradeSeedItemInfo("LASTMODIFIEDBY", 6d, "1", false, 1, false),
																										 new PTUpgradeSeedItemInfo("UUID", 6d, "NULL", false, 3, false),
																										 new PTUpgradeSeedItemInfo("TOPICPOS", 6d, "0", false, 1, false),
																										 new PTUpgradeSeedItemInfo("PAGETYPE", 6d, "1", false, 1, false),
																										 new PTUpgradeSeedItemInfo("PAGETEMPLATEID", 6d, "0", false, 1, false),
																										 new PTUpgradeSeedItemInfo("INHERITPAGETEMP", 6d, "0", false, 1, false),
																										 new PTUpgradeSeedItemInfo("NOTDELETABLE", 6d, "0", false, 1, false),
																										 new PTUpgradeSeedItemInfo("MARKEDFORDELETE", 6d, "0", false, 1, false)
																									 }
				);
				// Returns the filled array. Every slot from 0 to 117 was assigned above, so the
				// result holds no null entries, and each call builds new row and item objects.
				return aSeedInfo;
			}


	}
}
