/*
 * Caches read-only copies of document types, keyed by object ID. The cache builds each entry
 * through InternalCreateObject, which calls the entry's Initialize once. Initialize opens the live
 * document type, keeps its ACL, primary name, description and localized flag, and copies its
 * persisted state into a detached PTDocumentType. Entries then answer name, description and ACL
 * requests from these fields. CACHE_INSTANCE stays null until InitSingletons runs.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.directory
{
    public class PTDocumentTypeCache : DalriliaObjectCache
    {
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTDocumentTypeCache));

		// This is initialized at application startup time.
		public static PTDocumentTypeCache CACHE_INSTANCE = null;

		/// <summary>
		/// Creates the shared instance with room for 100 entries; calling it again replaces the
		/// instance.
		/// </summary>
		public static void InitSingletons()
		{
			CACHE_INSTANCE =new PTDocumentTypeCache(100);
		}

		private PTDocumentTypeCache(int iCacheSize):base(iCacheSize, "DocumentType Cache")
		{
		}

		/// <summary>
		/// When Initialize fails with the one error code checked below, this returns null, so that
		/// ID gets no entry; any other PTException propagates.
		/// </summary>
		protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
		{
			PTDocumentTypeCacheEntry pCacheEntry;
			try
			{
				pCacheEntry = new PTDocumentTypeCacheEntry();
				pCacheEntry.Initialize(iObjectID, internalsession);
			}
			catch(PTException e)
			{
				if (-2147024891 == e.GetErrorCode())
				{
					return null;
				}
				throw e;
			}

			return pCacheEntry;
		}
	}

	public class PTDocumentTypeCacheEntry:DalriliaObjectCacheEntry
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTDocumentTypeCacheEntry));

		private int m_iObjectID = -1;
		private string m_sPrimaryName;
		private string m_sPrimaryDesc;
		private bool m_bIsLocalized;
		private IPTAccessList m_ACL;

		private IPTDocumentType m_dt;
		/// <summary>
		/// Returns the detached copy built by Initialize, or null before Initialize has run.
		/// </summary>
		public virtual IPTDocumentType GetObject()
		{
			return m_dt;
		}

		public virtual string GetAccessorCLSID()
		{
			return m_dt.GetAccessorCLSID();
		}

		/// <summary>
		/// May run once per entry: m_iObjectID stays -1 until the fields are filled, and any later
		/// call throws.
		/// </summary>
		public virtual bool Initialize(int iObjectID, InternalSession internalsession)
		{
			if (!(-1 == m_iObjectID))
			{
				throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
			}
            IPTDocumentType pTempDocType = (IPTDocumentType)internalsession.GetSession().GetDocumentTypes().Open(iObjectID, false);

            // cache the following properties
            m_ACL = ((IPTServerContext)pTempDocType).GetACL();
            IPTLocalizable pTempLocalizable = pTempDocType;

			m_sPrimaryName = pTempLocalizable.GetName();
			m_sPrimaryDesc = pTempLocalizable.GetDescription();
			m_bIsLocalized = pTempLocalizable.GetIsLocalized();
			m_iObjectID = iObjectID;

			// Create a dummy document type, load it with the data from the frame-app object, then initialize the doctype, which will create the sub-objects (ptpmap)
			IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
            // Saving the opened object into a property bag and loading that bag into a new
            // PTDocumentType gives a copy whose server context is a NullServerContext holding the
            // same ACL.
            IPTPersist pTempPersist = (IPTPersist)pTempDocType;
			pTempPersist.Save(bag);
            m_dt = new PTDocumentType(new NullServerContext(((IPTServerContext)pTempDocType).GetACL()), internalsession);
            pTempPersist = (IPTPersist)m_dt;
			pTempPersist.Load(bag);
            // Uses the three-argument overload, which takes the session directly instead of
            // reading it from the copy's server context.
            PTDocumentTypeManager mgr = (PTDocumentTypeManager)internalsession.GetSession().GetDocumentTypes();
			mgr.IntializeDocumentTypeSubObjects(m_iObjectID, m_dt, internalsession.GetSession());

			// ensure that the cached objects last-modified time is identical to the original DT's last-modified time. If we don't explicitly
			// set this, then the time will be the time that we first create the object.
			((IPTObject) m_dt).SetLastModified(((IPTObject) pTempDocType).GetLastModified());

			((PTBaseObject) m_dt).SetReadOnly(true);

			return true;
		}

		public override int GetObjectID()
		{
			return m_iObjectID;
		}

		public override string GetName(InternalSession internalsession)
		{
            // 37 is the class number the manager's schema passes to OMCLASS_BEGIN; the cached
            // primary name is passed along with the localized flag.
            return PTLocalizable.GetLocalizedNameFromCacheStatic(37, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryName);
		}

		public override string GetDescription(InternalSession internalsession)
		{
            return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(37, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryDesc);
		}

		public override IPTAccessList GetACL()
		{
			return m_ACL;
		}

		public override string GetPrimaryName()
		{
			return m_sPrimaryName;
		}
	}
}
