/*
 * Builds a fixed table of 37 seed row descriptors for the PTSERVERCONFIG table, one per server
 * setting, each carrying five column items (SETTINGID, NAME, ISCACHEABLE, VALUETYPE and VALUE)
 * whose values are written as SQL literal text. Get45ServerConfigSeedInfo is the only method here
 * and keeps no state of its own. Its two parameters are passed unchanged, together with each row's
 * setting ID and the constant 4.5, to GetServerConfigRowVersion, whose result becomes that row's
 * version. That helper runs once per row, 37 times in all, in the order the rows are assigned, and
 * each call receives the same missingRows list. The array comes back in that same order, so
 * callers that walk it see the rows exactly as written below.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;

namespace com.dalrilia.server.impl.admin
{
	public partial class PTUpgradeSeedRowInfo
	{
		/// <summary>
		/// Returns a newly allocated array on every call, so callers may keep or change it without
		/// affecting later calls. There are no null checks on dVersionTo or missingRows here; both
		/// go straight to GetServerConfigRowVersion, so their handling depends entirely on that
		/// helper. The 4.5 passed with every row is the same for the whole table, while the first
		/// argument differs per row and must match the SETTINGID written into that row.
		/// </summary>
		public static PTUpgradeSeedRowInfo[] Get45ServerConfigSeedInfo(double dVersionTo,XPArrayList missingRows)
		{
			// The size must equal the number of rows assigned below, from rows[0] to rows[36].
			// Adding a row without raising it throws IndexOutOfRangeException. Raising it without
			// assigning the new slot leaves a null entry in the returned array.
			PTUpgradeSeedRowInfo[] rows = new PTUpgradeSeedRowInfo[37];
			// Every row follows this pattern. The SETTINGID item is built with 5.0 and all other
			// items with 4.5. The integer argument is 1 for the unquoted values (SETTINGID,
			// ISCACHEABLE, VALUETYPE) and 0 for NAME and VALUE. The final flag is true only on
			// SETTINGID. The setting ID appears twice, once for GetServerConfigRowVersion and once
			// inside SETTINGID, so editing one without the other makes them disagree. In C# the
			// escaped literal is the string 'C:\Dalrilia', with a single backslash.
			rows[0] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(1, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(1), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'dalrilia server install path'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'C:\\Dalrilia'", false, 0, false)
			});
			// VALUE here is the bare text NULL, with no surrounding single quotes, unlike the
			// quoted string values elsewhere. Setting 2 therefore has a name but no default value.
			rows[1] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(2, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(2), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'dalrilia web server URL'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// Same shape as setting 2: VALUETYPE 8, cacheable, and a bare NULL for VALUE.
			rows[2] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(3, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(3), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'display files directory URL'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// Setting 4 is the last ID in the first run 1 to 4. The next row jumps to ID 8.
			rows[3] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(4, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(4), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'open federated search page URL'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// From here on the array index no longer equals the setting ID: rows[4] holds setting
			// 8, because no row in this table uses IDs 5 to 7. Look rows up by SETTINGID, not by
			// position.
			rows[4] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(8, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(8), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'image files path'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// Another VALUETYPE 8 setting with a bare NULL value. It starts the run of literal IDs
			// 8 to 20 that fills rows[4] through rows[16].
			rows[5] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(9, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(9), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'issues path'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// The first row with VALUETYPE 3. Its VALUE '1' is still wrapped in single quotes even
			// though it is digits. VALUE gets quotes whatever VALUETYPE says, while ISCACHEABLE
			// and VALUETYPE never do.
			rows[6] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(10, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(10), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'allow new user creation to all'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
			});
			// Setting 11 seeds the quoted value '10' under VALUETYPE 3.
			rows[7] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(11, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(11), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'time window for tracking bad logons'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'10'", false, 0, false)
			});
			// Setting 12 seeds '20'. Setting 53 at the end of the table seeds the same text.
			rows[8] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(12, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(12), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of failed logons to lock account'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'20'", false, 0, false)
			});
			// Setting 13 seeds '1', the same text used by settings 10 and 14.
			rows[9] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(13, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(13), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'minutes for an account to remain locked'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
			});
			// Setting 14 seeds '1'. This row sits between settings 11 to 13 and setting 15 only by
			// ID order; nothing in this method links their values.
			rows[10] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(14, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(14), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'enable account locking'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
			});
			// The first row whose ISCACHEABLE is "0" rather than "1". Only settings 15, 43 and 44
			// in this table use 0. The value '60' is quoted like every other non-NULL VALUE.
			rows[11] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(15, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(15), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'days before job logs should be expired'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "0", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'60'", false, 0, false)
			});
			// Setting 16 seeds the quoted text '0', which is a real value and not the bare NULL
			// used for unset paths.
			rows[12] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(16, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(16), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'audit config'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'0'", false, 0, false)
			});
			// Setting 17 is a VALUETYPE 8 row left at a bare NULL.
			rows[13] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(17, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(17), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'audit archive path'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// Setting 18 seeds '7'. Setting 19 follows with '30'.
			rows[14] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(18, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(18), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'days in database'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'7'", false, 0, false)
			});
			// Setting 19 seeds '30', the same text as setting 33 further down.
			rows[15] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(19, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(19), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'days in archive'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'30'", false, 0, false)
			});
			// Setting 20 closes the literal run 8 to 20. The next four rows take their IDs from
			// named constants instead of numbers.
			rows[16] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(20, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(20), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'enable legacy MyPortal access'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
			});
			// The ID comes from PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME, and the
			// same constant feeds both GetServerConfigRowVersion and SETTINGID, so the two stay in
			// step if the constant's value changes. Its number is not written in this method. The
			// default VALUE is 'localhost'.
			rows[17] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'query host name'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'localhost'", false, 0, false)
			});
			// Uses the query port constant for both the version lookup and SETTINGID. The port is
			// seeded as the quoted text '15244' under VALUETYPE 3.
			rows[18] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'query port number'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'15244'", false, 0, false)
			});
			// Uses the indexing host constant for both ID uses, seeded as 'localhost' like the
			// query host.
			rows[19] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_HOST_NAME, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_HOST_NAME), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'indexing host name'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'localhost'", false, 0, false)
			});
			// Uses the indexing port constant for both ID uses. It seeds '15244', the same text as
			// the query port row.
			rows[20] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_PORT_NUMBER, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_PORT_NUMBER), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'indexing port number'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'15244'", false, 0, false)
			});
			// Literal IDs resume at 32 and run without gaps to 44 across rows[21] to rows[33].
			// Setting 32 seeds '100'.
			rows[21] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(32, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(32), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of cards in a bulk import'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'100'", false, 0, false)
			});
			// Setting 33 seeds '30' under VALUETYPE 3.
			rows[22] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(33, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(33), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of document summary tokens'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'30'", false, 0, false)
			});
			// Setting 34 seeds '15'.
			rows[23] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(34, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(34), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of tokens in kwic window'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'15'", false, 0, false)
			});
			// Setting 35 seeds '3'.
			rows[24] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(35, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(35), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'maximum number of kwics to display'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'3'", false, 0, false)
			});
			// Setting 36 seeds '1000000'. Setting 37 carries the same text.
			rows[25] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(36, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(36), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'maximum number of document bytes in a bulk import'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1000000'", false, 0, false)
			});
			// Setting 37 seeds '1000000', matching setting 36.
			rows[26] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(37, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(37), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'maximum number of bytes in an encoded document'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1000000'", false, 0, false)
			});
			// Setting 38 seeds '10000'.
			rows[27] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(38, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(38), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'maximum number of terms retrieved per document'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'10000'", false, 0, false)
			});
			// Setting 39 goes back to VALUETYPE 8 and seeds the quoted text 'en-US'.
			rows[28] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(39, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(39), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'default locale'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'en-US'", false, 0, false)
			});
			// Setting 40 seeds 'Europe/London' under VALUETYPE 8, in the Region/City form of the
			// tz database.
			rows[29] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(40, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(40), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'default timezone'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'Europe/London'", false, 0, false)
			});
			// Setting 41 uses VALUETYPE 3 and seeds the quoted text '1252'.
			rows[30] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(41, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(41), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'default charset'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1252'", false, 0, false)
			});
			// Setting 42 is a VALUETYPE 8 row left at a bare NULL.
			rows[31] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(42, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(42), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'naming authority'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// One of the three rows with ISCACHEABLE "0". It seeds '0'.
			rows[32] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(43, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(43), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'numeric auth enabled'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "0", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'0'", false, 0, false)
			});
			// Setting 44 matches setting 43 in every column except ID and NAME: ISCACHEABLE "0",
			// VALUETYPE 3 and VALUE '0'.
			rows[33] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(44, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(44), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'numeric auth auto assign enabled'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "0", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'0'", false, 0, false)
			});
			// Uses the failover query host constant for both ID uses. Unlike the primary query
			// host, which seeds 'localhost', its VALUE is a bare NULL.
			rows[34] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_HOST_NAME, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_HOST_NAME), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'failover query host name'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// The only VALUETYPE 3 row whose VALUE is a bare NULL rather than quoted digits. Code
			// that reads this table cannot rely on VALUETYPE 3 rows always holding a number
			// string.
			rows[35] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_PORT_NUMBER, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_PORT_NUMBER), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'failover query port number'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
			});
			// Fills the last slot, index 36, with the highest literal ID, 53. Any row added after
			// it needs the array size at the top raised to match.
			rows[36] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", PTUpgradeSeedRowInfo.GetServerConfigRowVersion(53, 4.5, dVersionTo, missingRows), new PTUpgradeSeedItemInfo[]
			{
				new PTUpgradeSeedItemInfo("SETTINGID", 5.0, com.dalrilia.openfoundation.util.XPConvert.ToString(53), false, 1, true),
				new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of cards in an update request'", false, 0, false),
				new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
				new PTUpgradeSeedItemInfo("VALUE", 4.5, "'20'", false, 0, false)
			});
			// Every index from 0 to 36 is assigned above, so the returned array holds no null
			// entries while its size and the assignments stay in step.
			return rows;
		}
	}
}
