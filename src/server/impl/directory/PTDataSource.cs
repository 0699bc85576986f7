using System;
using System.Text;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.utils;
using com.dalrilia.openfoundation.util;

using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;

using com.dalrilia.openlog;

//imports added by migration tool
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.migration;



namespace com.dalrilia.server.impl.directory
{
	/// <summary>
	/// PTDatasource
	/// All the setters mutate the in-memory object and do not save anything to disk.
	/// Users call Store explicitly.
	/// </summary>
	public class PTDataSource : PTBaseObject, IPTDataSource
	{
		/// <summary>
		/// A new data source is not initialized; Store, the provider and the repository-info calls
		/// throw E_NOT_INITIALIZED until Initialize, a load through Serialize or a migration Import
		/// has run.
		/// </summary>
		public PTDataSource (IInternalManagedObjectServerContext sc, InternalSession internalSession) : base(sc, internalSession)
		{
		
			SetName(IDS_PTDATASOURCE_DEFNAME);
			SetDescription("");
			m_spIndexer = internalSession.GetSession().GetSearchFactory().createIndexer();
			
			m_lWebServiceID = 0;
			m_spRepositoryInfo = null;
			m_bInitialized = false;
			
			m_bstrImageUUID = "";
			m_URLType = PT_URL_TYPES.PT_URL_TYPE_DATASOURCE_GENERATED;
			
			SetReadOnly(false);
		}
		/// <summary>
		/// Storing needs an initialized object, while loading always leaves it initialized. The
		/// provider CLSID is trimmed on load, and the repository info is never null afterwards
		/// because an empty bag replaces a missing one.
		/// </summary>
		public override void  Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			lock (GetSynchronizeLock())
			{
				base.Serialize(spBag, bStoring);
				
				if (bStoring)
				{
					// The check runs after base.Serialize, so the base properties are already
					// written to the bag when this throws.
					if (!m_bInitialized)
					{
						ThrowException("Can not store a Data Source without initializing it with a Data Source Provider first.", E_NOT_INITIALIZED);
					}

					PTBasePersist.PXINT_SAVE(spBag, D.DIR_PROP_URLTYPE, m_URLType);
					PTBasePersist.PXINT_SAVE(spBag, D.DIR_PROP_WEBSERVICEID, m_lWebServiceID);
					PTBasePersist.PXSTRING_SAVE(spBag, D.DIR_PROP_DSBROWSERCLSID, m_bstrDSBrowserCLSID);
					PTBasePersist.PXSTRING_SAVE(spBag, D.DIR_PROP_DSPROVIDERCLSID, m_bstrDSProviderCLSID);
					PTBasePersist.PXSTRING_SAVE(spBag, D.DIR_PROP_IMAGEUUID, m_bstrImageUUID);
					PTBasePersist.PXSTRING_SAVE(spBag, D.DIR_PROP_URLPREFIX, m_bstrURLPrefix);

                    // A null repository bag is left out of the store rather than written; a later
                    // load turns the missing entry back into an empty bag.
                    if (null != m_spRepositoryInfo)
					{
						PTBasePersist.PXPROPERTYBAG_SAVE(spBag, D.DIR_PROP_DSREPOSITORYINFO, m_spRepositoryInfo);
					}
				}
				else
				{
					m_URLType = PTBasePersist.PXINT_LOAD(spBag, D.DIR_PROP_URLTYPE, (int) PT_URL_TYPES.PT_URL_TYPE_DATASOURCE_GENERATED);
					m_lWebServiceID = PTBasePersist.PXINT_LOAD(spBag, D.DIR_PROP_WEBSERVICEID, m_lWebServiceID);
					m_bstrDSBrowserCLSID = PTBasePersist.PXSTRING_LOAD(spBag, D.DIR_PROP_DSBROWSERCLSID, "");
					m_bstrDSProviderCLSID = PTBasePersist.PXSTRING_LOAD(spBag, D.DIR_PROP_DSPROVIDERCLSID, "");
					// Trimming here keeps lookups by CLSID, such as CreateProvider, from failing
					// on stray whitespace in the stored value.
					m_bstrDSProviderCLSID = XPStringUtility.Trim(m_bstrDSProviderCLSID);

					m_bstrImageUUID = PTBasePersist.PXSTRING_LOAD(spBag, D.DIR_PROP_IMAGEUUID, "");
					m_bstrURLPrefix = PTBasePersist.PXSTRING_LOAD(spBag, D.DIR_PROP_URLPREFIX, "");

                    m_spRepositoryInfo = (IXPPropertyBag)PTBasePersist.PXPROPERTYBAG_LOAD(spBag, D.DIR_PROP_DSREPOSITORYINFO, null);
					if (null == m_spRepositoryInfo)
					{
						m_spRepositoryInfo = PortalObjectsFactory.CreatePropertyBag();
					}

					m_bInitialized = true;
				}
			}
		}
		public override int GetClassID()
		{
			try
			{
				return PT_CLASSIDS.PT_DATASOURCE_ID;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetClassID"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public override string GetImageUUID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_bstrImageUUID;
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetImageUUID"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/*Context requires that we override these, unfortunately*/
		public override void SetImageUUID(string value)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_bstrImageUUID = value;
					SetDirty(true);
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.SetImageUUID", "value", value});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// Resolves the accessor CLSID from the card's document type and attaches the provider to
		/// the card's document location.
		/// </summary>
		public virtual void AttachDataSourceProvider(IPTCard pCard, IPTDataSourceProvider pProvider)
		{
			try
			{
				IXPPropertyBag spDocLocationBag = pCard.GetDocumentLocation();
				int nDocumentType = pCard.GetDocumentTypeID();
				string vAccessorCLSID = ((PTDocumentTypeCacheEntry)Global.GetCache(PT_CLASSIDS.PT_DOCUMENTTYPE_ID).FindOrCreateObjectInsecure(nDocumentType, GetInternalSession())).GetAccessorCLSID();
				
				pProvider.AttachToDocument(spDocLocationBag, vAccessorCLSID);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.AttachDataSourceProvider", "pCard", pCard, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// Only full-text-indexed document types get a download; every other type throws PT_E_FAIL,
		/// so callers must check the type first.
		/// </summary>
		public virtual void  DownloadDocument(IPTDocumentType pDocumentType, IPTCard pCard, IPTDataSourceProvider pProvider)
		{
			try
			{
				if (pDocumentType.GetFullTextIndex())
				{
					string bstrFilePath;
					IPTTempfile spTempFile = pCard.GetIndexFile();
					string bstrExtension = pProvider.GetFileExtension();
					logger.Info("CPTDataSource::DownloadCard, Provider wants to use extension: " + bstrExtension + " for the Indexing File.");
					spTempFile.SetFileExtension(bstrExtension);
					bstrFilePath = spTempFile.GetFullPath();
					logger.Info("CPTDataSource::DownloadCard, Provider will Write Indexing File to: " + bstrFilePath);
					pProvider.WriteIndexingFile(bstrFilePath);
				}
				else
				{
					// This exception is wrapped again by the catch below, like every other failure
					// in this method.
					ThrowException("Error in CPTDataSource::DownloadDocument, no need to download document since we're not doing full-text indexing.", PT_RESULTCODES.PT_E_FAIL);
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.DownloadDocument", "pDocumentType", pDocumentType, "pCard", pCard, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual string GetDataSourceBrowserCLSID()
		{
			try
			{
				if (!m_bInitialized)
				{
					ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
				}
				return m_bstrDSBrowserCLSID;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetDataSourceBrowserCLSID"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual IPTDataSourceProvider GetDataSourceProvider()
		{
			try
			{
				// The provider comes back already initialized with this data source's repository
				// info, session and web service ID.
				IPTDataSourceProvider retValue = CreateProvider(true);
				return retValue;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetDataSourceProvider"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual string GetDataSourceProviderCLSID()
		{
			try
			{
				if (!m_bInitialized)
				{
					ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
				}
				return m_bstrDSProviderCLSID;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetDataSourceProviderCLSID"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual string GetGeneratedURLPrefix()
		{
			try
			{
				return m_bstrURLPrefix;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetGeneratedURLPrefix"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// The caller gets the live bag, not a copy, so the object is marked dirty on every call in
		/// case the caller changes it.
		/// </summary>
		public virtual IXPPropertyBag GetRepositoryInfo()
		{
			try
			{
				if (!m_bInitialized)
				{
					ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
				}
				if (null == m_spRepositoryInfo)
				{
					m_spRepositoryInfo = PortalObjectsFactory.CreatePropertyBag();
				}
				SetDirty(true);
				return m_spRepositoryInfo;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetRepositoryInfo"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual int GetURLType()
		{
			try
			{
				return m_URLType;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetURLType"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual int GetWebServiceID()
		{
			try
			{
				return m_lWebServiceID;
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.GetWebServiceID"});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual void  ImportDocument(IXPPropertyBag vDocumentLocationBagAsXML, int lDocumentTypeID, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider)
		{
			try
			{
				InternalImportDocument(vDocumentLocationBagAsXML, lDocumentTypeID, pCard, bSummarize, pProvider, null);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.ImportDocument", "vDocumentLocationBagAsXML", vDocumentLocationBagAsXML, "lDocumentTypeID", lDocumentTypeID, "pCard", pCard, "bSummarize", bSummarize, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual void  ImportDocument(string vDocumentLocationBagAsXML, int lDocumentTypeID, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider)
		{
			try
			{
				IXPPropertyBag vDocumentLocationBag = PortalObjectsFactory.CreatePropertyBag();
				vDocumentLocationBag.LoadFromXML(vDocumentLocationBagAsXML);
				ImportDocument(vDocumentLocationBag, lDocumentTypeID, pCard, bSummarize, pProvider);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.ImportDocument", "vDocumentLocationBagAsXML", vDocumentLocationBagAsXML, "lDocumentTypeID", lDocumentTypeID, "pCard", pCard, "bSummarize", bSummarize, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual void  ImportDocumentEx(IXPPropertyBag vDocumentLocationBagAsXML, IPTDocumentType pDocumentType, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider)
		{
			try
			{
				InternalImportDocument(vDocumentLocationBagAsXML, ((IPTServerContext) pDocumentType).GetObjectID(), pCard, bSummarize, pProvider, pDocumentType);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.ImportDocumentEx", "vDocumentLocationBagAsXML", vDocumentLocationBagAsXML, "pDocumentType", pDocumentType, "pCard", pCard, "bSummarize", bSummarize, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual void  ImportDocumentEx(string vDocumentLocationBagAsXML, IPTDocumentType pDocumentType, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider)
		{
			try
			{
				IXPPropertyBag vDocumentLocationBag = PortalObjectsFactory.CreatePropertyBag();
				vDocumentLocationBag.LoadFromXML(vDocumentLocationBagAsXML);
				ImportDocumentEx(vDocumentLocationBag, pDocumentType, pCard, bSummarize, pProvider);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.ImportDocumentEx", "vDocumentLocationBagAsXML", vDocumentLocationBagAsXML, "pDocumentType", pDocumentType, "pCard", pCard, "bSummarize", bSummarize, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// Fills the provider, browser, image and URL prefix from the provider registry entry for
		/// the CLSID, then marks the object initialized and dirty.
		/// </summary>
		public virtual void  Initialize(string dataSourceProviderCLSID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					IPTDataSourceProviderRegistry spDSPRegistry = (IPTDataSourceProviderRegistry) GetSession().OpenRegistry(DATASOURCE_PROVIDER_REGISTRY_ID);
					IPTQueryResult spQueryResultSingle = spDSPRegistry.GetProviderInfo(dataSourceProviderCLSID);
					
					// All values are read from row 0; the registry is expected to return exactly
					// one row for a provider CLSID.
					string browserCLSID = spQueryResultSingle.ItemAsString(0, PT_PROPIDS.PT_PROPID_DMPREG_BROWSERCLSID);
					string vImageIcon = spQueryResultSingle.ItemAsString(0, PT_PROPIDS.PT_PROPID_DMPREG_IMAGEUUID);
					
					string vbstrURLPrefix = spQueryResultSingle.ItemAsString(0, PT_PROPIDS.PT_PROPID_PREG_DISPLAYFILENAME);
					
					m_bstrDSProviderCLSID = dataSourceProviderCLSID;
					m_bstrDSBrowserCLSID = browserCLSID;
					m_bstrImageUUID = vImageIcon;

					// The registry's default prefix is stored with a leading slash, so a prefix of
					// "docs" becomes "/docs".
					SetGeneratedURLPrefix("/" + vbstrURLPrefix);

					m_bInitialized = true;
					
					SetDirty(true);
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.Initialize", "dataSourceProviderCLSID", dataSourceProviderCLSID});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// Opens the card by ID, locks it, re-imports it with a fresh signature check and stores
		/// it. A card that is already locked fails with PT_E_OBJECTLOCKED instead of waiting.
		/// </summary>
		public virtual void  RefreshCard(int lCardID, bool bForceRefresh, IPTDataSourceProvider pProvider)
		{
			try
			{
				if (!m_bInitialized)
				{
					ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
				}
				CheckSessionAvailable();
				IPTSession spSession = ((IPTServerContext) GetServerContext()).GetSession();
				IPTCatalog spCatalog = spSession.GetCatalog();
				IPTCard spCard = spCatalog.OpenCard(lCardID, false);
				if (null == spCard)
				{
					logger.Warn("Error in CPTDataSource::RefreshCard, unable to restore the Card to refresh; probably a bad lCardID (" + lCardID + "), returning PT_E_INVALIDARG");
					ThrowException("Not able to restore the card to be refreshed, the card may have been deleted.", PT_RESULTCODES.PT_E_INVALIDARG);
				}
				
				//Since they passed in null as the pointer - they clearly mean to just create one - honor that
				if (null == pProvider)
				{
					// A null provider means the caller wants one created and initialized from this
					// data source's repository info.
					pProvider = CreateProvider(true);
				}
				
				//--Since its a different Provider object, we need to re-attach it to the document
				IXPPropertyBag spDocLocationBag = spCard.GetDocumentLocation();
				int nDocumentType = spCard.GetDocumentTypeID();
				string vAccessorCLSID = ((PTDocumentTypeCacheEntry)Global.GetCache(PT_CLASSIDS.PT_DOCUMENTTYPE_ID).FindOrCreateObjectInsecure(nDocumentType, GetInternalSession())).GetAccessorCLSID();
				
				pProvider.AttachToDocument(spDocLocationBag, vAccessorCLSID);
				
				bool bLocked;
				IPTServerContext spStorableCard; // for convenient calling, only card is storable here
				spStorableCard = spCard;
				// The lock is released after a successful store and also when the import or store
				// throws an XPException.
				bLocked = spStorableCard.LockObject();
				if (bLocked)
				{
					try
					{
						// Summarizing is off here and bForceRefresh is passed through, so an
						// unforced refresh only rewrites properties when the document signature
						// changed.
						ImportCard(spCard, nDocumentType, pProvider, false, bForceRefresh, null);
						((IPTStorable) spStorableCard).Store();
					}
					catch (XPException spException)
					{
						logger.Warn("Error in CPTDataSource::RefreshCard, failed either in importing the card or in storing the Card.");
						logger.Warn("*** Server exception: " + spException.GetMessage());
						spStorableCard.UnlockObject();
						throw spException;
					}
					spStorableCard.UnlockObject();
				}
				else
				{
					logger.Warn("Error in CPTDataSource::RefreshCard, Card cannot be Refreshed because it is Locked, returning PT_E_OBJECTLOCKED.");
					ThrowException("Error in CPTDataSource::RefreshCard, Card cannot be Refreshed because it is Locked, returning PT_E_OBJECTLOCKED.", PT_RESULTCODES.PT_E_OBJECTLOCKED);
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.RefreshCard", "lCardID", lCardID, "bForceRefresh", bForceRefresh, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// Refreshes a card the caller already holds and has locked, without storing it; saving is
		/// left to the caller.
		/// </summary>
		public virtual void  RefreshCardInMemory(IPTCard pCard, bool bSummarize, bool bForceRefresh, IPTDataSourceProvider pProvider)
		{
			try
			{
				if (!m_bInitialized)
				{
					ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
				}

				//since CheckSessionAvailable is called in ImportCard(), don't check here
				if (null == pCard)
				{
					logger.Warn("Error in CPTDataSource::RefreshCardInMemory, null Card object, returning PT_E_INVALIDARG");
					ThrowException("DataSource cannot refresh a null card.", PT_RESULTCODES.PT_E_INVALIDARG);
				}
				IPTServerContext spCardStorable = pCard;
				
				// we need the card to be locked for refresh
				if (PT_LOCKSTATES.PT_LOCKED != spCardStorable.GetLockState() && PT_LOCKSTATES.PT_NEWLYCREATED != spCardStorable.GetLockState())
				{
					logger.Warn("Error in CPTDataSource::RefreshCardInMemory, Card was not locked, returning PT_E_INVALIDARG");
					ThrowException("DataSource can not refresh an unlocked card.", PT_RESULTCODES.PT_E_INVALIDARG);
				}
				if (null == pProvider)
				{
					pProvider = CreateProvider(true);
				}

				IXPPropertyBag spDocLocationBag = pCard.GetDocumentLocation();

				string bstrDocSig2;
				bstrDocSig2 = pCard.GetDocumentSignature();
				// The card's current signature is copied into the location bag before the provider
				// attaches, so the provider receives it along with the location.
				spDocLocationBag.Write(DalriliaExtensibility.PT_PROPBAG_SIGNATURE, bstrDocSig2);

				//--Since its a different Provider object, we need to re-attach it to the document
				int nDocumentType = pCard.GetDocumentTypeID();
				
				string vAccessorCLSID = ((PTDocumentTypeCacheEntry)Global.GetCache(PT_CLASSIDS.PT_DOCUMENTTYPE_ID).FindOrCreateObjectInsecure(nDocumentType, GetInternalSession())).GetAccessorCLSID();
				
				pProvider.AttachToDocument(spDocLocationBag, vAccessorCLSID);
				
				ImportCard(pCard, nDocumentType, pProvider, bSummarize, bForceRefresh, null);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.RefreshCardInMemory", "pCard", pCard, "bSummarize", bSummarize, "bForceRefresh", bForceRefresh, "pProvider", pProvider});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// The prefix is stored exactly as given; unlike Initialize, no leading slash is added.
		/// </summary>
		public virtual void  SetGeneratedURLPrefix(string bstrURLPrefix)
		{
			try
			{
				m_bstrURLPrefix = bstrURLPrefix;
				SetDirty(true);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.SetGeneratedURLPrefix", "bstrURLPrefix", bstrURLPrefix});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// Stores a clone, so changes the caller makes to its bag afterwards do not reach this data
		/// source.
		/// </summary>
		public virtual void  SetRepositoryInfo(IXPPropertyBag Value)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// The format entry is normalized on the caller's bag before the initialization
					// check, so the caller's bag is changed even when this throws.
					NormalizeBagFormat(Value);

					if (!m_bInitialized)
					{
						ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
					}
					// Clone this, to insure extra references to it get released now
					
					IXPPropertyBag spValueCopy = Value;
					IXPPropertyBag spClonedBag = spValueCopy.Clone();

					m_spRepositoryInfo = spClonedBag;
					SetDirty(true);
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.SetRepositoryInfo", "Value", Value});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// Parses the XML into a new bag, normalizes its format entry and keeps that bag directly;
		/// no clone is needed because nothing else holds it.
		/// </summary>
		public virtual void  SetRepositoryInfo(string strRepositoryInfoBagAsXML)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					if (!m_bInitialized)
					{
						ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
					}
					IXPPropertyBag spRepositoryInfo = PortalObjectsFactory.CreatePropertyBag();
					spRepositoryInfo.LoadFromXML(strRepositoryInfoBagAsXML);

					NormalizeBagFormat(spRepositoryInfo);

					m_spRepositoryInfo = spRepositoryInfo;
					SetDirty(true);
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.SetRepositoryInfo", "strRepositoryInfoBagAsXML", strRepositoryInfoBagAsXML});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/// <summary>
		/// write in proper bag format
		/// </summary>
		/// <param name="PropBag">bag to normalize </param>
		private void  NormalizeBagFormat(IXPPropertyBag PropBag)
		{
			object obj = PropBag.ReadAsObject(PT_PROPBAG_FORMAT);
			if (null == obj)
			{
				obj = PT_PROPBAG_FORMAT_DEFAULT;
			}

			object tmp = XPConvert.ToInteger(obj);
			// The entry is removed first so that the rewrite replaces the old value and its type
			// rather than adding to it.
			PropBag.Remove(PT_PROPBAG_FORMAT);
			PropBag.Write(PT_PROPBAG_FORMAT, tmp);
		}
		public virtual void  SetURLType(int lURLType)
		{
			try
			{
				m_URLType = lURLType;
				SetDirty(true);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.SetURLType", "lURLType", lURLType});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public virtual void  SetWebServiceID(int lWebServiceID)
		{
			try
			{
				m_lWebServiceID = lWebServiceID;
				SetDirty(true);
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.SetWebServiceID", "lWebServiceID", lWebServiceID});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		
		
		//-----Private Methods----------------------------------------------
		
		
		///<summary>
		/// Instantiates a Dalrilia Data Source Provider.
		///</summary>
		///<param name="bInitialize">: whether to initialize the provider with our repository informaion
		///</param>
		public virtual IPTDataSourceProvider CreateProvider(bool bInitialize)
		{
			logger.Info("Entering CPTDataSource::CreateProvider, creating Provider whose CLSID is: {0}", m_bstrDSProviderCLSID);
			IPTDataSourceProvider spProvider = ProvidersFactory.CreateDataSourceProvider(this.m_bstrDSProviderCLSID);
			// A CLSID that the factory cannot resolve gives null, which is turned into PT_E_FAIL
			// naming that CLSID.
			if (null == spProvider)
			{
				ThrowException("Data Source not able to instantiate the Provider " + m_bstrDSProviderCLSID + ".", PT_RESULTCODES.PT_E_FAIL);
			}
			if (bInitialize)
			{
				CheckSessionAvailable();
				//--If we want to use our Repository Info, then init
				OpenCode.Assert(null != m_spRepositoryInfo);
				spProvider.Initialize(m_spRepositoryInfo, GetSession(), m_lWebServiceID);
			}
			//--otherwise caller is responsible for initializing the object
			
			return spProvider;
		}
		/// <summary>
		/// Function to set attributes on Card's property values, specifically by mapping the easy ones (title,description).
		/// For an overview of the approach see the comment in PTDataSource::ImportCard
		/// </summary>
		///
		/// <param name="spCard">the Card to set the properties on</param>
		///
		/// <param name="spDocumentType">the Document Type for this Card</param>
		/// <param name="spProvider">the Provider which is providing values for this Card</param>
		/// <param name="bSummarize">whether the Indexer should try and generate a description for this Card</param>
		/// <param name="bstrFilePath">the path of the local indexing file, if any, that is downloaded from the Provider</param>
		///
		private void  PutCardProperties(IPTCard spCard, IPTDocumentType spDocumentType, IPTDataSourceProvider spProvider, bool bSummarize, string bstrFilePath)
		{
			InternalSession spSession = GetInternalSession();
			//--This should be asked of the card
			bool bUseSuggestedName = (TIEXPConstants.USE_GIVEN_VALUE == spCard.GetCardSettingsAsInt(PT_CARD_SETTINGS.PT_CARD_OVERWRITENAME));

			if (bUseSuggestedName)
			{
				string bstrCardName = spProvider.GetSuggestedCardName();
				spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP FOUR : Generated the name, '{1}' from the document", XPThread.GetCurrentThread().GetName(), bstrCardName));
				((IPTLocalizable)spCard).SetName(bstrCardName);
				spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_OVERWRITENAME, TIEXPConstants.USE_GIVEN_VALUE);
			}

			string bstrCardDescription = "";
			// A failing summary call is logged and treated as an empty description, so the import
			// continues.
			try
			{
				bstrCardDescription = spProvider.DocumentSummary();
			}
			catch (System.Exception)
			{
				logger.Warn("CPTDataSource::PutCardProperties, not able to retrieve a document summary from the provider.");
			}
			logger.Info("CPTDataSource::PutCardProperties, description '" + bstrCardDescription + "' returned by the provider.");

			// check for returned description
			if (null != (System.Object) bstrCardDescription && bstrCardDescription.Length > 0 && (TIEXPConstants.USE_GIVEN_VALUE == spCard.GetCardSettingsAsInt(PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION)))
			{
				spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Card Import : STEP FIVE : Retrieved a description from the document connection: '{0}' from the document", bstrCardDescription));
				logger.Info("CPTDataSource::PutCardProperties, setting description from the provider on the Card: " + bstrCardDescription);
				((IPTLocalizable)spCard).SetDescription(bstrCardDescription);
				spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION, TIEXPConstants.USE_GIVEN_VALUE);
				spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_DESCRIPTIONALREADYSET, TIEXPConstants.USE_GIVEN_VALUE);
            }
			else
			{
				spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP FIVE : Determined description for document needs to be generated from other fields or indexing.", XPThread.GetCurrentThread().GetName()));
			}
			if (spDocumentType.GetFullTextIndex())
			{
				// the language is left to the indexer
				spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_UPDATEFULLTEXTINDEX, TIEXPConstants.USE_GIVEN_VALUE);
			}
			else
			{
				logger.Info("This card won't be full text indexed or summarized because its document type \"" + ((IPTLocalizable)spDocumentType).GetName() + "\" doesn't want it to be.");
			}
			// The indexer summary runs only for full-text types, and only when no description has
			// come from indexing or from the provider yet.
			if (spDocumentType.GetFullTextIndex() && 0 == spCard.GetCardSettingsAsInt(PT_CARD_SETTINGS.PT_CARD_DESCRIPTIONALREADYSET))
			{
				if (bSummarize && (TIEXPConstants.USE_GIVEN_VALUE == spCard.GetCardSettingsAsInt(PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION)))
				{
					logger.Info("CPTDataSource::PutCardProperties, attempting to pre-generate a summary for this Card's document.");
					try
					{
						//put language in indexer
						m_spIndexer.SetSettings(PT_SEARCHCOLLECTION_SETTINGS.PT_SEARCHCOLLECTION_LANGUAGE, spCard.GetContentLanguage());
						((IPTLocalizable)spCard).SetDescription(m_spIndexer.SummarizeDocument(bstrFilePath));
						spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION, TIEXPConstants.USE_GIVEN_VALUE);
					}
					catch (com.dalrilia.server.marshalers.PTException spException)
					{
						logger.Info("*** Server exception, " + spException.GetMessage() + " (" + spException.GetErrorCode() + ")");
						logger.Info("CPTDataSource::PutCardProperties, caught Server exception while summarizing indexing file.  This document will not be full text indexed.");
						// If summarizing fails, the card is marked to skip indexing; the import
						// itself does not fail.
						spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_NEVERFULLTEXTINDEX, TIEXPConstants.USE_GIVEN_VALUE);
					}
				}
			}
			//
			//  Get the document metadata with the document provider
			//
			spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP SIX : Retrieving metadata from connected document", XPThread.GetCurrentThread().GetName()));
			
			// GetFields returns two parallel rows: row 0 holds field names and row 1 holds their
			// values.
			object[][] xRawMetadata = spProvider.GetFields();
			
			// Append user-specified attributes to the provider's results
			int nNumProviderResults = xRawMetadata[0].Length;
			XPHashtable hUserMetadata = spCard.getUserAssignedMetadata();
			object[][] xMetadata = new object[2][];
			// The merged array holds the provider entries followed by the user-assigned entries.
			// For example, 3 provider fields and 2 user fields give length 5, with user entries at
			// indexes 3 and 4.
			for (int i = 0; i < 2; ++i)
			{
				xMetadata[i] = new object[nNumProviderResults + hUserMetadata.GetSize()];
			}
			
			// We must manually copy the 2d array, to avoid referencing its contents.
			int k;
			for (k = 0; k < nNumProviderResults; ++k)
			{
				xMetadata[0][k] = xRawMetadata[0][k];
				xMetadata[1][k] = xRawMetadata[1][k];
			}
			
			// Add the attributes that user assigned
			IXPDictionaryEnumerator dictEnumerator = hUserMetadata.GetEnumerator();
			IXPDictionaryEntry pDictEntry = null;
			// k carries on from the copy loop, so user entries land right after the provider
			// entries.
			while (dictEnumerator.MoveNext())
			{
				pDictEntry = dictEnumerator.GetCurrentDictionaryEntry();
				xMetadata[0][k] = pDictEntry.GetKey();
				xMetadata[1][k] = pDictEntry.GetValue();
				
				++k;
			}
			
			xRawMetadata = xMetadata;

			// a Document Type will have one or more attributes mapping to a defined PTCard field - we'll look them up and make a map out of it
			IPTPropertyMap spMap = spDocumentType.GetPropertyMap();

			//
			// Set card information directly from the document type overrides
			//
			IPTCardPropertyValues spPropValues = spCard.GetPropertyValues();
			// Old field values are cleared first, so properties that no stage sets this time do
			// not keep stale values.
			spPropValues.ClearFieldValues();
			// Tracks property IDs already set by an override or a mapping; only the keys are
			// checked, the stored value is never read.
			XPHashtable spPtcPropertiesHandled = new XPHashtable();//we handle this hash internally, just a bookkeeping device to check metadata.value
			int PTCPROPERTIESHANDLED_VALUE = 0;

			
			object[][] xOverridesList = spDocumentType.GetOverridesList();
			int nOverridesListRows = xOverridesList[0].Length;
			// The two-row shape is only asserted when there are rows; a list with no rows is
			// allowed.
			if (0 < nOverridesListRows)
			{
				OpenCode.Assert(2 == xOverridesList.Length);
			}
			IPTCardPropertyValue spPropValue = null;
			object vValue = null;
			for (int nField = 0; nField < nOverridesListRows; nField++)
			{
				int lPropertyID = XPConvert.ToInteger(xOverridesList[0][nField]);
				spPropValue = spPropValues.GetItem(lPropertyID);
				if (null == spPropValue)
				{
					spPropValue = spPropValues.Add(lPropertyID);
				}
				vValue = xOverridesList[1][nField];

				spPropValue.SetFieldValue(vValue);
				spPtcPropertiesHandled.PutElement(lPropertyID, PTCPROPERTIESHANDLED_VALUE);
				logger.Info("CPTDataSource::PutCardProperties, value for Property " + lPropertyID + " provided by an Override from the Document Type.");
				
			}
			
			//
			//  Map the provider results to PTCard fields based on the document type
			//  defintion.
			//
			object[][] xFields = (object[][]) ((System.Array) spMap.MapFields(xRawMetadata));

			int nMapsListRows = xFields[0].Length;
			if (0 < nMapsListRows)
			{
				OpenCode.Assert(2 == xFields.Length);
			}
			spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP SEVEN : Mapping document metadata to card properties", XPThread.GetCurrentThread().GetName()));

			for (int nField = 0; nField < nMapsListRows; nField++)
			{
				int lPropertyID = XPConvert.ToInteger(xFields[0][nField]);
				// if this was handled at overrides, then don't use the default mapping to get the value
				if (!spPtcPropertiesHandled.ContainsKey(lPropertyID))
				{
					vValue = xFields[1][nField];
					// A null mapped value is logged as an error and the property is not marked as
					// handled, so a document type default can still fill it.
					if (null != vValue)
					{
						spPropValue = spPropValues.GetItem(lPropertyID);
						if (null == spPropValue)
						{
							spPropValue = spPropValues.Add(lPropertyID);
						}
						spPropValue.SetFieldValue(vValue);
						// When a mapping sets the description, DESCRIPTION_FROM_INDEXING is set so
						// later summaries do not replace it.
						if (PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY == lPropertyID && TIEXPConstants.USE_GIVEN_VALUE == spCard.GetCardSettingsAsInt(PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION))
						{
							spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_DESCRIPTIONALREADYSET, TIEXPConstants.USE_GIVEN_VALUE);
						}
						//set set the value, record we did it
						spPtcPropertiesHandled.PutElement(lPropertyID, PTCPROPERTIESHANDLED_VALUE);
						logger.Info("CPTDataSource::PutCardProperties, value for Property " + lPropertyID + " provided by mapping to a field in the source document.");
					}
					else
					{
						string bstrLogMessage = Global.ReplaceTokens("Document Import Worker '{0}' : STEP SEVEN : MAPPING : Card with id '{1}' had \"null\" value for property ID {2}.", XPThread.GetCurrentThread().GetName(), ((IPTServerContext) spCard).GetObjectID(), lPropertyID);
						spSession.JobLogMsg(PT_MSGTYPES.PT_HIGH_PRIORITY_MSG, bstrLogMessage);
						logger.Error(bstrLogMessage);
					}
				}
				
			}
			//
			//  Set card information directly from the document type defaults
			//
			object[][] xDefaultsList = spDocumentType.GetDefaultsList();
			int nDefaultsListRows = xDefaultsList[0].Length;
			if (0 < nDefaultsListRows)
			{
				OpenCode.Assert(2 == xDefaultsList.Length);
			}
			
			for (int nField = 0; nField < nDefaultsListRows; nField++)
			{
				int lPropertyID = XPConvert.ToInteger(xDefaultsList[0][nField]);
				//only if the value wasn't already set by an override or the mapping
				if (!spPtcPropertiesHandled.ContainsKey(lPropertyID))
				{
					// Defaults are applied even when their value is empty, which clears the
					// property on purpose.
					vValue = xDefaultsList[1][nField];
					//we're going to do this whether or not its empty - because that's essentially what a Document Type Default is saying.
					spPropValue = spPropValues.GetItem(lPropertyID);

					if (null == spPropValue)
					{
						spPropValue = spPropValues.Add(lPropertyID);
					}
					spPropValue.SetFieldValue(vValue);
					if (PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY == lPropertyID && TIEXPConstants.USE_GIVEN_VALUE == spCard.GetCardSettingsAsInt(PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION))
					{
						spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_DESCRIPTIONALREADYSET, TIEXPConstants.USE_GIVEN_VALUE);
					}
					logger.Info("CPTDataSource::PutCardProperties, value for Property " + lPropertyID + " provided by a Default from the Document Type.");
				}
			}
			
			//
			//  Set the URL for the card based on the URL type attribute
			//
			if (PT_URL_TYPES.PT_URL_TYPE_DATASOURCE_GENERATED == m_URLType)
			{
				// A '#' in the provider URL is escaped to %23 so it stays part of the gateway
				// target instead of starting a fragment.
				string bstrEscapedURL = Global.StringReplace(spProvider.GetGatewayURL(), "#", "%23");
				int lGatewayClassID = spProvider.GetGatewayClassID();
				switch (lGatewayClassID)
				{
					
					// Portal-class gateways use the escaped URL as an inbound link and do not set
					// the document URL.
					case PT_CLASSIDS.PT_FEDERATEDPORTAL_ID: 
						spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_COMPLETEURLONSTORE, 1);
						spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PROVIDERURLINFO, bstrEscapedURL);
						break;
					
					// Data-source-class gateways are routed through this data source's own object
					// ID; so are the card-class (18) gateways of the web and SOAP providers.
					case PT_CLASSIDS.PT_CATALOGCARD_ID: 
					case PT_CLASSIDS.PT_DATASOURCE_ID: 
						int lObjectID = ((IPTServerContext) GetServerContext()).GetObjectID();
						string bstrGatewayURL = Global.AssembleGatewayURI(TIEXPConstants.RELATIVE_GATEWAY_URL_PREFIX, lObjectID, lGatewayClassID, 0, 0, bstrEscapedURL);
						
						spCard.SetDocumentURL(bstrGatewayURL);
						spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_COMPLETEURLONSTORE, 0);
						break;
					
					// Web-service-class gateways are routed through the stored web service ID
					// instead of this object's ID.
					case PT_CLASSIDS.PT_WEBSERVICE_ID: 
						bstrGatewayURL = Global.AssembleGatewayURI(TIEXPConstants.RELATIVE_GATEWAY_URL_PREFIX, m_lWebServiceID, lGatewayClassID, 0, 0, bstrEscapedURL);
						
						spCard.SetDocumentURL(bstrGatewayURL);
						spCard.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_COMPLETEURLONSTORE, 0);
						break;
					
					// Any other gateway class fails the import with PT_E_INVALIDARG.
					default: 
						ThrowException("Error in CPTDataSource::PutCardProperties, GetGatewayClassID returned unsupported class id " + lGatewayClassID, PT_RESULTCODES.PT_E_INVALIDARG);
						break;
					}
			}
			
			//
			//  Set the image for the card based upon the document type
			//
			string bstrImageUUID = spDocumentType.GetCardOverrideImageUUID();
			// An empty override image leaves the card's existing image as it is.
			if (bstrImageUUID.Length > 0)
			{
				((IPTObject)spCard).SetImageUUID(bstrImageUUID);
			}
			spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP EIGHT : Finished! Open document URL and image completed", XPThread.GetCurrentThread().GetName()));
		}
		
		/// <summary>
		/// This function takes a pointer to a Card knows how to import suggested attributes from the provider and to save the Card for it.
		///</summary>
		///<param name="spCard">: the Card object we want to import
		///</param>
		///<param name="lDocumentTypeID">: the designatedDocumentType
		///</param>
		///<param name="spProvider">: the handle to the DataSourceProvider we may use during the import operation
		///</param>
		///<param name="bSummarize">: whether to automatically generate a summary of the file to index it
		///</param>
		///<param name="bForceRefresh">: whether to refresh summary properties even when the signature is unchanged
		///</param>
		///<param name="spDocumentType">: the Document Type, or null to look it up by lDocumentTypeID
		///</param>
		private void  ImportCard(IPTCard spCard, int lDocumentTypeID, IPTDataSourceProvider spProvider, bool bSummarize, bool bForceRefresh, IPTDocumentType spDocumentType)
		{
			try
			{
				PTProfiler.Block.Begin("PTDataSource.ImportCard");
				InternalSession spSession = GetInternalSession();
		
				if (null==spDocumentType)
				{
					spDocumentType=((PTDocumentTypeCacheEntry)PTDocumentTypeCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(lDocumentTypeID, GetInternalSession())).GetObject();
				}

				if (null == spDocumentType)
				{
					ThrowException("Error in CPTDataSource::ImportCard, unable to restore the Card's Document Type.", PT_RESULTCODES.PT_E_FAIL);
				}
				
				bool bProviderNeededForWrite = false;
				bool bSignatureChanged = false;
				string bstrFilePath = "";
				
				// For optimization purposes, we first test if the document signature of the provider is valid.
				// If we can determine the document signature without downloading anything, then we entirely avoid
				// the extra networking overhead to refresh cards that have already been imported.
				if (!IsProviderSignatureValid(spProvider) && (!(bForceRefresh) || spDocumentType.GetFullTextIndex()))
				{
					
					// we can't determine the document's signature, just download the document and be done.
					spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP TWO : Downloading local copy of file", XPThread.GetCurrentThread().GetName()));
					
					
					bstrFilePath = WriteIndexingFile(spCard, spProvider);
					
					bProviderNeededForWrite = true;
				}
				else
				{
					spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP TWO : Successfully examined the document's signature.", XPThread.GetCurrentThread().GetName()));
				}

				// A forced refresh skips the signature comparison and leaves bSignatureChanged
				// false; the force flag alone drives the steps below.
				if (!bForceRefresh)
				{
					//-- determine the new signature, and replace the old one if it doesn't match.
					bSignatureChanged = CheckAndUpdateSignature(spCard, spProvider, bstrFilePath);
				}
				//-- Getting the indexing file may require running an external utility like distiller or reader
				if (spDocumentType.GetFullTextIndex() && !bProviderNeededForWrite)
				{
					//-- either we've done one of these or the caller has requested it..
					if (bSignatureChanged || bForceRefresh)
					{
						// we still need the file downloaded since signature has changed and this is full text index
						spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP THREE : Downloading local copy of file", XPThread.GetCurrentThread().GetName()));
						
						bstrFilePath = WriteIndexingFile(spCard, spProvider);
						
						bProviderNeededForWrite = true;
					}
				}
				else
				{
					//just log something
					if (bProviderNeededForWrite)
					{
						spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP THREE : Preparing for document property collection.", XPThread.GetCurrentThread().GetName()));
					}
					else
					{
						spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP THREE : Avoid fulltext indexing in accordance with document type.", XPThread.GetCurrentThread().GetName()));
					}
				}
				
				//--If the signature changed - or we are forced, let the document type set the properties (because they may have changed)
				if (bSignatureChanged || bForceRefresh)
				{
					PutCardProperties(spCard, spDocumentType, spProvider, bSummarize, bstrFilePath); //set appropriate card properties
					SetSignature(spCard, spProvider, bstrFilePath);
				}
			}
			finally
			{
				PTProfiler.Block.End("PTDataSource.ImportCard");
			}
		}
		
		/// <summary>
		/// The card's index temp file takes the provider's extension before the provider writes
		/// into it, and the file's full path is returned.
		/// </summary>
		private string WriteIndexingFile(IPTCard spCard, IPTDataSourceProvider spProvider)
		{
			try
			{
				//Write the Indexing File.
				PTProfiler.Block.Begin("PTDataSource.WriteIndexingFile");
				IPTTempfile spTempFile = spCard.GetIndexFile();
				
				string bstrExtension = spProvider.GetFileExtension();
				spTempFile.SetFileExtension(bstrExtension);
				logger.Info("CPTDataSource::WriteIndexingFile, Provider wants to use extension: " + bstrExtension + " for the Indexing File.");
				
				string bstrFilePath = spTempFile.GetFullPath();
				logger.Info("CPTDataSource::WriteIndexingFile, Provider will Write Indexing File to: " + bstrFilePath);
				
				spProvider.WriteIndexingFile(bstrFilePath);

				return bstrFilePath;
			}
			finally
			{
				PTProfiler.Block.End("PTDataSource.WriteIndexingFile");
			}
		}
		
		/// <summary>
		/// If generating the signature fails and nothing was downloaded yet, the file is fetched
		/// and generation is tried once more. If it fails while a file is already present, the card
		/// gets an empty signature.
		/// </summary>
		private void  SetSignature(IPTCard spCard, IPTDataSourceProvider spProvider, string strFilePath)
		{
			string bstrDocumentSignature = "";

			// attempt to set the signature from the location
			try
			{
				bstrDocumentSignature = GenerateSignature(spProvider, strFilePath);
			}
			catch (System.Exception)
			{
				if (strFilePath == null || strFilePath.Length == 0)
				{
					// the document has not been downloaded
					strFilePath = WriteIndexingFile(spCard, spProvider);
					bstrDocumentSignature = GenerateSignature(spProvider, strFilePath);
				}
			}

			spCard.SetDocumentSignature(bstrDocumentSignature);
		}

		/// <summary>
		/// Returns true and stores the new signature on the card when it differs from the old one.
		/// An equal signature leaves the card untouched.
		/// </summary>
		private bool CheckAndUpdateSignature(IPTCard spCard, IPTDataSourceProvider spProvider, string bstrFilePath)
		{
			bool bSigChanged;
			string bstrDocSig1;

			bstrDocSig1 = spCard.GetDocumentSignature();
			
			string bstrDocSig2 = ""; 

			try
			{
				bstrDocSig2 = GenerateSignature(spProvider, bstrFilePath);
			}
			catch (System.Exception)
			{
				// if the providers signature creation fails, try to create one locally
				if (bstrFilePath == null || bstrFilePath.Length == 0)
				{
					string filePath = WriteIndexingFile(spCard, spProvider);
					bstrDocSig2 = GenerateSignature(spProvider, filePath);
				}
			}

			// The comparison is exact and case-sensitive.
			if (bstrDocSig1.Equals(bstrDocSig2))
			{
				bSigChanged = false;
				logger.Info("CPTDataSource::CheckAndUpdateSignature, the document signature for card \"" + ((IPTLocalizable) spCard).GetName() + "\" (" + bstrDocSig1 + ") has not changed.");
			}
			else
			{
				bSigChanged = true;
				spCard.SetDocumentSignature(bstrDocSig2);
				logger.Info("CPTDataSource::CheckAndUpdateSignature, the document signature for card \"" + ((IPTLocalizable) spCard).GetName() + "\" has changed from \"" + (bstrDocSig1) + "\" to \"" + (bstrDocSig2) + "\".");
			}
			return bSigChanged;
		}

		/// <summary>
		/// A non-empty provider signature is used as it is. Otherwise a CRC64 of the local file is
		/// formatted as "DalriliaCRCSigA:" + crcA + "B:" + crcB; for example, crcA 12 and crcB 34
		/// give "DalriliaCRCSigA:12B:34".
		/// </summary>
		private string GenerateSignature(IPTDataSourceProvider spProvider, string bstrFilePath)
		{
			string bstrDocumentSignature;
			bstrDocumentSignature = spProvider.GetDocumentSignature();
			if (bstrDocumentSignature == null || bstrDocumentSignature.Length == 0)
			{
				XPCRC.XPCRCValue xDocSignature;
				string bstrT1 = "DalriliaCRCSigA:";
				string bstrT2 = "B:";
				xDocSignature = XPCRC.GenerateFileCRC64(bstrFilePath);
				System.Text.StringBuilder tStrBuffer = new System.Text.StringBuilder();
				tStrBuffer.Append(bstrT1);
				tStrBuffer.Append(xDocSignature.m_crcA);
				tStrBuffer.Append(bstrT2);
				tStrBuffer.Append(xDocSignature.m_crcB);
				bstrDocumentSignature = tStrBuffer.ToString();
			}
			return bstrDocumentSignature;
		}
		
		/// <summary>
		/// Asks the provider for its signature and treats null or empty as "cannot tell without
		/// downloading".
		/// </summary>
		private bool IsProviderSignatureValid(IPTDataSourceProvider spProvider)
		{
			string bstrDocumentSignature;
			bstrDocumentSignature = spProvider.GetDocumentSignature();
			if (bstrDocumentSignature == null || bstrDocumentSignature.Length == 0)
			{
				return false;
			}

			return true;
		}
		
		private void  InternalImportDocument(IXPPropertyBag vDocumentLocationBagAsXML, int lDocumentTypeID, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider, IPTDocumentType spDocumentType)
		{
			try
			{
				PTProfiler.Block.Begin("PTDataSource.InternalImportDocument");
				if (!m_bInitialized)
				{
					ThrowException("Data Source has not yet been initialized.", E_NOT_INITIALIZED);
				}
				IPTQueryResult spQueryResultSingle = null;
				// Without a document type object, the type ID must exist in the document types or
				// the import fails with PT_E_INVALIDARG.
				if (null==spDocumentType)
				{
					CheckSessionAvailable();
					spQueryResultSingle = ((IPTServerContext) GetServerContext()).GetSession().GetDocumentTypes().QuerySingleObject(lDocumentTypeID);
					if (null == spQueryResultSingle || spQueryResultSingle.RowCount() == 0)
					{
						logger.Warn("Error in CPTDataSource::ImportDocument, invalid Document Type ID (" + lDocumentTypeID + "), returning PT_E_INVALIDARG");
						ThrowException("Document Type suggested for importing this document has been deleted.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
				}

				
				if (null == pProvider)
				{
					pProvider = CreateProvider(true);
				}
				string bstrAccessorCLSID;
				
				if (null==spDocumentType)
				{
					bstrAccessorCLSID = spQueryResultSingle.ItemAsString(0, PT_PROPIDS.PT_PROPID_DOCTYPE_ACCESSORCLSID);
				}
				else
				{
					bstrAccessorCLSID = spDocumentType.GetAccessorCLSID();
				}

				InternalSession spSession = GetInternalSession();

				string bstrUniqueID = vDocumentLocationBagAsXML.ReadAsString(DalriliaExtensibility.PT_PROPBAG_UNIQUE_ID);
				string bstrDocTypeName = "UNDEFINED";
				if (null!=spQueryResultSingle)
				{
					bstrDocTypeName = spQueryResultSingle.ItemAsString(0, PT_PROPIDS.PT_PROPID_NAME);
				}
				else if (null!=spDocumentType)
				{
					bstrDocTypeName=((IPTLocalizable)spDocumentType).GetName();
				}
				spSession.JobLogMsg(PT_MSGTYPES.PT_LOW_PRIORITY_MSG, Global.ReplaceTokens("Document Import Worker '{0}' : STEP ONE : Attaching to {1}. (Will use document type, '{2}' for mapping values)", XPThread.GetCurrentThread().GetName(), bstrUniqueID, bstrDocTypeName));

				pProvider.AttachToDocument(vDocumentLocationBagAsXML, bstrAccessorCLSID);
				
				// Imports always force a refresh, so a new card gets its properties whatever its
				// signature is.
				ImportCard(pCard, lDocumentTypeID, pProvider, bSummarize, true, spDocumentType);
				
				//--If the user hasn't assigned a new image to the Card, grab the Provider image.
				if ("".Equals(((IPTObject)pCard).GetImageUUID()))
				{
					string bstrImageUUID = pProvider.GetDocumentImageUUID();
					((IPTObject)pCard).SetImageUUID(bstrImageUUID);
				}
				
				// The owner, type and location are set after the import, so they are only written
				// when the import succeeds.
				pCard.SetDataSourceID(((IPTServerContext) GetServerContext()).GetObjectID());
				pCard.SetDocumentTypeID(lDocumentTypeID);
				pCard.SetDocumentLocation(vDocumentLocationBagAsXML);
			}
			finally
			{
				PTProfiler.Block.End("PTDataSource.InternalImportDocument");
			}
		}
		/// <summary>
		/// Returns true when any data source row references the web service, which blocks deleting
		/// that service.
		/// </summary>
		public static bool DatasourceUsesWebService(int nWebServiceID, InternalSession spIS, IOKDBTransaction vTransContext)
		{
			string myQuery = DirPkgSQL.GetQuery("WEB_SERVICE_IS_USED");
			IOKDBCursor cursor = spIS.CreateCursor(myQuery);
			cursor.SetInt(0, nWebServiceID);
			// Fetching a single row is enough to answer whether any row exists.
			IOKDBResultSet rs = cursor.Open(1);
			if (!rs.IsEmpty())
			{
				logger.Warn("CPTDatasource::DatasourceUsesWebService- web service {0} can't be deleted. It is used by existing datasources.", (long) nWebServiceID);
				return true;
			}
			
			return false;
		}
		
		//-----Private Migration Methods--------------------------------------------
		#region PTDataSource's Implementation of Migration
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				// Export writes the same fields that Serialize stores, plus the web service as a
				// composition reference, so migration carries the service along.
				lock (GetSynchronizeLock())
				{
					IPTMigrationElement pME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					bool bSaveAsXML = true;
					
					//ExportBasic basic object stuff.
					ExportBasic(pME, pMigrationConfigBag);
					
					pME.BeginComplexElement(MigrationHelpers.MIGRATION_ELEM_PTDATASOURCE, bSaveAsXML);
					{
						// Save unique data source stuff.
						MigrationHelpers.PXINT_SAVE(pME, D.DIR_PROP_URLTYPE, m_URLType);
						
						pME.WriteSimpleElement(D.DIR_PROP_DSPROVIDERCLSID, m_bstrDSProviderCLSID);
						pME.WriteSimpleElement(D.DIR_PROP_DSBROWSERCLSID, m_bstrDSBrowserCLSID);
						pME.WriteSimpleElement(D.DIR_PROP_IMAGEUUID, m_bstrImageUUID);
						pME.WriteSimpleElement(D.DIR_PROP_URLPREFIX, m_bstrURLPrefix);
						
						//object reference web server
						MigrationReference pWOR = new MigrationReference();
						pWOR.SetDependencyType(PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID);
						pWOR.SetClassID(PT_CLASSIDS.PT_WEBSERVICE_ID);
						pWOR.SetObjectID(m_lWebServiceID);
						MigrationHelpers.PXOBJECTREFERENCE_SAVE(pME, D.DIR_PROP_WEBSERVICEID, pWOR);
						
						// A missing repository bag is replaced by an empty one, so the exported
						// element always contains it.
						if (null == m_spRepositoryInfo)
						{
							m_spRepositoryInfo = PortalObjectsFactory.CreatePropertyBag();
						}
						MigrationHelpers.PXPROPERTYBAG_SAVE(pME, D.DIR_PROP_DSREPOSITORYINFO, m_spRepositoryInfo);
					}
					pME.EndComplexElement(MigrationHelpers.MIGRATION_ELEM_PTDATASOURCE);
					
					return pME;
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.Export", "pMigrationConfigBag", pMigrationConfigBag});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		public override void  Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					bool bLoadAsXML = false;
					ImportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement(MigrationHelpers.MIGRATION_ELEM_PTDATASOURCE, bLoadAsXML);
					{
						m_URLType = MigrationHelpers.PXINT_LOAD(spME, D.DIR_PROP_URLTYPE, PT_URL_TYPES.PT_URL_TYPE_DATASOURCE_GENERATED);
						m_bstrDSProviderCLSID = spME.ReadSimpleElementAsString(D.DIR_PROP_DSPROVIDERCLSID);
						m_bstrDSBrowserCLSID = spME.ReadSimpleElementAsString(D.DIR_PROP_DSBROWSERCLSID);
						m_bstrImageUUID = spME.ReadSimpleElementAsString(D.DIR_PROP_IMAGEUUID);
						m_bstrURLPrefix = spME.ReadSimpleElementAsString(D.DIR_PROP_URLPREFIX);
						
						// Only the object ID is taken from the reference; it is expected to be
						// already mapped to the target system by the migration.
						MigrationReference pWOR = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, D.DIR_PROP_WEBSERVICEID);
						m_lWebServiceID = pWOR.GetObjectID();
						
						// Unlike Serialize, a missing repository bag stays null here, and
						// CreateProvider's assert requires it to be set.
						m_spRepositoryInfo = (IXPPropertyBag) MigrationHelpers.PXPROPERTYBAG_LOAD(spME, D.DIR_PROP_DSREPOSITORYINFO, null);
						
						spME.EndComplexElement(MigrationHelpers.MIGRATION_ELEM_PTDATASOURCE);
						m_bInitialized = true;
					}
				}
			}
			catch (Exception t)
			{
				string strError = Global.DescribeFuncForError(t, new object[]{"PTDataSource.Import", "spME", spME, "pMigrationConfigBag", pMigrationConfigBag});
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}
		/*------------*/
		#endregion
		
		#region Upgrade from PTPortal 4.5.
		
		//this needs to be in sync with info.cpp from ws4/5x
		public class infoProvider
		{
			public infoProvider(int _lFormat, string _arrchGUID, string _arrchPackageName, string _arrchFriendlyName, string _arrchPTEFileName)
			{
				lFormat = _lFormat;
				arrchGUID = _arrchGUID;
				arrchPackageName = _arrchPackageName;
				arrchFriendlyName = _arrchFriendlyName;
				arrchPTEFileName = _arrchPTEFileName;
			}
			public int lFormat; //this is basically just an ID for the initialization format
			public string arrchGUID;
			public string arrchPackageName;
			public string arrchFriendlyName;
			public string arrchPTEFileName;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTDataSource));
		private const System.String IDS_PTDATASOURCE_DEFNAME = "New Data Source";

		// error code for a data source that has not been initialized yet
		private const int E_NOT_INITIALIZED = -2147205117;
		// registry holding the data source provider information
		private const int DATASOURCE_PROVIDER_REGISTRY_ID = 2;
		
		// key of the initialization format in the repository info bag
		private const string PT_PROPBAG_FORMAT = "PTC_PBAGFORMAT";
		// format written when the repository info bag has none
		private const int PT_PROPBAG_FORMAT_DEFAULT = 3007;
		
		private const int PT_PROPBAG_FORMAT_FILE_PROVIDER_INIT = 1000; // File provider
		private const int PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT = 1001; // Notes provider
		private const int PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT = 1002; // DMURL provider
		private const int PT_PROPBAG_FORMAT_EXCHANGE_PROVIDER_INIT = 1003; // Exchange provider
		private const int PT_PROPBAG_FORMAT_DOCS_PROVIDER_INIT = 1004; // Docs Open Provider
		private const int PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2 = 1005; // CWS for LotusNotes
		private const int PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT = 1006; // Documentum provider
		private const int PT_PROPBAG_FORMAT_SOAP_PROVIDER_INIT = 1007; //SOAP provider
		private const int PT_PROPBAG_FORMAT_DUMMY_PROVIDER_INIT = 1008;
		//Dummy provider
		
		// NOTES specific properties bag entries
		private const string PT_PROPBAG_NOTES_SERVER_NAME = "PTC_NOTES_SERVER_NAME";
		private const string PT_PROPBAG_NOTES_DATABASE_FILE = "PTC_NOTES_DB_FILE";
		private const string PT_PROPBAG_NOTES_USERID = "PTC_NOTES_USER";
		private const string PT_PROPBAG_NOTES_PASSWORD = "PTC_NOTES_PASS";
		private const string PT_PROPBAG_NOTES_REMOTEMACHINENAME = "PTC_NOTES_MACH";
		private const string PT_PROPBAG_NOTES_SHARED_FOLDER = "PTC_NOTES_SHARE";
		private const string PT_PROPBAG_NOTES_NOTEID = "PTC_NOTES_NOTEID"; // Note universal ID, for constructing urls
		private const string PT_PROPBAG_NOTES_SUGGESTEDNAME = "PTC_NOTES_SUGGNAME"; // The name of the note that should be used
		private const string PT_PROPBAG_NOTES_ISATTACHMENT = "PTC_NOTES_ISATTACH"; // Whether the note is an attachment (file on disk) or a note
		private const string PT_PROPBAG_NOTES_ATTACHMENTNAME = "PTC_NOTES_ATTACHNAME"; // The name of the attachment, if it is one.
		private const string PT_PROPBAG_NOTES_VIEWFOLDER_UNID = "PTC_NOTES_VF_UNID"; // UNID of view or folder used for attachment url construction
		private const string PT_PROPBAG_NOTES_VIEWFOLDER_ID = "PTC_NOTES_VF_ID";
		private const string PT_PROPBAG_NOTES_CRAWL_TEXTCONSTRAINT = "PTC_NOTES_SEARCH"; // Textual pre-constraint
		private const string PT_PROPBAG_NOTES_CRAWL_THROTTLE = "PTC_NOTES_THROTTLE"; // Crawl with throttle
		private const string PT_PROPBAG_NOTES_CRAWL_CREATE_CARDS_FOR_NOTES = "PTC_NOTES_CRAWL_NOTES"; // Whether to create cards for Notes documents
		private const string PT_PROPBAG_NOTES_CRAWL_CREATE_CARDS_FOR_ATTACHMENTS = "PTC_NOTES_CRAWL_ATTACH"; // Whether to create cards for Notes attachments.
		private const string PT_PROPBAG_NOTES_CRAWL_STARTLOC_CONSTRAINED = "PTC_NOTES_START_CONSTRAINED"; // Whether the start location was perm-selected
		private const string PT_PROPBAG_NOTES_CRAWL_STARTLOC = "PTC_NOTES_START"; // Start location for crawl
		private const string PT_PROPBAG_NOTES_CRAWL_STARTLOC_NAME = "PTC_NOTES_START_NAME"; // Name of start location for crawl
		
		private const string PT_PROPBAG_NOTES_VIEWFOLDER_NAME = "PTC_NOTES_VF_NAME"; // Name of folder or view (used for attachment url construction) (view choice only)
		private const string PT_PROPBAG_NOTES_DATABASE_NAME = "PTC_NOTES_DB_NAME"; // Name of database (used for attachment url construction)
		
		private const string c_lpctstrFileAttachment = "FA:";
		
		// documentum specific properties bag entries
		private const string PT_PROPBAG_DOCUMENTUM_DOCBASE = "PTC_DOCUMENTUM_DOCBASE"; // Name of Docbase to use (5.1x only)
		private const string PT_PROPBAG_DOCUMENTUM_DOCBASE_52x = "DOCBASE"; // Name of Docbase to use
		
		//dominos specific
		private const string PT_PROPBAG_LOTUS_NOTES_DOMINOURL = "DOMINOURL";
		private const string PT_PROPBAG_LOTUS_NOTES_PASSWORDENCRYPTED = "PASSWORDENCRYPTED";

        private IPTIndexer m_spIndexer = null;
		private string m_bstrDSBrowserCLSID; //<---GUID
		private string m_bstrDSProviderCLSID; //<---GUID
		private string m_bstrImageUUID;
		private int m_lWebServiceID;
		private int m_URLType;
		private string m_bstrURLPrefix;
		private IXPPropertyBag m_spRepositoryInfo;
		private XPCRC m_spCRC;
		private bool m_bInitialized;
		
		//internally identify cws versions for upgrade purposes.
		//note that the order is based on how the datasources were ordered on the db in 4.5, and doesn't have to change if new WS3 integrations are merged,
		//as long as appends stuff to the end.
		protected static readonly infoProvider[] Providers = new infoProvider[]{new infoProvider(PT_PROPBAG_FORMAT_SOAP_PROVIDER_INIT, "{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}", "invalid", "", "invalid"), new infoProvider(PT_PROPBAG_FORMAT_FILE_PROVIDER_INIT, "{59794FD6-58A4-11D2-88BA-006008168DE5}", "fileCWSPackage", "Dalrilia Content Service for Windows Files", "WindowsFileCS_WS_RemoteServer.pte"), new infoProvider(PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2, "{CB604E62-80A6-11D2-88D2-006008168DE5}", "noteCWSPackage", "CWS for Lotus Notes", "LotusNotesCWS_WS_RemoteServer.pte"), new infoProvider(PT_PROPBAG_FORMAT_EXCHANGE_PROVIDER_INIT, "{66CEEB6C-78C5-11D2-84EC-00609778ECE5}", "exchCWSPackage", "CWS for Microsoft Exchange", "ExchangeWSOAndRemoteServer.pte"), new infoProvider(PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT, "{62E808DF-5F52-11D4-BB66-00105ACE365C}", "dctmCWSPackage", "Dalrilia Content Service for Documentum", "DocumentumCS.pte"), new infoProvider(PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT, "{C0DD5910-8ADA-11d2-A0C6-0060979C42D8}", "invalid", "", "invalid"), new infoProvider(PT_PROPBAG_FORMAT_DOCS_PROVIDER_INIT, "{8A9C71A0-A9BB-11D3-870C-005004D656D4}", "invalid", "", "invalid")};

		/// <summary>
		/// invoked ONLY if upgrading from PTPORTAL 4.5.  This gathers size and webservice requirements to be used subsequently when manually upgrading PTE or via manual
		/// post-upgrade configuration.
		/// </summary>
		/// <param name="pUpgradeManager">the PTUpgradeManager object facilitating the upgrade</param>
		public static void QueryParametersRequiredForUpgrade(PTUpgradeManager pUpgradeManager)
		{
			//only needed when upgrading from 4.5 or earlier
			if (pUpgradeManager.GetVersionUpgradingFrom() <= (float) 4.5)
			{
				logger.Info("Checking to see which types of CWS will be required for upgrade.");
				int nSuppliedProviders = Providers.Length; //for convenience

				bool[] CWSTypeIsRequired = new bool[nSuppliedProviders]; //not required if the upgrade won't try to find it
				
				int i;
				for (i = 0; i < nSuppliedProviders; i++)
				{
					CWSTypeIsRequired[i] = false;
				}
				
				//get all the datasources in the db.
				string myQuery = DirPkgSQL.GetQuery("SELECT_DATASOURCES");
				InternalSession pIS = pUpgradeManager.GetInternalSession();
				IOKDBCursor cur = pIS.CreateCursor(myQuery, (int) PT.RS_GET_THESE_COLUMNS);
				IOKDBResultSet result = cur.Open((int) PT.RS_MAX_ROWS_UNLIMITED);
				int numRows = result.GetNumRows(); //for convenience
				int row;
				//for each datasource, find out which kind of content service it needs
				for (row = 0; row < numRows; row++)
				{
					IOKDBRow currentRow = result.GetRow(row);
					int lDataSourceID = currentRow.GetInt("OBJECTID");
					
					//need to find out how this datasource stores information (the magnum CLSID)
					string bstrDSProviderCLSID = currentRow.GetString("DSPROVIDERCLSID");
					
					//search the arrays for this CLSID
					int lFormatFromArray = 0;
					int nIndex = 0;
					for (nIndex = 0; nIndex < nSuppliedProviders; nIndex++)
					{
						infoProvider ptrCurrentProvider = Providers[nIndex];
						// CLSIDs are matched without regard to case. When there is no match, the
						// format stays 0 and falls to the default branch.
						if (0 == XPStringUtility.CompareIgnoreCase(bstrDSProviderCLSID, ptrCurrentProvider.arrchGUID))
						{
							lFormatFromArray = ptrCurrentProvider.lFormat;
							break;
						}
					}
					//have format, initialization procedure via array offset, and hence the type of CWS required
					switch (lFormatFromArray)
					{
						case PT_PROPBAG_FORMAT_SOAP_PROVIDER_INIT: //soap provider
						{
							//retrieve the repositoryinfo to investigate further
							//retrieve the whole object
							IXPPropertyBag spObjBag = pUpgradeManager.LoadObjectProperties(PT_CLASSIDS.PT_DATASOURCE_ID, lDataSourceID);
							
							IXPPropertyBag srcBag = null;
							srcBag = PTBasePersist.PXPROPERTYBAG_LOAD(spObjBag, "DSREPOSITORYINFO", srcBag);
							// The format is taken from the bag first, then replaced when a
							// Documentum or Notes marker key is present.
							int nFormat = PTBasePersist.PXINT_LOAD(srcBag, PT_PROPBAG_FORMAT, 0);
							if (null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_DOCUMENTUM_DOCBASE, null))
							{
								string tmp = "Data Source ID " + lDataSourceID + " uses the 5.1.x Documentum CWS.  You must migrate this data source source to the latest Dalrilia Content Service for Documentum (5.2.x) before upgrading to portal 6.0";
								logger.Warn(tmp);
								pUpgradeManager.RecordErrorAndContinue(tmp);
							}
							else
							{
								if (null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_DOCUMENTUM_DOCBASE_52x, null))
								{
									nFormat = PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT;
								}
								else if (null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_LOTUS_NOTES_DOMINOURL, null) ||
										null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_LOTUS_NOTES_PASSWORDENCRYPTED, null))
								{
									nFormat = PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2;
								}
								
								//mark that package as required
								bool getOut = false;
								for (i = 0; i < nSuppliedProviders; i++)
								{
									infoProvider ptrCurrentProvider = Providers[i];
									if (ptrCurrentProvider.lFormat == nFormat)
									{
										CWSTypeIsRequired[i] = true;
										getOut = true;
										break;
									}
								}
								if (!getOut)
								{
									string tmp = "Data Source ID " + lDataSourceID + " uses an unrecognized Crawler Web Service.  Upgrade will skip this data source.";
									logger.Warn(tmp);
								}
							}
							break;
						}
						
						case PT_PROPBAG_FORMAT_FILE_PROVIDER_INIT: 
						case PT_PROPBAG_FORMAT_EXCHANGE_PROVIDER_INIT: 
						case PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2: 
						case PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT: 
							CWSTypeIsRequired[nIndex] = true;
							break;
						
						case PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT: 
							logger.Info("Data Source ID " + lDataSourceID + " uses the web provider, no upgrade needed.");
							//nothing to, the web provider didn't change
							break;
						
						case PT_PROPBAG_FORMAT_DOCS_PROVIDER_INIT: 
						{
							//docs open not supported, warn and skip
							string tmp = "Data Source ID " + lDataSourceID + " uses the DOCS Open provider.  This provider is not supported in 6.0, so upgrade will skip this data source.";
							logger.Warn(tmp);
							break;
						}

						default:
						{
							//unknown provider, warn and skip
							string tmp = "Data Source ID " + lDataSourceID + " uses an unknown provider with CLSID: " + bstrDSProviderCLSID + ".  Upgrade will skip this data source.";
							logger.Warn(tmp);
							break;
						}

					}
				}
				//iterate through and find out which packages are required for upgrade
				//based on that info, get the webservice to be used.
				for (i = 0; i < nSuppliedProviders; i++)
				{
					if (CWSTypeIsRequired[i])
					{
						infoProvider ptrCurrentProvider = Providers[i];
						// This prompt text is shown to whoever supplies the parameter, and
						// arrchPackageName is the key that PerformUpgrade reads back later.
						string paramName = XPFormat.Format("Full path to the XML package for the {0}. This file is usually called {1}.", new string[]{ptrCurrentProvider.arrchFriendlyName, ptrCurrentProvider.arrchPTEFileName});
						pUpgradeManager.AddToParametersRequiredForUpgrade(ptrCurrentProvider.arrchPackageName, paramName, (int) PT_UPGRADE_DATATYPES.PT_UPGRADE_DATATYPES_FILEPATH);
					}
				}
			}
		}
		
		/// <summary>
		/// Upgrades the data sources, their cards and their crawlers from 4.5.
		/// </summary>
		/// <param name="pUpgradeManager">the PTUpgradeManager object facilitating the upgrade
		/// </param>
		public static void  PerformUpgrade(PTUpgradeManager pUpgradeManager)
		{
			//only needed when upgrading from 4.5 or earlier
			if (pUpgradeManager.GetVersionUpgradingFrom() <= (float) 4.5)
			{
                int nSuppliedProviders = Providers.Length; //for convenience

				//list of all the datasources as imported
				int[] MapOfDataSourceIDsInNewSystem = new int[nSuppliedProviders];
				int i = 0;
				for (i = 0; i < nSuppliedProviders; i++)
				{
					MapOfDataSourceIDsInNewSystem[i] = 0;
				}
				
				logger.Info("Upgrading Data Sources, examine each data source.");
				InternalSession pIS = pUpgradeManager.GetInternalSession();
				string myQuery = DirPkgSQL.GetQuery("SELECT_DATASOURCES");
				IOKDBCursor cur = pIS.CreateCursor(myQuery, (int) PT.RS_GET_THESE_COLUMNS);
				IOKDBResultSet result = cur.Open((int) PT.RS_MAX_ROWS_UNLIMITED);
				int numRows = result.GetNumRows(); //for convenience
				int row;
				string CRAWLER = "FILE";

				for (row = 0; row < numRows; row++)
				{
					IOKDBRow currentRow = result.GetRow(row);
					int lDataSourceID = currentRow.GetInt("OBJECTID");
					
					//need to find out how this datasource stores information (the magnum CLSID)
					string bstrDSProviderCLSID = currentRow.GetString("DSPROVIDERCLSID");
					
					//search the arrays for this CLSID
					int lFormatFromArray = 0;
					int nIndex = 0;
					
					for (nIndex = 0; nIndex < nSuppliedProviders; nIndex++)
					{
						infoProvider ptrCurrentProvider = Providers[nIndex];
						if (0 == XPStringUtility.CompareIgnoreCase(bstrDSProviderCLSID, ptrCurrentProvider.arrchGUID))
						{
							lFormatFromArray = ptrCurrentProvider.lFormat;
							break;
						}
					}
					IXPPropertyBag srcBag = null; //out here so we can reuse it.
					IXPPropertyBag spObjBag = null;
					bool bUpgradeRequired = false;
					switch (lFormatFromArray)
					{
						case PT_PROPBAG_FORMAT_SOAP_PROVIDER_INIT: //soap provider
						{
							//which CWS is it really using?
							//retrieve the repositoryinfo to investigate further
							//retrieve the whole object
							spObjBag = pUpgradeManager.LoadObjectProperties(PT_CLASSIDS.PT_DATASOURCE_ID, lDataSourceID);
							srcBag = PTBasePersist.PXPROPERTYBAG_LOAD(spObjBag, "DSREPOSITORYINFO", null);
							int nFormat = PTBasePersist.PXINT_LOAD(srcBag, PT_PROPBAG_FORMAT, 0);
							
							//there have been several permutations of these options over the years
							if (null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_DOCUMENTUM_DOCBASE, null))
							{
								// Most likely a 5.1.x version of the datasource, which we can't do much with.
								// Log an error and move along.
								string tmp = "Data Source ID " + lDataSourceID + " uses the 5.1.x Documentum CWS.  You must migrate this data source source to the latest Dalrilia Content Service for Documentum (5.2.x) before upgrading to portal 6.0";
								logger.Warn(tmp);
								pUpgradeManager.RecordErrorAndContinue(tmp);
							}
							else
							{
								if (null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_DOCUMENTUM_DOCBASE_52x, null))
								{
									nFormat = PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT;
								}
								else if (null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_LOTUS_NOTES_DOMINOURL, null) ||
										null != PTBasePersist.PXSTRING_LOAD(srcBag, PT_PROPBAG_LOTUS_NOTES_PASSWORDENCRYPTED, null))
								{
									nFormat = PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2;
								}
								
								bool getOut = false;
								// After this loop, nIndex points at the entry that the real format
								// maps to, which is the index used below.
								for (nIndex = 0; nIndex < nSuppliedProviders; nIndex++)
								{
									if (nFormat == Providers[nIndex].lFormat)
									{
										getOut = true;
										break;
									}
								}
								if (!getOut)
								{
									string tmp = "Data Source ID " + lDataSourceID + " uses an unrecognized Crawler Web Service.  Upgrade will skip this data source.";
									logger.Warn(tmp);
									pUpgradeManager.RecordErrorAndContinue(tmp);
								}
								else
								{
									// From here on, the data source is treated as the real format
									// instead of SOAP.
									lFormatFromArray = nFormat;
									bUpgradeRequired = true;
								}
							}
							break;
						}
						
						case PT_PROPBAG_FORMAT_FILE_PROVIDER_INIT: 
						case PT_PROPBAG_FORMAT_EXCHANGE_PROVIDER_INIT: 
						case PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2: 
						case PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT: 
							bUpgradeRequired = true;
							break;

						case PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT: 
							logger.Info("Data Source ID " + lDataSourceID + " uses the web provider, no upgrade needed.");
							break;
						
						case PT_PROPBAG_FORMAT_DOCS_PROVIDER_INIT: 
						{
							//docs open not supported, warn and skip
							string tmp = "Data Source ID " + lDataSourceID + " uses the DOCS Open provider.  This provider is not supported in 6.0, so upgrade will skip this data source.";
							logger.Warn(tmp);
							pUpgradeManager.RecordErrorAndContinue(tmp);
							break;
						}
						
						default: 
						{
							//unknown provider, warn and skip
							string tmp = "Data Source ID " + lDataSourceID + " uses an unknown provider with CLSID: " + bstrDSProviderCLSID + ".  Upgrade will skip this data source.";
							logger.Warn(tmp);
							pUpgradeManager.RecordErrorAndContinue(tmp);
							break;
						}
					}

					if (bUpgradeRequired)
					{
						//Have we used this datasoure format yet? if not, we need to import the relevant pte system,
						//and fixup the info about the datasource in the new one so this datasource has somewhere to point

						if (0 == MapOfDataSourceIDsInNewSystem[nIndex])
						{
							string pteToImportFrom = pUpgradeManager.RetrieveParameterRequiredForUpgrade(Providers[nIndex].arrchPackageName);
							logger.Info("Upgrading Data Sources, import the {0} from {1}.", Providers[nIndex].arrchFriendlyName, pteToImportFrom);
							
							IPTMigrationManager spMigrationManager = (IPTMigrationManager) pIS.GetSession().OpenGlobalObject(PT_GLOBALOBJECTS.PT_GLOBAL_MIGRATION_MANAGER, false);
							spMigrationManager.InitializeForImport(pteToImportFrom);
							
							//there should only be one remote server and one webservice to import
							XPArrayList idsFound = new XPArrayList();
							pUpgradeManager.ImportAllObjectsOfClassFromPackage(spMigrationManager, PT_CLASSIDS.PT_GADGETCONTENTSERVER_ID, idsFound);
							if (1 != idsFound.GetSize())
							{
								string temp = "Warning: upgrading Data Sources, expected 1 remote server but found " + idsFound.GetSize() + " in package: " + pteToImportFrom;
								logger.Warn(temp);
								pUpgradeManager.RecordErrorAndContinue(temp);
							}
							
							pUpgradeManager.ImportAllObjectsOfClassFromPackage(spMigrationManager, PT_CLASSIDS.PT_WEBSERVICE_ID, idsFound);
							if (1 != idsFound.GetSize())
							{
								string temp = "Warning: upgrading Data Sources, expected 1 web service but found" + idsFound.GetSize() + " in package: " + pteToImportFrom;
								logger.Warn(temp);
								pUpgradeManager.RecordErrorAndContinue(temp);
							}
							else
							{
								// The map entry is only set when exactly one web service was
								// imported. Otherwise it stays 0 and the package is imported again
								// for the next data source of this kind.
								MapOfDataSourceIDsInNewSystem[nIndex] = XPConvert.ToInteger(idsFound.GetElement(0));
							}
							
							spMigrationManager.EndImport();
						}
						//now do work for THIS particular datasoure
						
						if (null == spObjBag)
						{
							spObjBag = pUpgradeManager.LoadObjectProperties(PT_CLASSIDS.PT_DATASOURCE_ID, lDataSourceID);
							//bag within bag
							IXPPropertyBag spPBagRepositoryInfo = null;
							srcBag = PTBasePersist.PXPROPERTYBAG_LOAD(spObjBag, "DSREPOSITORYINFO", spPBagRepositoryInfo);
						}
						
						//Set the crawler type for this file datasource to be indexing
						if (PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT != lFormatFromArray && PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2 != lFormatFromArray)
						{
							PTBasePersist.PXSTRING_SAVE(srcBag, "PTC_SOAP_OPEN", CRAWLER);
						}

						PTBasePersist.PXPROPERTYBAG_SAVE(spObjBag, "DSREPOSITORYINFO", srcBag);
						pUpgradeManager.StoreObjectProperties(PT_CLASSIDS.PT_DATASOURCE_ID, lDataSourceID, spObjBag);
						
						//QUERY2
						myQuery = DirPkgSQL.GetQuery("UPDATE_DATASOURCES");
						// Points the data source at the web service imported for its package.
						string updateString = Global.ReplaceTokens(myQuery, pUpgradeManager.GetDateNowString(), MapOfDataSourceIDsInNewSystem[nIndex], lDataSourceID);
						pUpgradeManager.PerformSQLCommand(updateString);
						
						//all the cards for this datasource
						//QUERY3
						myQuery = DirPkgSQL.GetQuery("SELECT_CARDS");
						
						updateString = Global.ReplaceTokens(myQuery, lDataSourceID);
						IOKDBCursor cursor = pIS.CreateCursor(updateString, (int) PT.RS_GET_THESE_COLUMNS);
						IOKDBResultSet cardResult = cursor.Open((int) PT.RS_MAX_ROWS_UNLIMITED);
						int nNumCards = cardResult.GetNumRows(); //for convenience
						logger.Info("Upgrading Data Sources, updating all cards for data source " + lDataSourceID);
						
						for (int nCard = 0; nCard < nNumCards; nCard++)
						{
							//go thru the row
							IOKDBRow cardRow = cardResult.GetRow(nCard);
							int nCardID = cardRow.GetInt("OBJECTID");
							string bstrCardXML = pUpgradeManager.ReadCardXML(nCardID);
							
							IXPPropertyBag spCardBag = PortalObjectsFactory.CreatePropertyBag();
							spCardBag.LoadFromXML(bstrCardXML);
							
							//We have a card XML bag.  The 4.5.x datasources will not have changed, so the file, exchange and notes
							//documentlocations can be preserved and merely adjusted.
							
							//lets see if we need to make changes
							IXPPropertyBag spDocLocation = PortalObjectsFactory.CreatePropertyBag();
							spDocLocation = PTBasePersist.PXPROPERTYBAG_LOAD(spCardBag, "DOCLOCATIONBAG", spDocLocation);
							
							//if provider format is FILE, it will have the initialization format extant in its document location
							string bstrFilePath = "";
							//will be 0 if the sect isn't there (normal)
							if (PT_PROPBAG_FORMAT_FILE_PROVIDER_INIT == PTBasePersist.PXINT_LOAD(spDocLocation, "PTC_DTM_SECT", 0))
							{
								//root path
								bstrFilePath = PTBasePersist.PXSTRING_LOAD(spDocLocation, "PTC_DOC_ID", ""); //the full path to the file
								if (PT_PROPBAG_FORMAT_EXCHANGE_PROVIDER_INIT == lFormatFromArray)
								{
									//for exchange, the sent items folder (deleted items and inbox won't have an issue one way or the other, it should just work )
									string bstrUnique = PTBasePersist.PXSTRING_LOAD(spDocLocation, "PTC_UNIQUE", "");
									int length = c_lpctstrFileAttachment.Length;
									string bstrSubString = XPStringUtility.Substring(bstrUnique, 0, length);
									// The "FA:" prefix is only added when it is missing, so
									// running this again does not double it.
									if (0 != XPStringUtility.Compare(bstrSubString, c_lpctstrFileAttachment))
									{
										//modify the ptc_unique with a file:
										bstrUnique = c_lpctstrFileAttachment + bstrUnique;
										PTBasePersist.PXSTRING_SAVE(spDocLocation, "PTC_UNIQUE", bstrUnique);
										PTBasePersist.PXPROPERTYBAG_SAVE(spCardBag, "DOCLOCATIONBAG", spDocLocation);
										
										PTCatalog.UpdateCardXML(pIS, nCardID, spCardBag, bstrCardXML, null);
									}
								}
							}
							
							//if it's a notes provider - it will need database and additional entries
							if (PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2 == lFormatFromArray)
							{
								//upgrade the document location
								UpgradeNotesDocumentLocation(spDocLocation);
								//rebag, upgrade
								PTBasePersist.PXPROPERTYBAG_SAVE(spCardBag, "DOCLOCATIONBAG", spDocLocation);
								PTCatalog.UpdateCardXML(pIS, nCardID, spCardBag, bstrCardXML, null);
							}
							
							//we need to upgrade the urls.
							//escape the gateway-URL and save it in the right slots.
							String gatewayURL = Global.StringReplace(Global.AssembleGatewayURI("_", nCardID, PT_CLASSIDS.PT_CATALOGCARD_ID, 0, 0, bstrFilePath), "'", "''");
							StringBuilder updateURLFields = new StringBuilder();
							int totalLength = gatewayURL.Length;
							// The URL must fit in the four 255-character URL columns, which gives
							// at most 1020 characters.
							OpenCode.Assert(totalLength <= (255 * 4));
							
							//4 urlfield strings inthe table, update them with the appropriate values
							int urlfield;
							// The URL is cut into 255-character pieces, one per column. For
							// example, a 600-character URL fills URL1 with 0–255, URL2 with
							// 255–510 and URL3 with 510–600, and URL4 is set to NULL. A URL of
							// length 0 still writes an empty URL1.
							for (urlfield = 1; urlfield <= 1 + (totalLength - 1) / 255; urlfield++)
							{
								int startindex = (urlfield - 1) * 255;
								int endindex = startindex + 255;
								if (endindex > totalLength)
									endindex = totalLength;
								updateURLFields.Append(", URL" + urlfield + " = '" + XPStringUtility.Substring(gatewayURL, startindex, endindex) + "'");
							}
							
							//NULL any left behind
							for (; urlfield <= 4; urlfield++)
							{
								updateURLFields.Append(", URL" + urlfield + " = NULL");
							}
							
							//QUERY4
							myQuery = DirPkgSQL.GetQuery("UPDATE_CARDS");
							updateString = Global.ReplaceTokens(myQuery, pUpgradeManager.GetDateNowString(), updateURLFields.ToString(), nCardID);
							pUpgradeManager.PerformSQLCommand(updateString);
						}
						
						//query5
						myQuery = DirPkgSQL.GetQuery("SELECT_CRAWLERS");
						updateString = Global.ReplaceTokens(myQuery, lDataSourceID);
						IOKDBCursor crcursor = pIS.CreateCursor(updateString, (int) PT.RS_GET_THESE_COLUMNS);
						IOKDBResultSet crawlerResult = crcursor.Open((int) PT.RS_MAX_ROWS_UNLIMITED);
						int nNumCrawlers = crawlerResult.GetNumRows(); //for convenience
						logger.Info("Upgrading Data Sources, updating all crawlers for data source " + lDataSourceID);
						
						for (int nCrawler = 0; nCrawler < nNumCrawlers; nCrawler++)
						{
							//go thru
							IOKDBRow crawlerRow = crawlerResult.GetRow(nCrawler);
							int nCrawlerID = crawlerRow.GetInt("OBJECTID");
							
							//load the property bag
							spObjBag = pUpgradeManager.LoadObjectProperties(PT_CLASSIDS.PT_CRAWLER_ID, nCrawlerID);

							//only for notes
							if (PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2 == lFormatFromArray)
							{
								// Only Notes crawlers have their start location rewritten; every
								// crawler gets the spider provider CLSID.
								srcBag = PTBasePersist.PXPROPERTYBAG_LOAD(spObjBag, "STARTLOCATION", srcBag);
								UpgradeNotesContainerLocation(srcBag);
								
								PTBasePersist.PXPROPERTYBAG_SAVE(spObjBag, "STARTLOCATION", srcBag);
							}
							
							const string spiderCWSProvider = "{F8C6B034-44D4-11D5-A61B-00105AC8B6C3}";
							PTBasePersist.PXSTRING_SAVE(spObjBag, "DSCRAWLPROVIDERCLSID", spiderCWSProvider);
							pUpgradeManager.StoreObjectProperties(PT_CLASSIDS.PT_CRAWLER_ID, nCrawlerID, spObjBag);
                        }
					}
				}
			}
		}
		
		//upgrade notes document location to have some extra bits
		private static void  UpgradeNotesDocumentLocation(IXPPropertyBag spPBagCard)
		{
			string bstrUniqueID = "";
			string bstrDivider = "|";
			
			if (null == spPBagCard.ReadAsString(PT_PROPBAG_NOTES_DATABASE_FILE))
			{
				//no database!
				return ;
			}
			bstrUniqueID += spPBagCard.ReadAsString(PT_PROPBAG_NOTES_DATABASE_FILE);
			bstrUniqueID += bstrDivider;
			
			//no checks necessary, required in 4.5.x
			string bstrViewFolderUNID = spPBagCard.ReadAsString(PT_PROPBAG_NOTES_VIEWFOLDER_UNID);
			bstrUniqueID += bstrViewFolderUNID;
			bstrUniqueID += bstrDivider;
			
			bstrUniqueID += spPBagCard.ReadAsString(PT_PROPBAG_NOTES_NOTEID);
			bstrUniqueID += bstrDivider;
			
			bstrUniqueID += spPBagCard.ReadAsString(PT_PROPBAG_NOTES_ISATTACHMENT);
			bstrUniqueID += bstrDivider;
			
			// Always the note will have a value (note can be filename of attachment)
			bstrUniqueID += spPBagCard.ReadAsString(PT_PROPBAG_NOTES_SUGGESTEDNAME);
			bstrUniqueID += bstrDivider;
			
			string tmpStrAttachmentName = spPBagCard.ReadAsString(PT_PROPBAG_NOTES_ATTACHMENTNAME); // filename of attachment
			string tmpBStrAttachmentName = tmpStrAttachmentName;
			if (tmpBStrAttachmentName != null && tmpBStrAttachmentName.Length != 0)
			{
				bstrUniqueID += tmpStrAttachmentName;
			}
			else
			{
				// A missing attachment name becomes a single space, so the last field is never
				// empty.
				bstrUniqueID += " "; // We'll give a space for the attachment name
			}
			
			PTBasePersist.PXSTRING_SAVE(spPBagCard, "PT_PROPBAG_UNIQUE_ID", bstrUniqueID);
		}

		//upgrade the notes crawler info
		private static void UpgradeNotesContainerLocation(IXPPropertyBag spPBagCrawlInfo)
		{
			string bstrStartLocation = "";
			string bstrDivider = "|";
			const string bstrNull = " ";
			
			if (null == spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_DATABASE_FILE))
			{
				//no database!
				return ;
			}

			bstrStartLocation += spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_DATABASE_FILE);
			bstrStartLocation += bstrDivider;
			
			//check to make sure we don't get an empty name
			string bstrNotesDBName = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_DATABASE_NAME);
			if (null != bstrNotesDBName && bstrNotesDBName.Length != 0)
			{
				bstrStartLocation += bstrNotesDBName;
			}
			else
			{
				bstrStartLocation += bstrNull;
			}
			bstrStartLocation += bstrDivider;
			
			//required
			string bstrStartContainerID = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_VIEWFOLDER_ID);
			bstrStartLocation += bstrStartContainerID;
			bstrStartLocation += bstrDivider;
			
			//check to make sure we don't get an empty name

			string bstrStartContainerName = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_VIEWFOLDER_NAME);

			if (null != bstrStartContainerName && bstrStartContainerName.Length != 0)
			{
				bstrStartLocation += bstrStartContainerName;
			}
			else
			{
				bstrStartLocation += bstrNull;
			}
			bstrStartLocation += bstrDivider;
			
			//throttle
			string bstrThrottle = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_CRAWL_THROTTLE);
			bstrStartLocation += bstrThrottle;
			bstrStartLocation += bstrDivider;
			
			//crawl notes
			string bstrCrawlNotes = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_CRAWL_CREATE_CARDS_FOR_NOTES);
			bstrStartLocation += bstrCrawlNotes;
			bstrStartLocation += bstrDivider;
			
			//crawl attachments
			string bstrCrawlAttachments = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_CRAWL_CREATE_CARDS_FOR_ATTACHMENTS);
			bstrStartLocation += bstrCrawlAttachments;
			bstrStartLocation += bstrDivider;
			
			//start container perm constrained
			string bstrStartLocationValue = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_CRAWL_STARTLOC);
			// The constraint flag is written as "0" when a start location value exists and "-1"
			// when it does not.
			if (null != bstrStartLocationValue && bstrStartLocationValue.Length != 0)
			{
				bstrStartLocation += "0";
			}
			else
			{
				bstrStartLocation += "-1";
			}
			
			bstrStartLocation += bstrDivider;
			
			//start container restricting value
			bstrStartLocation += bstrStartLocationValue;
			bstrStartLocation += bstrDivider;
			
			//start container name
			string bstrStartContainerName2 = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_CRAWL_STARTLOC_NAME);
			bstrStartLocation += bstrStartContainerName2;
			bstrStartLocation += bstrDivider;
			
			//get the textual pre-constraint
			string bstrTextualConstraint = spPBagCrawlInfo.ReadAsString(PT_PROPBAG_NOTES_CRAWL_TEXTCONSTRAINT);
			bstrStartLocation += bstrTextualConstraint;
			bstrStartLocation += bstrDivider;
			
			PTBasePersist.PXSTRING_SAVE(spPBagCrawlInfo, "PT_PROPBAG_UNIQUE_ID", bstrStartLocation);
		}

		#endregion
	}
}
