/*
 * Holds a document type's settings: an accessor CLSID with its format ID and image UUID, a
 * property map, per-property default and override values, a list of required property IDs,
 * approval settings and a full-text index flag. Values come in through typed setters, the load
 * branch of Serialize or Import, and go out through the getters, the store branch of Serialize or
 * Export. Serialize and Export use different layouts, and each is read back by its own
 * counterpart. String values for defaults and overrides are converted on the way in by the
 * property's value type, which GetValueType looks up and caches, and date strings are parsed by
 * convertStringToDate in the session's locale. Several setters, Export and Import take the
 * object's synchronize lock and mark the object dirty, but among the getters only GetImageUUID
 * takes it. Most public methods log a failure as a warning and rethrow it wrapped in an
 * XPException.
 */
using System;
using System.Threading;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.properties;

namespace com.dalrilia.server.impl.directory
{

	/// <summary>
	/// Builds on PTBaseObject, whose inherited calls this class relies on throughout: SetName,
	/// SetDirty, GetSynchronizeLock, GetServerContext, ExportBasic and ImportBasic.
	/// </summary>
	public class PTDocumentType : PTBaseObject, IPTDocumentType, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		/// <summary>
		/// One logger for all instances. Each wrapped failure is logged here as a warning, with the
		/// method description, before it is rethrown.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTDocumentType));

		/// <summary>
		/// Serialize and Export write this key as a literal string, so changing the constant alone
		/// does not change the stored key.
		/// </summary>
		public const string PT_DOCTYPE_IMAGE_UUID = "IMAGEUUID";

		public const string PT_DOCTYPE_ACCESSORCLSID_FIELD = "ACCESSORCLSID";

		public const string PT_DOCTYPE_ACCESSOR_FORMAT_ID = "ACCESSORFORMATID";

		/// <summary>
		/// Serialize stores the property map as a nested bag under this key, also as a literal
		/// string.
		/// </summary>
		public const string PT_DOCTYPE_PROPERTYMAP_FIELD = "PT_DOCTYPE_DSPROPERTYMAP";

		public const string PT_DOCTYPE_DEFAULTS = "PT_DOCTYPE_DEFAULTS";

		public const string PT_DOCTYPE_OVERRIDES = "PT_DOCTYPE_OVERRIDES";

		public const string PT_DOCTYPE_REQUIRED_FIELD = "PT_DOCTYPE_REQUIRED";

		public const string PT_DOCTYPE_APPROVAL_SETTINGS = "PT_APPROVAL_SETTINGS";

		public const string PT_DOCTYPE_INDEX = "PT_INDEX";

		/// <summary>
		/// The getters compare against the literal text, not against this constant, so both must
		/// stay equal.
		/// </summary>
		public const string ACCESSORCLSIDNOTSET = "ACCESSOR CLSID NOT SET";

		/// <summary>
		/// Persisted as 1 or 0 under PT_INDEX, both in the property bag and in the migration
		/// element.
		/// </summary>
		private bool m_bFullTextIndex;

		/// <summary>
		/// Starts true. GetCardOverrideImageUUID clears it the first time its query throws, and
		/// nothing in this class sets it back to true.
		/// </summary>
		private bool m_bCheckForCardOverrideImageUUID;

		private const string DATE_Y2K_LEADER = "191";

		/// <summary>
		/// Opaque integer that is stored, persisted and exported as given. Nothing in this class
		/// reads its bits.
		/// </summary>
		private int m_lApprovalSettings;

		/// <summary>
		/// Set from the accessor registry by SetAccessorCLSID, or restored by Serialize and Import.
		/// It is read only through GetAccessorFormatID, which guards against the not-set marker.
		/// </summary>
		private int m_lAccessorFormatID;

		/// <summary>
		/// Holds the not-set marker until a CLSID is assigned. GetAccessorCLSID,
		/// GetAccessorFormatID and GetCommonFields throw while the marker is present.
		/// </summary>
		private string m_bstrAccessorCLSID;

		/// <summary>
		/// Empty for a new type. SetAccessorCLSID overwrites it with the image UUID registered for
		/// the accessor.
		/// </summary>
		private string m_bstrImageUUID;

		/// <summary>
		/// Created as a PTPropertyMap in the constructor. Export and Import cast it back to that
		/// class, and Serialize and GetDirty reach it through IPTPersist.
		/// </summary>
		private IPTPropertyMap m_spPropertyMap;

		/// <summary>
		/// Keyed by property ID. Strings passed in are already converted by the property's value
		/// type, and setting null removes the key instead of storing a value.
		/// </summary>
		private XPHashtable m_mapOverridesList;

		/// <summary>
		/// Same rules as the overrides map: keyed by property ID, converted on entry, and null
		/// removes the key.
		/// </summary>
		private XPHashtable m_mapDefaultList;

		/// <summary>
		/// Ordered list of required property IDs. Serialize's load, Import and
		/// SetRequiredPropertyIDs all append to it, and nothing in this class removes entries from
		/// it.
		/// </summary>
		private XPArrayList m_varRequiredPropIDs;

		/// <summary>
		/// Session captured at construction. GetValueType opens properties through it, while the
		/// other lookups go through GetServerContext().GetSession().
		/// </summary>
		private IPTSession m_ptSession;

        private XPLocale locale;

		/// <summary>
		/// Maps a property ID to the value type that GetValueType read for it. The cache is never
		/// cleared, so an entry lasts as long as this instance.
		/// </summary>
		private XPHashtable m_PropertyTypeCache;

        /// <summary>
        /// The locale is taken from session setting 40. That locale formats and parses date values
        /// for defaults and overrides.
        /// </summary>
        public PTDocumentType(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
		{
            // The cache is created before anything else, so GetValueType can be called as soon as
            // construction finishes.
            m_PropertyTypeCache = new XPHashtable();
			m_ptSession = session.GetSession();
			string iD = m_ptSession.GetSettingsAsString(40);
			string intlLocale = session.GetIntlLocale();
			locale = new XPLocale(iD);
			// A new type starts with this placeholder name and an empty description. Both are set
			// through the base class, so they travel with base.Serialize and ExportBasic.
			SetName("New Document Type");
			SetDescription("");
			// Full-text indexing is on for new types, but a bag without PT_INDEX loads it as off.
			m_bFullTextIndex = true;
			m_bCheckForCardOverrideImageUUID = true;
			// The map is built on the same server context and session as this object, so it shares
			// their lifetime.
			PTPropertyMap pTPropertyMap = new PTPropertyMap(serverContext, session);
			m_spPropertyMap = pTPropertyMap;
			// Overrides, defaults and required IDs start empty. A fresh type therefore exports
			// empty OVERRIDES and DEFAULTS elements and no PT_DOCTYPE_REQUIRED references at all.
			m_mapOverridesList = new XPHashtable();
			m_mapDefaultList = new XPHashtable();
			m_varRequiredPropIDs = new XPArrayList();
			// Zero matches the default that Serialize's load branch and Import apply when the key
			// is missing.
			m_lApprovalSettings = 0;
			// The not-set marker makes the accessor getters throw until a real CLSID is assigned.
			m_bstrAccessorCLSID = "ACCESSOR CLSID NOT SET";
			// An empty image UUID matches the load default, so a type saved before any accessor
			// was set reloads with the same value.
			m_bstrImageUUID = "";
		}

		/// <summary>
		/// The load branch must read the same keys the store branch writes. Each loader supplies a
		/// default so older bags without a key still load.
		/// </summary>
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			// The base class's fields are handled first in both directions, so both branches find
			// this class's keys after the base keys in the same bag.
			base.Serialize(spBag, bStoring);
			// The cast is done before the branch because both the save and the load path persist
			// the map through IPTPersist.
			IPTPersist iPTPersist = (IPTPersist)m_spPropertyMap;
			if (bStoring)
			{
				PTBasePersist.PXINT_SAVE(spBag, "PT_APPROVAL_SETTINGS", m_lApprovalSettings);
				PTBasePersist.PXINT_SAVE(spBag, "ACCESSORFORMATID", m_lAccessorFormatID);
				PTBasePersist.PXSTRING_SAVE(spBag, "ACCESSORCLSID", m_bstrAccessorCLSID);
				PTBasePersist.PXSTRING_SAVE(spBag, "IMAGEUUID", m_bstrImageUUID);
				// The map is saved into a nested bag of its own, which keeps its keys apart from
				// this object's keys in spBag.
				if (null != m_spPropertyMap)
				{
					IXPPropertyBag iXPPropertyBag = PortalObjectsFactory.CreatePropertyBag();
					iPTPersist.Save(iXPPropertyBag);
					PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "PT_DOCTYPE_DSPROPERTYMAP", iXPPropertyBag);
				}
				// Saved as a 2-row array: row 0 holds property IDs and row 1 the matching values.
				object[][] overridesList = GetOverridesList();
				PTBasePersist.PXARRAY2D_SAVE(spBag, "PT_DOCTYPE_OVERRIDES", overridesList);
				object[][] defaultsList = GetDefaultsList();
				PTBasePersist.PXARRAY2D_SAVE(spBag, "PT_DOCTYPE_DEFAULTS", defaultsList);
				// Required IDs are saved as a single row, and an empty list is saved as a row of
				// length 0.
				int size = m_varRequiredPropIDs.GetSize();
				object[][] array = new object[1][];
				for (int i = 0; i < 1; i++)
				{
					array[i] = new object[size];
				}
				for (int j = 0; j < size; j++)
				{
					array[0][j] = m_varRequiredPropIDs.GetElement(j);
				}
				PTBasePersist.PXARRAY2D_SAVE(spBag, "PT_DOCTYPE_REQUIRED", array);
				PTBasePersist.PXINT_SAVE(spBag, "PT_INDEX", m_bFullTextIndex ? 1 : 0);
			}
			else
			{
				// For these four keys, a missing entry falls back to the same value the
				// constructor sets, so a sparse bag loads like a new type.
				m_lApprovalSettings = PTBasePersist.PXINT_LOAD(spBag, "PT_APPROVAL_SETTINGS", 0);
				m_lAccessorFormatID = PTBasePersist.PXINT_LOAD(spBag, "ACCESSORFORMATID", 0);
				m_bstrAccessorCLSID = PTBasePersist.PXSTRING_LOAD(spBag, "ACCESSORCLSID", "ACCESSOR CLSID NOT SET");
				m_bstrImageUUID = PTBasePersist.PXSTRING_LOAD(spBag, "IMAGEUUID", "");
				IXPPropertyBag iXPPropertyBag = null;
				// Null is passed as the default. When the nested bag is missing, the property map
				// is left as it is rather than cleared.
				iXPPropertyBag = PTBasePersist.PXPROPERTYBAG_LOAD(spBag, "PT_DOCTYPE_DSPROPERTYMAP", iXPPropertyBag);
				if (null != iXPPropertyBag)
				{
					iPTPersist.Load(iXPPropertyBag);
				}
				object[][] overridesList = null;
				// A missing key leaves the overrides map untouched. Entries already present are
				// not cleared before loading, so loaded pairs are merged over them.
				overridesList = PTBasePersist.PXARRAY2D_LOAD(spBag, "PT_DOCTYPE_OVERRIDES", overridesList);
				if (overridesList != null)
				{
					// Assumes both rows are present and equally long; row 1 is indexed by row 0's
					// length.
					int i = overridesList[0].Length;
					for (int j = 0; j < i; j++)
					{
						int lPropertyID = XPConvert.ToInteger(overridesList[0][j]);
						object objVal = overridesList[1][j];
						// Values pass through the setter again, so stored strings are re-converted
						// by the property's value type.
						SetOverrideValue(lPropertyID, objVal);
					}
				}
				object[][] defaultsList = null;
				// Defaults are loaded the same way and also keep any entries already in the map.
				defaultsList = PTBasePersist.PXARRAY2D_LOAD(spBag, "PT_DOCTYPE_DEFAULTS", defaultsList);
				if (defaultsList != null)
				{
					int i = defaultsList[0].Length;
					for (int j = 0; j < i; j++)
					{
						int lPropertyID = XPConvert.ToInteger(defaultsList[0][j]);
						// Each call takes the lock and marks the object dirty, so a freshly loaded
						// type reports GetDirty true unless some caller clears the flag
						// afterwards.
						SetDefaultValue(lPropertyID, defaultsList[1][j]);
					}
				}
				object[][] array = null;
				// Null is passed as the default here too, so a missing key adds nothing to the
				// required list.
				object[][] array2 = PTBasePersist.PXARRAY2D_LOAD(spBag, "PT_DOCTYPE_REQUIRED", array);
				// A row of length 0, which the store branch writes for an empty list, is skipped
				// without touching the list.
				if (array2 != null && array2[0].Length != 0)
				{
					for (int j = 0; j < array2[0].Length; j++)
					{
						// Loaded IDs are appended to the existing list without clearing it first.
						m_varRequiredPropIDs.Add(array2[0][j]);
					}
				}
				m_bFullTextIndex = (PTBasePersist.PXINT_LOAD(spBag, "PT_INDEX", 0) != 0);
			}
		}

		public override int GetClassID()
		{
			string text;
			try
			{
				return 37;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetClassID");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// This is the only getter here that takes the synchronize lock, so it waits while a
		/// setter, Export or Import holds it.
		/// </summary>
		public override string GetImageUUID()
		{
			string text;
			try
			{
				object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
				try
				{
					return m_bstrImageUUID;
				}
				finally
				{
                    Monitor.Exit(synchronizeLock);
				}
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetImageUUID");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Any value, including null, is stored as given. A later SetAccessorCLSID call replaces it
		/// with the registry's image UUID.
		/// </summary>
		public override void SetImageUUID(string bstrImageUUID)
		{
			string text;
			try
			{
				object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
				try
				{
					m_bstrImageUUID = bstrImageUUID;
					SetDirty(true);
				}
				finally
				{
                    Monitor.Exit(synchronizeLock);
				}
			}
			catch (Exception innerException)
			{
				// The argument name and value are passed along with the method name, so the logged
				// warning shows what the caller supplied.
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.SetImageUUID",
					"bstrImageUUID",
					bstrImageUUID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Dirty if either the base object or the property map has unsaved changes. Edits made only
		/// inside the map still mark the type for saving.
		/// </summary>
		public override bool GetDirty()
		{
			if (base.GetDirty())
			{
				return true;
			}
			// Same cast as in Serialize. Changes made only through GetPropertyMap are found here.
			IPTPersist iPTPersist = (IPTPersist)m_spPropertyMap;
			if (iPTPersist.GetDirty())
			{
				return true;
			}
			bool result = false;
			return result;
		}

		/// <summary>
		/// Throws until the accessor CLSID has been set through SetAccessorCLSID, Serialize or
		/// Import, because the constructor stores only the not-set marker.
		/// </summary>
		public virtual string GetAccessorCLSID()
		{
			string text;
			try
			{
				// The check compares by value against the marker text, so a CLSID that happened to
				// equal that text would also count as not set.
				if ("ACCESSOR CLSID NOT SET".Equals(m_bstrAccessorCLSID))
				{
					ThrowException("Error in PTDocumentType::GetAccessorCLSID, The Accessor CLSID has not been set", -2147205117);
				}
				return m_bstrAccessorCLSID;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetAccessorCLSID");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Takes the format ID and image UUID from the accessor registry, replacing any image UUID
		/// set earlier. If the lookup throws, none of the three fields change.
		/// </summary>
		public virtual void SetAccessorCLSID(string bstrAccessorCLSID)
		{
			string text;
			try
			{
				// Fails before the registry is touched when no session is available, which leaves
				// all three fields unchanged.
				CheckSessionAvailable();
                // The registry opened for this ID is cast to the accessor registry interface. Any
                // other registry type would fail the cast and be wrapped by the catch.
                IPTAccessorRegistry iPTAccessorRegistry = (IPTAccessorRegistry)GetServerContext().GetSession().OpenRegistry(3);
                // Only row 0 of the result is read, for both the format ID and the image UUID.
                IPTQueryResult accessorInfo = iPTAccessorRegistry.GetAccessorInfo(bstrAccessorCLSID);
				int num = accessorInfo.ItemAsInt(0, 1048576);
				string bstrImageUUID = accessorInfo.ItemAsString(0, 524288);
				// All three fields are assigned only after both reads have succeeded. This
				// ordering is what keeps them consistent when the lookup fails.
				m_lAccessorFormatID = num;
				m_bstrImageUUID = bstrImageUUID;
				m_bstrAccessorCLSID = bstrAccessorCLSID;
				SetDirty(true);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.SetAccessorCLSID",
					"bstrAccessorCLSID",
					bstrAccessorCLSID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual IPTPropertyMap GetPropertyMap()
		{
			string text;
			try
			{
				// Returns the live map, not a copy. Edits made through it show up in GetDirty and
				// in the next Serialize or Export.
				return m_spPropertyMap;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetPropertyMap");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Under the same not-set guard as GetAccessorCLSID, so a format ID of 0 is never returned
		/// for a type with no accessor.
		/// </summary>
		public virtual int GetAccessorFormatID()
		{
			string text;
			try
			{
				if ("ACCESSOR CLSID NOT SET".Equals(m_bstrAccessorCLSID))
				{
					ThrowException("Error in PTDocumentType::GetAccessorFormatID, The Accessor CLSID has not been set", -2147205117);
				}
				return m_lAccessorFormatID;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetAccessorFormatID");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Returns a 2-row array: row 0 holds keys and row 1 holds the matching values. An empty
		/// map gives two rows of length 0. Example: defaults {12: "a", 40: 5} become [[12, 40],
		/// ["a", 5]], in the map's key order.
		/// </summary>
		public virtual object[][] GetDefaultsList()
		{
			string text;
			try
			{
				// Unlike the setters, this reads without taking the synchronize lock.
				object[] array = m_mapDefaultList.GetArray(0);
				int num = array.Length;
				object[][] array2 = new object[2][];
				for (int i = 0; i < 2; i++)
				{
					array2[i] = new object[num];
				}
				for (int j = 0; j < num; j++)
				{
					object obj = array[j];
					// Each value is looked up by the key taken from GetArray(0), so row 1 stays
					// aligned with row 0 index by index.
					object element = m_mapDefaultList.GetElement(obj);
					array2[0][j] = obj;
					array2[1][j] = element;
				}
				return array2;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetDefaultsList");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Clears the map without taking the synchronize lock, unlike SetDefaultValue. Import calls
		/// it while already holding that lock.
		/// </summary>
		public virtual void ClearDefaults()
		{
			string text;
			try
			{
				// The dirty flag is set even when the map was already empty.
				m_mapDefaultList.Clear();
				SetDirty(true);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.ClearDefaults");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// For an ID with no default, whatever the lookup returns is passed to the Global
		/// conversion unchanged, and that conversion decides the result.
		/// </summary>
		public virtual int GetDefaultValueAsInt(int lPropertyID)
		{
			string text;
			try
			{
				object defaultValueAsObject = GetDefaultValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsInt(defaultValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetDefaultValueAsInt",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual string GetDefaultValueAsString(int lPropertyID)
		{
			string text;
			try
			{
				object defaultValueAsObject = GetDefaultValueAsObject(lPropertyID);
				string result = null;
				// The checks run in the order int, double, date. A float or byte default matches
				// none of them and goes to the generic conversion at the end.
				if (defaultValueAsObject is int)
				{
					result = XPConvert.ToString((int)defaultValueAsObject);
				}
				else if (defaultValueAsObject is double)
				{
					result = XPConvert.ToString((double)defaultValueAsObject);
				}
				else if (defaultValueAsObject is XPDateTime)
				{
					// Style 3 matches the first format convertStringToDate tries, so a date
					// formatted here parses back on the first attempt.
					XPDateFormat dateInstance = XPDateFormat.GetDateInstance(3, locale);
					result = dateInstance.Format((XPDateTime)defaultValueAsObject);
				}
				else
				{
					result = Global.GetAPIMethodValueAsString(defaultValueAsObject);
				}
				return result;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetDefaultValueAsString",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual XPDateTime GetDefaultValueAsXPDateTime(int lPropertyID)
		{
			string text;
			try
			{
				object defaultValueAsObject = GetDefaultValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsXPDateTime(defaultValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetDefaultValueAsXPDateTime",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// A default stored as a string, because its property's type is not 3, 5 or 7, reaches the
		/// float conversion as that string.
		/// </summary>
		public virtual float GetDefaultValueAsFloat(int lPropertyID)
		{
			string text;
            try
			{
				object defaultValueAsObject = GetDefaultValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsFloat(defaultValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetDefaultValueAsFloat",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual double GetDefaultValueAsDouble(int lPropertyID)
		{
			string text;
			try
			{
				object defaultValueAsObject = GetDefaultValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsDouble(defaultValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetDefaultValueAsDouble",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual byte GetDefaultValueAsByte(int lPropertyID)
		{
			string text;
			try
			{
				object defaultValueAsObject = GetDefaultValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsByte(defaultValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetDefaultValueAsByte",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Returns the stored value without conversion. That is an int, double or XPDateTime when a
		/// string was converted on the way in, and otherwise whatever object was set.
		/// </summary>
		public virtual object GetDefaultValueAsObject(int lPropertyID)
		{
			string text;
			try
			{
				return m_mapDefaultList.GetElement(lPropertyID);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetDefaultValueAsObject",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Boxing the int selects the object overload. There it is stored unchanged, because only
		/// strings are converted.
		/// </summary>
		public virtual void SetDefaultValue(int lPropertyID, int pvValue)
		{
			string text;
			try
			{
				SetDefaultValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetDefaultValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Unlike the other typed overloads, this one has no catch of its own, so its errors carry
		/// only the object overload's wrapping. A null string reaches that overload as null and
		/// removes the default.
		/// </summary>
		public virtual void SetDefaultValue(int lPropertyID, string pvValue)
		{
			SetDefaultValue(lPropertyID, (object)pvValue);
		}

		/// <summary>
		/// A null date also removes the default, because the object overload treats any null as a
		/// removal.
		/// </summary>
		public virtual void SetDefaultValue(int lPropertyID, XPDateTime pvValue)
		{
			string text;
			try
			{
				SetDefaultValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetDefaultValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Stored as a float. GetDefaultValueAsString then formats it through the generic
		/// conversion, not through XPConvert.
		/// </summary>
		public virtual void SetDefaultValue(int lPropertyID, float pvValue)
		{
			string text;
			try
			{
				SetDefaultValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetDefaultValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// A double default later matches the double branch of GetDefaultValueAsString and is
		/// formatted by XPConvert.
		/// </summary>
		public virtual void SetDefaultValue(int lPropertyID, double pvValue)
		{
			string text;
			try
			{
				SetDefaultValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetDefaultValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual void SetDefaultValue(int lPropertyID, byte pvValue)
		{
			string text;
			try
			{
				SetDefaultValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetDefaultValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Central default setter that every typed overload calls. A null value removes the
		/// default, and any other value replaces the entry for that property ID.
		/// </summary>
		public virtual void SetDefaultValue(int lPropertyID, object vNewValue)
		{
			// The outer catch rethrows as an XPException. Import catches that type to report which
			// property ID failed.
			try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    if (null == vNewValue)
                    {
                        m_mapDefaultList.RemoveElement(lPropertyID);
                    }
                    else
                    {
                        // Same conversion as in SetOverrideValue. A string "12" for a type-3
                        // property is stored as the integer 12.
                        try
                        {
                            if (vNewValue is string)
                            {
                                string val = (string)vNewValue;
                                // GetValueType runs while the lock is held. On a cache miss it
                                // opens the property through the session.
                                switch (GetValueType(lPropertyID))
                                {
                                    case 7:
                                        // convertStringToDate returns null when no style parses,
                                        // so an unparseable date string is stored as null rather
                                        // than rejected.
                                        vNewValue = convertStringToDate(val);
                                        break;
                                    case 3:
                                        // A non-numeric string throws here. The catch below logs
                                        // it, and the original string is stored because vNewValue
                                        // was never reassigned.
                                        vNewValue = XPConvert.ToInteger(val);
                                        break;
                                    case 5:
                                        vNewValue = XPConvert.ToDouble(val);
                                        break;
                                    default:
                                        vNewValue = val;
                                        break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Conversion errors are logged and swallowed, including an unknown
                            // property ID thrown from GetValueType, so a value is still stored.
                            logger.Error("SetDefaultValue(): Could not covert {0} due to {1}", vNewValue, e);
                        }
                        // Replaces any earlier default for the same ID, so each property has at
                        // most one default.
                        m_mapDefaultList.PutElement(lPropertyID, vNewValue);
                    }
                    // The object is marked dirty on removal too, even when no default existed for
                    // the ID.
                    SetDirty(true);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception innerException)
            {
                string text = Global.DescribeFuncForError(innerException, new object[5]
                {
                    "PTDocumentType.SetDefaultValue",
                    "lPropertyID",
                    lPropertyID,
                    "vNewValue",
                    vNewValue
                });
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
            }
		}

		/// <summary>
		/// Same 2-row layout as GetDefaultsList, read from the overrides map.
		/// </summary>
		public virtual object[][] GetOverridesList()
		{
			string text;
			try
			{
				// Like GetDefaultsList, this reads the map without the lock. Export calls it while
				// holding the lock.
				object[] array = m_mapOverridesList.GetArray(0);
				int num = array.Length;
				object[][] array2 = new object[2][];
				for (int i = 0; i < 2; i++)
				{
					array2[i] = new object[num];
				}
				for (int j = 0; j < num; j++)
				{
					object obj = array[j];
					object element = m_mapOverridesList.GetElement(obj);
					array2[0][j] = obj;
					array2[1][j] = element;
				}
				return array2;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetOverridesList");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Takes no lock, like ClearDefaults. Import calls it under the lock before it reloads the
		/// overrides.
		/// </summary>
		public virtual void ClearOverrides()
		{
			string text;
			try
			{
				m_mapOverridesList.Clear();
				SetDirty(true);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.ClearOverrides");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual int GetOverrideValueAsInt(int lPropertyID)
		{
			string text;
			try
			{
				object overrideValueAsObject = GetOverrideValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsInt(overrideValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetOverrideValueAsInt",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual string GetOverrideValueAsString(int lPropertyID)
		{
			string text;
			try
			{
				object overrideValueAsObject = GetOverrideValueAsObject(lPropertyID);
				// Same formatting as GetDefaultValueAsString: int and double use XPConvert, dates
				// use style 3 of this instance's locale, and everything else goes to the generic
				// conversion.
				string aPIMethodValueAsString = (!(overrideValueAsObject is int)) ? ((!(overrideValueAsObject is double)) ? ((!(overrideValueAsObject is XPDateTime)) ? Global.GetAPIMethodValueAsString(overrideValueAsObject) : XPDateFormat.GetDateInstance(3, locale).Format((XPDateTime)overrideValueAsObject)) : XPConvert.ToString((double)overrideValueAsObject)) : XPConvert.ToString((int)overrideValueAsObject);
				return aPIMethodValueAsString;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetOverrideValueAsString",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual XPDateTime GetOverrideValueAsXPDateTime(int lPropertyID)
		{
			string text;
			try
			{
				object overrideValueAsObject = GetOverrideValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsXPDateTime(overrideValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetOverrideValueAsXPDateTime",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual float GetOverrideValueAsFloat(int lPropertyID)
		{
			string text;
			try
			{
				object overrideValueAsObject = GetOverrideValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsFloat(overrideValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetOverrideValueAsFloat",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual double GetOverrideValueAsDouble(int lPropertyID)
		{
			string text;
			try
			{
				object overrideValueAsObject = GetOverrideValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsDouble(overrideValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetOverrideValueAsDouble",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual byte GetOverrideValueAsByte(int lPropertyID)
		{
			string text;
			try
			{
				object overrideValueAsObject = GetOverrideValueAsObject(lPropertyID);
				return Global.GetAPIMethodValueAsByte(overrideValueAsObject);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetOverrideValueAsByte",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Returns the stored value as converted on entry. A string is left only for value types
		/// other than 3, 5 and 7, or when its conversion failed.
		/// </summary>
		public virtual object GetOverrideValueAsObject(int lPropertyID)
		{
			string text;
			try
			{
				return m_mapOverridesList.GetElement(lPropertyID);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.GetOverrideValueAsObject",
					"lPropertyID",
					lPropertyID
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Delegates the same way as SetDefaultValue(int, int), but into the overrides map.
		/// </summary>
		public virtual void SetOverrideValue(int lPropertyID, int pvValue)
		{
			string text;
			try
			{
				SetOverrideValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetOverrideValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Unlike SetDefaultValue(int, string), this overload wraps failures itself before
		/// rethrowing.
		/// </summary>
		public virtual void SetOverrideValue(int lPropertyID, string pvValue)
		{
			string text;
			try
			{
				SetOverrideValue(lPropertyID, (object)pvValue);
				return;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetOverrideValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// A null date removes the override, because the object overload treats null as a removal.
		/// </summary>
		public virtual void SetOverrideValue(int lPropertyID, XPDateTime pvValue)
		{
			string text;
			try
			{
				SetOverrideValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetOverrideValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual void SetOverrideValue(int lPropertyID, float pvValue)
		{
			string text;
			try
			{
				SetOverrideValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetOverrideValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual void SetOverrideValue(int lPropertyID, double pvValue)
		{
			string text;
			try
			{
				SetOverrideValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetOverrideValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual void SetOverrideValue(int lPropertyID, byte pvValue)
		{
			string text;
			try
			{
				SetOverrideValue(lPropertyID, (object)pvValue);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.SetOverrideValue",
					"lPropertyID",
					lPropertyID,
					"pvValue",
					pvValue
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Unlike SetDefaultValue, this has no outer catch, so a failure here reaches the caller
		/// unwrapped. Import and Serialize call it directly and see that raw exception.
		/// </summary>
		public virtual void SetOverrideValue(int lPropertyID, object vNewValue)
		{
			// The lock is held across the conversion, so GetValueType's property lookup runs under
			// it.
			object synchronizeLock;
            Monitor.Enter(synchronizeLock = GetSynchronizeLock());
			try
			{
				// Passing null removes the override, and the object is marked dirty in both cases.
				if (null == vNewValue)
				{
					m_mapOverridesList.RemoveElement(lPropertyID);
				}
				else
				{
					// A string is converted by the property's value type: 7 parses as a date, 3 as
					// an integer and 5 as a double. Any other type, and any non-string value, is
					// stored unchanged.
					try
					{
						if (vNewValue is string)
						{
							string val = (string)vNewValue;
							switch (GetValueType(lPropertyID))
							{
							case 7:
								// Example: "xyz" for a type-7 property matches none of the four
								// styles, so vNewValue becomes null after this line.
								vNewValue = convertStringToDate(val);
								break;
							case 3:
								// Example: "12" for a type-3 property becomes the integer 12. "1x"
								// throws instead, and the string "1x" is kept.
								vNewValue = XPConvert.ToInteger(val);
								break;
							case 5:
								vNewValue = XPConvert.ToDouble(val);
								break;
							default:
								vNewValue = val;
								break;
							}
						}
					}
					catch (Exception e)
					{
						// Swallowed after logging, so one bad string does not stop Serialize or
						// Import from loading the remaining values.
						logger.Error("SetOverrideValue(): Could not covert {0} due to {1}", vNewValue, e);
					}
					// Storing a null here differs from passing null in, which removes the entry
					// above.
					m_mapOverridesList.PutElement(lPropertyID, vNewValue);
				}
				SetDirty(true);
			}
			finally
			{
                Monitor.Exit(synchronizeLock);
			}
		}

		/// <summary>
		/// Writes the document type as a PTDOCUMENTTYPE element. Override, default and required
		/// property IDs are written as migration references with class ID 36, so the importer can
		/// map them to the target system's IDs.
		/// </summary>
		public override IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
		{
			string text;
			try
			{
				object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
				try
				{
                    IPTMigrationElement iPTMigrationElement = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					bool bComplexElement = true;
					// Base fields are written before the PTDOCUMENTTYPE element opens, and Import
					// reads them from the same place.
					ExportBasic(iPTMigrationElement, spMigrationConfigBag);
					iPTMigrationElement.BeginComplexElement("PTDOCUMENTTYPE", bComplexElement);
					MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "PT_APPROVAL_SETTINGS", m_lApprovalSettings);
					MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "ACCESSORFORMATID", m_lAccessorFormatID);
					// Written as stored. When no accessor was ever assigned, the not-set marker is
					// exported as text.
					iPTMigrationElement.WriteSimpleElement("ACCESSORCLSID", m_bstrAccessorCLSID);
					iPTMigrationElement.WriteSimpleElement("IMAGEUUID", m_bstrImageUUID);
					// The cast assumes the map is always the PTPropertyMap built in the
					// constructor.
					if (null != m_spPropertyMap)
					{
						((PTPropertyMap)m_spPropertyMap).ExportLocalMap(iPTMigrationElement, spMigrationConfigBag);
					}
					object[][] overridesList = GetOverridesList();
					// GetOverridesList never returns null, so the OVERRIDES element is always
					// written, possibly empty.
					if (null != overridesList)
					{
						iPTMigrationElement.BeginComplexElement("OVERRIDES", bComplexElement);
						int num = overridesList[0].Length;
						if (num > 0)
						{
							// One reference per override ID, in the same order as the values row
							// built below.
							MigrationReference[] array = new MigrationReference[num];
							object[][] array2 = new object[1][];
							for (int i = 0; i < 1; i++)
							{
								array2[i] = new object[num];
							}
							for (int j = 0; j < num; j++)
							{
								array[j] = new MigrationReference();
								// Overrides and defaults use dependency type 5, and required
								// properties below use 1.
								array[j].SetDependencyType(5);
								array[j].SetClassID(36);
								array[j].SetObjectID(XPConvert.ToInteger(overridesList[0][j]));
								// Only the values go into the 2D array. The IDs travel separately
								// as PROPERTYIDS, matched by index.
								array2[0][j] = overridesList[1][j];
							}
							// PROPERTYIDS is written inside OVERRIDES, so the same name can appear
							// again inside DEFAULTS without the two clashing.
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "PROPERTYIDS", array);
							string[] sColumnElementNames = new string[1]
							{
								"VALUE"
							};
							// Example: overrides {12: "a", 40: 5} give references to 12 and 40 and
							// a single VALUE row of ["a", 5].
							MigrationHelpers.PXARRAY2D_SAVE(iPTMigrationElement, "PT_DOCTYPE_OVERRIDES", "OVERRIDE", sColumnElementNames, array2);
						}
						// An empty map still writes the opening and closing OVERRIDES element,
						// with nothing between them.
						iPTMigrationElement.EndComplexElement("OVERRIDES");
					}
					object[][] defaultsList = GetDefaultsList();
					if (null != defaultsList)
					{
						// Mirrors the overrides block, with DEFAULT as the row element name and
						// the same PROPERTYIDS name inside.
						iPTMigrationElement.BeginComplexElement("DEFAULTS", bComplexElement);
						int num = defaultsList[0].Length;
						if (num > 0)
						{
							MigrationReference[] array3 = new MigrationReference[num];
							object[][] array4 = new object[1][];
							for (int i = 0; i < 1; i++)
							{
								array4[i] = new object[num];
							}
							for (int j = 0; j < num; j++)
							{
								array3[j] = new MigrationReference();
								array3[j].SetDependencyType(5);
								array3[j].SetClassID(36);
								array3[j].SetObjectID(XPConvert.ToInteger(defaultsList[0][j]));
								array4[0][j] = defaultsList[1][j];
							}
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "PROPERTYIDS", array3);
							string[] sColumnElementNames = new string[1]
							{
								"VALUE"
							};
							MigrationHelpers.PXARRAY2D_SAVE(iPTMigrationElement, "PT_DOCTYPE_DEFAULTS", "DEFAULT", sColumnElementNames, array4);
						}
						iPTMigrationElement.EndComplexElement("DEFAULTS");
					}
					// An empty list writes no PT_DOCTYPE_REQUIRED element at all, unlike OVERRIDES
					// and DEFAULTS, which are always written.
					if (null != m_varRequiredPropIDs)
					{
						int num = m_varRequiredPropIDs.GetSize();
						if (num > 0)
						{
							MigrationReference[] array5 = new MigrationReference[num];
							for (int j = 0; j < num; j++)
							{
								array5[j] = new MigrationReference();
								array5[j].SetDependencyType(1);
								array5[j].SetClassID(36);
								array5[j].SetObjectID(XPConvert.ToInteger(m_varRequiredPropIDs.GetElement(j)));
							}
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "PT_DOCTYPE_REQUIRED", array5);
						}
					}
					// Written last, and Import reads it last, after the required IDs.
					iPTMigrationElement.WriteSimpleElement("PT_INDEX", m_bFullTextIndex ? 1 : 0);
					iPTMigrationElement.EndComplexElement("PTDOCUMENTTYPE");
					return iPTMigrationElement;
				}
				finally
				{
                    Monitor.Exit(synchronizeLock);
				}
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.Export",
					"spMigrationConfigBag",
					spMigrationConfigBag
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Reads the fields in the same order Export writes them. Overrides and defaults are
		/// cleared before being reloaded, so imported maps replace the local ones. Required IDs,
		/// however, are appended to the current list.
		/// </summary>
		public override void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			string text;
			try
			{
				object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
				try
				{
					bool bComplexElement = false;
					// Base fields first, mirroring Export's order.
					ImportBasic(spME, spMigrationConfigBag);
					spME.BeginComplexElement("PTDOCUMENTTYPE", bComplexElement);
					m_lApprovalSettings = MigrationHelpers.PXINT_LOAD(spME, "PT_APPROVAL_SETTINGS", 0);
					m_lAccessorFormatID = MigrationHelpers.PXINT_LOAD(spME, "ACCESSORFORMATID", 0);
					// Unlike Serialize, no default is applied here, so a missing element does not
					// restore the not-set marker.
					m_bstrAccessorCLSID = spME.ReadSimpleElementAsString("ACCESSORCLSID");
					m_bstrImageUUID = spME.ReadSimpleElementAsString("IMAGEUUID");
					((PTPropertyMap)m_spPropertyMap).ImportLocalMap(spME, spMigrationConfigBag);
					// Cleared even when the element has no OVERRIDES child, so importing such an
					// element leaves the type with no overrides.
					ClearOverrides();
					if (spME.ChildElementExists("OVERRIDES"))
					{
						spME.BeginComplexElement("OVERRIDES", bComplexElement);
						// Read inside OVERRIDES, matching where Export wrote the override
						// references.
						MigrationReference[] array = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PROPERTYIDS");
						// When no references were read, the values row is not read at all.
						if (0 < array.Length)
						{
							string[] sColumnElementNames = new string[1]
							{
								"VALUE"
							};
							// The values line up with the PROPERTYIDS references by index. Value i
							// belongs to array[i].
							object[][] array2 = MigrationHelpers.PXARRAY2D_LOAD(spME, "PT_DOCTYPE_OVERRIDES", "OVERRIDE", sColumnElementNames);
							// The loop runs over the values row and indexes the references with
							// the same i, so the two arrays must have equal lengths.
							int num = array2[0].Length;
							for (int i = 0; i < num; i++)
							{
								object objVal = array2[0][i];
								int num2 = array[i].GetObjectID();
								// A reference that resolved to no local property has an ID of 0 or
								// less, and its value is skipped.
								if (num2 > 0)
								{
									try
									{
										// Goes through the normal setter, so strings are converted
										// by the local property's value type.
										SetOverrideValue(num2, objVal);
									}
									catch (XPException)
									{
										// Turns an XPException from the setter into an error that
										// names the local property ID. The outer catch then wraps
										// it again with the method description.
										throw ThrowException("Error in PTDocumentType::Import, failed to restore Override Property 0x" + num2, -2147467259);
									}
								}
							}
						}
						spME.EndComplexElement("OVERRIDES");
					}
					// The same clearing rule as for overrides: defaults are emptied whether or not
					// a DEFAULTS element follows.
					ClearDefaults();
					if (spME.ChildElementExists("DEFAULTS"))
					{
						spME.BeginComplexElement("DEFAULTS", bComplexElement);
						MigrationReference[] array3 = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PROPERTYIDS");
						if (0 < array3.Length)
						{
							string[] sColumnElementNames = new string[1]
							{
								"VALUE"
							};
							// The defaults row element is named "DEFAULT", as Export wrote
							// it. Both sides must be changed together if either changes.
							object[][] array4 = MigrationHelpers.PXARRAY2D_LOAD(spME, "PT_DOCTYPE_DEFAULTS", "DEFAULT", sColumnElementNames);
							int num = array4[0].Length;
							for (int i = 0; i < num; i++)
							{
								object objVal2 = array4[0][i];
								int num3 = array3[i].GetObjectID();
								if (num3 > 0)
								{
									try
									{
										// SetDefaultValue wraps its own failures as XPException,
										// so this catch sees every failure from that call.
										SetDefaultValue(num3, objVal2);
									}
									catch (XPException)
									{
										throw ThrowException("Error in PTDocumentType::Import, failed to restore Override Property 0x" + num3, -2147467259);
									}
								}
							}
						}
						spME.EndComplexElement("DEFAULTS");
					}
					// Required IDs are read outside any DEFAULTS or OVERRIDES element, matching
					// where Export wrote them.
					MigrationReference[] array5 = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PT_DOCTYPE_REQUIRED");
					// With no references, SetRequiredPropertyIDs is not called. That matters
					// because it rejects a row of length 0.
					if (0 < array5.Length)
					{
						int num = array5.Length;
						object[][] array6 = new object[1][];
						for (int i = 0; i < 1; i++)
						{
							array6[i] = new object[num];
						}
						// Unresolved references leave a null slot in the array passed on.
						// XPConvert then sees null for that slot in SetRequiredPropertyIDs.
						for (int i = 0; i < num; i++)
						{
							if (array5[i].GetObjectID() > 0)
							{
								array6[0][i] = array5[i].GetObjectID();
							}
						}
						try
						{
							SetRequiredPropertyIDs(array6);
						}
						catch (XPException)
						{
							// Replaces the setter's error with one that has an empty message. The
							// outer catch still adds the Import description and both arguments.
							throw ThrowException("", -2147467259);
						}
					}
					// Read with no default, unlike Serialize's load branch, so a missing PT_INDEX
					// is handled by ReadSimpleElementAsInt, not here.
					m_bFullTextIndex = (spME.ReadSimpleElementAsInt("PT_INDEX") != 0);
					spME.EndComplexElement("PTDOCUMENTTYPE");
				}
				finally
				{
                    Monitor.Exit(synchronizeLock);
				}
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[5]
				{
					"PTDocumentType.Import",
					"spME",
					spME,
					"spMigrationConfigBag",
					spMigrationConfigBag
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual bool GetFullTextIndex()
		{
			string text;
			try
			{
				return m_bFullTextIndex;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetFullTextIndex");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Takes the lock and marks the object dirty even when the value does not change.
		/// </summary>
		public virtual void SetFullTextIndex(bool bFullTextIndex)
		{
			string text;
			try
			{
				object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
				try
				{
					m_bFullTextIndex = bFullTextIndex;
					SetDirty(true);
				}
				finally
				{
                    Monitor.Exit(synchronizeLock);
				}
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.SetFullTextIndex",
					"bFullTextIndex",
					bFullTextIndex
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Copies the required IDs into a single-row array. An empty list yields one row of length
		/// 0.
		/// </summary>
		public virtual object[][] GetRequiredPropertyIDs()
		{
			string text;
			try
			{
				// The result is built in new arrays, so callers can change it without touching the
				// stored list.
				object[] array = m_varRequiredPropIDs.ToArray();
				object[][] array2 = new object[1][];
				for (int i = 0; i < 1; i++)
				{
					array2[i] = new object[array.Length];
				}
				for (int j = 0; j < array.Length; j++)
				{
					array2[0][j] = array[j];
				}
				return array2;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetRequiredPropertyIDs");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Expects exactly one row with at least one ID. IDs not found by the property query are
		/// logged and dropped. Accepted IDs are appended, not replacing what is already stored, so
		/// calling this twice can store duplicates.
		/// </summary>
		public virtual void SetRequiredPropertyIDs(object[][] saReqProps)
		{
			string text;
			try
			{
				if (null == saReqProps)
				{
					throw ThrowException("ERROR in PTDocumentType::SetRequiredPropertyIDs: null argument.", -2147024809);
				}
				// Example: [[12, 40]] passes. [[12], [40]] fails with col = 2, and [[]] fails with
				// row = 0.
				if (1 != saReqProps.Length || 0 >= saReqProps[0].Length)
				{
					// When the outer array is empty, reading saReqProps[0] for this message throws
					// an index exception, which the outer catch wraps.
					throw ThrowException("ERROR in PTDocumentType::SetRequiredPropertyIDs: expected arg array of column = 1 and row > 0.  Input is col = " + saReqProps.Length + " and row = " + saReqProps[0].Length, -2147024809);
				}
				CheckSessionAvailable();
				IPTSession session = GetServerContext().GetSession();
				IPTObjectManager properties = session.GetProperties();
				object[][] queryArgs = null;
				// Builds the set of every known property ID so each requested ID can be checked
				// against it.
				IPTQueryResult iPTQueryResult = properties.Query(1, -1, 16, 0, -1, queryArgs);
				// Every row returned by the property query adds one ID to the lookup set.
				int num = iPTQueryResult.RowCount();
				XPHashtable xPHashtable = new XPHashtable();
				for (int i = 0; i < num; i++)
				{
					// Each row's ID is read from column 1 and kept as an int key.
					int num2 = iPTQueryResult.ItemAsInt(i, 1);
					// Only the key matters. The value true is a marker for ContainsKey.
					xPHashtable.PutElement(num2, true);
				}
				num = saReqProps[0].Length;
				for (int i = 0; i < num; i++)
				{
					// The ID is converted only for the lookup. The original object, not the
					// converted int, is what gets stored.
					int num3 = XPConvert.ToInteger(saReqProps[0][i]);
					if (!xPHashtable.ContainsKey(num3))
					{
						// An unknown ID does not fail the call. It is skipped, and the remaining
						// IDs are still checked and stored.
						logger.Info("In PTDocumentType::SetRequiredPropertyIDs, the argument contains unknown PropertyID ('{0}'.)  This ID will not be stored", num3);
					}
					else
					{
						m_varRequiredPropIDs.Add(saReqProps[0][i]);
					}
				}
				// The object is marked dirty even when every ID was rejected.
				SetDirty(true);
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.SetRequiredPropertyIDs",
					"saReqProps",
					saReqProps
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		public virtual int GetApprovalSettings()
		{
			string text;
			try
			{
				return m_lApprovalSettings;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetApprovalSettings");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Stores any integer as given, under the lock, and marks the object dirty even when the
		/// value does not change.
		/// </summary>
		public virtual void SetApprovalSettings(int lApprovalSettings)
		{
			string text;
			try
			{
				object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
				try
				{
					m_lApprovalSettings = lApprovalSettings;
					SetDirty(true);
				}
				finally
				{
                    Monitor.Exit(synchronizeLock);
				}
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, new object[3]
				{
					"PTDocumentType.SetApprovalSettings",
					"lApprovalSettings",
					lApprovalSettings
				});
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Needs the accessor CLSID to be set, and asks the accessor registry for that accessor's
		/// common fields.
		/// </summary>
		public virtual IPTQueryResult GetCommonFields()
		{
			string text;
			try
			{
				if ("ACCESSOR CLSID NOT SET".Equals(m_bstrAccessorCLSID))
				{
					ThrowException("Error in PTDocumentType::GetCommonFields, The Accessor CLSID has not been set.  Returning PT_E_NOTINITIALIZED", -2147205117);
				}
				// Checked after the CLSID guard, so a type without an accessor fails without
				// touching the session.
				CheckSessionAvailable();
				IPTServerContext serverContext = GetServerContext();
                IPTAccessorRegistry iPTAccessorRegistry = (IPTAccessorRegistry)serverContext.GetSession().OpenRegistry(3);
                // The stored CLSID is passed as is, and the registry's result is returned to the
                // caller without filtering.
                IPTQueryResult commonFields = iPTAccessorRegistry.GetCommonFields(m_bstrAccessorCLSID);
				return commonFields;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetCommonFields");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Returns an empty string when no card override image is found. After the first failed
		/// query, m_bCheckForCardOverrideImageUUID stays false and this instance never queries
		/// again.
		/// </summary>
		public virtual string GetCardOverrideImageUUID()
		{
			string text;
			try
			{
				// Stays empty unless a row is found, or when the flag has already been cleared by
				// an earlier failure.
				string text2 = "";
				if (m_bCheckForCardOverrideImageUUID)
				{
					try
					{
						// The SQL text is taken from the package's named query. Its single
						// parameter, bound below, is this object's ID.
						string query = DirPkgSQL.GetQuery("QUERY_CARD_OVERRIDE_IMAGEUIID");
						IOKDBCursor oKDBCursor = GetInternalSession().CreateCursor(query);
						int objectID = GetServerContext().GetObjectID();
						oKDBCursor.SetInt(0, objectID);
						IOKDBResultSet iOKDBResultSet = oKDBCursor.Open(-1);
						// Only the first row of the result is used.
						IOKDBRow row = iOKDBResultSet.GetRow(0);
						if (null != row)
						{
							text2 = row.GetString("CardImageUUID");
						}
						else
						{
							// A missing row does not clear the flag, so the query runs again on
							// the next call.
							logger.Info("No Card Override Image specified for this Document Type - the PTDocTypeInfo table does exist but there is no entry for this Document Type.");
						}
					}
					catch (Exception)
					{
						logger.Info("No Card Override Image specified for this Document Type - the PTDocTypeInfo table probably doesn't exist.");
						m_bCheckForCardOverrideImageUUID = false;
					}
				}
				return text2;
			}
			catch (Exception innerException)
			{
				text = Global.DescribeFuncForError(innerException, "PTDocumentType.GetCardOverrideImageUUID");
                logger.Warn(innerException, text);
                throw XPException.GetInstance(text, innerException);
			}
		}

		/// <summary>
		/// Tries the locale's date styles 3, 2, 1 and 0 in that order and keeps the first that
		/// parses. It returns null when all four fail, so callers must handle null.
		/// </summary>
		private XPDateTime convertStringToDate(string val)
		{
            XPDateTime xPDateTime = null;
			// All four formats are built up front from this instance's locale, even when the first
			// parse succeeds.
			XPDateFormat dateInstance = XPDateFormat.GetDateInstance(0, locale);
			XPDateFormat dateInstance2 = XPDateFormat.GetDateInstance(1, locale);
			XPDateFormat dateInstance3 = XPDateFormat.GetDateInstance(2, locale);
			XPDateFormat dateInstance4 = XPDateFormat.GetDateInstance(3, locale);
			// Only the last parse exception is kept, and it is never thrown; failure is reported
			// by the null return and the log entry.
			XPException ex;
			try
			{
				xPDateTime = dateInstance4.Parse(val);
			}
			catch (XPException ex2)
			{
				ex = ex2;
			}
			// A parse that returns null without throwing also falls through to the next style.
			if (xPDateTime == null)
			{
				try
				{
					xPDateTime = dateInstance3.Parse(val);
				}
				catch (XPException ex3)
				{
					ex = ex3;
				}
				if (xPDateTime == null)
				{
					try
					{
						xPDateTime = dateInstance2.Parse(val);
					}
					catch (XPException ex4)
					{
						ex = ex4;
					}
					if (xPDateTime == null)
					{
						try
						{
							xPDateTime = dateInstance.Parse(val);
						}
						catch (XPException ex5)
						{
							ex = ex5;
						}
						if (xPDateTime == null)
						{
							// Logged at error level but not thrown. The setters then store the
							// resulting null.
							logger.Error("convertStringToDate(): could not convert {0} to date", val);
						}
					}
				}
			}
			return xPDateTime;
		}

		/// <summary>
		/// The type is read from the property object once per ID and then served from
		/// m_PropertyTypeCache. Later changes to a property's type are not seen by this instance.
		/// </summary>
		public virtual int GetValueType(int nPropertyID)
		{
			// A cached type is a boxed int and never null, so null here always means a cache miss.
			object element = m_PropertyTypeCache.GetElement(nPropertyID);
			if (element != null)
			{
				return XPConvert.ToInteger(element);
			}
			// Opening a property that does not exist throws from here, which reaches the setters
			// through their conversion catch.
			IPTProperty iPTProperty = (IPTProperty)m_ptSession.GetProperties().Open(nPropertyID, false);
			// This is the property interface's GetType, which returns the int value type that the
			// setters switch on.
			int type = iPTProperty.GetType();
			// The type is cached only after a successful open, so a failed lookup is tried again
			// on the next call.
			m_PropertyTypeCache.PutElement(nPropertyID, type);
			return type;
		}
	}
}
