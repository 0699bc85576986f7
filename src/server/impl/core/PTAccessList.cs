using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.core
{
    /// <summary>
    /// An access list of user and group entries. Each class and object ID pair appears at most
    /// once, because Add rejects duplicates and loading skips them. Every public operation locks
    /// the entry list itself.
    /// </summary>
    public class PTAccessList : PTBasePersist, IPTAccessList
    {
        /// <summary>
        /// Property bag key for the entry count. Entries are stored under their index as text ("0",
        /// "1", …), so this key has to stay distinct from any number.
        /// </summary>
        public const string PB_KEY_COUNT = "#";
        private IXPList m_ACLEntriesList;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTAccessList));


        public PTAccessList()
        {
            // The 10 is only an initial capacity; the list grows as entries are added.
            this.m_ACLEntriesList = new XPArrayList(10);
        }

        //IXPSerializable implementation
        override public void Serialize(IXPPropertyBag bag, bool storing)
        {
            // The lock object is the entry list (see GetSynchronizeLock), so storing and loading
            // cannot interleave with edits.
            lock (GetSynchronizeLock())
            {
                if (storing)
                {
                    int numACLEntries = m_ACLEntriesList.GetSize();
                    // The count is written first because loading reads it to know how many
                    // numbered keys follow.
                    PXINT_SAVE(bag, PB_KEY_COUNT, numACLEntries);
                    for (int i = 0; i < numACLEntries; ++i)
                    {
                        PTAccessListEntry spACLEntry = (PTAccessListEntry)(m_ACLEntriesList.GetElement(i));
                        PXOBJECT_SAVE(bag, XPConvert.ToString(i), spACLEntry);
                    }
                }
                else
                {
                    // A bag with no count key loads as an empty list rather than failing.
                    int numACLEntries = PXINT_LOAD(bag, PB_KEY_COUNT, 0);
                    // Entries are appended to whatever the list already holds, so loading into a
                    // non-empty list merges with it.
                    for (int i = 0; i < numACLEntries; ++i)
                    {
                        PTAccessListEntry spACLEntry = new PTAccessListEntry();
                        PXOBJECT_LOAD(bag, XPConvert.ToString(i), spACLEntry);
                        /***
                        * Duplicate entries have been seen in persisted data, so they
                        * are filtered out here during deserialization.
                        * 
                        * Make sure that there are not duplicate entries in the ACL. Having
                        * duplicate entries obviously creates a security hole in which case
                        * user g1 who is a member of both r1 and r2 effectively gets all of
                        * the access rights of r1 + all of the access rights of r2,
                        * rather than the MAX of r1 and r2 that we need to implement
                        * correct behavior.       
                        */
                        if (ACEExists(spACLEntry.GetObjectID(), spACLEntry.GetClassID()))
                            continue;
                        // Only the first occurrence of a class and object pair survives loading. A
                        // later duplicate is dropped even if it carries a higher access level.
                        m_ACLEntriesList.Add(spACLEntry);
                    }
                }
            }
        }


        /// <summary>
        /// Gets the ACL entry AT A GIVEN index. This is used to iterate over an ACL
        /// </summary>
        /// <param name="index">The index of the ACLEntry to get.</param>
        /// <returns>The ACLEntry at the specified index.</returns>
        /// <exception cref="com.dalrilia.openfoundation.util.XPGeneralException">
        /// The function and index are added to the description of any XPGeneralException
        /// thrown from this function.
        /// </exception>      
        public virtual IPTAccessListEntry GetItem(int index)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Valid indexes run from 0 to count minus 1. Any other index throws, and the
                    // catch below adds the index to the message and rethrows.
                    if (index < 0 || index >= this.m_ACLEntriesList.GetSize())
                    {
                        this.ThrowException("Index out of bounds", unchecked((int)0x80070057));
                    }

                    return (IPTAccessListEntry)this.m_ACLEntriesList.GetElement(index);
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.GetItem", "index", index);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        public virtual IXPEnumerator GetEnumerator()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The enumerator walks a clone, so later edits to this list do not disturb an
                    // iteration in progress. The clone is rebuilt through Add, so an entry that
                    // Add would reject makes this throw.
                    return ((PTAccessList)this.Clone()).m_ACLEntriesList.GetEnumerator();
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.GetEnumerator");
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        public virtual int GetCount()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return this.m_ACLEntriesList.GetSize();
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.GetCount");
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// The list counts as dirty if either the list's own flag or any single entry's flag is
        /// set. The loop stops at the first dirty entry it finds.
        /// </summary>
        override
        public bool GetDirty()
        {
            lock (GetSynchronizeLock())
            {
                bool bDirty = base.GetDirty();
                if (!bDirty)
                {
                    for (int i = 0; (!bDirty && (i < this.m_ACLEntriesList.GetSize())); ++i)
                    {
                        PTAccessListEntry spACLE = (PTAccessListEntry)this.m_ACLEntriesList.GetElement(i);
                        if (spACLE.GetDirty())
                        {
                            bDirty = true;
                        }
                    }
                }

                return bDirty;
            }
        }

        /// <summary>
        /// Clearing the flag also clears every entry's flag, so GetDirty then reports clean.
        /// Setting it marks only the list, not the entries.
        /// </summary>
        override
        public void SetDirty(bool bDirty)
        {
            lock (GetSynchronizeLock())
            {
                base.SetDirty(bDirty);
                if (!bDirty)
                {
                    for (int i = 0; i < this.m_ACLEntriesList.GetSize(); ++i)
                    {
                        PTAccessListEntry spACLE = (PTAccessListEntry)this.m_ACLEntriesList.GetElement(i);
                        spACLE.SetDirty(false);

                    }
                }
            }
        }


        /// <summary>
        /// Removes the ACLEntry stored in the given index from the ACL.
        /// </summary>
        /// <param name="index">The index of the ACLEntry in the ACL to remove.</param>
        public virtual void Remove(int index)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (index < 0 || index >= this.m_ACLEntriesList.GetSize())
                    {
                        // The bounds check runs before the read-only check, so a bad index never
                        // reaches the entry lookup.
                        this.ThrowException("Index out of bounds", unchecked((int)0x80070057));
                    }

                    IPTAccessListEntry spACLE = (IPTAccessListEntry)this.m_ACLEntriesList.GetElement(index);
                    // Read-only entries cannot be removed one at a time. Only ClearCompletely or
                    // Import drops them.
                    if (spACLE.GetReadOnly())
                    {
                        this.ThrowException("ACL entry cannot be removed", unchecked((int)0x80070005));
                    }
              
                    this.m_ACLEntriesList.RemoveAt(index);

                    SetDirty(true);
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Remove", "index", index);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// An index of -1 appends. An index equal to the count also appends. Anything below -1 or
        /// above the count throws.
        /// </summary>
        public virtual IPTAccessListEntry Add(int classID, int objectID, int accessLevel, String name, int index, bool readOnly)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // only users and user groups can be part of an ACL
                    if (classID != PT_CLASSIDS.PT_USER_ID && classID != PT_CLASSIDS.PT_USERGROUP_ID)
                    {
                        this.ThrowException("Error in PTAccessList::Add. ACL can only contain users or user groups.", unchecked((int)0x80070057));
                    }

                    // valid index?
                    if (index < -1 || index > this.m_ACLEntriesList.GetSize())
                    {
                        this.ThrowException("Error in PTAccessList::Add. Invalid index: " + index, unchecked((int)0x80070057));
                    }

                    // valid permission levels?
                    if (accessLevel < (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ
                        || accessLevel > (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
                    {
                        this.ThrowException("Error in PTAccessList::Add.  Invalid access level.", unchecked((int)0x80070057));
                    }

                    if (index == -1)
                    {
                        index = this.m_ACLEntriesList.GetSize();
                    }

                    // do NOT add if this is a duplicate entry. It might be better to return instead
                    // of throwing an exception, but the Add method doesn't have a return code.
                    if (ACEExists(objectID, classID))
                    {
                        // A duplicate throws, so callers that may repeat an entry must call Find
                        // first, as the merge and import code do.
                        this.ThrowException("Error in PTAccessList::Add. Duplicate entry found.", unchecked((int)0x80070057));
                    }

                    // add entry
                    PTAccessListEntry spNewEntry = new PTAccessListEntry(classID, objectID, accessLevel, name, readOnly);
                    this.m_ACLEntriesList.Insert(index, spNewEntry);
                    SetDirty(true);
                    return spNewEntry;
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Add",
                    "classID", classID, "objectID", objectID, "accessLevel", accessLevel, "name", name, "index", index, "readOnly", readOnly);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Removes all entries from the ACL.
        /// </summary>        
        public virtual void Clear()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The loop runs backwards so that RemoveAt only shifts entries already
                    // visited. Read-only entries are skipped and remain in the list.
                    for (int index = this.m_ACLEntriesList.GetSize() - 1; index >= 0; --index)
                    {
                        IPTAccessListEntry spACLE = this.GetItem(index);

                        if (false == spACLE.GetReadOnly())
                        {
                            this.m_ACLEntriesList.RemoveAt(index);
                            // The dirty flag is set only when something is actually removed. A
                            // list holding only read-only entries stays clean.
                            SetDirty(true);
                        }
                    }
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Clear");
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Clones the ACL object.
        /// </summary>
        /// <returns>The newly cloned ACL.</returns>
        public virtual IPTAccessList Clone()
        {
            try
            {
                // The clone is created outside the lock, and only the copying holds this list's
                // lock.
                PTAccessList spACLClone = new PTAccessList();

                lock (GetSynchronizeLock())
                {
                    for (int index = 0; index < this.m_ACLEntriesList.GetSize(); ++index)
                    {
                        IPTAccessListEntry spACLE = this.GetItem(index);
                        spACLClone.Add(spACLE.GetClassID(), spACLE.GetObjectID(), spACLE.GetAccessLevel(),
                            spACLE.GetName(), -1, spACLE.GetReadOnly());
                    }
                }
                // Each Add on the clone marked it dirty. A fresh copy starts clean, even if this
                // list is dirty.
                spACLClone.SetDirty(false);
                return spACLClone;
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Clone");
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Returns an entry in the ACL that corresponds to the object with id objectID
        /// and class classID.
        /// A missing entry does not throw,
        /// so caller must check the return value against NULL.
        /// </summary>
        /// <param name="classID">Class ID of the object we are looking for.</param>
        /// <param name="objectID">Object ID of the object we are looking for.</param>
        /// <returns>The ACL entry that represents the object with class ID classID and object ID
        /// objectID; NULL if the entry is not found.</returns>
        public virtual IPTAccessListEntry Find(int classID, int objectID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // This is a linear scan, and the first match wins. Add keeps pairs unique, so
                    // at most one entry can match.
                    for (int index = 0; index < this.m_ACLEntriesList.GetSize(); ++index)
                    {
                        IPTAccessListEntry spACLEntry =
                            (IPTAccessListEntry)this.m_ACLEntriesList.GetElement(index);
                        if (spACLEntry.GetClassID() == classID && spACLEntry.GetObjectID() == objectID)
                        {
                            return spACLEntry;
                        }
                    }
                }
                return null;
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Find", "classID", classID, "objectID", objectID);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        public virtual void Merge(IPTAccessList spFromACL)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The caller already holds the lock. The Find and Add calls inside re-enter
                    // the same monitor on the same thread, which C# locks allow.
                    MergeHelper(spFromACL, false);
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Merge", "spFromACL", spFromACL);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        public virtual void AggressiveMerge(IPTAccessList spFromACL)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    MergeHelper(spFromACL, true);
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.AggressiveMerge", "spFromACL", spFromACL);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Merging only adds entries or raises levels; it never lowers a level or removes an entry.
        /// With bIgnoreReadOnly set, a read-only entry is made writable before it is raised.
        /// </summary>
        private void MergeHelper(IPTAccessList spFromACL, bool bIgnoreReadOnly)
        {
            // Go through each of the elements in the passed ACL
            for (int index = spFromACL.GetCount() - 1; index >= 0; --index)
            {
                IPTAccessListEntry spFromEntry = spFromACL.GetItem(index);
                IPTAccessListEntry spEntry = this.Find(spFromEntry.GetClassID(), spFromEntry.GetObjectID());

                // if we didn't find the ACLE in this, add it
                if (null == spEntry)
                {
                    // An added entry keeps the source's read-only flag.
                    this.Add(spFromEntry.GetClassID(), spFromEntry.GetObjectID(), spFromEntry.GetAccessLevel(),
                        spFromEntry.GetName(), -1, spFromEntry.GetReadOnly());
                }
                else
                {
                    // compare access levels
                    if (spFromEntry.GetAccessLevel() > spEntry.GetAccessLevel())
                    {
                        if (bIgnoreReadOnly == true && spEntry.GetReadOnly())
                        {
                            ((PTAccessListEntry)spEntry).SetReadOnly(false);
                        }
                        // In a plain merge, a read-only entry keeps its lower level and no error
                        // is raised.
                        if (!spEntry.GetReadOnly())
                        {
                            spEntry.SetAccessLevel(spFromEntry.GetAccessLevel());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completely clears the ACL, disregarding any read-only limitations.
        /// </summary>
        public virtual void ClearCompletely()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Unlike Clear, this also drops read-only entries.
                    this.m_ACLEntriesList.Clear();
                    SetDirty(true);
                }
            }

            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.ClearCompletely");
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Export the contents of this ACL object into an XML Document.
        /// </summary>
        /// <param name="spME">Migration element that points to the current node in the migration XML document being constructed.</param>
        public virtual void Export(IPTMigrationElement spME)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The element is optional, so a reader can treat a missing one as an empty
                    // list (see Import).
                    bool bOptional = true;
                    spME.BeginComplexElement("ACLARRAY", bOptional);

                    // Initialize the arrays
                    int numEntries = GetCount();
                    // The three arrays run in parallel. Position i in each describes the entry at
                    // index i, and Import relies on the same order.
                    MigrationReference[] usersAndGroups = new MigrationReference[numEntries];
                    object[][] aclInfo = new object[2][];
                    for (int i = 0; i < 2; ++i)
                    {
                        aclInfo[i] = new object[numEntries];
                    }

                    // Go through each of the ACL entries
                    for (int index = 0; index < numEntries; ++index)
                    {
                        IPTAccessListEntry spACLE = this.GetItem(index);
                        usersAndGroups[index] = new MigrationReference();
                        // Each reference is tagged with dependency type 8; Import does not check
                        // the tag.
                        usersAndGroups[index].SetDependencyType(8);
                        usersAndGroups[index].SetClassID(spACLE.GetClassID());
                        usersAndGroups[index].SetObjectID(spACLE.GetObjectID());
                        // Row 0 holds access levels. Row 1 holds the read-only flag as 1 or 0, in
                        // the order given by propInfo below.
                        aclInfo[0][index] = spACLE.GetAccessLevel();
                        bool readOnly = spACLE.GetReadOnly();
                        aclInfo[1][index] = (readOnly ? 1 : 0);
                    }

                    // Write out arrays
                    MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "USERSANDGROUPSARRAY", usersAndGroups);
                    String[] propInfo = new String[2] { "ACCESSLEVEL", "READONLY" };
                    MigrationHelpers.PXARRAY2D_SAVE(spME, "ACLINFOARRAY", "ACLINFO", propInfo, aclInfo);
                    spME.EndComplexElement("ACLARRAY");
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Export", "spME", spME);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Imports the contents of an XML Document into this ACL object.
        /// </summary>
        /// <param name="spME">
        /// Migration element that points to the current node in the XML document
        /// holding the data being imported.
        /// </param>
        /// <param name="spIS">
        /// The security context.
        /// </param>
        public virtual void Import(IPTMigrationElement spME, InternalSession spIS)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    bool bOptional = false;
                    // A missing element leaves the list untouched. Only a present element replaces
                    // the contents.
                    if (spME.ChildElementExists("ACLARRAY"))
                    {
                        spME.BeginComplexElement("ACLARRAY", bOptional);
                        MigrationReference[] usersAndGroups = null;
                        usersAndGroups = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(
                            spME, "USERSANDGROUPSARRAY");
                        String[] propInfo = new String[2] { "ACCESSLEVEL", "READONLY" };
                        object[][] aclInfo = MigrationHelpers.PXARRAY2D_LOAD(
                            spME, "ACLINFOARRAY", "ACLINFO",
                            propInfo);
                        // The count comes from the reference array. The info arrays are expected
                        // to have at least as many columns.
                        int numEntries = usersAndGroups.Length;

                        // Clear it all out so that it's like we're starting over
                        ClearCompletely();

                        // And go through each of the ACE entries
                        for (int index = 0; index < numEntries; ++index)
                        {
                            int nClassID = usersAndGroups[index].GetClassID();
                            int nObjectID = usersAndGroups[index].GetObjectID();

                            // Are we referring to a null entry (we export and import null ACL entries as placeholders)
                            if (0 == nObjectID)
                                continue;

                            // What objects are we referring to?
                            int nAccessLevel = XPConvert.ToInteger(aclInfo[0][index]);
                            // Only the value 1 means read-only. Any other value loads as writable.
                            bool readOnly = (1 == XPConvert.ToInteger(aclInfo[1][index]));

                            // Can the import session access this object?
                            try
                            {
                                // The lookup serves two purposes. It fetches the current name, and
                                // it lets any entry that the import session cannot reach fail and
                                // be skipped.
                                IPTObjectManager spIOM = spIS.GetSession().GetObjectManagers(nClassID);
                                IPTQueryResult spQueryResult = spIOM.QuerySingleObject(nObjectID);
                                String strName = spQueryResult.ItemAsString(0, 16);
                                IPTAccessListEntry spACLE = Find(nClassID, nObjectID);
                                if (null == spACLE)
                                {
                                    // The name comes from the live object, not from the exported
                                    // data.
                                    Add(nClassID, nObjectID, nAccessLevel, strName, -1, readOnly);
                                }
                                else if (nAccessLevel > spACLE.GetAccessLevel())
                                {
                                    spACLE.SetAccessLevel(nAccessLevel);
                                }
                            }
                            catch (Exception)
                            {
                                // If not, skip adding it.
                                logger.Info("PTAccessList::Import(): could not add object with classid {0}, objectid {1} to ACL.", (long)nClassID, (long)nObjectID);
                            }
                        }
                        spME.EndComplexElement("ACLARRAY");
                    }
                }
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.Import", "spME", spME, "spIS", spIS);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Compares a passed ACL to this object.
        /// </summary>
        /// <param name="spACL">Pointer to the ACL to compare to this ACL</param>
        /// <returns>true if the ACL is different than this</returns>
        public virtual bool IsDifferent(IPTAccessList spACL)
        {
            try
            {
                if (null == spACL)
                {
                    throw this.ThrowException("ERROR in PTAccessList::IsDifferent: Null argument.", unchecked((int)0x80070057));
                }

                // Quick check -- if counts are different the ACLs must be different
                if (this.m_ACLEntriesList.GetSize() != spACL.GetCount())
                {
                    return true;
                }

                // Go through and compare each ACLE
                // Note that though the ACLs are different if the order of the
                // ACL entries is different, we will miss this.
                lock (GetSynchronizeLock())
                {
                    // Only membership and access level are compared. Read-only flags and names do
                    // not count toward a difference.
                    for (int i = 0; i < this.m_ACLEntriesList.GetSize(); ++i)
                    {
                        PTAccessListEntry spACLE = (PTAccessListEntry)(this.m_ACLEntriesList.GetElement(i));
                        PTAccessListEntry spEntry = (PTAccessListEntry)(spACL.Find(spACLE.GetClassID(), spACLE.GetObjectID()));
                        if (null == spEntry)
                            return true;
                        if (spACLE.GetAccessLevel() != spEntry.GetAccessLevel())
                            return true;
                    }
                }
                return false;
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.IsDifferent", "spACL", spACL);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// Compares a passed ACL to the current ACL in order to determine if an
        /// admin (access level == 15) ACE of the current ACL is new or was not admin before.
        /// </summary>
        /// <param name="spOldACL">The old ACL</param>
        /// <returns>true if an admin entry of this ACL is missing from the old ACL or is not admin there</returns>
        public virtual bool IsAdminModified(IPTAccessList spOldACL)
        {
            try
            {
                if (null == spOldACL)
                {
                    throw this.ThrowException("ERROR in PTAccessList::IsAdminModified: Null argument.", unchecked((int)0x80070057));
                }

                IPTAccessList spACL = this;
                lock (GetSynchronizeLock())
                {
                    // Only entries that are admin in this list are checked. Losing admin relative
                    // to the old list is not reported here.
                    for (int i = 0; i < spACL.GetCount(); ++i)
                    {
                        IPTAccessListEntry spACLE = spACL.GetItem(i);
                        if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN == spACLE.GetAccessLevel())
                        {
                            // Ok, this is an admin ACE -- is it in the spOldACL?
                            IPTAccessListEntry spOldACLE = spOldACL.Find(spACLE.GetClassID(), spACLE.GetObjectID());
                            if (null == spOldACLE)
                                return true;
                            if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN != spOldACLE.GetAccessLevel())
                                return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.IsAdminModified", "spOldACL", spOldACL);
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        public virtual IPTAccessList GetAdminACLs()
        {
            try
            {
                // The result is a new, independent list holding copies of the admin entries,
                // including their read-only flags.
                PTAccessList spRetAccessList = new PTAccessList();

                lock (GetSynchronizeLock())
                {
                    for (int i = 0; i < m_ACLEntriesList.GetSize(); ++i)
                    {
                        PTAccessListEntry spACLEntry = (PTAccessListEntry)m_ACLEntriesList.GetElement(i);
                        if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN == spACLEntry.GetAccessLevel())
                        {
                            spRetAccessList.Add(spACLEntry.GetClassID(), spACLEntry.GetObjectID(), spACLEntry.GetAccessLevel(),
                                spACLEntry.GetName(), -1, spACLEntry.GetReadOnly());
                        }
                    }
                }
                return spRetAccessList;
            }
            catch (Exception spOXE)
            {
                String strErr = Global.DescribeFuncForError(spOXE, "PTAccessList.GetAdminACLs");
                logger.Warn(spOXE, strErr);
                throw XPException.GetInstance(strErr, spOXE);
            }
        }

        /// <summary>
        /// The entry list itself serves as the monitor, so every member that locks here shares one
        /// lock.
        /// </summary>
        public override object GetSynchronizeLock()
        {
            return m_ACLEntriesList;
        }

        /// <summary>
        /// The parameters are object ID first and class ID second, which is the reverse of Find.
        /// The caller must already hold the lock.
        /// </summary>
        private bool ACEExists(int nObjectID, int nClassID)
        {
            for (int i = 0; i < this.m_ACLEntriesList.GetSize(); ++i)
            {
                PTAccessListEntry spACLEntry = (PTAccessListEntry)this.m_ACLEntriesList.GetElement(i);
                OpenCode.Assert(null != spACLEntry);
                if (spACLEntry.GetClassID() == nClassID && spACLEntry.GetObjectID() == nObjectID)
                {
                    return true;
                }
            }
            return false;
        }

        // STATIC METHODS

        // Audits the ACL iff auditing for ACL changes is turned on.
        // CALLER MUST HOLD A READ LOCK ON THE ACL.
        public static void AuditACL(InternalSession spInternalSession, IPTAccessList spACL,
            int lClassID, int lObjectID, String strName)
        {
            // Should screen these messages here, as TextStringBuilders will be
            // allocated and it will be expensive to construct message for audit.
            int serverConfigParameterValue = 0;
            // A config read that throws an XPException is treated as zero, which turns auditing
            // off.
            try
            {
                serverConfigParameterValue = XPConvert.ToInteger(
                    spInternalSession.GetServerConfigParameter(16));
            }
            catch (XPException)
            {
                // Defaults to false
                serverConfigParameterValue = 0;
            }
            // Only bit value 4 of the parameter matters. For example, 6 & 4 = 4 writes an audit
            // message, while 3 & 4 = 0 returns before any strings are built.
            if (0 == (serverConfigParameterValue & 4))
                return;

            XPStringBuilder spUserBuf = new XPStringBuilder();
            XPStringBuilder spGroupBuf = new XPStringBuilder();

            int nACLCount = spACL.GetCount();

            for (int i = 0; i < nACLCount; ++i)
            {
                IPTAccessListEntry spACLE = spACL.GetItem(i);
                String strName2 = spACLE.GetName();
                int nClassID = spACLE.GetClassID();
                int nAccessLevel = spACLE.GetAccessLevel();

                String strAccessLevel = GetAccessLevelString(nAccessLevel);
                if (PT_CLASSIDS.PT_USER_ID == nClassID)
                {
                    if (0 == spUserBuf.GetLength())
                    {
                        spUserBuf.Append(strName2).Append(":").Append(strAccessLevel);
                    }
                    else
                    {
                        spUserBuf.Append(", ").Append(strName2).Append(":").Append(strAccessLevel);
                    }
                }
                else
                {
                    // Any entry that is not a user is written to the group list.
                    OpenCode.Assert(PT_CLASSIDS.PT_USERGROUP_ID == nClassID);
                    if (0 == spGroupBuf.GetLength())
                    {
                        spGroupBuf.Append(strName2).Append(":").Append(strAccessLevel);
                    }
                    else
                    {
                        spGroupBuf.Append(", ").Append(strName2).Append(":").Append(strAccessLevel);
                    }
                }
            }

            // Empty lists are shown as "none", so the message always has both parts. For example:
            // "GROUPS=none, USERS=jdoe:Edit".
            if (0 == spUserBuf.GetLength())
            {
                spUserBuf.Append("none");
            }

            if (0 == spGroupBuf.GetLength())
            {
                spGroupBuf.Append("none");
            }

            String strMsg = Global.ReplaceTokens("STORING ACL (name:accesslevel): GROUPS={0}, USERS={1}",
                spGroupBuf.ToString(),
                spUserBuf.ToString());

            spInternalSession.AuditMsg(lClassID, lObjectID, strName, 4, strMsg);
        }

        /// <summary>
        /// A helper method to convert the integer enum value into a string for printing.
        /// </summary>
        /// <param name="nAccessLevel"> The access level</param>
        /// <returns></returns>
        private static String GetAccessLevelString(int nAccessLevel)
        {
            // Any level other than read, select or edit is labelled "Admin".
            switch (nAccessLevel)
            {
                case ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ):
                    return "Read";
                case ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT):
                    return "Select";
                case ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT):
                    return "Edit";
                default:
                    OpenCode.Assert(((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN) == nAccessLevel);
                    return "Admin";
            }
        }

        public virtual void UpgradeObject(int iClassID)
        {
            // Entries are upgraded in place, and this method takes no lock.
            for (int i = this.m_ACLEntriesList.GetSize() - 1; i >= 0; --i)
            {
                PTAccessListEntry spACLEntry = (PTAccessListEntry)this.m_ACLEntriesList.GetElement(i);
                OpenCode.Assert(null != spACLEntry);
                spACLEntry.UpgradeObject(iClassID);
            }
        }


        /// <summary>
        /// Set the max access level held for each item in this acl.
        /// </summary>
        /// <param name="acl">An acl.</param>
        /// <param name="maxAccessLevel">The max access level.</param>        
        public static void SetMaxAccessLevel(IPTAccessList acl,
            int maxAccessLevel)
        {
            OpenCode.Assert(
                (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ == maxAccessLevel ||
                (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT == maxAccessLevel ||
                (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT == maxAccessLevel ||
                (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN == maxAccessLevel);

            int kCount = acl.GetCount();
            for (int k = 0; k < kCount; k++)
            {
                IPTAccessListEntry curACLEntry = acl.GetItem(k);
                // Levels are only ever lowered here. For example, with a maximum of edit, an admin
                // entry becomes edit and a read entry stays read.
                if (curACLEntry.GetAccessLevel() > maxAccessLevel)
                {
                    // Read-only entries keep their level, even when it is above the maximum.
                    if (false == curACLEntry.GetReadOnly())
                    {
                        curACLEntry.SetAccessLevel(maxAccessLevel);
                    }
                }
            }
        }


    }
}
