/*
 * Describes rows of seed data for the administration repository, where each row pairs a table name
 * and a version number with an array of column descriptors. Static builders return fixed arrays of
 * rows, and the two section methods gather these arrays into jagged arrays of three sections in a
 * set order. Each ServerConfig row is built from SETTINGID, NAME, ISCACHEABLE, VALUETYPE and VALUE
 * columns. Their values are held as literal text, with string values already wrapped in single
 * quotes. GetServerConfigRowVersion chooses which version a row is filed under: the target version
 * if the setting ID is listed in missingRows, otherwise a default version.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.admin
{
    /**
    * Contains information about a row of seed data.
    */
     
    public partial class PTUpgradeSeedRowInfo
    {
        //----------------------------------------------------------------
        //  public instance members
        //----------------------------------------------------------------
        /**
        * Name of the table to insert row into
        */
        public string pchTableName;
        /**
        * The version number to insert a row as seed data under
        */
        public double fDalriliaVersion;
        /**
        * An array of info about each column to insert
        */
        public PTUpgradeSeedItemInfo[] pColumns;
        /**
        * boolean variables indicating whether the table is optional or not. This is used duing upgrade checks.
        * If optional value is true for a table, it indicates that the missing of the table in database is acceptable.
        */
        public bool bOptional;
        /**
        * constructor
        */
        public  PTUpgradeSeedRowInfo( string sTableNameArg, double dDalriliaVersionArg, PTUpgradeSeedItemInfo[] arrColumnsArg )
        {
            // Keeps the caller's column array by reference and does not copy it, so later changes
            // to that array show through pColumns. This form always sets bOptional to false. The
            // field is public, so a caller can still change it after construction.
            pchTableName = sTableNameArg;
            fDalriliaVersion = dDalriliaVersionArg;
            pColumns = arrColumnsArg;
            bOptional = false;
        }

        /**
        * constructor
        */
        public  PTUpgradeSeedRowInfo(string sTableNameArg, double dDalriliaVersionArg, bool bOptionalArg, PTUpgradeSeedItemInfo[] arrColumnsArg )
        {
            // Same as the three-argument constructor, except that the optional flag comes from the
            // caller. The flag comes before the column array in the argument list, so the two
            // constructors cannot be confused when the flag is given.
            pchTableName = sTableNameArg;
            fDalriliaVersion = dDalriliaVersionArg;
            pColumns = arrColumnsArg;
            bOptional = bOptionalArg;
        }

        /**
         * Gets seed data info for tables in the Administration repository broken
         * into sections
         */
        public static PTUpgradeSeedRowInfo[][] GetSeedInfoSections()
        {
            // The array length is fixed at three, so adding a section means enlarging it. Callers
            // that walk the sections by index see them in this order: first 5.0 part, second 5.0
            // part, then 6.0.
            PTUpgradeSeedRowInfo[][] arrRows = new PTUpgradeSeedRowInfo[3][];

            arrRows[0] = Get50SeedInfo1();
            arrRows[1] = Get50SeedInfo2();
            arrRows[2] = Get60SeedInfo();
            
            return arrRows;
        }
        
		/**
        * Gets seed data info for tables in the ServerConfig section of the 
        * Administration repository. Data in this table is protected from CIV and 
        * may or may not be upgraded.
        */
        public static PTUpgradeSeedRowInfo[][] GetServerConfigSeedInfoSections(double dVersionTo, XPArrayList missingRows)
        {
            // Only the 4.5 builder receives dVersionTo and missingRows, so only that section's
            // versions can depend on the target version and on which rows are missing. The 5.0 and
            // 6.0 sections are built with fixed version numbers. missingRows may be passed as
            // null, and GetServerConfigRowVersion treats null as "nothing missing".
            PTUpgradeSeedRowInfo[][] arrRows = new PTUpgradeSeedRowInfo[3][];

            arrRows[0] = Get45ServerConfigSeedInfo(dVersionTo, missingRows);
            arrRows[1] = Get50ServerConfigSeedInfo();
            arrRows[2] = Get60ServerConfigSeedInfo();
            
            return arrRows;
        }
        
     
        /**
         * Gets the 6.0 ServerConfig rows
         */
        public static PTUpgradeSeedRowInfo[] Get60ServerConfigSeedInfo()
        {
            // The array size must match the number of slots filled below. A slot left unassigned
            // would stay null in the returned array. All four rows use version 6 and setting IDs
            // 75 through 78.
            PTUpgradeSeedRowInfo[] seedRowInfo = new PTUpgradeSeedRowInfo[4];

            // The setting ID is produced with XPConvert.ToString rather than written as a literal.
            // NAME and VALUE are wrapped in single quotes inside the C# string, while ISCACHEABLE
            // and VALUETYPE are bare digits. Every VALUE in this method is quoted text, even when
            // it looks numeric, such as '0' here.
            seedRowInfo[0] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 6, new PTUpgradeSeedItemInfo[]
                                                     {
                                           new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(75), false, 1, true),
                                           new PTUpgradeSeedItemInfo("NAME", 4.5, "'enable experience rules debug mode'", false, 0, false),
                                           new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUE", 4.5, "'0'", false, 0, false)
                                                     }
            );
            // Differs from the previous row only in setting ID (76), NAME and VALUE ('1'). The
            // cacheable flag and value type are unchanged.
            seedRowInfo[1] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 6, new PTUpgradeSeedItemInfo[]
                                                     {
                                           new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(76), false, 1, true),
                                           new PTUpgradeSeedItemInfo("NAME", 4.5, "'content snapshot portlet display mode'", false, 0, false),
                                           new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
                                                     }
            );
            // Setting ID 77, with a quoted VALUE of '3'. The other columns repeat the pattern of
            // the rows above.
            seedRowInfo[2] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 6, new PTUpgradeSeedItemInfo[]
                                                     {
                                           new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(77), false, 1, true),
                                           new PTUpgradeSeedItemInfo("NAME", 4.5, "'snapshot query results factor'", false, 0, false),
                                           new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUE", 4.5, "'3'", false, 0, false)
                                                     }
            );
            // Setting ID 78 fills the last of the four slots, index 3. Writing to index 4 would
            // throw an IndexOutOfRangeException because the array holds only four elements.
            seedRowInfo[3] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 6, new PTUpgradeSeedItemInfo[]
                                                     {
                                           new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(78), false, 1, true),
                                           new PTUpgradeSeedItemInfo("NAME", 4.5, "'enable portlet errors debug mode'", false, 0, false),
                                           new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                                           new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
                                                     }
            );  

             // A new array and new row objects are built on every call. A caller may therefore
             // change the returned rows without affecting any other caller's copy.
             return seedRowInfo;
        }

     
        /**
         * Gets the 5.0 ServerConfig rows
         */
        public static PTUpgradeSeedRowInfo[] Get50ServerConfigSeedInfo()
        {
            // Holds 24 rows whose setting IDs do not run contiguously: 30, 31, 45, 49, 50, 55 to
            // 59 and 61 to 74. Counting them gives 5 + 5 + 14 = 24, which matches the array size.
            // The slot index is not the setting ID: slot 2, for example, holds ID 45. All of these
            // rows use version 5.
            PTUpgradeSeedRowInfo[] seedRowInfo = new PTUpgradeSeedRowInfo[24];
            
            
            // The VALUE here is a single quoted literal that contains commas and brackets. It is
            // stored as one text value and is not split into separate rows or columns.
            seedRowInfo[0] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
            	                                        {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(30), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'default field alias'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'PT1[2.0],PT2[0.1],PT50[0.1]'", false, 0, false)
                                                        }
            );
            
            // Setting ID 31, with a quoted VALUE of '0' and value type 3.
            seedRowInfo[1] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
            	                                        {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(31), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'allow thesaurus expansion'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'0'", false, 0, false)
						                                }
            );
            
            // The VALUE column here is the only column descriptor in this file built with a
            // seventh constructor argument (6). Every other column uses the six-argument form.
            seedRowInfo[2] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(45), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'schema version'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'6.50.000'", false, 0, false, 6)
                                                    }
            );
            
            // VALUE is written as bare NULL, unlike the quoted literals elsewhere. If the text is
            // placed into a statement as written, it reads as the SQL NULL keyword rather than the
            // four-letter string.
            seedRowInfo[3] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(49), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'state files path'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
                                                    }
            );

            // Setting ID 50 uses the same unquoted NULL VALUE as ID 49 just above.
            seedRowInfo[4] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                     {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(50), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'property bag files path'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "NULL", false, 0, false)
						                                }
            );    

			// Setting ID 55, with a short quoted text VALUE and value type 8.
			seedRowInfo[5] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
				                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(55), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'folder description type'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'FN'", false, 0, false)
				                                    }
            );

            // Setting ID 56. The numeric-looking VALUE '5' is still quoted.
            seedRowInfo[6] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                      {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(56), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of subfolders displayed under folder'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'5'", false, 0, false)
                                                      }
            );


            // Setting ID 57, quoted VALUE '3'.
            seedRowInfo[7] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                           {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(57), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of folder columns'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'3'", false, 0, false)
						                                }
            );                      

			// Setting ID 58, quoted VALUE '20'.
			seedRowInfo[8] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                     {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(58), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'number of documents per page'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'20'", false, 0, false)
						                                }
            );  

			// Setting ID 59, a quoted text VALUE with value type 8.
			seedRowInfo[9] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(59), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'document description type'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'DA'", false, 0, false)
						                                }
            );

            // Setting ID 61. No row in this list uses ID 60, so the IDs jump from 59 to 61 while
            // the slot index only moves from 9 to 10.
            seedRowInfo[10] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                           {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(61), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'related resources placement'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
						                                }
            );

            // The VALUE is a fixed braced identifier literal. The same text is returned on every
            // call and is not generated per installation.
            seedRowInfo[11] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
						                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(62), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'portal uuid'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'{C9C57BBC-9A8C-4593-910C-DE26B9D1CE96}'", false, 0, false)
						                                    }
            );

            // The VALUE is a quoted text literal of value type 8, built the same way as the other
            // text settings.
            seedRowInfo[12] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(63), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'dalrilia soap api URL'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'http://tempuri.org/'", false, 0, false)
                                                    }
            );

            // Setting ID 64, quoted VALUE '900'.
            seedRowInfo[13] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                              {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(64), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'end user object cache timeout seconds'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'900'", false, 0, false)
                              }
            );

            // This is the only ServerConfig row in this file whose ISCACHEABLE column is "0".
            // Every other row in both builders uses "1".
            seedRowInfo[14] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(65), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'login token root key'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "0", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'uninitialized login key'", false, 0, false)
                                                    }
            );

            // Setting ID 66, quoted VALUE '1'.
            seedRowInfo[15] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                     {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(66), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'browsing source'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
						                                }
            );
            
            // Setting ID 67, quoted VALUE '1'.
            seedRowInfo[16] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                     {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(67), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'index community user membership'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
						                                }
            );    

			// The VALUE '3 4' holds a space inside a single quoted literal, so it stays one value.
			seedRowInfo[17] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                     {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(68), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'browsing property columns'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'3 4'", false, 0, false)
                                                      }
            );

			// Setting ID 69, quoted VALUE '0'.
			seedRowInfo[18] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                     {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(69), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'dalrilia collaboration server installed'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'0'", false, 0, false)
						                                }
            );

            // Setting ID 70, quoted VALUE '0'.
            seedRowInfo[19] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                     {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(70), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'dalrilia content server installed'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'0'", false, 0, false)
						                                }
            );   
                    
            // Setting ID 71, quoted VALUE '107'.
            seedRowInfo[20] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                               {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(71), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'default card submit document type'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'107'", false, 0, false)
                                                     }
            );  

            // Setting ID 72, quoted VALUE '1'. This block is indented differently from the others
            // but has the same argument layout.
            seedRowInfo[21] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                            new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(72), false, 1, true),
                            new PTUpgradeSeedItemInfo("NAME", 4.5, "'allow spellchecking'", false, 0, false),
                            new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                            new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                            new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
                                                     }
            );

            // Setting ID 73, quoted VALUE '1'.
            seedRowInfo[22] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(73), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'synchronous admin object indexing'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "3", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'1'", false, 0, false)
                                                    }
            ); 

			// Setting ID 74 fills the last slot, index 23. Its NAME begins with a capital letter,
			// unlike every other NAME here, so any comparison by exact name must match that case.
			seedRowInfo[23] = new PTUpgradeSeedRowInfo("PTSERVERCONFIG", 5, new PTUpgradeSeedItemInfo[]
                                                    {
                              new PTUpgradeSeedItemInfo("SETTINGID", 5, XPConvert.ToString(74), false, 1, true),
                              new PTUpgradeSeedItemInfo("NAME", 4.5, "'Internal create user invite cipher key'", false, 0, false),
                              new PTUpgradeSeedItemInfo("ISCACHEABLE", 4.5, "1", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUETYPE", 4.5, "8", false, 1, false),
                              new PTUpgradeSeedItemInfo("VALUE", 4.5, "'<INVITE_CIPHER_KEY>'", false, 0, false)
                                                    }
            ); 	
				
			    // Returns a freshly built array of 24 rows. After the assignments above, none of
			    // its slots is null.
			    return seedRowInfo;
        }
        
        /**
         * Gets the version to insert a ServerConfig row under
         */
        private static double GetServerConfigRowVersion(int nSettingID, double dDefaultVersion, double dVersionTo, XPArrayList missingRows)
        {
            // If the setting ID is in the seed data table, update it the seed data was changed
            if (missingRows != null && missingRows.Contains(nSettingID))
            {
                // The && evaluates missingRows for null before Contains is called, so a null list
                // never reaches Contains. Example: with nSettingID 45, dDefaultVersion 5,
                // dVersionTo 6.5, and 45 present in missingRows, the method returns 6.5.
                return dVersionTo;
            }
            else
            {
                // Reached when missingRows is null or does not contain the ID. Example: with the
                // same arguments as above but missingRows null, the result is 5, the default
                // version.
                return dDefaultVersion;
            }
        }
    }	
}
