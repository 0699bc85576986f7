/*
 * Holds one property's value on a directory card: a stored field value and an optional override
 * value, read and written through typed getters and setters. A read of the effective value prefers
 * a non-null override over the field value. The field value comes from the parent card when card
 * mapping is on and the card maps this property ID; otherwise it comes from a local field.
 * EnableCardMapping has to run before any mapped read or write takes effect; it clears both local
 * values and can forbid later overrides. Most public accessors take the lock from
 * GetSynchronizeLock, and most log failures as warnings and rethrow them wrapped in an
 * XPException.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{
    /// <summary>
    /// Builds on PTBasePersist, whose inherited SetDirty and GetSynchronizeLock provide change
    /// tracking and the lock object that the accessors below use.
    /// </summary>
    public class PTCardPropertyValue: PTBasePersist, IPTCardPropertyValue, IPTUnknown
    {
        /// <summary>
        /// One logger shared by all instances. It records warnings for wrapped failures, and errors
        /// for conversions that SetFieldValue(Object) gives up on.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCardPropertyValue));

        /// <summary>
        /// Type codes returned by GetPropertyType and switched on by SetFieldValue(Object). When a
        /// property definition exists, its own code is returned instead, so the switch only picks
        /// the right branch if those codes agree with these.
        /// </summary>
        private const int UnknownPropertyType = 0;
        private const int IntPropertyType = 3;
        private const int FloatPropertyType = 5;
        private const int DateTimePropertyType = 7;
        private const int StringPropertyType = 8;

        /// <summary>
        /// Style values passed to the XPDateFormat factories in GetDateTimeFormats. With four
        /// entries, that method builds 4 × 4 date-time formats plus 4 date-only formats, 20 in all.
        /// </summary>
        private static int[] formatSizes = {0, 1, 2, 3};
        /// <summary>
        /// The card that owns mapped values. Only EnableCardMapping sets it, and it is only
        /// consulted when m_bMapped is true.
        /// </summary>
        private PTCard m_pParentCard;
        /// <summary>
        /// Becomes true in EnableCardMapping. Until then, every read and write uses the local
        /// fields.
        /// </summary>
        private bool m_bMapped;
        /// <summary>
        /// When true, SetOverrideValue rejects every value. The single-argument EnableCardMapping
        /// sets it to true.
        /// </summary>
        private bool m_bDisableOverrideValue;
        private int m_nPropertyID;
        /// <summary>
        /// Local field value, used when mapping is off or when the card does not map this property.
        /// EnableCardMapping resets it to null.
        /// </summary>
        private object m_vFieldValue;
        /// <summary>
        /// Null means no override, so GetValueAsObject and GetPropertyType fall back to the field
        /// value.
        /// </summary>
        private object m_vOverrideValue;
        /// <summary>
        /// Property definition, looked up once at construction. It may be null; in that case
        /// GetPropertyType infers the type from the current value.
        /// </summary>
        private IPTProperty m_Property;
        private PTCardPropertyValues m_parentCollection;

        /// <summary>
        /// Stores both values exactly as given, with no type checks. The instance starts unmapped
        /// with overrides allowed. The collection is dereferenced to find the property definition,
        /// so it must not be null.
        /// </summary>
        public PTCardPropertyValue(PTCardPropertyValues collection, int nPropertyID, object vFieldValue, object vOverrideValue)
        {
            m_parentCollection = collection;
            m_bMapped = false;
            m_bDisableOverrideValue = false;
            m_pParentCard = null;
            // The property ID never changes after construction. It keys both the definition lookup
            // and the card's per-property mapping checks.
            m_nPropertyID = nPropertyID;
            m_vFieldValue = vFieldValue;
            m_vOverrideValue = vOverrideValue;
            m_Property = collection.FindProperty(nPropertyID);
        }

        /// <summary>
        /// Get the field value in an object that can be casted to any available type
        /// </summary>
        /// <returns>Object value of a field</returns>
        public virtual object GetFieldValueAsObject()
        {
            String strDescription;

            try
            {
                lock (GetSynchronizeLock())
                {
                    object pVar;
                    // The parent card is asked only when mapping is on and it reports this ID as
                    // mapped. Otherwise the local field is returned, which after EnableCardMapping
                    // stays null until something is written through SetFieldValueInternal.
                    if (CheckMappingEnabled() && m_pParentCard.IsMappedProperty(m_nPropertyID))
                    {
                        pVar = m_pParentCard.GetMappedPropertyValue(m_nPropertyID);
                    }
                    else
                    {
                        pVar = m_vFieldValue;
                    }

                    return pVar;
                }
            }
            catch (Exception exc)
            {
                // Every public accessor ends with the same catch pattern: the failure is described
                // with the method name, logged as a warning, and rethrown wrapped in an
                // XPException. Callers therefore always receive an XPException rather than the
                // original exception type.
                String[] strParams = {"PTCardPropertyValue.GetFieldValueAsObject"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the property value as double
        /// </summary>
        /// <returns>double representation of a value</returns>
        public virtual double GetFieldValueAsDouble()
        {
            String strDescription;

            try
            {
                // Converts the mapped-or-local field value. A failure inside GetFieldValueAsObject
                // is logged and wrapped there, then logged and wrapped a second time here.
                return Global.GetAPIMethodValueAsDouble(GetFieldValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetFieldValueAsDouble"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the property value as float
        /// </summary>
        /// <returns>Float value representation</returns>
        public virtual float GetFieldValueAsFloat()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsFloat(GetFieldValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetFieldValueAsFloat"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the value as int
        /// </summary>
        /// <returns>int representation of a value</returns>
        public virtual int GetFieldValueAsInt()
        {
            String strDescription;

            try
            {
                // For a mapped property, the card is read on each call, so two calls can return
                // different numbers if the card's value changes between them.
                return Global.GetAPIMethodValueAsInt(GetFieldValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetFieldValueAsInt"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the value as a DateTime
        /// </summary>
        /// <returns>Value as XPDateTime</returns>
        public virtual XPDateTime GetFieldValueAsXPDateTime()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsXPDateTime(GetFieldValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetFieldValueAsXPDateTime"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the field value as string
        /// </summary>
        /// <returns>the string representation of a value</returns>
        public virtual string GetFieldValueAsString()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsString(GetFieldValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetFieldValueAsString"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns whether overriding value is allowed or not
        /// </summary>
        /// <returns>allow override flag</returns>
        public virtual bool GetOverrideEnabled()
        {
            String strDescription;

            try
            {
                lock (GetSynchronizeLock())
                {
                    // The flag is stored in disabled form, so it is inverted here. A fresh
                    // instance, or one mapped with EnableCardMapping(pCard, false), reports true.
                    return !m_bDisableOverrideValue;
                }
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetOverrideEnabled"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the override value as object
        /// </summary>
        /// <returns>Object value of an overriding value</returns>
        public virtual object GetOverrideValueAsObject()
        {
            String strDescription;

            try
            {
                lock (GetSynchronizeLock())
                {
                    // The result is not used, because overrides are always kept in the local field
                    // and never on the card. The call is made for the card check alone.
                    CheckMappingEnabled();
                    return m_vOverrideValue;
                }
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetOverrideValueAsObject"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the overriding value as double
        /// </summary>
        /// <returns>double value representation</returns>
        public virtual double GetOverrideValueAsDouble()
        {
            String strDescription;

            try
            {
                // Converts the override only and never falls back to the field value. Use
                // GetValueAsDouble for the effective value.
                return Global.GetAPIMethodValueAsDouble(GetOverrideValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetOverrideValueAsDouble"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the overriding value as float
        /// </summary>
        /// <returns>Float representation of value</returns>
        public virtual float GetOverrideValueAsFloat()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsFloat(GetOverrideValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetOverrideValueAsFloat"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the overriding value as an int
        /// </summary>
        /// <returns>int value based on the overriding value</returns>
        public virtual int GetOverrideValueAsInt()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsInt(GetOverrideValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetOverrideValueAsInt"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the overriding value as XPDateTime
        /// </summary>
        /// <returns>XPDateTime based on the overring value</returns>
        public virtual XPDateTime GetOverrideValueAsXPDateTime()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsXPDateTime(GetOverrideValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetOverrideValueAsXPDateTime"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the overriding value as string
        /// </summary>
        /// <returns>string value representation</returns>
        public virtual string GetOverrideValueAsString()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsString(GetOverrideValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetOverrideValueAsString"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the property id
        /// </summary>
        /// <returns>Property ID of a property used</returns>
        public virtual int GetPropertyID()
        {
            String strDescription;

            try
            {
                lock (GetSynchronizeLock())
                {
                    CheckMappingEnabled();
                    return m_nPropertyID;
                }
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetPropertyID"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the property value as double
        /// </summary>
        /// <returns>double representation of a value</returns>
        public virtual double GetValueAsDouble()
        {
            String strDescription;

            try
            {
                // Converts the effective value chosen by GetValueAsObject. For example, an
                // override of 2.5 over a field value of 1 yields 2.5.
                return Global.GetAPIMethodValueAsDouble(GetValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetValueAsDouble"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the property value as float
        /// </summary>
        /// <returns>Float value representation</returns>
        public virtual float GetValueAsFloat()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsFloat(GetValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetValueAsFloat"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the value as int
        /// </summary>
        /// <returns>int representation of a value</returns>
        public virtual int GetValueAsInt()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsInt(GetValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetValueAsInt"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the value as a DateTime
        /// </summary>
        /// <returns>Value as XPDateTime</returns>
        public virtual XPDateTime GetValueAsXPDateTime()
        {
            String strDescription;

            try
            {
                return Global.GetAPIMethodValueAsXPDateTime(GetValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetValueAsXPDateTime"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Returns the value as string
        /// </summary>
        /// <returns>the string representation of a value</returns>
        public virtual string GetValueAsString()
        {
            String strDescription;

            try
            {
                // String form of the effective value, so a set override hides the field or card
                // value.
                return Global.GetAPIMethodValueAsString(GetValueAsObject());
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetValueAsString"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Ges the property value in an object that is based on an overriding flag
        /// </summary>
        /// <returns>object value of a property value</returns>
        public virtual object GetValueAsObject()
        {
            String strDescription;

            try
            {
                lock (GetSynchronizeLock())
                {
                    CheckMappingEnabled();
                    // Any non-null override wins, even when the field or card value is set;
                    // resetting the override to null through SetOverrideValue brings the field
                    // value back. C# locks are re-entrant for the owning thread, so the nested
                    // lock on the same object taken by the called getter does not block.
                    if (m_vOverrideValue != null)
                    {
                        return GetOverrideValueAsObject();
                    }
                    return GetFieldValueAsObject();
                }
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.GetValueAsObject"};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to set the card property value as a date
        /// </summary>
        /// <param name="vFieldValue">field value to set the property value</param>
        public virtual void SetFieldValue(XPDateTime vFieldValue)
        {
            String strDescription;

            try
            {
                // Null is rejected before anything is stored. The exception thrown here lands in
                // the catch below and reaches the caller wrapped in an XPException.
                if (null == vFieldValue)
                {
                    throw ThrowException("PTCardPropertyValue::SetFieldValue, Cannot set card property value to NULL.", unchecked((int) 0x80070057));
                }

                SetFieldValueInternal(vFieldValue);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetFieldValue", "vFieldValue", vFieldValue};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to set the card property value as a string
        /// </summary>
        /// <param name="vFieldValue">field value to set the property value</param>
        public virtual void SetFieldValue(String vFieldValue)
        {
            String strDescription;

            try
            {
                // Only null is rejected here; an empty string is stored like any other value.
                if (null == vFieldValue)
                {
                    throw ThrowException("PTCardPropertyValue::SetFieldValue, Cannot set card property value to NULL.", unchecked((int) 0x80070057));
                }
                SetFieldValueInternal(vFieldValue);
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.SetFieldValue", "vFieldValue", vFieldValue};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Overloaded method to set the value as a double
        /// </summary>
        /// <param name="vFieldValue">field value to set as a double</param>
        public virtual void SetFieldValue(double vFieldValue)
        {
            String strDescription;

            try
            {
                // Value types cannot be null, so the numeric overloads store their argument
                // without a check.
                SetFieldValueInternal(vFieldValue);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetFieldValue", "vFieldValue", vFieldValue};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Overloaded method to set the value as a float
        /// </summary>
        /// <param name="vFieldValue">field value to set as a float</param>
        public virtual void SetFieldValue(float vFieldValue)
        {
            String strDescription;

            try
            {
                SetFieldValueInternal(vFieldValue);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetFieldValue", "vFieldValue", vFieldValue};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Overloaded method to set the value as an int
        /// </summary>
        /// <param name="vFieldValue">field value to set a int</param>
        public virtual void SetFieldValue(int vFieldValue)
        {
            String strDescription;

            try
            {
                SetFieldValueInternal(vFieldValue);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetFieldValue", "vFieldValue", vFieldValue};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Simple method to set a field value
        /// </summary>
        /// <param name="value">field value to be set</param>
        public virtual void SetFieldValue(Object value)
        {
            try
            {
                // The conversion is chosen by property type. Date-time, int and float properties
                // convert the input; every other code, including string and unknown, accepts only
                // string input. Conversion failures are logged and not rethrown, so a caller gets
                // no exception for bad input.
                switch (GetPropertyType())
                {
                        // A value already of type XPDateTime is stored as it is. A string is tried
                        // against each format from GetDateTimeFormats, in order.
                        case DateTimePropertyType:
                        XPDateTime dateTimeValue = null;
                     
                        if (value is XPDateTime)
                        {
                            dateTimeValue = (XPDateTime) value;
                            SetFieldValue(dateTimeValue);
                        }
                        else if (value is string)
                        {
                            dateTimeValue = convertStringToDate((string) value);
                            if (dateTimeValue != null)
                            {
                                SetFieldValue(dateTimeValue);
                            }
                            else
                            {
                                logger.Error("SetFieldValue(): Could not covert {0} to XPDateTime", value);
                            }
                        }
                        // Reached for input that is neither XPDateTime nor string, and for a
                        // string that no format could parse. The value is converted to a long and
                        // handed to the XPDateTime constructor; if either step throws, the error
                        // is logged and nothing is stored.
                        if (dateTimeValue == null)
                        {
                            // The most desperate of route. The value could have been a date
                            try
                            {
                                dateTimeValue = new XPDateTime(XPConvert.ToLong(value));
                                SetFieldValue(dateTimeValue);
                            }
                            catch (Exception exc)
                            {
                                logger.Error(exc, "SetFieldValue(): Could not covert {0} to XPDateTime.", value);
                            }
                        }
                        break;
                        
                    case IntPropertyType:
                        try
                        {
                            // Any failure, whether in the conversion or in the typed setter, is
                            // logged and swallowed here instead of reaching the caller.
                            SetFieldValue(XPConvert.ToInteger(value));
                        }
                        catch (Exception exc)
                        {
                            logger.Error(exc, "SetFieldValue(): Could not covert {0} to long", value);
                        }
                        break;
                        
                        case FloatPropertyType:
                        try
                        {
                            SetFieldValue(XPConvert.ToDouble(value));
                        }
                        catch (Exception exc)
                        {
                            logger.Error(exc, "SetFieldValue(): Could not covert {0} to double", value);
                        }
                        break;
                        
                    default:
                        // Covers StringPropertyType, UnknownPropertyType and any code not listed
                        // above, such as one reported by a property definition. Non-string input
                        // is only logged and is not stored.
                        if (value is string)
                        {
                            SetFieldValue((String) value);
                        }
                        else
                        {
                            logger.Error("SetFieldValue(): unknown type " + GetPropertyType(), value);
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                // Catches anything that escapes the switch, such as an exception from
                // convertStringToDate other than XPException, and only logs it.
                logger.Error(exc, "SetFieldValue(): Could not covert {0} due to {1}", value);
            }
            // Runs after the switch on every path, so the object is flagged dirty even when a
            // branch only logged a conversion failure.
            SetDirty(true);
        }

        /// <summary>
        /// Internal method to set the field value for card property value object
        /// </summary>
        /// <param name="vFieldValue">Field value to set</param>
        public virtual void SetFieldValueInternal(Object vFieldValue)
        {
            lock (GetSynchronizeLock())
            {
                // The card's own per-ID mapping decides where the write goes, which keeps writes
                // consistent with GetFieldValueAsObject reads. Nothing here checks for null or for
                // type; only the String and XPDateTime overloads test for null before calling.
                if (CheckMappingEnabled() && m_pParentCard.IsMappedProperty(m_nPropertyID))
                {
                    m_pParentCard.SetMappedPropertyValue(m_nPropertyID, vFieldValue);
                }
                else
                {
                    // Stored untyped. Nothing here compares the value with GetPropertyType.
                    m_vFieldValue = vFieldValue;
                }
                // Marked dirty in both branches, including when the value went to the card rather
                // than to the local field.
                SetDirty(true);
            }
        }

        /// <summary>
        /// Method to set the overring value as a DateTime
        /// </summary>
        /// <param name="parm1">Value to be set</param>
        public virtual void SetOverrideValue(XPDateTime parm1)
        {
            String strDescription;

            try
            {
                // Assigning to an Object local makes the call below resolve to
                // SetOverrideValue(Object); passing parm1 directly would select this same overload
                // again.
                Object _object = parm1;
                SetOverrideValue(_object);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetOverrideValue", "parm1", parm1};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to set the overring value as a String
        /// </summary>
        /// <param name="parm1">Value to be set</param>
        public virtual void SetOverrideValue(String parm1)
        {
            String strDescription;

            try
            {
                // Unlike SetFieldValue(String), null is allowed here, and it removes the override.
                Object _object = parm1;
                SetOverrideValue(_object);
            }
            catch (Exception exc)
            {
                String[] strParams = {"PTCardPropertyValue.SetOverrideValue", "parm1", parm1};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to set the overriding value as double
        /// </summary>
        /// <param name="parm1">Value to be set</param>
        public virtual void SetOverrideValue(double parm1)
        {
            String strDescription;

            try
            {
                Object _object = parm1;
                SetOverrideValue(_object);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetOverrideValue", "parm1", parm1};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to set the overriding value as a float
        /// </summary>
        /// <param name="parm1">Value to be set</param>
        public virtual void SetOverrideValue(float parm1)
        {
            String strDescription;

            try
            {
                Object _object = parm1;
                SetOverrideValue(_object);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetOverrideValue", "parm1", parm1};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to set the overriding value as a int
        /// </summary>
        /// <param name="parm1">Value to be set</param>
        public virtual void SetOverrideValue(int parm1)
        {
            String strDescription;

            try
            {
                Object _object = parm1;
                SetOverrideValue(_object);
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetOverrideValue", "parm1", parm1};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to set the overriding value from an object
        /// </summary>
        /// <param name="vOverrideValue">Value to be set</param>
        public virtual void SetOverrideValue(Object vOverrideValue)
        {
            String strDescription;

            try
            {
                lock (GetSynchronizeLock())
                {
                    CheckMappingEnabled();
                    // The disable flag is checked before storing. Null also passes this check, and
                    // storing it removes the override.
                    if (m_bDisableOverrideValue)
                    {
                        throw ThrowException("Override value not available.", unchecked((int) 0x80070005));
                    }
                    m_vOverrideValue = vOverrideValue;
                    SetDirty(true);
                }
            }
            catch (Exception exc)
            {
                Object[] strParams = {"PTCardPropertyValue.SetOverrideValue", "vOverrideValue", vOverrideValue};
                strDescription = Global.DescribeFuncForError(exc, strParams);
                logger.Warn(exc, strDescription);
                throw XPException.GetInstance(strDescription, exc);
            }
        }

        /// <summary>
        /// Method to deteremine the property type based on the value type
        /// </summary>
        /// <returns>property type (string, int, datetime, float)</returns>
        public virtual int GetPropertyType()
        {
            // This method takes no lock itself; the getters it calls each take one.
            CheckMappingEnabled();
            // A known property definition decides the type, whatever value is stored.
            if (m_Property != null)
            {
                // The int comes from IPTProperty's own GetType member, not from the runtime type
                // of the definition object.
                return m_Property.GetType();
            }
            else
            {
                Object vVal;
                // Without a definition, the type is inferred from the effective value, override
                // first. For example, an override of "abc" over a field value of 3 gives
                // StringPropertyType.
                if (m_vOverrideValue != null)
                {
                    vVal = GetOverrideValueAsObject();
                }
                else
                {
                    vVal = GetFieldValueAsObject();
                }

                if (vVal is String)
                {
                    return StringPropertyType;
                }
                else if (vVal is Int32)
                {
                    return IntPropertyType;
                }
                else if (vVal is XPDateTime)
                {
                    return DateTimePropertyType;
                }
                else if (vVal is double || vVal is float)
                {
                    return FloatPropertyType;
                }

                // Null values, and any type not tested above, end up here.
                return UnknownPropertyType;
            }
        }

        /// <summary>
        /// Enable card mapping
        /// </summary>
        /// <param name="pCard">card to be mapped</param>
        public virtual void EnableCardMapping(PTCard pCard)
        {
            // Mapping with only a card disables overrides.
            EnableCardMapping(pCard, true);
        }

        /// <summary>
        /// Override method to enable card mapping based on a flag whether to disable overriding
        /// </summary>
        /// <param name="pCard">parent card to be enabled to true</param>
        /// <param name="bDisableOverrideValue">flag to disable overrideing</param>
        public virtual void EnableCardMapping(PTCard pCard, bool bDisableOverrideValue)
        {
            // No lock is taken here. Both local values are discarded, so earlier values become
            // invisible: mapped properties are then read from pCard, and unmapped ones read null
            // until they are set again.
            m_pParentCard = pCard;
            m_bMapped = true;
            m_bDisableOverrideValue = bDisableOverrideValue;
            m_vFieldValue = null;
            m_vOverrideValue = null;
        }

        /// <summary>
        /// Method to check if the mapping is enabled
        /// </summary>
        /// <returns>true if the mapping is enabled, false if not</returns>
        public virtual bool CheckMappingEnabled()
        {
            lock (GetSynchronizeLock())
            {
                // An unmapped instance returns false, and every caller then uses the local fields.
                if (!m_bMapped)
                {
                    return false;
                }
                // Mapping is on but no card is held. This case is passed to ThrowException with an
                // error code.
                if (null == m_pParentCard)
                {
                    ThrowException("Card no longer available.", unchecked((int) 0x80070005));
                }
                return true;
            }
        }

        public override void Serialize(IXPPropertyBag bag, bool storing)
        {
        }

        private XPDateTime convertStringToDate(String val)
        {
            // The formats are rebuilt on every call: 20 of them with the current formatSizes.
            var formats = GetDateTimeFormats();
            XPDateTime dt = null;
            int i = 0;
            // Tries formats in order and stops at the first one that parses, so date-time patterns
            // are tried before the date-only ones.
            while (i < formats.Length && dt == null)
            {
                try
                {
                    dt = formats[i].Parse(val);
                }
                catch (XPException)
                {
                    // ignore exception, try next value
                }
                i++;
            }
            // A null result tells SetFieldValue(Object) to try its numeric fallback.
            if (dt == null)
            {
                logger.Error("convertStringToDate(): could not convert {0} to date", val);
            }
            return dt;
        }

        private XPDateFormat[] GetDateTimeFormats()
        {
            int itemSize = formatSizes.Length ;
            // we need to make sure we can take care of items for date time and just dat ealone
            var dateTimeFormats = new XPDateFormat[itemSize * itemSize + itemSize];
            int c1 = 0;
            for (int i = 0; i < itemSize; ++i)
            {
                for (int j = 0; j < itemSize; ++j)
                {
                    // Here c1 runs from 0 to 15. The first argument comes from i and the second
                    // from j, so the entry at c1 = 1 pairs formatSizes[0] with formatSizes[1].
                    dateTimeFormats[c1++] = XPDateFormat.GetDateTimeInstance(formatSizes[i], formatSizes[j]);
                }
            }  
            for (int i = 0; i < itemSize; ++i)
            {
                // Continues from c1 = 16 and fills the last four slots, ending exactly at the
                // array length.
                dateTimeFormats[c1++] = XPDateFormat.GetDateInstance(formatSizes[i]);
            }
            return dateTimeFormats;
        }
    }
}
