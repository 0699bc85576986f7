/*
 * Holds a snapshot of one property's value type, characteristic flags, pick table and encryption
 * key, read once in Initialize and then served by plain getters. Initialize must run before the
 * getters, or they return zero and the field initializers; the values go stale once the property
 * changes, until PTPropertyManager evicts the entry from PTPropertyCache.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.admin;
namespace com.dalrilia.server.impl.properties
{
    /*
    * ************************************************************
    *
    * PTPropertyCacheEntry.cs
    *
    * The Property Cache entry object.
    *
    * ************************************************************
    */

    
    public class PTPropertyCacheEntry : ObjectManagedObjectCacheEntry
    {
        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Property, typeof(PTPropertyCacheEntry));

        private string m_strEncryptionKey = "";


        private int m_propType;
        private int m_visible;
        private int m_isHref;
        private int m_multiValued;
        private int m_readOnlyValue;
        private int m_referenceClass;
        private int m_mandatory;
        private int m_pickTableType;
        private string m_pickTable = "";

        /// <summary>
        /// The opened property object is kept so getUnderlyingObject can hand it back without
        /// reopening it.
        /// </summary>
        private IPTProperty m_property;

        public virtual bool Initialize(int iObjectID, InternalSession internalsession)
        {

            // Opens the property through the session's property manager; the cast throws
            // InvalidCastException if the opened object is not a PTProperty.
            PTProperty prop = (PTProperty)((IPTObjectManager)internalsession.GetSession().GetProperties()).Open(iObjectID, false);
            this.m_property = prop;
            this.m_propType = prop.GetType();
            this.m_strEncryptionKey = prop.GetEncryptionKey();
            // Each characteristic is fetched by its numeric slot; slot 9 is the only one read as a
            // string, for the pick table.
            this.m_visible = prop.GetCharacteristicsAsInt(6);
            this.m_isHref = prop.GetCharacteristicsAsInt(1);
            this.m_multiValued = prop.GetCharacteristicsAsInt(5);
            this.m_readOnlyValue = prop.GetCharacteristicsAsInt(3);
            this.m_referenceClass = prop.GetCharacteristicsAsInt(4);
            this.m_mandatory = prop.GetCharacteristicsAsInt(7);
            this.m_pickTableType = prop.GetCharacteristicsAsInt(8);
            this.m_pickTable = prop.GetCharacteristicsAsString(9);

            IPTAccessList acl = ((IPTServerContext)prop).GetACL();
            IPTLocalizable spLocalizableObject = prop;
            // The 36 matches the class ID in OMPropertySchema; the ACL, name, description and
            // localization flag all come from the same opened property, and the result is what the
            // base Initialize reports.
            return base.Initialize(iObjectID, 36, acl, spLocalizableObject.GetName(), spLocalizableObject.GetDescription(), spLocalizableObject.GetIsLocalized());

        }

        public virtual System.String GetEncryptionKey()
        {
            return this.m_strEncryptionKey;
        }

        /// <summary>
        /// Returns the cached value type code, not a System.Type; it shares its name with
        /// object.GetType, so a call through an object-typed reference gets the runtime type
        /// instead.
        /// </summary>
        public virtual int GetType()
        {
            return this.m_propType;
        }
        public virtual int GetPickType()
        {
            return this.m_pickTableType;
        }
        public virtual int GetIsHref()
        {
            return this.m_isHref;
        }

        public virtual int GetMandatory()
        {
            return this.m_mandatory;
        }
        public virtual int GetMultiValued()
        {
            return this.m_multiValued;
        }
        public virtual int GetReadOnlyValue()
        {
            return this.m_readOnlyValue;
        }
        public virtual int GetVisible()
        {
            return this.m_visible;
        }
        
        public virtual System.String GetPickTable()
        {
            return this.m_pickTable;
        }

        public virtual int GetRefClass()
        {
            return this.m_referenceClass;
        }

        public virtual IPTProperty getUnderlyingObject()
        {
            return this.m_property;
        }
    }
}
