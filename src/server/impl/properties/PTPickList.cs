/*
 * Browses a property's pick list as a tree and edits managed pick lists. A PickTreeNodeInfo cursor
 * holds three things: the current level, the ';'-joined path of values from the root, and a lazily
 * loaded copy of the current node's children. The Move methods change the cursor and drop that
 * copy, and Children reloads it through CacheChildren. Managed lists (type 1) are read and changed
 * by property ID. Table types 2 and 3 read from a named table whose per-level data and sort
 * columns come from the constructor. Every public method except the constructor logs failures and
 * rethrows them wrapped with its name and arguments.
 */
namespace com.dalrilia.server.impl.properties
{
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openkernel.util;
    using com.dalrilia.openlog;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.treeiterator;

    public class PTPickList : PTBase, IPTPickListEditor, IPTUnknown, IPTTreeIterator
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Property, typeof(PTPickList));
        private InternalSession m_internalSession;
        /// <summary>
        /// Filters managed-list rows in reads and edits; unused by the table-type queries.
        /// </summary>
        private int m_propertyID;
        /// <summary>
        /// 1 selects the managed list, 2 and 3 query m_pickTableName, and any other value fails
        /// when children are loaded; RemoveAll and SetItems accept only 1.
        /// </summary>
        private int m_pickTableType;
        private string m_pickTableName;
        /// <summary>
        /// Two rows of column names: row 0 holds the data column for each level and row 1 the sort
        /// column for the same level, so index 2 in both is used when listing children at level 2.
        /// </summary>
        private object[][] m_pickTableColumns;
        /// <summary>
        /// Depth of the tree, taken from the number of data columns; a node at this level is a
        /// leaf, and CacheChildren fetches nothing for it.
        /// </summary>
        private int m_maxLevel;
        /// <summary>
        /// Only stored by SetStyle and returned by GetStyle; no other method reads it.
        /// </summary>
        private int m_style;
        private PickTreeNodeInfo m_currentNode;
        /// <summary>
        /// {0} takes "WHERE" for the first condition and " AND" for the rest, {1} the column name,
        /// giving clauses like "WHERE c0=? AND c1=?".
        /// </summary>
        private const string SQL_WHERE_PICK_TREE_COLUMNS = "{0} {1}=?";
        /// <summary>
        /// Separates level values in a location, as in "A;B" for value B under value A.
        /// </summary>
        private const string PICKTREE_PATH_DELIMITER = ";";
        private const int PICKDATA_COL_INDEX = 0;
        private const string PICKTREE_ROOT_IDENTIFIER = "";
        private const string PICKTREE_ROOT_NAME = "";

        /// <summary>
        /// Requires exactly two rows of column names. The cursor starts at the root with nothing
        /// cached.
        /// </summary>
        public PTPickList(InternalSession internalSession, int propertyID, string pickTableName, object[][] pickTableColumns, int pickTableType)
        {
            this.m_internalSession = internalSession;
            this.m_propertyID = propertyID;
            this.m_pickTableName = pickTableName;
            this.m_pickTableColumns = pickTableColumns;
            this.m_pickTableType = pickTableType;
            OpenCode.Assert(2 == pickTableColumns.Length);
            this.m_maxLevel = pickTableColumns[0].Length;
            this.m_currentNode = new PickTreeNodeInfo();
        }

        /// <summary>
        /// Loads children only when none are cached and the current node is above the leaf level,
        /// so repeated calls at one node hit the database once. An empty result leaves the cache
        /// null, so a later call queries again.
        /// </summary>
        private void CacheChildren()
        {
            if (null == this.m_currentNode.children)
            {
                if (this.m_maxLevel != this.m_currentNode.currentLevel)
                {
                    try
                    {
                        IOKDBCursor dBCursor;
                        switch (this.m_pickTableType)
                        {
                            // Managed lists read every item of the property regardless of the
                            // cursor's level.
                            case 1:
                                dBCursor = this.m_internalSession.CreateCursor(PropertyPkgSQL.GetQuery("QUERY_MANAGED_PICKLIST_DATA"));
                                dBCursor.SetInt(0, this.m_propertyID);
                                break;

                            case 2:
                            case 3:
                            {
                                XPStringBuilder builder = new XPStringBuilder();
                                XPArrayList pathValues = null;
                                // Below the root each path value becomes one equality condition on
                                // the matching level's column. Example: location "A;B" at level 2
                                // builds "WHERE c0=? AND c1=?". The root adds no condition.
                                if (0 < this.m_currentNode.currentLevel)
                                {
                                    pathValues = this.ParsePathToArray(this.m_currentNode.location);
                                    string columnName = (string) this.m_pickTableColumns[0][0];
                                    builder.Append(Global.ReplaceTokens("{0} {1}=?", new object[] { "WHERE", columnName }));
                                    for (int j = 1; j < pathValues.GetSize(); j++)
                                    {
                                        columnName = (string) this.m_pickTableColumns[0][j];
                                        builder.Append(Global.ReplaceTokens("{0} {1}=?", new object[] { " AND", columnName }));
                                    }
                                }
                                // The children of a level-n node come from data column n and are
                                // ordered by sort column n; the sort column fills two tokens of
                                // the query.
                                string dataColumn = (string) this.m_pickTableColumns[0][this.m_currentNode.currentLevel];
                                string sortColumn = (string) this.m_pickTableColumns[1][this.m_currentNode.currentLevel];
                                string format = PropertyPkgSQL.GetQuery("QUERY_PICKTREE_DATA");
                                object[] args = new object[] { dataColumn, sortColumn, this.m_pickTableName, builder.ToString(), sortColumn };
                                string sql = Global.ReplaceTokens(format, args);
                                dBCursor = this.m_internalSession.CreateCursor(sql);
                                // Values are bound in path order, which is the order the
                                // conditions were written, so parameter i pairs with column i.
                                if (null != pathValues)
                                {
                                    for (int i = 0; i < pathValues.GetSize(); i++)
                                    {
                                        string data = (string) pathValues.GetElement(i);
                                        dBCursor.SetString(i, data);
                                    }
                                }
                                break;
                            }
                            default:
                                // This throw is caught by the handler below, so the caller sees
                                // the wrapped "Could not retrieve children" message instead.
                                throw this.ThrowException("Error in PTPickList::CacheChildren.  Invalid pick table type: " + this.m_pickTableType, -2147467259);
                        }
                        IOKDBResultSet result = dBCursor.Open(-1);
                        if (!result.IsEmpty())
                        {
                            // Stored column-first: children[0] holds the child values, and its
                            // length is the child count used by the other methods.
                            this.m_currentNode.children = Global.InvertToPortalResultSet(result);
                        }
                    }
                    catch (Exception exception)
                    {
                        throw this.ThrowException("Error in PTPickList::CacheChildren.  Could not retrieve children of node " + this.m_currentNode.location + ". " + exception.Message, -2147467259);
                    }
                }
            }
        }

        /// <summary>
        /// Loads children if needed and returns rows startIndex onward in the nine-column layout,
        /// or null when there are none. A count of -1, or one running past the end, is clipped to
        /// the remaining children. Example: with 10 children, startIndex 7 and count 5, 7 + 5 = 12
        /// exceeds 10, so count becomes 3, endIndex becomes 9, and rows 7 to 9 come back. A
        /// startIndex outside 0 to count-1 and a count of 0 or below -1 are rejected.
        /// </summary>
        public virtual object[][] Children(int startIndex, int count)
        {
            try
            {
                this.CacheChildren();
                if (null == this.m_currentNode.children)
                {
                    return null;
                }
                int childCount = this.m_currentNode.children[0].Length;
                if ((startIndex < 0) || (childCount <= startIndex))
                {
                    throw this.ThrowException(Global.ReplaceTokens("Error in PTPickList::Children, start index value ({0}) is < 0 or >= number of children ({1})", new object[] { startIndex, childCount }), -2147024809);
                }
                if ((count < -1) || (0 == count))
                {
                    throw this.ThrowException(Global.ReplaceTokens("Error in PTPickList::Children: Invalid count value ({0}). Count value must be -1 or greater than 0.", new object[] { count }), -2147024809);
                }
                int endIndex;
                if ((-1 == count) || (childCount < (startIndex + count)))
                {
                    count = childCount - startIndex;
                    endIndex = childCount - 1;
                }
                else
                {
                    endIndex = (startIndex + count) - 1;
                }
                OpenCode.Assert(0 < count);
                OpenCode.Assert((0 <= endIndex) && (endIndex < childCount));
                // Same nine-column layout as CurrentLocInfo, but column-first with one entry per
                // child. Only columns 0 (location), 1 (node type), 2 (value) and 4 (child count)
                // are filled, and the others stay null.
                object[][] rows = new object[9][];
                for (int i = 0; i < 9; i++)
                {
                    rows[i] = new object[count];
                }
                int rowIndex = 0;
                for (int j = startIndex; j <= endIndex; j++)
                {
                    string childLocation;
                    string childValue = (string) this.m_currentNode.children[0][j];
                    // At the root a child's location is its bare value; deeper, it is the current
                    // location, ';' and the value, so "A" and "B" give "A;B".
                    if (0 == this.m_currentNode.currentLevel)
                    {
                        childLocation = childValue;
                    }
                    else
                    {
                        string[] parts = new string[] { this.m_currentNode.location, ";", childValue };
                        childLocation = string.Concat(parts);
                    }
                    int nodeType;
                    // A child sits at currentLevel + 1 and is a leaf (1) when that equals
                    // m_maxLevel, otherwise a branch (2). With m_maxLevel 3, children listed from
                    // level 2 are leaves.
                    if (this.m_currentNode.currentLevel < (this.m_maxLevel - 1))
                    {
                        nodeType = 2;
                    }
                    else
                    {
                        nodeType = 1;
                    }
                    rows[2][rowIndex] = childValue;
                    rows[0][rowIndex] = childLocation;
                    rows[1][rowIndex] = nodeType;
                    // -1 marks the child's own count as not yet loaded, the same value
                    // CurrentLocInfo reports for an unloaded node.
                    rows[4][rowIndex] = -1;
                    rowIndex++;
                }
                return rows;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.Children", "startIndex", startIndex, "count", count });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Describes the current node as one row in the nine-column layout. The name is the last
        /// path value, and both location and name are empty at the root. This does not load
        /// children: a branch reports -1 until Children has cached them, and a leaf reports 0.
        /// </summary>
        public virtual object[][] CurrentLocInfo()
        {
            try
            {
                object[][] info = new object[9][];
                for (int i = 0; i < 9; i++)
                {
                    info[i] = new object[1];
                }
                string location;
                string name;
                int nodeType;
                int childCount;
                if (0 == this.m_currentNode.currentLevel)
                {
                    location = "";
                    name = "";
                }
                else
                {
                    location = this.m_currentNode.location;
                    XPArrayList pathValues = this.ParsePathToArray(this.m_currentNode.location);
                    name = (string) pathValues.GetElement(pathValues.GetSize() - 1);
                }
                if (this.m_currentNode.currentLevel < this.m_maxLevel)
                {
                    nodeType = 2;
                    if (null == this.m_currentNode.children)
                    {
                        childCount = -1;
                    }
                    else
                    {
                        childCount = this.m_currentNode.children[0].Length;
                    }
                }
                else
                {
                    nodeType = 1;
                    childCount = 0;
                }
                info[2][0] = name;
                info[0][0] = location;
                info[1][0] = nodeType;
                info[4][0] = childCount;
                return info;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.CurrentLocInfo" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        public virtual bool GetAtRoot()
        {
            try
            {
                return (0 == this.m_currentNode.currentLevel);
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.GetAtRoot" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Does not load children, so it returns -1 until a call to Children has cached them for
        /// the current node.
        /// </summary>
        public virtual int GetChildCount()
        {
            try
            {
                if (null == this.m_currentNode.children)
                {
                    return -1;
                }
                return this.m_currentNode.children[0].Length;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.GetChildCount" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        public virtual string GetLocation()
        {
            try
            {
                // The root's location is the empty string, never null, because the node info and
                // every Move method set "".
                return this.m_currentNode.location;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.GetLocation" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        public virtual int GetStyle()
        {
            try
            {
                return this.m_style;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.GetStyle" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Binds property ID, item value and sort value in that order and runs inside the caller's
        /// transaction without committing.
        /// </summary>
        private void InternalAddItem(string dataValue, int sortDataValue, IOKDBTransaction transContext)
        {
            IOKDBCommand command = this.m_internalSession.CreateCommand(PropertyPkgSQL.GetQuery("INSERT_MANAGED_PICKLIST_ITEM"));
            command.SetInt(0, this.m_propertyID);
            command.SetString(1, dataValue);
            command.SetInt(2, sortDataValue);
            command.Execute(transContext);
        }

        /// <summary>
        /// Deletes by property ID and item value, inside the caller's transaction.
        /// </summary>
        private void InternalRemoveItem(string dataValue, IOKDBTransaction transContext)
        {
            IOKDBCommand command = this.m_internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_MANAGED_PICKLIST_ITEM"));
            command.SetInt(0, this.m_propertyID);
            command.SetString(1, dataValue);
            command.Execute(transContext);
        }

        public virtual void InitializeIterator(object initArg)
        {
            try
            {
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.InitializeIterator", "initArg", initArg });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Null or empty goes to the root. Otherwise the level becomes the number of ';'-separated
        /// values, so "A;B" puts the cursor at level 2. A path with more values than m_maxLevel is
        /// rejected.
        /// </summary>
        public virtual void MoveTo(string location)
        {
            try
            {
                if ((location == null) || location.Equals(""))
                {
                    this.MoveToRoot();
                }
                else
                {
                    XPArrayList pathValues = this.ParsePathToArray(location);
                    int size = pathValues.GetSize();
                    if (this.m_maxLevel < size)
                    {
                        throw this.ThrowException("Error in PTPickList::MoveTo. Invalid location (" + location + ") exceeds max level of tree: " + this.m_maxLevel, -2147024809);
                    }
                    this.m_currentNode.currentLevel = size;
                    this.m_currentNode.location = location;
                    // Clearing the cache makes the next Children call query for the new node
                    // instead of returning the old node's children.
                    this.m_currentNode.children = null;
                }
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.MoveTo", "location", location });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Decrements the level and drops the last path value: "A;B;C" becomes "A;B", and a single
        /// value such as "A" becomes the root "". Calling it at the root throws.
        /// </summary>
        public virtual void MoveToParent()
        {
            try
            {
                if (0 == this.m_currentNode.currentLevel)
                {
                    throw this.ThrowException("Error in PTPickList::MoveToParent: Already at root", -2147024809);
                }
                this.m_currentNode.currentLevel--;
                int delimiterIndex = XPStringUtility.LastIndexOf(this.m_currentNode.location, ";");
                if (-1 == delimiterIndex)
                {
                    this.m_currentNode.location = "";
                }
                else
                {
                    this.m_currentNode.location = XPStringUtility.Substring(this.m_currentNode.location, 0, delimiterIndex);
                }
                this.m_currentNode.children = null;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.MoveToParent" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        public virtual void MoveToRoot()
        {
            try
            {
                this.m_currentNode.currentLevel = 0;
                this.m_currentNode.location = "";
                this.m_currentNode.children = null;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.MoveToRoot" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Splits a location on ';' into its values in root-to-leaf order, so "A;B" yields ["A",
        /// "B"].
        /// </summary>
        private XPArrayList ParsePathToArray(string nodePath)
        {
            XPArrayList list = new XPArrayList();
            XPStringTokenizer tokenizer = new XPStringTokenizer(nodePath, ";");
            while (tokenizer.HasMoreTokens())
            {
                list.Add(tokenizer.GetNextToken());
            }
            return list;
        }

        /// <summary>
        /// Allowed only for managed lists. It deletes every item of the property in one command,
        /// run without a transaction argument.
        /// </summary>
        public virtual void RemoveAll()
        {
            try
            {
                if (1 != this.m_pickTableType)
                {
                    throw this.ThrowException("Error in PTPickList::RemoveAll.  Property does not have a managed picklist. Property pick table type (" + this.m_pickTableType + ")", -2147467259);
                }
                IOKDBCommand command = this.m_internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_ALL_MANAGED_PICKLIST_ITEMS"));
                command.SetInt(0, this.m_propertyID);
                command.Execute();
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.RemoveAll" });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Allowed only for managed lists. items is column-first with three columns: action, item
        /// value and sort value. Action 0 adds an item with its sort value, action 1 removes it,
        /// and any other action is logged and skipped. All rows share one transaction, so any
        /// failure rolls back every change made by this call.
        /// </summary>
        public virtual void SetItems(object[][] items)
        {
            try
            {
                if (1 != this.m_pickTableType)
                {
                    throw this.ThrowException("Error in PTPickList::SetItems.  Property does not have a managed picklist. Property pick table type (" + this.m_pickTableType + ")", -2147467259);
                }
                OpenCode.Assert(null != items);
                object[][] itemColumns = items;
                OpenCode.Assert(3 == itemColumns.Length);
                IOKDBTransaction transContext = null;
                try
                {
                    transContext = this.m_internalSession.BeginTrans();
                    for (int i = 0; i < itemColumns[0].Length; i++)
                    {
                        int action = XPConvert.ToInteger(itemColumns[0][i]);
                        string dataValue = (string) itemColumns[1][i];
                        switch (action)
                        {
                            case 0:
                            {
                                int sortDataValue = XPConvert.ToInteger(itemColumns[2][i]);
                                this.InternalAddItem(dataValue, sortDataValue, transContext);
                                break;
                            }
                            case 1:
                                this.InternalRemoveItem(dataValue, transContext);
                                break;

                            default:
                                logger.Warn("In PTPickList::SetItems.  Invalid PT_EDIT_PICKLIST_ACTIONS (" + action + ")");
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.m_internalSession.RollbackTrans(transContext);
                    throw XPException.GetInstance(exception);
                }
                // Reached only when every row succeeded, since the catch above rethrows after
                // rolling back.
                this.m_internalSession.CommitTrans(transContext);
            }
            catch (Exception outerException)
            {
                string msg = Global.DescribeFuncForError(outerException, new object[] { "PTPickList.SetItems", "items", items });
                logger.Warn(outerException, msg);
                throw XPException.GetInstance(msg, outerException);
            }
        }

        public virtual void SetStyle(int style)
        {
            try
            {
                this.m_style = style;
            }
            catch (Exception exception)
            {
                string msg = Global.DescribeFuncForError(exception, new object[] { "PTPickList.SetStyle", "style", style });
                logger.Warn(exception, msg);
                throw XPException.GetInstance(msg, exception);
            }
        }

        /// <summary>
        /// Cursor state for the tree. The Move methods keep currentLevel equal to the number of
        /// ';'-separated values in location, with level 0 and "" at the root, and reset children to
        /// null whenever the node changes.
        /// </summary>
        private class PickTreeNodeInfo
        {
            public int currentLevel;
            public string location;
            public object[][] children;

            public PickTreeNodeInfo()
            {
                this.currentLevel = 0;
                this.location = "";
                this.children = null;
            }
        }
    }
}
