/*
 * Holds the property values attached to one card, each with a field value and an optional
 * override, and supports adding, looking up, removing, clearing, cloning, enumerating,
 * property-bag persistence and migration export and import. When EnableCardMapping ties it to a
 * card, the card supplies a set of mapped property IDs. Add, Import and the load path of
 * InternalSerialize keep those IDs out of the stored list, and GetItem answers them with a new
 * value object bound to the card. Most operations run under the lock from GetSynchronizeLock, and
 * the public ones log any failure and rethrow it wrapped in an XPException. EnableCardMapping
 * asserts an empty list, so it has to run before any value is added or loaded.
 */
using System;
using System.Linq;

using com.dalrilia.openfoundation.util;

using com.dalrilia.openkernel.util;

using com.dalrilia.openkernel.log;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.properties;

using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory
{
    public class PTCardPropertyValues : PTBasePersist, IPTCardPropertyValues, IPTUnknown
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCardPropertyValues));

        /// <summary>
        /// Keys used in the property bag: "#" holds the entry count, and entry i uses key i for its
        /// property ID, i plus "V" for its field value and i plus "O" for its override.
        /// </summary>
        private const string g_szCardPropValuesCount = "#";
        private const string g_szCardPropValuesOverride = "O";
        private const string g_szCardPropValuesFieldValue = "V";

        /**
         * MEMBERS
         */

        private PTCard m_pParentCard;
        /// <summary>
        /// Set only by EnableCardMapping; together with m_pParentCard it decides what
        /// CheckMappingEnabled returns or whether it throws.
        /// </summary>
        private bool m_bCreatedByCard;
        /// <summary>
        /// Holds PTCardPropertyValue objects in insertion order, with at most one entry per
        /// property ID as Add enforces; lookups scan it linearly.
        /// </summary>
        private XPArrayList m_arPropValues;
        /// <summary>
        /// Session used for the security-checked property lookup, and handed on to clones.
        /// </summary>
        private InternalSession m_isn;

        /**
         * CTORS/DTOR
         */

        public
            PTCardPropertyValues(InternalSession isn)
        {
            // A new instance starts unmapped and empty; only EnableCardMapping turns mapping on.
            m_bCreatedByCard = false;
            m_pParentCard = null;
            m_arPropValues = new XPArrayList();
            m_isn = isn;
        }

        public override void
            Serialize(IXPPropertyBag spBag, bool bStoring)
        {
            // bInternal is false here, so storing writes non-null field values even for mapped
            // IDs.
            this.InternalSerialize(spBag, bStoring, false);
        }

        /**
         * METHODS
         */

        // returns true if any objects have isDirty set to true
        public override bool
            GetDirty()
        {
            bool isDirty;

            lock (GetSynchronizeLock())
            {
                // The object counts as dirty if its own base flag is set or any contained value
                // reports dirty.
                isDirty = base.GetDirty();

                if (!isDirty)
                {
                    int count = m_arPropValues.GetSize();
                    // The loop stops at the first dirty element, so later elements are not
                    // queried.
                    for (int i = 0; (!isDirty && (i < count)); i++)
                    {
                        if (((PTCardPropertyValue)m_arPropValues.GetElement(i)).GetDirty())
                        {
                            isDirty = true;
                            break;
                        }
                    }
                }

                return isDirty;
            }
        }

        public override void
            SetDirty(bool bDirty)
        {
            int count;
            int i;

            lock (GetSynchronizeLock())
            {
                // Setting true marks only this object. Clearing also clears every element below,
                // because GetDirty would otherwise still report dirty through a child.
                base.SetDirty(bDirty);

                if (!bDirty)
                {
                    count = m_arPropValues.GetSize();
                    for (i = 0; i < count; i++)
                    {
                        ((PTCardPropertyValue)m_arPropValues.GetElement(i)).SetDirty(false);
                    }
                }
            } // lock (GetSynchronizeLock())
        }

        internal virtual IPTProperty
            FindProperty(int propertyID)
        {
            IPTProperty spProperty = null;

            try
            {
                // Resolves the property through the global property cache with a security check
                // against m_isn.
                spProperty = (((PTPropertyCacheEntry)(Global.GetCache((int)PT_CLASSIDS.PT_PROPERTY_ID).FindOrCreateObjectCheckSecurity(propertyID, m_isn))).getUnderlyingObject());
            }
            catch (System.Exception e)
            {
                // Any lookup failure is logged at debug level and swallowed, so callers get null
                // and must handle it.
                logger.Debug(e, "Couldn't find property with id." + propertyID);
            }

            return spProperty;
        }

        public virtual IPTCardPropertyValue
            Add(int nPropertyID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // add it to the list of current property values
                    if (CheckMappingEnabled() && m_pParentCard.IsMappedProperty(nPropertyID))
                    {
                        // Mapped IDs belong to the card and cannot be added as stored values.
                        this.ThrowException("Duplicate entry found.", unchecked((int)0x80070057));
                    }

                    int count = m_arPropValues.GetSize();
                    // Rejects a second entry for an ID already stored; for example, Add(5)
                    // followed by Add(5) throws on the second call.
                    for (int i = 0; i < count; i++)
                    {
                        PTCardPropertyValue spCurPropValue = (PTCardPropertyValue)m_arPropValues.GetElement(i);
                        if (spCurPropValue.GetPropertyID() == nPropertyID)
                        {
                            this.ThrowException("Duplicate entry found.", unchecked((int)0x80070057));
                        }
                    }

                    // The new value starts with a null field value and a null override.
                    PTCardPropertyValue spNewPropValue = new PTCardPropertyValue(this, nPropertyID, null, null);

                    m_arPropValues.Add(spNewPropValue);
                    this.SetDirty(true);
                    return spNewPropValue;
                }
            }
            catch (System.Exception e)
            {
                // Every failure, including the duplicate errors thrown above, is logged and
                // rethrown as an XPException that describes the call and its argument.
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.Add", "nPropertyID", nPropertyID);
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual void
            Clear()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Removes only stored entries. Mapped IDs still come from the card, and the
                    // object is marked dirty even if the list was already empty.
                    m_arPropValues.Clear();
                    this.SetDirty(true);
                }

            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.Clear");
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual void
            ClearFieldValues()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    object vValue = null;

                    int i = 0;
                    // The size is re-read on each pass because RemoveAt shrinks the list.
                    while (i < m_arPropValues.GetSize())
                    {
                        PTCardPropertyValue spCurPropValue = (PTCardPropertyValue)m_arPropValues.GetElement(i);
                        // Nulls the field value of each entry, then keeps only the entries that
                        // still hold an override.
                        spCurPropValue.SetFieldValueInternal(vValue);
                        object vOverride = spCurPropValue.GetOverrideValueAsObject();
                        if (null == vOverride)
                        {
                            m_arPropValues.RemoveAt(i);
                        }
                        else
                        {
                            // The index advances only when an entry is kept, since RemoveAt shifts
                            // later entries down. Example: [A with override, B without, C with]
                            // keeps A at 0, removes B at 1, then checks C, which has moved to 1,
                            // leaving [A, C].
                            i++;
                        }
                    }

                    // Marked dirty even when nothing was removed.
                    this.SetDirty(true);
                }
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.ClearFieldValues");
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual IPTCardPropertyValues
            Clone()
        {
            XPArrayList arPropIDs;
            PTCardPropertyValues spValuesDest;

            try
            {
                lock (GetSynchronizeLock())
                {
                    arPropIDs = new XPArrayList();
                    // The ID list includes the card's mapped IDs when mapping is enabled, and each
                    // ID is resolved through GetItem.
                    this.InternalGetPropertyIDs(arPropIDs);
                    // The clone is built without card mapping, so any mapped IDs become ordinary
                    // stored entries in it.
                    spValuesDest = new PTCardPropertyValues(this.m_isn);
                    int nCount = arPropIDs.GetSize();
                    for (int i = 0; i < nCount; i++)
                    {
                        PTCardPropertyValue spPropSource = (PTCardPropertyValue)this.GetItem(XPConvert.ToInteger(arPropIDs.GetElement(i)));
                        OpenCode.Assert(null != spPropSource);
                        PTCardPropertyValue spPropDest = (PTCardPropertyValue)spValuesDest.Add(spPropSource.GetPropertyID());
                        // The field value is always copied, while the override is copied only when
                        // non-null.
                        spPropDest.SetFieldValueInternal(spPropSource.GetFieldValueAsObject());
                        object vOverride = spPropSource.GetOverrideValueAsObject();
                        if (null != vOverride)
                        {
                            spPropDest.SetOverrideValue(vOverride);
                        }
                    }
                    // Add marked the clone dirty, so it is reset here and the fresh copy starts
                    // clean.
                    spValuesDest.SetDirty(false);

                    return spValuesDest;
                }
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.Clone");
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual void
            Export(IPTMigrationElement spME)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    bool bIsComplex = true;
                    bool bMappingEnabled = CheckMappingEnabled();

                    // The container element is opened as complex here, whereas Import opens it
                    // with false.
                    spME.BeginComplexElement("PTCARDPROPERTYVALUES", bIsComplex);

                    int count = m_arPropValues.GetSize();
                    // The count is written first so that Import knows how many indexed children to
                    // read.
                    MigrationHelpers.PXINT_SAVE(spME, "COUNT", count);

                    MigrationReference[] rgProps = new MigrationReference[count];
                    for (int i = 0; i < count; i++)
                    {
                        PTCardPropertyValue spValue = (PTCardPropertyValue)m_arPropValues.GetElement(i);
                        object vValue = spValue.GetFieldValueAsObject();
                        object vOverride = spValue.GetOverrideValueAsObject();

                        rgProps[i] = new MigrationReference();
                        // Each property ID is exported as a migration reference flagged for
                        // by-UUID and optional dependency, with the property class ID.
                        rgProps[i].SetDependencyType((byte)(PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID | PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_OPTIONAL));
                        rgProps[i].SetClassID((int)PT_CLASSIDS.PT_PROPERTY_ID);
                        rgProps[i].SetObjectID(spValue.GetPropertyID());

                        // The field value is left out for mapped IDs when mapping is enabled.
                        // Overrides are written whenever they are non-null.
                        if (false == bMappingEnabled || false == m_pParentCard.IsMappedProperty(spValue.GetPropertyID()))
                        {
                            if (null != vValue)
                            {
                                // Child names carry the list position, so the entry at index 2
                                // writes FIELDVAL2 and OVERRIDE2, matching rgProps[2].
                                spME.WriteSimpleElement("FIELDVAL" + i, vValue);
                            }
                        }
                        if (null != vOverride)
                        {
                            spME.WriteSimpleElement("OVERRIDE" + i, vOverride);
                        }
                    }
                    // The reference array is written after the loop, and its positions line up
                    // with the indexed FIELDVAL and OVERRIDE children.
                    MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "PROPERTYIDS", rgProps);

                    spME.EndComplexElement("PTCARDPROPERTYVALUES");
                }
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.Export", "spME", spME);
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        /// <summary>
        /// Snapshots the sorted property IDs when it is created and resolves each one through
        /// GetItem only when it is read. An ID removed after the snapshot therefore yields null,
        /// and mapped IDs yield fresh card-bound values.
        /// </summary>
        private class CardPropValuesEnum : IXPEnumerator
        {
            /*
             *      MEMBERS
             **/

            private object[] m_arPropertyIDs;
            internal int m_nCurrentIndex;
            internal IPTCardPropertyValues m_spValues;

            internal
                CardPropValuesEnum(IPTCardPropertyValues spValues)
            {
                this.m_spValues = spValues;
                // Starts before the first element, so MoveNext has to be called before GetCurrent.
                this.m_nCurrentIndex = -1;
                this.m_arPropertyIDs = spValues.GetPropertyIDs();
            }
            public virtual
                object
                GetCurrent()
            {
                // Looks the value up again by ID on every call rather than holding a reference to
                // it.
                return this.m_spValues.GetItem(XPConvert.ToInteger(this.m_arPropertyIDs[this.m_nCurrentIndex]));
            }
            public virtual bool
                MoveNext()
            {
                this.m_nCurrentIndex++;
                // Returns false once the index passes the end of the snapshot, for example right
                // away for an empty snapshot.
                return this.m_nCurrentIndex < this.m_arPropertyIDs.Length;
            }
        }


        public virtual IXPEnumerator
            GetEnumerator()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Throws here, before any enumerator is built, if mapping was enabled but the
                    // parent card is now null.
                    CheckMappingEnabled();

                    CardPropValuesEnum spEnum = new CardPropValuesEnum(this);
                    return spEnum;
                }
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.GetEnumerator");
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual IPTCardPropertyValue
            GetItem(int nPropertyID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // check for mapping enabled
                    if (CheckMappingEnabled() && m_pParentCard.IsMappedProperty(nPropertyID))
                    {
                        // A mapped ID is answered with a new value object on every call. The
                        // object is bound to the card and never added to m_arPropValues.
                        PTCardPropertyValue spValue = new PTCardPropertyValue(this, nPropertyID, null, null);
                        spValue.EnableCardMapping(m_pParentCard, true);
                        return spValue;
                    }

                    // find the one they were looking for
                    int count = m_arPropValues.GetSize();
                    for (int i = 0; i < count; i++)
                    {
                        PTCardPropertyValue spValue = (PTCardPropertyValue)m_arPropValues.GetElement(i);
                        // Returns the first stored entry with a matching ID; an unknown ID falls
                        // through and returns null instead of throwing.
                        if (spValue.GetPropertyID() == nPropertyID)
                        {
                            return spValue;
                        }
                    }
                }

                // NOTE: don't warn here, m_arPropValues might need updating
                return null;
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.GetItem", "nPropertyID", nPropertyID);
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual object[]
            GetPropertyIDs()
        {
            object[] vPropIDs;
            XPArrayList arPropIDs;

            try
            {
                lock (GetSynchronizeLock())
                {
                    arPropIDs = new XPArrayList();
                    // Gathers the mapped IDs, if any, followed by the stored IDs, then sorts them
                    // with XPArray.Sort, so callers see one ordered list.
                    this.InternalGetPropertyIDs(arPropIDs);
                    vPropIDs = arPropIDs.ToArray();
                    XPArray.Sort(vPropIDs);
                    return vPropIDs;
                }
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.GetPropertyIDs");
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual void
            Import(IPTMigrationElement spME)
        {
            try
            {

                lock (GetSynchronizeLock())
                {
                    bool bIsComplex = false;
                    bool bMappingEnabled = CheckMappingEnabled();

                    spME.BeginComplexElement("PTCARDPROPERTYVALUES", bIsComplex);

                    // Existing values are discarded before loading; unlike Add or Clear, Import
                    // does not mark the object dirty.
                    m_arPropValues.Clear();

                    int count = 0;
                    // A missing COUNT falls back to 0, which leaves the list empty.
                    count = MigrationHelpers.PXINT_LOAD(spME, "COUNT", count);
                    // The loop below indexes rgProps by position, so it relies on the reference
                    // array holding at least count entries.
                    MigrationReference[] rgProps = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PROPERTYIDS");

                    for (int i = 0; i < count; i++)
                    {
                        int nPropID = rgProps[i].GetObjectID();
                        object vValue = null;
                        object vOverride = null;

                        string szFieldVal = "FIELDVAL" + i;
                        string szOverrideVal = "OVERRIDE" + i;

                        // Children that are absent leave the value or override null.
                        if (spME.ChildElementExists(szFieldVal))
                        {
                            vValue = spME.ReadSimpleElementAsObject(szFieldVal);
                        }

                        if (spME.ChildElementExists(szOverrideVal))
                        {
                            vOverride = spME.ReadSimpleElementAsObject(szOverrideVal);
                        }

                        // Mapped IDs are skipped entirely and not stored, which keeps the list
                        // free of card-owned properties.
                        if (true == bMappingEnabled && m_pParentCard.IsMappedProperty(nPropID))
                        {
                            logger.Info("CPTCardPropertyValues::Import() skipping intrinsic property (" + nPropID + ")");
                            continue;
                        }

                        // Each stored entry is built directly from the imported field value and
                        // override.
                        PTCardPropertyValue spValue = new PTCardPropertyValue(this, nPropID, vValue, vOverride);
                        if (true == bMappingEnabled && m_pParentCard.IsMappedProperty(nPropID))
                        {
                            spValue.EnableCardMapping(m_pParentCard, true);
                        }

                        m_arPropValues.Add(spValue);

                    }

                    spME.EndComplexElement("PTCARDPROPERTYVALUES");
                }
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.Import", "spME", spME);
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual void
            Remove(int nPropertyID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {

                    // Mapped IDs cannot be removed because the card owns them.
                    if (CheckMappingEnabled() && m_pParentCard.IsMappedProperty(nPropertyID))
                    {
                        this.ThrowException("Cannot remove instrinsic card property.", unchecked((int)0x80070057));
                    }

                    // find index
                    int count = m_arPropValues.GetSize();
                    // Removes the first entry with a matching ID and marks the object dirty. An ID
                    // that is not present is silently ignored and does not touch the dirty flag.
                    for (int i = 0; i < count; i++)
                    {
                        PTCardPropertyValue spValue = (PTCardPropertyValue)m_arPropValues.GetElement(i);
                        if (spValue.GetPropertyID() == nPropertyID)
                        {
                            m_arPropValues.RemoveAt(i);
                            this.SetDirty(true);
                            return;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.Remove", "nPropertyID", nPropertyID);
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual void
            EnableCardMapping(PTCard card)
        {
            try
            {
                // Runs without taking the lock. Once set, the card link and flag are not cleared
                // anywhere in this class.
                m_pParentCard = card;
                OpenCode.Assert(null != m_pParentCard);
                m_bCreatedByCard = true;
                // Asserts an empty list, so mapping has to be enabled before any value is added or
                // loaded.
                OpenCode.Assert(0 == m_arPropValues.GetSize());
            }
            catch (System.Exception e)
            {
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.EnableCardMapping", "card", card);
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }
        }

        public virtual bool
            CheckMappingEnabled()
        {

            lock (GetSynchronizeLock())
            {

                // Standalone instances, those never passed to EnableCardMapping, report no
                // mapping.
                if (false == m_bCreatedByCard)
                {
                    return false;
                }

                if (null == m_pParentCard)
                {
                    // A mapped instance whose card reference is null throws, and that failure then
                    // surfaces from every caller that checks mapping.
                    this.ThrowException("Card no longer available.", unchecked((int)0x80070005));
                }

                return true;
            }
        }

        public virtual void
            InternalGetPropertyIDs(XPArrayList arPropIDs)
        {


            // Appends to the caller's list without clearing it and takes no lock itself; its
            // callers, Clone and GetPropertyIDs, already hold it.
            bool bMappingEnabled = CheckMappingEnabled();
            if (true == bMappingEnabled)
            {
                // Mapped IDs are appended first and stored IDs after them, without sorting.
                m_pParentCard.GetMappedPropertyIDs(arPropIDs);
            }

            for (int i = 0; i < m_arPropValues.GetSize(); i++)
            {
                arPropIDs.Add(((PTCardPropertyValue)(m_arPropValues.GetElement(i))).GetPropertyID());
            }
        }

        public virtual void
            InternalSerialize(IXPPropertyBag spBag, bool bStoring, bool bInternal)
        {


            try
            {
                lock (GetSynchronizeLock())
                {

                    bool bMappingEnabled = CheckMappingEnabled();

                    if (bStoring)
                    {

                        // store out count of elements
                        int nCount = m_arPropValues.GetSize();
                        // Storing writes the count under "#" before the entries.
                        PXINT_SAVE(spBag, g_szCardPropValuesCount, nCount);

                        for (int i = 0; i < nCount; i++)
                        {
                            // save out read write value pair
                            PTCardPropertyValue spCPV = (PTCardPropertyValue)m_arPropValues.GetElement(i);

                            object vFieldValue = spCPV.GetFieldValueAsObject();
                            object vOverride = spCPV.GetOverrideValueAsObject();

                            // Entry i is written under keys built from its position. For example,
                            // the entry at index 0 with property ID 12 writes "0" = 12, "0V" =
                            // field value and "0O" = override.
                            spBag.Write(XPConvert.ToString(i), spCPV.GetPropertyID());

                            // The field value is left out only when all three conditions hold:
                            // mapping is enabled, the call is internal, and the ID is mapped.
                            if (false == bMappingEnabled || false == bInternal || false == m_pParentCard.IsMappedProperty(spCPV.GetPropertyID()))
                            {

                                if (!(null == vFieldValue))
                                {
                                    spBag.Write(XPConvert.ToString(i) + g_szCardPropValuesFieldValue, vFieldValue);
                                }
                            }
                            if (!(null == vOverride))
                            {
                                spBag.Write(XPConvert.ToString(i) + g_szCardPropValuesOverride, vOverride);
                            }
                        }

                    }
                    else
                    {

                        // Loading replaces the list completely and does not change the dirty flag.
                        m_arPropValues.Clear();

                        int nCount = 0;

                        // load out count of elements
                        nCount = PXINT_LOAD(spBag, g_szCardPropValuesCount, 0);

                        for (int i = 0; i < nCount; i++)
                        {
                            // load read write value pair
                            int nPropertyID = spBag.ReadAsInt(XPConvert.ToString(i));
                            object vFieldValue = spBag.ReadAsObject(XPConvert.ToString(i) + g_szCardPropValuesFieldValue);
                            object vOverride = spBag.ReadAsObject(XPConvert.ToString(i) + g_szCardPropValuesOverride);

                            // Mapped IDs found in the bag are logged and skipped, so they never
                            // enter the stored list.
                            if (true == bMappingEnabled && m_pParentCard.IsMappedProperty(nPropertyID))
                            {
                                logger.Info("PTCardPropertyValues::InternalSerialize skipping intrinsic property (0x{0}x)", (long)nPropertyID);
                                continue;
                            }

                            PTCardPropertyValue pCPV = new PTCardPropertyValue(this, nPropertyID, vFieldValue, vOverride);
                            if (true == bMappingEnabled && m_pParentCard.IsMappedProperty(nPropertyID))
                            {
                                pCPV.EnableCardMapping(m_pParentCard, true);

                            }

                            // Entries are appended in bag order, which becomes the new list order.
                            m_arPropValues.Add(pCPV);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The description includes the bag and both flags before the error is wrapped and
                // rethrown.
                string szDesc = Global.DescribeFuncForError(e, "PTCardPropertyValues.InternalSerialize", "spBag", spBag, "bStoring", bStoring, "bInternal", bInternal);
                logger.Warn(e, szDesc);
                throw XPException.GetInstance(szDesc, e);
            }

        }
    }
}
