/*
 * Reads and rewrites which properties are mapped to object classes, localizing names and
 * descriptions for the session's language. The two query methods widen the caller's column mask
 * and build a select list from g_propInfo. They run a named query through the session and turn the
 * result into column-first arrays. LocalizeQueryResult then localizes those arrays, and the method
 * wraps them with the list of selected IDs. SetClassPropertyMappings replaces a class's mappings
 * inside one transaction, while the static helper runs a delete in a transaction the caller
 * supplies. The public methods log failures and rethrow them wrapped with their name and
 * arguments.
 */
namespace com.dalrilia.server.impl.properties
{
    using com.dalrilia.server.impl.core;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openkernel.util;
    using com.dalrilia.openlog;
    using System;

    public class PTObjectPropertyMap : PTBase, IPTObjectPropertyMap
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Property, typeof(PTObjectPropertyMap));
        /// <summary>
        /// Pairs each property ID bit with the column expression the select list uses for it; the
        /// 0x30 test in the query methods is the NAME bit (16) and the DESCRIPTION bit (32)
        /// together.
        /// </summary>
        private static readonly PropInfo[] g_propInfo = new PropInfo[]
        {
            new PropInfo(1, "pcm.PROPERTYID"),
            new PropInfo(2, "pcm.CLASSID"),
            new PropInfo(16, "p.NAME"),
            new PropInfo(32, "p.DESCRIPTION"),
            new PropInfo(8, "p.ISLOCALIZED"),
            new PropInfo(65536, "p.VALUETYPE")
        };
        /// <summary>
        /// Source of cursors, commands, transactions and the user's language for every method here.
        /// </summary>
        private InternalSession m_internalSession;

        public PTObjectPropertyMap(InternalSession internalSession)
        {
            this.m_internalSession = internalSession;
        }

        /// <summary>
        /// Finds which result columns hold the property ID, name, description and localized flag
        /// from their position in propIDs. That position must therefore match the column order of
        /// queryResultData. Localization runs only when a name or description column is present,
        /// and then the ID and flag columns must also exist. The query methods guarantee this by
        /// always adding bit 1 and adding bit 8 whenever bit 16 or 32 is set.
        /// </summary>
        private void LocalizeQueryResult(XPArrayList propIDs, object[][] queryResultData)
        {
            int propertyIDIndex = -1;
            int nameIndex = -1;
            int descriptionIndex = -1;
            int isLocalizedIndex = -1;
            for (int i = 0; i < propIDs.GetSize(); i++)
            {
                int propID = XPConvert.ToInteger(propIDs.GetElement(i));
                if (1 == propID)
                {
                    propertyIDIndex = i;
                }
                else if (0x10 == propID)
                {
                    nameIndex = i;
                }
                else if (0x20 == propID)
                {
                    descriptionIndex = i;
                }
                else if (8 == propID)
                {
                    isLocalizedIndex = i;
                }
            }
            if ((-1 != nameIndex) || (-1 != descriptionIndex))
            {
                OpenCode.Assert(-1 != propertyIDIndex);
                OpenCode.Assert(-1 != isLocalizedIndex);
                string lang = this.m_internalSession.GetIntlLanguage();
                logger.Debug("In PTObjectPropertyMap::LocalizeQueryResult, user lang is " + lang);
                XPArrayList columnIndices = new XPArrayList();
                XPArrayList columnTypes = new XPArrayList();
                // Indices and types are added in step, so with both columns present the lists
                // become [nameIndex, descriptionIndex] and [0, 1], 0 marking the name and 1 the
                // description.
                if (-1 != nameIndex)
                {
                    columnIndices.Add(nameIndex);
                    columnTypes.Add(0);
                }
                if (-1 != descriptionIndex)
                {
                    columnIndices.Add(descriptionIndex);
                    columnTypes.Add(1);
                }
                // Nothing is returned or reassigned here, so the localized text reaches the caller
                // only through the queryResultData array it passed in.
                PTLocalizedStrings.LocalizeColumnInArray(queryResultData, 0x24, propertyIDIndex, isLocalizedIndex, Global.ConvertToIntArray(columnIndices), Global.ConvertToIntArray(columnTypes), lang, this.m_internalSession);
            }
        }

        /// <summary>
        /// Returns mappings for every class. Bits 1 and 2 are always added so each row names its
        /// property and class. Asking for name or description also adds 8, the localized-flag
        /// column LocalizeQueryResult requires. Example: mask 0x10 becomes 0x10 | 1 | 2 | 8 = 27.
        /// </summary>
        public virtual IPTQueryResult QueryAllClassPropertyMappings(int propIDMask)
        {
            try
            {
                XPArrayList propIDs = new XPArrayList();
                propIDMask |= 1;
                propIDMask |= 2;
                if (0 != (propIDMask & 0x30))
                {
                    propIDMask |= 8;
                }
                int length = g_propInfo.Length;
                // Fills propIDs with the IDs that made it into the select list; the whole
                // g_propInfo table is offered, and the mask picks from it.
                string selectList = Global.ParsePropertyPropIDMask(propIDMask, g_propInfo, length, propIDs);
                // The select list is spliced into the named query's text as a token rather than
                // bound as a parameter.
                string sql = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("QUERY_ALL_PROPERTY_MAPPINGS_FOR_CLASS"), new object[] { selectList });
                IOKDBCursor dBCursor = this.m_internalSession.CreateCursor(sql);
                IOKDBResultSet result = dBCursor.Open(-1);
                // An empty result leaves data null, so localization is skipped and the returned
                // result carries the column IDs with no rows.
                object[][] data = null;
                if (!result.IsEmpty())
                {
                    data = Global.InvertToPortalResultSet(result);
                    this.LocalizeQueryResult(propIDs, data);
                }
                return new PTQueryResult(Global.ConvertToIntArray(propIDs), data);
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTObjectPropertyMap.QueryAllClassPropertyMappings", "propIDMask", propIDMask });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Same steps as QueryAllClassPropertyMappings, but the named query is filtered to one
        /// class, whose ID is bound as the cursor's first parameter.
        /// </summary>
        public virtual IPTQueryResult QueryClassPropertyMappings(int classID, int propIDMask)
        {
            try
            {
                XPArrayList propIDs = new XPArrayList();
                propIDMask |= 1;
                propIDMask |= 2;
                if (0 != (propIDMask & 0x30))
                {
                    propIDMask |= 8;
                }
                int length = g_propInfo.Length;
                string selectList = Global.ParsePropertyPropIDMask(propIDMask, g_propInfo, length, propIDs);
                string sql = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("QUERY_PROPERTY_MAPPING_FOR_CLASS"), new object[] { selectList });
                IOKDBCursor dBCursor = this.m_internalSession.CreateCursor(sql);
                dBCursor.SetInt(0, classID);
                IOKDBResultSet result = dBCursor.Open(-1);
                object[][] data = null;
                if (!result.IsEmpty())
                {
                    data = Global.InvertToPortalResultSet(result);
                    this.LocalizeQueryResult(propIDs, data);
                }
                return new PTQueryResult(Global.ConvertToIntArray(propIDs), data);
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTObjectPropertyMap.QueryClassPropertyMappings", "classID", classID, "propIDMask", propIDMask });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Deletes every existing mapping of the class, then inserts one row per given ID, all in
        /// one transaction, so a failing insert also undoes the delete. A null or empty array
        /// leaves the class with no mappings. Each entry, repeats included, issues its own insert.
        /// </summary>
        public virtual void SetClassPropertyMappings(int classID, int[] propertyIDs)
        {
            try
            {
                IOKDBTransaction transContext = null;
                try
                {
                    transContext = this.m_internalSession.BeginTrans();
                    IOKDBCommand dBCommand = this.m_internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_PROPERTY_MAPPING_FOR_CLASS"));
                    dBCommand.SetInt(0, classID);
                    dBCommand.Execute(transContext);
                    if (null != propertyIDs)
                    {
                        foreach (int propertyID in propertyIDs)
                        {
                            // A new command per insert, binding the property ID first and the
                            // class ID second.
                            dBCommand = this.m_internalSession.CreateCommand(PropertyPkgSQL.GetQuery("INSERT_PROPERTY_CLASS_MAPPING"));
                            dBCommand.SetInt(0, propertyID);
                            dBCommand.SetInt(1, classID);
                            dBCommand.Execute(transContext);
                        }
                    }
                    this.m_internalSession.CommitTrans(transContext);
                }
                catch (Exception exception)
                {
                    // The rollback happens before the exception leaves the inner block; the outer
                    // catch then adds the function name and arguments and logs it.
                    this.m_internalSession.RollbackTrans(transContext);
                    throw XPException.GetInstance(exception);
                }
            }
            catch (Exception outerException)
            {
                string msg = Global.DescribeFuncForError(outerException, new object[] { "PTObjectPropertyMap.SetClassPropertyMappings", "classID", classID, "propertyIDs", propertyIDs });
                logger.Warn(outerException, msg);
                throw XPException.GetInstance(msg, outerException);
            }
        }

        /// <summary>
        /// Runs the unmapped-property-data delete against tableName, which is substituted as text
        /// into both tokens of the query. It uses the caller's transaction and neither commits nor
        /// catches, so the caller owns commit, rollback and error handling.
        /// </summary>
        public static void InternalRemoveUnmappedPropertyData(InternalSession internalSession, string tableName, IOKDBTransaction transContext)
        {
            string sql = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("DELETE_UNMAPPED_PROPERTY_DATA"), new object[] { tableName, tableName });
            IOKDBCommand dBCommand = internalSession.CreateCommand(sql);
            dBCommand.Execute(transContext);
        }
    }
}
