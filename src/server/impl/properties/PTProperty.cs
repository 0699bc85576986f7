/*
 * Models a property definition as a persistent server object: a value type set once by Initialize,
 * a set of integer characteristics, an optional pick table with its columns, and, for encrypted
 * properties, a base64 AES-128 key. Characteristics are read and changed under the object's
 * synchronize lock, and each successful change marks the object dirty. Characteristic reads and
 * writes refuse to run until Initialize or a load has set a valid type. Serialize writes and reads
 * these fields through a property bag. Export and Import carry them, plus managed picklist values,
 * class mappings and the user info attribute, through a migration element. Mappings and bulk value
 * updates write to the database inside their own transactions, while the static helpers work
 * inside a transaction the caller supplies.
 */
using System;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.security;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.treeiterator;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.properties 
{
	/// <summary>
	/// The public methods share one error pattern. Any exception, including those raised by
	/// ThrowException inside the same try, is logged as a warning with a description of the call
	/// and its arguments. It is then rethrown wrapped in XPException, so callers see XPException
	/// rather than the original exception type.
	/// </summary>
	public class PTProperty: PTBaseObject, IPTProperty
	{
		/// <summary>
		/// Holds a PT_PROPERTY_TYPES value. It stays PT_PROPTYPE_INVALID until Initialize or a load
		/// sets it, and that invalid value is what blocks characteristic reads and writes.
		/// </summary>
		private int m_propType;
		/// <summary>
		/// These are the integer characteristics. SetCharacteristics limits most of them to 0 or 1;
		/// the exceptions are the reference class, which takes any int, and the pick type, which
		/// ranges from 0 to PT_PICKTABLE_TYPE_PICKTREE.
		/// </summary>
		private int m_isHref;
		private int m_isSearchable;
		private int m_readOnlyValue;
		private int m_referenceClass;
		private int m_multiValued;
		private int m_visible;
		private int m_mandatory;
		private int m_pickTableType;
		private int m_isCardProp; 
		
		/// <summary>
		/// Pick table name. It is forced to the managed picklist table when the pick type becomes
		/// managed; otherwise it is set through the string overload of SetCharacteristics.
		/// </summary>
		private String m_pickTable = "";
		/// <summary>
		/// Base64 text of the AES-128 key that Initialize generates for encrypted properties. It is
		/// empty for other types unless a load supplies a value.
		/// </summary>
		private String m_encryptionKey = "";
		/// <summary>
		/// Pick table columns, stored as rows of strings. It is null until set, and GetPickList
		/// refuses unmanaged lists and picktrees while it is null.
		/// </summary>
		private Object[][] m_pickTableColumns = null;
		
		/// <summary>
		/// Table and column names for managed picklists. SetCharacteristics writes these in place
		/// of any caller-chosen values when the pick type becomes managed.
		/// </summary>
		private const String MANAGED_PICKLIST_TABLE = "PTPICKLISTDATA";
		private const String MANAGED_PICKLIST_PICKCOL = "PICKDATA";
		private const String MANAGED_PICKLIST_SORTCOL = "SORTDATA";
		/// <summary>
		/// Caller-supplied pick table names may not start with this prefix. The managed table name
		/// above itself starts with it.
		/// </summary>
		private const String DALRILIA_DB_TABLE_PREFIX = "PT";
		/// <summary>
		/// Key under which the encryption key is stored, both in the property bag and in the
		/// migration element, so the key travels with the property.
		/// </summary>
		private const String PROPDATA_KEY = "PROPDATA_KEY";
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Property, typeof (PTProperty));
		/// <summary>
		/// Builds an uninitialized property. The name is a placeholder, and the type is invalid, so
		/// characteristic calls fail until Initialize runs. Every characteristic starts at its NONE
		/// value except visibility, which starts as visible.
		/// </summary>
		public PTProperty(IInternalManagedObjectServerContext serverContext, InternalSession internalSession):base(serverContext, internalSession)
		{
			SetName("New Property");
			SetDescription("");
			
			m_propType = PT_PROPERTY_TYPES.PT_PROPTYPE_INVALID;
			m_isHref = API.HREF_NONE;
			m_isSearchable = API.SEARCHABLE_NONE;
			m_readOnlyValue = API.READONLYVALUE_NONE;
			m_referenceClass = API.REFCLASS_NONE;
			m_multiValued = API.MULTIVALUED_NONE;
			m_visible = API.VISIBLE_VISIBLE;
			m_mandatory = API.MANDATORY_NONE;
			m_pickTableType = PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_NONE;
			m_isCardProp = API.CARDPROP_NONE;
		}
		
		/// <summary>
		/// Storing and loading use the same keys, so a bag written by this method can be read back
		/// by it. The base class data is handled first in both directions.
		/// </summary>
		public override void Serialize(IXPPropertyBag propertyBag, bool isStoring)
		{
			base.Serialize(propertyBag, isStoring);
			
			if(isStoring)
			{
				PTBasePersist.PXINT_SAVE(propertyBag, "VALUETYPE", m_propType);
				PTBasePersist.PXINT_SAVE(propertyBag, "HREF", m_isHref);
				PTBasePersist.PXINT_SAVE(propertyBag, "SEARCHABLE", m_isSearchable);
				PTBasePersist.PXINT_SAVE(propertyBag, "READONLYVALUE", m_readOnlyValue);
				PTBasePersist.PXINT_SAVE(propertyBag, "REFCLASS", m_referenceClass);
				PTBasePersist.PXINT_SAVE(propertyBag, "MULTIVALUED", m_multiValued);
				PTBasePersist.PXINT_SAVE(propertyBag, "VISIBLE", m_visible);
				PTBasePersist.PXINT_SAVE(propertyBag, "MANDATORY", m_mandatory);
				PTBasePersist.PXINT_SAVE(propertyBag, "PICKTYPE", m_pickTableType);
				PTBasePersist.PXSTRING_SAVE(propertyBag, "PICKTABLE", m_pickTable);
				PTBasePersist.PXARRAY2D_SAVE(propertyBag, "PICKTABLECOLS", m_pickTableColumns);
				PTBasePersist.PXINT_SAVE(propertyBag, "CARDPROP", m_isCardProp);
				PTBasePersist.PXSTRING_SAVE(propertyBag, PROPDATA_KEY, m_encryptionKey);
				
				// Saving a property whose pick type is not managed deletes any managed picklist
				// rows stored under its object ID, for example after a switch from a managed list
				// to an unmanaged one. This delete runs without an explicit transaction.
				if(PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_MANAGED_PICKLIST != m_pickTableType)
				{
					IOKDBCommand cmd = GetInternalSession().CreateCommand(PropertyPkgSQL.GetQuery("DELETE_ALL_MANAGED_PICKLIST_ITEMS"));
					cmd.SetInt(0, GetObjectID());
					cmd.Execute();
				}
			}
			else
			{
				// Each integer load passes the field's current value as the default, so a bag that
				// lacks a key leaves that field as it was.
				m_propType = PTBasePersist.PXINT_LOAD(propertyBag, "VALUETYPE", m_propType);		
				m_isHref = PTBasePersist.PXINT_LOAD(propertyBag, "HREF", m_isHref);		
				m_isSearchable = PTBasePersist.PXINT_LOAD(propertyBag, "SEARCHABLE", m_isSearchable);		
				m_readOnlyValue = PTBasePersist.PXINT_LOAD(propertyBag, "READONLYVALUE", m_readOnlyValue);			
				m_referenceClass = PTBasePersist.PXINT_LOAD(propertyBag, "REFCLASS", m_referenceClass);
				m_multiValued = PTBasePersist.PXINT_LOAD(propertyBag, "MULTIVALUED", m_multiValued);		
				m_visible = PTBasePersist.PXINT_LOAD(propertyBag, "VISIBLE", m_visible);		
				m_mandatory = PTBasePersist.PXINT_LOAD(propertyBag, "MANDATORY", m_mandatory);		
				m_pickTableType = PTBasePersist.PXINT_LOAD(propertyBag, "PICKTYPE", m_pickTableType);			
				// Unlike the integer fields, a missing pick table or encryption key resets to an
				// empty string rather than keeping the current value.
				m_pickTable = PTBasePersist.PXSTRING_LOAD(propertyBag, "PICKTABLE", "");
				m_pickTableColumns = PTBasePersist.PXARRAY2D_LOAD(propertyBag, "PICKTABLECOLS", m_pickTableColumns);
				m_isCardProp = PTBasePersist.PXINT_LOAD(propertyBag, "CARDPROP", m_isCardProp);			
				m_encryptionKey = PTBasePersist.PXSTRING_LOAD(propertyBag, PROPDATA_KEY, "");
			}
		}
		
		/// <summary>
		/// Sets the value type, and only once. A second call fails, and any type outside the six
		/// listed fails with an invalid-argument code. The type is stored and the object marked
		/// dirty before any encryption key is generated.
		/// </summary>
		public virtual void Initialize(int propType)
		{
			try
			{
				object lockObj;
				lock((lockObj = GetSynchronizeLock()))
				{
					if(PT_PROPERTY_TYPES.PT_PROPTYPE_INVALID != m_propType)
					{
						// The check uses the stored type, so a property that was loaded with a
						// valid type cannot be initialized again either.
						throw ThrowException("Error in PTProperty::Initialize. Property already initialized.", PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
					}
                    //OP-20653, allow a new ptproperty type 72 (refererence integer) 
					switch(propType)
					{
						case PT_PROPERTY_TYPES.PT_PROPTYPE_STRING:
						case PT_PROPERTY_TYPES.PT_PROPTYPE_LONG:
						case PT_PROPERTY_TYPES.PT_PROPTYPE_DATE:
						case PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE:
						case PT_PROPERTY_TYPES.PT_PROPTYPE_ENCRYPTED:
						case PT_PROPERTY_TYPES.PT_PROPTYPE_REF:
							m_propType = propType;
							SetDirty(true);
							break;
						default:
							// An unknown type throws inside the lock before any field changes, so
							// the property stays uninitialized.
							throw ThrowException("Error in PTProperty::Initialize. Unknown property type: " + propType, PT_RESULTCODES.PT_E_INVALIDARG);
					}
					
					//On creation of Encrypted property create and store a unique AES Key for use with 
                    //encrypting property data
					if(PT_PROPERTY_TYPES.PT_PROPTYPE_ENCRYPTED == propType)
					{
						// Generates a fresh AES-128 key and keeps it as base64 text. UpdateValues
						// decodes this same text back to bytes before it encrypts values.
						IXPCrypto cryptoObj = XPCrypto.GetInstance(XPCryptoType.AES_128);
						m_encryptionKey = XPBase64Coder.Encode(cryptoObj.GenerateKey());
					}			
				}
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.Initialize", "propType", (int)propType);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// Returns the value type under the lock. A result of PT_PROPTYPE_INVALID means no type has
		/// been set yet.
		/// </summary>
		public virtual int GetType()
		{
			try
			{
				object lockObj;
				lock((lockObj = GetSynchronizeLock()))
				{
					return m_propType;
				}
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.GetType");
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// Shared lookup behind the three typed getters. It maps a characteristic code to its field
		/// and returns the value boxed: an int for the flags and the pick type, a string for the
		/// pick table, or the column array. It fails when the property is uninitialized or the code
		/// is unknown.
		/// </summary>
		private Object GetCharacteristicAsObject(int propertyCharacteristic)
		{
			Object characteristicValue;
			object lockObj;
			lock((lockObj = GetSynchronizeLock()))
			{
				if(PT_PROPERTY_TYPES.PT_PROPTYPE_INVALID == m_propType)
				{
					throw ThrowException("Error in PTProperty::GetCharacteristicAsObject. Property not initialized.", PT_RESULTCODES.PT_E_NOTINITIALIZED);
				}
				
				switch(propertyCharacteristic)
				{
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_HREF:
						characteristicValue = m_isHref;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_SEARCHABLE:
						characteristicValue = m_isSearchable;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_READONLYVALUE:
						characteristicValue = m_readOnlyValue;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_REFCLASS:
						characteristicValue = m_referenceClass;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_MULTIVALUED:
						characteristicValue = m_multiValued;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_VISIBLE:
						characteristicValue = m_visible;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_MANDATORY:
						characteristicValue = m_mandatory;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTYPE:
						characteristicValue = m_pickTableType;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_ISCARDPROP:
						characteristicValue = m_isCardProp;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTABLECOLS:
						characteristicValue = m_pickTableColumns;
						break;
					case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTABLE:
						characteristicValue = m_pickTable;
						break;
					default:
						throw ThrowException("Error in PTProperty::GetCharacteristicAsObject. Unknown property characteristic requested: " + propertyCharacteristic, PT_RESULTCODES.PT_E_INVALIDARG);
				}
				
				return characteristicValue;
			}
		}
		
		/// <summary>
		/// Converts the boxed value with Global.GetAPIMethodValueAsInt and is used for the integer
		/// characteristics. What comes back for the table or column codes depends on that
		/// conversion.
		/// </summary>
		public virtual int GetCharacteristicsAsInt(int propertyCharacteristic)
		{
			try
			{
				return Global.GetAPIMethodValueAsInt(GetCharacteristicAsObject(propertyCharacteristic));
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.GetCharacteristicsAsInt", "propertyCharacteristic", (int)propertyCharacteristic);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		public virtual Object[][] GetCharacteristicsAsObject2DArray(int propertyCharacteristic)
		{
			try
			{
				// Casts straight to Object[][], so asking for an int characteristic makes the cast
				// throw, and the caller receives that error wrapped in XPException. For the column
				// code, the stored array itself is returned rather than a copy.
				return (Object[][])GetCharacteristicAsObject(propertyCharacteristic);
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.GetCharacteristicsAsObject2DArray", "propertyCharacteristic", (int)propertyCharacteristic);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		public virtual String GetCharacteristicsAsString(int propertyCharacteristic)
		{
			try
			{
				Object characteristicValue = GetCharacteristicAsObject(propertyCharacteristic);
				// The pick table name comes back unchanged; other codes come back in whatever
				// string form GetAPIMethodValueAsString produces.
				return Global.GetAPIMethodValueAsString(characteristicValue);
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.GetCharacteristicsAsString", "propertyCharacteristic", (int)propertyCharacteristic);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// Integer setter. Each 0/1 flag must pass CheckCharacteristicValue with a maximum of 1.
		/// Any failure throws before SetDirty runs, so a rejected value leaves the object unchanged
		/// and not marked dirty.
		/// </summary>
		public virtual void SetCharacteristics(int propertyCharacteristic, int characteristicValue)
		{
			try
			{
				object lockObj; 
				lock((lockObj = GetSynchronizeLock()))
				{

					if(PT_PROPERTY_TYPES.PT_PROPTYPE_INVALID == m_propType)
					{
						throw ThrowException("Error in PTProperty::SetCharacteristics. Property not initialized.", PT_RESULTCODES.PT_E_NOTINITIALIZED);
					}
					
					switch(propertyCharacteristic)
					{
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_HREF:
							
							// Example: a value of 1 is stored, while 2 or -1 fails this check and
							// the call throws.
							if(!CheckCharacteristicValue((int)characteristicValue, 1))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for HREF characteristic. Must be between 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_isHref = (int)characteristicValue;
							
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_SEARCHABLE:
							
							if(!CheckCharacteristicValue((int)characteristicValue, 1))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for searchable characteristic. Must be between 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_isSearchable = (int)characteristicValue;
							
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_READONLYVALUE:
							
							if(!CheckCharacteristicValue((int)characteristicValue, 1))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for read-only characteristic. Must be between 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_readOnlyValue = (int)characteristicValue;
							
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_REFCLASS:
							
							// No range check is made here, so any int, including a negative one,
							// is accepted as the reference class.
							m_referenceClass = (int)characteristicValue;
							
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_MULTIVALUED:
							
							if(!CheckCharacteristicValue((int)characteristicValue, 1))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for multivalued characteristic. Must be between 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_multiValued = (int)characteristicValue;
							
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_VISIBLE:
							
							if(!CheckCharacteristicValue((int)characteristicValue, 1))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for visible characteristic. Must be between 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_visible = (int)characteristicValue;
							
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_MANDATORY:
							
							if(!CheckCharacteristicValue((int)characteristicValue, 1))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for mandatory characteristic. Must be between 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_mandatory = (int)characteristicValue;
							
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_ISCARDPROP:
							
							if(!CheckCharacteristicValue((int)characteristicValue, 1))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for use with cards characteristic. Must be between 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_isCardProp =(int) characteristicValue;
							break;
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTYPE:
							
							// The pick type uses PT_PICKTABLE_TYPE_PICKTREE as its inclusive upper
							// bound, so any value from 0 up to that constant is accepted.
							if(!CheckCharacteristicValue((int)characteristicValue, PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_PICKTREE))
							{
								throw ThrowException("Error in PTProperty::SetCharacteristics. Disallowed value (" + characteristicValue + ") for pick type characteristic. Must be between 0 and " + PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_PICKTREE, PT_RESULTCODES.PT_E_INVALIDARG);
							}
							
							m_pickTableType = (int)characteristicValue;
							
							// Make sure that the pick table and table columns are set to the correct values if the type is managed
							if(PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_MANAGED_PICKLIST == m_pickTableType)
							{		
								// A managed list ignores caller-chosen names. The table becomes
								// PTPICKLISTDATA and the columns become two rows of one element
								// each, [PICKDATA] and [SORTDATA], replacing any earlier table and
								// columns. Changing to another pick type later does not clear
								// them.
								m_pickTable = MANAGED_PICKLIST_TABLE;
								m_pickTableColumns = new Object[2][];
								for(int i = 0; i < 2; i++)
								{
									m_pickTableColumns[i] = new Object[1];
								}
								m_pickTableColumns[0][0] = MANAGED_PICKLIST_PICKCOL;
								m_pickTableColumns[1][0] = MANAGED_PICKLIST_SORTCOL;
							}
							
							break;
						default:
							throw ThrowException("Error in PTProperty::SetCharacteristics. Unknown property characteristic: " + propertyCharacteristic, PT_RESULTCODES.PT_E_INVALIDARG);
					}
					
					SetDirty(true);
				}
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.SetCharacteristics", "propertyCharacteristic", (int)propertyCharacteristic, "characteristicValue", (int)characteristicValue);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// String setter. It accepts only the pick table characteristic, and only while the pick
		/// type is an unmanaged picklist or a picktree. The reference class is rejected with a
		/// message asking for an object ID, and any other code fails as unknown.
		/// </summary>
		public virtual void SetCharacteristics(int propertyCharacteristic, String characteristicValue)
		{
			try
			{
				object lockObj; 
				lock((lockObj = GetSynchronizeLock()))
				{
					if(PT_PROPERTY_TYPES.PT_PROPTYPE_INVALID == m_propType)
					{
						throw ThrowException("Error in PTProperty::SetCharacteristics. Property not initialized.", PT_RESULTCODES.PT_E_NOTINITIALIZED);
					}
					
					switch(propertyCharacteristic)
					{
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_REFCLASS:
							throw ThrowException(Global.ReplaceTokens("Error in PTProperty::SetCharacteristics. Value of type {0} is invalid. Value must be an ObjectID.", characteristicValue.GetType()), PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTABLE:
							
							switch(m_pickTableType)
							{
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_NONE:
									throw ThrowException("Error in PTProperty::SetCharacteristics. Cannot edit pick table because property does not have a picklist or picktree.", PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_MANAGED_PICKLIST:
									throw ThrowException("Error in PTProperty::SetCharacteristics. Cannot edit pick table because property has a managed picklist.", PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_UNMANAGED_PICKLIST:
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_PICKTREE:
									
									// Null and empty names both fail. The null test comes first,
									// so Equals is never called on a null reference.
									if(null == characteristicValue || characteristicValue.Equals(""))
									{
										throw ThrowException("Error in CPTProperty::SetCharacteristics. Pick table name cannot be null.", PT_RESULTCODES.PT_E_INVALIDARG);
									}
									
									// Example: CUSTOMER_LOOKUP is accepted, while PTUSERS is
									// rejected because it begins with PT.
									if(XPStringUtility.StartsWith(characteristicValue, DALRILIA_DB_TABLE_PREFIX))
									{
										throw ThrowException("Error in CPTProperty::SetCharacteristics. Cannot set pick table because table name cannot begin with the prefix: " + DALRILIA_DB_TABLE_PREFIX, PT_RESULTCODES.PT_E_INVALIDARG);
									}
									
									m_pickTable = characteristicValue;
									
									break;
								default:
									throw ThrowException("PTProperty::SetCharacteristics. Invalid pick table type: " + m_pickTableType, PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
							}
							
							break;
						default:
							throw ThrowException("Error in PTProperty::SetCharacteristics. Unknown property characteristic: " + propertyCharacteristic, PT_RESULTCODES.PT_E_INVALIDARG);
					}
					
					SetDirty(true);
				}
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.SetCharacteristics", "propertyCharacteristic", (int)propertyCharacteristic, "characteristicValue", characteristicValue);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// Array setter. It accepts only the pick table columns, and only for unmanaged picklists
		/// and picktrees, because a managed list has its columns fixed by the integer setter.
		/// </summary>
		public virtual void SetCharacteristics(int propertyCharacteristic, Object[][] characteristicValue)
		{
			try
			{	
				object lockObj; 
				lock((lockObj = GetSynchronizeLock()))
				{
					if(PT_PROPERTY_TYPES.PT_PROPTYPE_INVALID == m_propType)
					{
						throw ThrowException("Error in PTProperty::SetCharacteristics. Property not initialized.", PT_RESULTCODES.PT_E_NOTINITIALIZED);
					}
					
					switch(propertyCharacteristic)
					{
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_REFCLASS:
							throw ThrowException(Global.ReplaceTokens("Error in PTProperty::SetCharacteristics. Value of type {0} is invalid. Value must be an ObjectID.", characteristicValue.GetType()), PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
						case PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTABLECOLS:
							
							switch(m_pickTableType)
							{
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_NONE:
									throw ThrowException("Error in PTProperty::SetCharacteristics. Cannot set pick table columns because property does not have a picklist or picktree.", PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_MANAGED_PICKLIST:
									throw ThrowException("Error in PTProperty::SetCharacteristics. Cannot set pick table columns because property has a managed picklist.", PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_UNMANAGED_PICKLIST:
								case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_PICKTREE:
									// Array must be non-null and have two columns.  Each column should be non-null. 
									if(!ValidatePickListColumnArray(characteristicValue))
									{
										throw ThrowException("Error in PTProperty::SetCharacteristics. Invalid array of pick table columns.  Array must be a 2D array and should contain non-null string values.", PT_RESULTCODES.PT_E_INVALIDARG);
									}
									
									// The caller's array is stored by reference, so any later
									// change the caller makes to that array also shows up in this
									// property.
									m_pickTableColumns = characteristicValue;
									
									break;
								default:
									throw ThrowException("PTProperty::SetCharacteristics. Invalid pick table type: " + m_pickTableType, PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
							}
							
							break;
						default:
							throw ThrowException("Error in PTProperty::SetCharacteristics. Unknown property characteristic: " + propertyCharacteristic, PT_RESULTCODES.PT_E_INVALIDARG);
					}
					
					SetDirty(true);
				}
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.SetCharacteristics", "propertyCharacteristic", (int)propertyCharacteristic, "characteristicValue", characteristicValue);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// Builds a new PTPickList on every call from this property's object ID, table, columns and
		/// pick type. No pick list, or an unrecognized pick type, returns null rather than an
		/// error. Managed lists skip the table and column checks because the integer setter fills
		/// both; unmanaged lists and picktrees fail if either is missing.
		/// </summary>
		public virtual IPTPickListEditor GetPickList()
		{
			try
			{
				object lockObj;
				lock((lockObj = GetSynchronizeLock()))
				{
					switch(m_pickTableType)
					{
						case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_NONE:
							return null; 
						case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_MANAGED_PICKLIST:
							break;
						case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_UNMANAGED_PICKLIST:
						case PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_PICKTREE:
							
							if(0 == m_pickTable.Length)
							{
								throw ThrowException("Error in PTProperty::GetPickList. Cannot return unmanaged picklist/picktree because pick table is not set.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
							}
							
							if(null == m_pickTableColumns)
							{
								throw ThrowException("Error in PTProperty::GetPickList. Cannot return unmanaged picklist/picktree because pick table columns are not set.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
							}
							
							break;
						default:
							return null; 
					}
					
					PTPickList pickList = new PTPickList(GetInternalSession(), GetObjectID(), m_pickTable, m_pickTableColumns, m_pickTableType);
					
					return pickList;
				}
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.GetPickList");
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// Bulk-replaces stored values of this property. For each index i, rows 0, 1 and 2 of the
		/// argument give a class ID, an old value and a new value, and rows that hold the old value
		/// are rewritten with the new one. The caller needs edit access to the property. All
		/// updates share one transaction, which is rolled back if any step throws and committed
		/// otherwise.
		/// </summary>
		public virtual void UpdateValues(Object[][] propertyValueInfo)
		{
			try
			{
				InternalSession intSess = GetInternalSession();
				if(!PTObjectProperties.CheckAccessToProperty(intSess, GetObjectID(), PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT))
				{
					throw ThrowException("Error in PTProperty::UpdateValues. Current user does not have access level required for bulk update of property.", PT_RESULTCODES.PT_E_ACCESSDENIED);
				}
			
                // The outer array must have exactly PT_EDIT_BULK_PROPDATA_INVALID rows. The loop
                // takes its count from row 0, so rows 1 and 2 need at least as many entries.
                OpenCode.Assert(propertyValueInfo.Length == PT_EDIT_BULK_PROPDATA_COLUMNS.PT_EDIT_BULK_PROPDATA_INVALID); //we need all array elements to be the same size
				
				IOKDBTransaction trans = null;
				try
				{
					trans = intSess.BeginTrans();
									
					for(int i = 0; i < propertyValueInfo[0].Length; i++)
					{
						int classID = XPConvert.ToInteger(propertyValueInfo[0][i]);
						Object oldValue = propertyValueInfo[1][i];
						Object newValue = propertyValueInfo[2][i];
						
						// A null old value or new value skips only that index, with an info log
						// entry, instead of failing the whole batch.
						if(null == oldValue)
						{
                            logger.Info("Error in PTProperty::UpdateValues. The {0}th original value in the array is null.  Original value must contain a non-null value.", i);
							continue;
						}
						
						if(null == newValue)
						{
							logger.Info("Error in PTProperty::UpdateValues. The {0}th new value in the array is null.  New value must contain a non-null value.", i);
							continue;
						}
						
						//Ensure that data gets properly encrypted to match the AES key
						if(PT_PROPERTY_TYPES.PT_PROPTYPE_ENCRYPTED == m_propType)
						{
							// For encrypted properties, the new value is encrypted with the
							// property's own key, decoded from base64, before it is converted to
							// its database form.
							IXPCrypto cryptoObj = XPCrypto.GetInstance(XPCryptoType.AES_128);
							//key needs to be base64 decoded to be utilized with encryption
							byte[] decodedKey = XPBase64Coder.Decode(GetEncryptionKey());
							
							string encryptedValue = cryptoObj.Encrypt(XPConvert.ToString(newValue), decodedKey);
							newValue = encryptedValue;
						}
						
                        string dataTable;
						// Reference properties convert their values with the reference flag set
						// and write to the reference data table. The other five types share the
						// plain property data table. An uninitialized type falls into the default
						// branch, which aborts the transaction.
						switch(m_propType)
						{
							case PT_PROPERTY_TYPES.PT_PROPTYPE_STRING:
							case PT_PROPERTY_TYPES.PT_PROPTYPE_LONG:
							case PT_PROPERTY_TYPES.PT_PROPTYPE_DATE:
							case PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE:
							case PT_PROPERTY_TYPES.PT_PROPTYPE_ENCRYPTED:
								oldValue = PTObjectProperties.ConvertDataValueToDBType(oldValue, false);
								newValue = PTObjectProperties.ConvertDataValueToDBType(newValue, false);
								dataTable = PTObjectProperties.SQL_TABLE_PROPERTY_DATA;
								break;

							case PT_PROPERTY_TYPES.PT_PROPTYPE_REF:
								oldValue = PTObjectProperties.ConvertDataValueToDBType(oldValue, true);
								newValue = PTObjectProperties.ConvertDataValueToDBType(newValue, true);
								dataTable = PTObjectProperties.SQL_TABLE_PROPERTY_DATA_REF;
								break;
							default:
								throw ThrowException("Error in PTProperty::UpdateValues. Invalid property type " + m_propType, PT_RESULTCODES.PT_E_INVALIDARG);
                        }
                        // Each index runs its own update statement, so a batch of n entries issues
                        // up to n statements within the shared transaction.
                        InternalBulkUpdate(dataTable, classID, oldValue, newValue, trans);
					}
				}
				catch(Exception ex)
				{
					// Rolls back everything done so far in this call, then rethrows so the outer
					// handler logs the error. The commit is reached only when every index was
					// either updated or skipped.
					intSess.RollbackTrans(trans);
					throw XPException.GetInstance(ex);
				}
				
				intSess.CommitTrans(trans);
			}
			catch(Exception ex)
			{
				string errorString = Global.DescribeFuncForError(ex, "PTProperty.UpdateValues", "propertyValueInfo", propertyValueInfo);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}

        /// <summary>
        /// Reads the class IDs mapped to this property, taking one from column 0 of each result
        /// row. An empty result returns null rather than an empty array, so callers must test for
        /// null, as Export does.
        /// </summary>
        public virtual int[] GetMappings()
        {
            try
            {
                int propertyID = GetObjectID();

                IOKDBCursor cursor = GetInternalSession().CreateCursor(PropertyPkgSQL.GetQuery("QUERY_CLASS_MAPPINGS_FOR_PROPERTY"));
                cursor.SetInt(0, propertyID);
                IOKDBResultSet resultSet = cursor.Open(-1);
                if (!resultSet.IsEmpty())
                {
                    int count = resultSet.GetNumRows();
                    int[] classIDs = new int[count];
                    for(int i =0; i < count; i++)
                    {
                        int classID = resultSet.GetRow(i).GetInt(0);
                        classIDs[i] = classID;
                    }
                    
                    return classIDs;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                string errorString = Global.DescribeFuncForError(ex, "PTProperty.GetMappings");
                logger.Warn(ex, errorString);
                throw XPException.GetInstance(errorString, ex);
            }
        }

        /// <summary>
        /// Replaces the whole mapping set. Existing mappings are deleted first, then one row is
        /// inserted per class ID given, so passing null or an empty array leaves the property
        /// mapped to nothing. Afterwards, data in both property data tables that no longer has a
        /// mapping is removed, all within one transaction.
        /// </summary>
        public virtual void SetMappings(int[] classIDs)
        {
            try
            {
                InternalSession intSess = GetInternalSession();
                int propertyID = GetObjectID();

                // Start a new transaction context
                IOKDBTransaction trans = null;
                try
                {
                    trans = intSess.BeginTrans();

					IOKDBCommand delCmd = intSess.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_CLASS_MAPPINGS_FOR_PROPERTY"));
					delCmd.SetInt(0, propertyID);
					// Deleting before inserting makes this call a replacement rather than a merge.
					// Example: passing [3, 7] when the mappings were [3, 5] leaves exactly 3 and
					// 7.
					delCmd.Execute(trans);
                
                    if (null != classIDs)
                    {
                        for(int i =0; i < classIDs.Length; i++)
                        {
                            int classID = classIDs[i];

							IOKDBCommand insCmd = GetInternalSession().CreateCommand(PropertyPkgSQL.GetQuery("INSERT_PROPERTY_CLASS_MAPPING"));
							insCmd.SetInt(0, propertyID);
							insCmd.SetInt(1, classID);
							insCmd.Execute(trans);
                        }
                    }

                    //Remove any property data that was mapped to this property but is no longer mapped to any object.
                    PTObjectPropertyMap.InternalRemoveUnmappedPropertyData(GetInternalSession(), PTObjectProperties.SQL_TABLE_PROPERTY_DATA, trans);
                    PTObjectPropertyMap.InternalRemoveUnmappedPropertyData(GetInternalSession(), PTObjectProperties.SQL_TABLE_PROPERTY_DATA_REF, trans);
                }
                catch (Exception ex)
                {
                    // Any failure, including one during the cleanup, rolls back the delete and the
                    // inserts together, so the old mappings survive.
                    intSess.RollbackTrans(trans);
                    throw XPException.GetInstance(ex);
                }
                
                // End transaction
                intSess.CommitTrans(trans);

            }
            catch (Exception ex)
            {
                string errorString = Global.DescribeFuncForError(ex, "PTProperty.SetMappings", "classIDs", (int[])classIDs);
                logger.Warn(ex, errorString);
                throw XPException.GetInstance(errorString, ex);
            }

        }

		/// <summary>
		/// Writes the basic attributes, then a PTPROPERTY complex element holding every
		/// characteristic, the encryption key, the pick table data, the class mappings and the user
		/// info attribute. Import reads the same key names back, so the names used here and there
		/// must stay matched.
		/// </summary>
		public override IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
		{	
			try
			{
				object lockObj;
				lock((lockObj = GetSynchronizeLock()))
				{
					IPTMigrationElement xmlElement = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					bool keysExist = true;
					
					// Save the attributes
					ExportBasic(xmlElement, spMigrationConfigBag);
					
					// Begin saving attributes and characteristics
					xmlElement.BeginComplexElement("PTPROPERTY", keysExist); // BEGIN PTPROPERTY
					
					MigrationHelpers.PXINT_SAVE(xmlElement, "VALUETYPE", m_propType);
					MigrationHelpers.PXINT_SAVE(xmlElement, "HREF", m_isHref);
					MigrationHelpers.PXINT_SAVE(xmlElement, "SEARCHABLE", m_isSearchable);
					MigrationHelpers.PXINT_SAVE(xmlElement, "READONLYVALUE", m_readOnlyValue);
					MigrationHelpers.PXINT_SAVE(xmlElement, "REFCLASS", m_referenceClass);
					MigrationHelpers.PXINT_SAVE(xmlElement, "MULTIVALUED", m_multiValued);
					MigrationHelpers.PXINT_SAVE(xmlElement, "VISIBLE", m_visible);
					MigrationHelpers.PXINT_SAVE(xmlElement, "MANDATORY", m_mandatory);
					MigrationHelpers.PXINT_SAVE(xmlElement, "PICKTYPE", m_pickTableType);
					//We need to store the encryption key for use with encrypted data in the event of a future migration
					MigrationHelpers.PXSTRING_SAVE(xmlElement, PROPDATA_KEY, m_encryptionKey);

					MigrationHelpers.PXSTRING_SAVE(xmlElement, "PICKTABLE", m_pickTable);
					// Columns are written only for a property that has a pick list and whose
					// columns are set. Each pair is written with the field names PICKCOL and
					// SORTCOL.
					if(PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_NONE != m_pickTableType && null != m_pickTableColumns)
					{
						string[] arrPickTableColumns = {"PICKCOL", "SORTCOL"};
						MigrationHelpers.PXARRAY2D_SAVE(xmlElement, "PICKTABLECOLS", "PICKTABLEPAIR",
							arrPickTableColumns, m_pickTableColumns);
						
						// Save the managed item values if the type is managed
						if(PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_MANAGED_PICKLIST == m_pickTableType)
						{
							// Managed values are read through the pick list's tree iterator
							// interface, taking the children of node 0. Each item's text comes
							// from row 2 of the result and is written as a flat list of VALUE
							// entries.
							IPTPickListEditor pickList = GetPickList();
							IPTTreeIterator iterator = (IPTTreeIterator) ((IPTUnknown)pickList).GetInterfaces("IPTTreeIterator");
							Object[][] children = iterator.Children(0, OpenBizConstants.API_DECISION_ALL);

							if(null != children)
							{
								// The number of values is taken from the length of row 0 of the
								// children array, and row 2 is read at the same indexes.
								int numPicklistItemValues = children[0].Length;
								String[] arrData = new String[numPicklistItemValues];
								
								// Copy into 1-D array
								for(int i = 0; i < numPicklistItemValues; i++)
								{
									String value = XPConvert.ToString(children[2][i]);
									arrData[i] = value;
								}
								
								string[] arrPicklistValues = {"VALUE"};
                                MigrationHelpers.PXARRAY1D_SAVE(xmlElement, "MANAGEDPICKLISTVALUES", "PICKLISTVALUE", arrPicklistValues,
									arrData);
							}
						}
					}
					
					MigrationHelpers.PXINT_SAVE(xmlElement, "CARDPROP", m_isCardProp);

					//Save the mappings
					int[] mappings = GetMappings();
					// Mappings are wrapped in a one-row array so the 2-D save helper can write
					// them as MAPPING entries with a CLASSID field. Example: the IDs [4, 9] become
					// [[4, 9]]. A property with no mappings writes no MAPPINGS element.
					if (null != mappings )
                    {
						int arrSize = mappings.Length;
                        object[][] arrMappings = new object[1][];
						for(int i = 0; i < 1; i++)
							arrMappings[i] = new object[arrSize];

                        for(int i = 0; i < arrSize; i++)
						{
							arrMappings[0][i] = mappings[i];
						}

                        string[] arrMappingFields = {"CLASSID"};
						MigrationHelpers.PXARRAY2D_SAVE(xmlElement, "MAPPINGS", "MAPPING", arrMappingFields, arrMappings);

					}
					
					//OP-24154, export user info attribute to be possibly used for profile sorting/filtering
					IPTProfileManager profileMgr = (IPTProfileManager)(GetInternalSession().GetSession().OpenGlobalObject(PT_GLOBALOBJECTS.PT_GLOBAL_PROFILE_MANAGER, false));
					Object[][] userInfoMap = profileMgr.GetUserInfoMap();
					if(null != userInfoMap)
					{
						int objectId = GetObjectID();
						for(int i = 0 ; i < userInfoMap[0].Length ; i ++)
						{
							int userInfoPropertyId = XPConvert.ToInteger(userInfoMap[0][i]);
							if( objectId == userInfoPropertyId)
							{
								String userInfoProperty = XPConvert.ToString(userInfoMap[1][i]);
								MigrationHelpers.PXSTRING_SAVE(xmlElement, "USERINFOATTRIBUTE", userInfoProperty);
								break;
							}
						}
					}

					xmlElement.EndComplexElement("PTPROPERTY"); // END PTPROPERTY
					
					return xmlElement;
				}
			}
			catch(Exception ex)
			{
				String errorString = Global.DescribeFuncForError(ex, "PTProperty.Export", "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		/// <summary>
		/// Reads what Export writes, with each integer falling back to its current field value when
		/// the key is absent. Managed picklist values and the user info attribute are written to
		/// their stores only when the lock state is not PT_NOLOCKINGREQUIRED. Pick table columns
		/// and class mappings are loaded in either case.
		/// </summary>
		public override void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
				object lockObj;
				lock((lockObj = GetSynchronizeLock()))
				{
					bool keysExist = false;
					
					// Import the attributes
					ImportBasic(spME, spMigrationConfigBag);
					
					// Begin importing attributes and characteristics
					spME.BeginComplexElement("PTPROPERTY", keysExist);// BEGIN PTPROPERTY
					
					m_propType = MigrationHelpers.PXINT_LOAD(spME, "VALUETYPE", m_propType);		
					m_isHref = MigrationHelpers.PXINT_LOAD(spME, "HREF", m_isHref);
					m_isSearchable = MigrationHelpers.PXINT_LOAD(spME, "SEARCHABLE", m_isSearchable);
					m_readOnlyValue = MigrationHelpers.PXINT_LOAD(spME, "READONLYVALUE", m_readOnlyValue);
					m_referenceClass = MigrationHelpers.PXINT_LOAD(spME, "REFCLASS", m_referenceClass);
					m_multiValued = MigrationHelpers.PXINT_LOAD(spME, "MULTIVALUED", m_multiValued);
					m_visible = MigrationHelpers.PXINT_LOAD(spME, "VISIBLE", m_visible);
					m_mandatory = MigrationHelpers.PXINT_LOAD(spME, "MANDATORY", m_mandatory);
					m_pickTableType = MigrationHelpers.PXINT_LOAD(spME, "PICKTYPE", m_pickTableType);
					m_encryptionKey = MigrationHelpers.PXSTRING_LOAD(spME, PROPDATA_KEY, m_encryptionKey);
					
					// A missing pick table resets to an empty string, while missing columns leave
					// the current array in place.
					m_pickTable = MigrationHelpers.PXSTRING_LOAD(spME, "PICKTABLE", "");
					// Columns, and with them the managed values, are loaded only when the
					// PICKTABLECOLS element is present. Export writes that element only for a pick
					// list whose columns are set.
					if(spME.ChildElementExists("PICKTABLECOLS"))
					{
						string[] arrPickTableColumns = {"PICKCOL", "SORTCOL"};
						m_pickTableColumns = MigrationHelpers.PXARRAY2D_LOAD(spME, "PICKTABLECOLS", "PICKTABLEPAIR", arrPickTableColumns);
					
						// If the type is PICKTYPE_MANAGED then import the managed picklist values
						if(PT_LOCKSTATES.PT_NOLOCKINGREQUIRED != GetLockState() && spME.ChildElementExists("MANAGEDPICKLISTVALUES"))
						{
							string[] arrPicklistValues = {"VALUE"};
                           object[] arrData = MigrationHelpers.PXARRAY1D_LOAD(spME, "MANAGEDPICKLISTVALUES", "PICKLISTVALUE",
								arrPicklistValues);
						
							// Remove all existing values first
							IPTPickListEditor pickList = GetPickList();
							// Existing managed items are removed before the imported ones are
							// added, so the list ends up holding only the imported values.
							pickList.RemoveAll();

							// Cast in 2-D array, reset all the priorities to equal 0
							//	this will orphan any item with a non-zero priority but
							//	level 0 items will be fine
							int arrDataSize = arrData.Length;
							// Builds the three-row item array passed to SetItems: row 1 holds each
							// value's text and row 2 its index in the imported list. Example:
							// [Red, Green] becomes [[0, 0], [Red, Green], [0, 1]].
							Object[][] newValues = new Object[3][];
							for(int i = 0; i < 3; i++)
								newValues[i] = new Object[arrDataSize];

							for(int i = 0; i < arrDataSize; i++)
							{
								String value = XPConvert.ToString(arrData[i]);
								int order = i;
								newValues[0][i] = 0;
								newValues[1][i] = value;
								newValues[2][i] = order;
							}
						
							pickList.SetItems(newValues);
						}
					}
					m_isCardProp = MigrationHelpers.PXINT_LOAD(spME, "CARDPROP", m_isCardProp);

					//Import the mappings
					if (spME.ChildElementExists("MAPPINGS"))	
					{
                        string[] arrMappingFields = { "CLASSID" };
						object[][] classIDMap = MigrationHelpers.PXARRAY2D_LOAD(spME,"MAPPINGS","MAPPING",arrMappingFields);
					
						// Only row 0 of the loaded map is read, and each entry is converted to an
						// int class ID.
						int arrSize = classIDMap[0].Length;
						int[] arrClassIDs = new int[arrSize];
						for(int i = 0; i < arrSize; i++)
						{
							arrClassIDs[i] = XPConvert.ToInteger(classIDMap[0][i]);
						}
						
						// SetMappings opens its own transaction and replaces any mappings the
						// property already had.
						SetMappings(arrClassIDs);
					}

					//Import user info attribute.
					if (PT_LOCKSTATES.PT_NOLOCKINGREQUIRED != GetLockState() && spME.ChildElementExists("USERINFOATTRIBUTE"))	
					{
						// Updates the matching user info entry in place, or appends a new ID and
						// attribute pair when no entry matches, then writes the whole map back to
						// the profile manager.
						string userInfoProperty = MigrationHelpers.PXSTRING_LOAD(spME, "USERINFOATTRIBUTE", "");
						try
						{
							IPTProfileManager profileMgr = (IPTProfileManager)(GetInternalSession().GetSession().OpenGlobalObject(PT_GLOBALOBJECTS.PT_GLOBAL_PROFILE_MANAGER, false));
							Object[][] userInfoMap = profileMgr.GetUserInfoMap();
							
							int objectId = GetObjectID();
							bool found = false;
							for(int i = 0 ; i < userInfoMap[0].Length ; i ++)
							{
								int userInfoPropertyId = XPConvert.ToInteger(userInfoMap[0][i]);
								if(objectId == userInfoPropertyId)
								{
									userInfoMap[1][i] = userInfoProperty;
									found = true;
									break;
								}
							}
							
							// If we can't find the id for the UserInfo property in the existing property map then just add 
							// a new entry with the UserInfo property id for this property.
							if(!found)
							{
								// The fixed arrays are converted to growable rows so that one
								// entry can be appended to both the ID row and the value row, and
								// are then converted back.
								XPArrayList[] tempArray = Global.ConvertTo2DArrayWithDynamicRows(userInfoMap);
                                tempArray[(int)PT_PROPERTYARRAY_INDICES.PT_PROPERTYARRAY_ID].Add(objectId);
                                tempArray[(int)PT_PROPERTYARRAY_INDICES.PT_PROPERTYARRAY_VALUE].Add(userInfoProperty);

								userInfoMap = Global.ConvertFrom2DArrayWithDynamicRows(tempArray);
							}
							profileMgr.SetUserInfoMap(userInfoMap);
						}
						catch(Exception ex)
						{
							// Failures in this block are only logged, so a problem with the user
							// info map does not fail the rest of the import.
							logger.Warn("PTProperty::Import: Error modifying the UserInfo propertymap: " + ex.Message);
						}
					}
					
					spME.EndComplexElement("PTPROPERTY"); // END PTPROPERTY
				}
			}
			catch(Exception ex)
			{
				String errorString = Global.DescribeFuncForError(ex, "PTProperty.Import", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(ex, errorString);
				throw XPException.GetInstance(errorString, ex);
			}
		}
		
		public override int GetClassID()
		{
			// Returns the property class ID constant whatever the instance's state.
			return PT_CLASSIDS.PT_PROPERTY_ID;
		}
		
		/**
		 * Get the encryption key to be utilized for encryption/decryption of AES data.
		 */
		public virtual String GetEncryptionKey()
		{
			// Returns the stored base64 text without taking the lock. It is empty for
			// non-encrypted properties unless a load has set it.
			return m_encryptionKey;
		}

        // This function causes an error in EOD - since there is only a master PTProperty in EOD
        public override bool SupportsEOD()
        {
            return false;
        }
		
		private bool CheckCharacteristicValue(int characteristicValue, int maxValue)
		{
			// Inclusive range test from 0 to maxValue. With a maxValue of 1, the values 0 and 1
			// pass, while -1 and 2 fail.
			if(characteristicValue < 0 || characteristicValue > maxValue)
			{
				return false;
			}
			
			return true;
		}
		
		/**
		 * Check that the array of pick table columns is a 2D array and contains non-null string values.
		 * @param columnArray Array to validate
		 */
		private bool ValidatePickListColumnArray(Object[][] columnArray)
		{
			// The outer length must equal PT_PICKTABLE_COLUMN_INVALID, and a null array fails
			// before any indexing happens.
			if(null == columnArray || PT_PICKTABLE_COLUMNS.PT_PICKTABLE_COLUMN_INVALID != columnArray.Length)
			{
				return false;
			}
			
			// Walks column by column over the length of row 0 and requires every entry in every
			// row to be a non-empty string. Example: [[NAME], [SORTKEY]] passes this loop, while
			// [[NAME], [empty string]] fails it.
			for(int c = 0; c < columnArray[0].Length; c++)
			{
				for(int i = 0; i < columnArray.Length; i++)
				{
					Object dbObj = columnArray[i][c];
					if(null == dbObj || !(dbObj is String))
					{
						return false;
					}
				
					String strObj = (String)dbObj;
					if(0 == strObj.Length)
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		/**
		 * @param dataTable The PTPROPERTYDATA or PTPROPERTYDATA_REF table to update.
		 * @param classID The object for which the property value needs to be updated
		 * @param oldValue The old property value
		 * @param newValue The new property value
		 */
		private bool InternalBulkUpdate(String dataTable, int classID, Object oldValue, Object newValue, IOKDBTransaction transContext)
		{	
 			// The data table name is substituted into the query text, and the parameters are then
 			// bound in order: 0 the new value, 1 the class ID, 2 this property's ID, and 3 the old
 			// value.
 			String query = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("BULK_UPDATE_PROPERTY_VALUES"), dataTable);	
			
			IOKDBCommand cmd = GetInternalSession().CreateCommand(query);
			// Only strings and boxed ints can be bound. Any other type, such as a double, throws,
			// which aborts the caller's transaction.
			if(newValue is String)
			{
				cmd.SetString(0, (String)newValue);
			}
			else if(newValue is int)
			{
				cmd.SetInt(0, XPConvert.ToInteger(newValue));
			}
			else
			{
				throw ThrowException("Error in PTProperty::InternalBulkUpdate. New value must be either a String or Integer.", PT_RESULTCODES.PT_E_INVALIDARG);
			}
			
			cmd.SetInt(1, classID);
			cmd.SetInt(2, GetObjectID());
			if(oldValue is String)
			{
				cmd.SetString(3, (String)oldValue);
			}
			else if(oldValue is int)
			{
				cmd.SetInt(3, XPConvert.ToInteger(oldValue));
			}
			else
			{
				throw ThrowException("Error in PTProperty::InternalBulkUpdate. Old value must be either a String or Integer.", PT_RESULTCODES.PT_E_INVALIDARG);
			}
			
			// Runs inside the caller's transaction, so nothing is committed by this method.
			int warm = cmd.Execute(transContext);
			
			// If we updated at least one row return true,
			return 0 < warm;
		}
		
		/// <summary>
		/// Deletes every database record of a property within the caller's transaction: managed
		/// picklist items, class mappings, plain and reference data rows, and user info map
		/// entries. It neither begins nor commits the transaction, so the caller decides whether
		/// the deletes take effect.
		/// </summary>
		public static void InternalCleanupPropertyData(int propertyID, InternalSession internalSession, IOKDBTransaction transContext)
		{
			IOKDBCommand cmd = null;

            //1. Remove managed values
			cmd = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_ALL_MANAGED_PICKLIST_ITEMS"));
			cmd.SetInt(0, propertyID);
			cmd.Execute(transContext);
			
            //2. Remove mappings to Object types
			cmd = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_CLASS_MAPPINGS_FOR_PROPERTY"));
			cmd.SetInt(0, propertyID);
			cmd.Execute(transContext);

			//3. Clean up values
			cmd = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_ALL_PROPERTY_DATA_WITH_PROPERTYID"));
			cmd.SetInt(0, propertyID);
			cmd.Execute(transContext);

            //3. Clean up values
            cmd = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_ALL_PROPERTY_REFDATA_WITH_PROPERTYID"));
            cmd.SetInt(0, propertyID);
            cmd.Execute(transContext);

            //4. Remove Any UserInfo Attribute Mapping.
			cmd = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_USER_INFO_PROP_MAP_ENTRIES"));
			cmd.SetInt(0, propertyID);
			cmd.Execute(transContext);
		}
		
		/**
		 * Copy the managed picklist from one property to another.  This uses a direct SQL Administration
		 * query without accessing the Kernel objects to make copies.  This should only be used when copying a
		 * content bundle to another property.  If porting the property apart from EOD, the API's PTProperty_copy
		 * method should be used to insure all proper state is maintained.
		 * @param internalSession The internal session object from which to initiate the DB operations
		 * @param propertyID The property ID whose managed picklist is copied
		 * @param newPropertyID The property ID of the newly copied property
		 * @param transContext The transactional context to use
		 * @return The number of items in the copied picklist
		 */
		public static int InternalCloneManagedPickList(InternalSession internalSession, int propertyID, 
		                                               int newPropertyID, IOKDBTransaction transContext) 
		{
		    // The new property ID is converted to text and placed into the query itself, while the
		    // source property ID is bound as parameter 0. The return value is the affected row
		    // count that the command reports.
		    String[] queryParams = new String[]{ XPConvert.ToString(newPropertyID) };
			String copyQuery = PropertyPkgSQL.GetQuery("COPY_MANAGED_PICKLIST", queryParams);

			IOKDBCommand cmd = internalSession.CreateCommand(copyQuery);
			cmd.SetInt(0, propertyID);

			return cmd.Execute(transContext);
		}
	}
}
