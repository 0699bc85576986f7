/*
 * Holds one catalog card in memory: document metadata such as URL, signature, type, crawler, data
 * source and content language, plus a name and description kept in a PTLocalizable helper, card
 * property values, parent folders, an ACL and a lock. Setters change fields and call
 * SetDirty(true), which stamps the last-modified time. Store hands the card to the owning
 * PTCatalog only when GetDirty finds a change in the card, its property values or a loaded ACL.
 * Lock state is never stored but derived: object ID 0 means newly created, a held IPTObjectLock
 * means locked, otherwise unlocked. Serialize round-trips the fields through a property bag and
 * Export/Import through a migration element, while the mapped-property methods expose intrinsic
 * properties that live in fields.
 */
using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.directory
{
	using OpenCode = com.dalrilia.openkernel.util.OpenCode;

	/// <summary>
	/// Most public members follow one pattern: the work runs in a try block, and on any exception a
	/// message is built with Global.DescribeFuncForError from the method name and arguments, logged
	/// as a warning, and rethrown as an XPException wrapping the original. Callers therefore see a
	/// wrapped exception even for invalid-argument errors raised inside the same method.
	/// </summary>
	public class PTCard : com.dalrilia.server.impl.core.PTBasePersist, IPTCard, IPTObject, IPTLocalizable, IPTServerContext, IPTStorable, IPTMigratable, IPTUnknown
	{
		/// <summary>
		/// Setting code used next to the PT_CARD_SETTINGS values as a case label;
		/// GetCardSettingsAsInt and the int overload of SetCardSettings map it to m_nSubmitOptions,
		/// and none of the other settings accessors accept it.
		/// </summary>
		public const int PT_CARD_SETTINGS_dot_PT_CARD_SUBMIT_OPTIONS = 199;

		/// <summary>
		/// One logger for the class, used for the warning on each wrapped failure and for info
		/// messages when a reindex is forced or a mapped update is skipped.
		/// </summary>
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.Directory, typeof(PTCard)); //@logger

		/// <summary>
		/// Created by the first GetIndexFile call and reused after that; nothing in this class
		/// resets it.
		/// </summary>
		private IPTTempfile m_spIndexFile = null;
		/// <summary>
		/// The session is used for the current user ID, the default content language, the relative
		/// URL prefix and lock calls; the catalog loads the ACL and stores the card.
		/// </summary>
		private com.dalrilia.server.impl.core.InternalSession m_InternalSession;
		private PTCatalog m_pCatalog;
		private bool m_bReadOnly;
		/// <summary>
		/// Set when a stored card's content language or crawler tag changes, and by Import; read
		/// back through PT_CARD_SEARCHENGINE and exported as FORCEREINDEX.
		/// </summary>
		private bool m_bForceReindex;

		/// <summary>
		/// Parent folder IDs; replaced wholesale by SetCardSettings, rebuilt by Import, and
		/// required to be non-empty when a newly created card is stored.
		/// </summary>
		private com.dalrilia.openfoundation.util.XPArrayList m_arParentFolderIDs = new com.dalrilia.openfoundation.util.XPArrayList(2);
		/// <summary>
		/// Null until GetACL loads it unless the constructor got one; GetDirty, SetDirty and the
		/// dirty-ACL server context setting all treat a null ACL as clean.
		/// </summary>
		private IPTAccessList m_spACL;

		/// <summary>
		/// Access level given by the creator; LockObject and SetOwnerID require at least edit
		/// level, and Import with ACLs requires admin level.
		/// </summary>
		private int m_lAccessLevel;
		/// <summary>
		/// Non-null exactly while this instance holds a lock, which is how LockState tells locked
		/// from unlocked.
		/// </summary>
		private IPTObjectLock m_spLock;

		private bool m_bUniqueNaming;
		/// <summary>
		/// Text kept only through the PT_CARD_ORIG_XML setting; Serialize and Export do not write
		/// it.
		/// </summary>
		private System.String m_strOldXML;
		private int m_lOwnerID;
		/// <summary>
		/// Zero until SetObjectID assigns it once; while zero, LockState reports newly created and
		/// the temporary ID is readable.
		/// </summary>
		private int m_lObjectID;
		private int m_lDataSourceID;
		private int m_lCrawlerID;
		private int m_lDocumentTypeID;
		private System.String m_bstrImageUUID;
		/// <summary>
		/// Stored as given and possibly relative, meaning it starts with / or _; GetDocumentURL
		/// resolves a relative value against the session prefix on each call.
		/// </summary>
		private System.String m_strURL;
		private System.String m_strDocumentSignature;
		private System.String m_bstrCrawlerTag = "";
		private com.dalrilia.openfoundation.util.IXPPropertyBag m_spDocumentLocation;
		private PTCardPropertyValues m_pPropValues;
		private com.dalrilia.openfoundation.util.XPDateTime m_dtLastModified;
		private com.dalrilia.openfoundation.util.XPDateTime m_dtCreated;
		private int m_lLastModifiedByUserID;
		private System.String m_strObjectUUID;
		/// <summary>
		/// Provisional ID that the settings getters return only while m_lObjectID is still zero.
		/// </summary>
		private int m_lTemporaryObjectID;
		private bool m_bInheritParentFolderPermissions;
		private bool m_bAddToParentsApproved;
		private bool m_bUpdateFullTextIndex;
		/// <summary>
		/// While true, m_bUpdateFullTextIndex is forced false and cannot be set true; persisted as
		/// NEVERINDEX.
		/// </summary>
		private bool m_bNEVERUpdateFullTextIndex;
		/// <summary>
		/// SetDescription and SetName clear these two flags; while a flag is clear,
		/// SetMappedPropertyValue leaves the user-edited name or description unchanged.
		/// </summary>
		private bool m_bOverwriteDescription;
		private bool m_bOverwriteName;
		private bool m_bDescriptionAlreadySet;
		private bool m_bCompleteURLOnStore;
		private System.String m_bstrProviderURLInfo;
		private bool m_bUnclassifiedCard;
		/// <summary>
		/// Numeric setting, not a flag; Import sets it to 1.
		/// </summary>
		private int m_nIndexOnStore;
		private int m_nSubmitOptions;
		private System.String m_bstrLanguage;
		/// <summary>
		/// Set by every load in Serialize and read back through PT_CARD_EXISTINGCARD.
		/// </summary>
		private bool m_bExistingCard;
		/// <summary>
		/// Extra metadata held by reference; getter and setter pass the same table without copying,
		/// and it is neither serialized, exported nor tracked as dirty.
		/// </summary>
		private com.dalrilia.openfoundation.util.XPHashtable m_userAssignedMeta;
		private com.dalrilia.server.impl.core.PTLocalizable m_LocalizedObject;

		/// <summary>
		/// Builds an unsaved card: object ID 0, so LockState reports newly created, named "New
		/// Card", owned by the session's current user, with the last-modified field pointing at the
		/// same XPDateTime as the creation time until SetDirty(true) replaces it. The ACL may be
		/// passed as null and loaded later by GetACL.
		/// </summary>
		public PTCard(InternalSession session, PTCatalog pCatalog, int nAccessLevel, IPTAccessList spACL)
		{
			// GetClassID is virtual and is called here before the remaining fields are set, so an
			// override must not depend on them.
			m_LocalizedObject = new PTLocalizable(session, GetClassID(), this, false);
			m_LocalizedObject.SetName("New Card");
			m_LocalizedObject.SetDescription("");
			m_dtCreated = new XPDateTime();
			m_dtLastModified = m_dtCreated;
			m_lLastModifiedByUserID = 0;

			m_bUniqueNaming = true;
			m_bForceReindex = false;

			m_lObjectID = 0;
			OpenCode.Assert(null != session);
			m_lOwnerID = session.GetSessionInfo().GetCurrentUserID();
			m_lDataSourceID = 0;
			m_lCrawlerID = 0;
			m_lDocumentTypeID = 0;
			m_bstrImageUUID = "";
			m_pPropValues = new PTCardPropertyValues(session);

			m_lTemporaryObjectID = 0;
			m_bInheritParentFolderPermissions = false;
			m_bAddToParentsApproved = false;
			m_bUpdateFullTextIndex = false;
			m_bNEVERUpdateFullTextIndex = false;
			m_bOverwriteDescription = true;
			m_bOverwriteName = true;
			m_bDescriptionAlreadySet = false;
			m_bCompleteURLOnStore = false;
			m_bstrProviderURLInfo = "";
			m_bUnclassifiedCard = false;
			m_bReadOnly = false;
			m_bExistingCard = false;
			m_nSubmitOptions = 0;
			m_nIndexOnStore = 0;

			// Hands this card to its property values through EnableCardMapping; this card's
			// mapping methods at the end of the class cover the intrinsic properties held in
			// fields.
			m_pPropValues.EnableCardMapping(this);

			// Starts with an empty bag rather than null, so Serialize and Export have a bag to
			// write for a new card.
			m_spDocumentLocation = PortalObjectsFactory.CreatePropertyBag();

			OpenCode.Assert(null != pCatalog);
			m_InternalSession = session;
			m_pCatalog = pCatalog;
			m_spACL = spACL;
			m_lAccessLevel = nAccessLevel;

			// The default content language comes from a server configuration parameter; Serialize
			// falls back to the same parameter when a loaded bag has no CONTENTLANGUAGE.
			m_bstrLanguage = (System.String)m_InternalSession.GetServerConfigParameter(39);
			m_userAssignedMeta = new XPHashtable();
		}

		/// <param name="spBag"></param>
		/// <param name="storing"></param>
		public override void Serialize(com.dalrilia.openfoundation.util.IXPPropertyBag spBag, bool storing)
		{
			// The localized helper reads or writes its own entries in the same bag before the
			// card's fields, in both directions.
			m_LocalizedObject.Serialize(spBag, storing);

			if (storing)
			{
				PXDATE_SAVE(spBag, "CREATED", m_dtCreated);
				PXDATE_SAVE(spBag, "LASTMODIFIED", m_dtLastModified);
				PXINT_SAVE(spBag, "LASTMODIFIEDBY", m_lLastModifiedByUserID);
				PXINT_SAVE(spBag, "OWNERID", m_lOwnerID);
				PXINT_SAVE(spBag, "DATASOURCEID", m_lDataSourceID);
				PXINT_SAVE(spBag, "CRAWLERID", m_lCrawlerID);
				PXINT_SAVE(spBag, "DOCUMENTTYPEID", m_lDocumentTypeID);
				PXINT_SAVE(spBag, "NEVERINDEX", m_bNEVERUpdateFullTextIndex?1:0);
				PXINT_SAVE(spBag, "OVERWRITEDESC", m_bOverwriteDescription?1:0);
				PXINT_SAVE(spBag, "OVERWRITENAME", m_bOverwriteName?1:0);
				PXSTRING_SAVE(spBag, "IMAGEUUID", m_bstrImageUUID);
				PXSTRING_SAVE(spBag, "CONTENTLANGUAGE", m_bstrLanguage);
				PXSTRING_SAVE(spBag, "CRAWLERTAG", m_bstrCrawlerTag);
				PXPROPERTYBAG_SAVE(spBag, "DOCLOCATIONBAG", m_spDocumentLocation);
				PXSTRING_SAVE(spBag, "DOCSIGNATURE", m_strDocumentSignature);
				PXSTRING_SAVE(spBag, "DOCURL", m_strURL);

				// Property values go into a separate child bag stored under PROPVALUES; the load
				// branch reads that child back with ReadAsIXPPropertyBag.
				IXPPropertyBag spPersistPropValues = PortalObjectsFactory.CreatePropertyBag();
				m_pPropValues.InternalSerialize(spPersistPropValues, true, true);
				PXPROPERTYBAG_SAVE(spBag, "PROPVALUES", spPersistPropValues);
			}
			else
			{
				// A missing CREATED becomes the current time, and a missing LASTMODIFIED falls
				// back to the creation time just loaded.
				m_dtCreated = PXDATE_LOAD(spBag, "CREATED", new XPDateTime());
				m_dtLastModified = PXDATE_LOAD(spBag, "LASTMODIFIED", m_dtCreated);
				m_lLastModifiedByUserID = PXINT_LOAD(spBag, "LASTMODIFIEDBY", m_lLastModifiedByUserID);
				m_lOwnerID = PXINT_LOAD(spBag, "OWNERID", 0);
				m_lDataSourceID = PXINT_LOAD(spBag, "DATASOURCEID", 0);
				m_lCrawlerID = PXINT_LOAD(spBag, "CRAWLERID", 0);
				m_lDocumentTypeID = PXINT_LOAD(spBag,"DOCUMENTTYPEID", 0);
				m_bNEVERUpdateFullTextIndex = PXINT_LOAD(spBag, "NEVERINDEX", 0)!=0;
				// The defaults differ: a missing OVERWRITEDESC loads as true but a missing
				// OVERWRITENAME loads as false, while the constructor starts both as true.
				m_bOverwriteDescription = PXINT_LOAD(spBag, "OVERWRITEDESC", 1)!=0;
				m_bOverwriteName = PXINT_LOAD(spBag, "OVERWRITENAME", 0)!=0;
				// UUID is read here but the storing branch above does not write a UUID entry
				// itself.
				m_strObjectUUID = PXSTRING_LOAD(spBag, "UUID", m_strObjectUUID);
				m_bstrImageUUID = PXSTRING_LOAD(spBag, "IMAGEUUID", "");
				m_bstrLanguage = PXSTRING_LOAD(spBag, "CONTENTLANGUAGE",(System.String)m_InternalSession.GetServerConfigParameter(39));
				m_bstrCrawlerTag = PXSTRING_LOAD(spBag, "CRAWLERTAG", m_bstrCrawlerTag);
				m_spDocumentLocation = PXPROPERTYBAG_LOAD(spBag, "DOCLOCATIONBAG", m_spDocumentLocation);
				m_strDocumentSignature = PXSTRING_LOAD(spBag, "DOCSIGNATURE", m_strDocumentSignature);
				m_strURL = PXSTRING_LOAD(spBag, "DOCURL", m_strURL);
				// A bag without PROPVALUES leaves the current property values as they are.
				IXPPropertyBag spPersistPropValues = spBag.ReadAsIXPPropertyBag("PROPVALUES");
				if (null != spPersistPropValues)
					m_pPropValues.InternalSerialize(spPersistPropValues, false, true);
				// Any load marks the card as existing, which PT_CARD_EXISTINGCARD reports as 1.
				m_bExistingCard = true;
			}
		}

		public virtual com.dalrilia.openfoundation.util.XPHashtable getUserAssignedMetadata()
		{
			return m_userAssignedMeta;
		}

		public virtual void  setUserAssignedMetadata(com.dalrilia.openfoundation.util.XPHashtable value)
		{
			m_userAssignedMeta = value;
		}

		/// <summary>
		/// Reports dirty if the card's own flag, its property values or a loaded ACL is dirty; the
		/// ACL cast requires it to implement IPTPersist.
		/// </summary>
		public override bool GetDirty()
		{
			if (base.GetDirty())
				return true;

			IPTPersist spPersist = m_pPropValues;
			if (spPersist.GetDirty())
				return true;

			spPersist = (IPTPersist)m_spACL;
			if (null != spPersist && spPersist.GetDirty())
				return true;

			return false;
		}

		/// <summary>
		/// Marking dirty sets only the card's own flag and replaces m_dtLastModified with the
		/// current time; clearing also clears the property values and any loaded ACL, so each
		/// source GetDirty checks is reset.
		/// </summary>
		public override void SetDirty(bool bDirty)
		{
			if (bDirty)
			{
				base.SetDirty(true);

				m_dtLastModified = new XPDateTime();
			}
			else
			{
				base.SetDirty(false);

				IPTPersist spPersist = m_pPropValues;
				spPersist.SetDirty(false);

				spPersist = (IPTPersist)m_spACL;
				if (null != spPersist)
					spPersist.SetDirty(false);
			}
		}

		/// <summary>
		/// Reads one setting as an int under the synchronize lock. Flags come back as 1 or 0,
		/// PT_CARD_INDEXONSTORE and the submit-options code return the stored number, and an
		/// unknown code is raised as invalid argument and then wrapped by the catch.
		/// </summary>
		public virtual int GetCardSettingsAsInt(int setting)
		{
			int result;

			try
			{
				result = 0;

				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						case (int)PT_CARD_SETTINGS.PT_CARD_TEMPORARYCARDID:

							// Example: object ID 0 and temporary ID 42 returns 42; once the card
							// has object ID 7 the result stays 0 whatever the temporary ID is.
							if (0 == m_lObjectID)
								if (0 != m_lTemporaryObjectID)
									result = m_lTemporaryObjectID;

							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_SEARCHENGINE:
							result = (m_bForceReindex)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INHERITPARENTFOLDERPERMISSIONS:
							result = (m_bInheritParentFolderPermissions)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED:
							result = (m_bAddToParentsApproved)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_UPDATEFULLTEXTINDEX:
							result = (m_bUpdateFullTextIndex)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_NEVERFULLTEXTINDEX:
							result = (m_bNEVERUpdateFullTextIndex)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION:
							result = (m_bOverwriteDescription)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_OVERWRITENAME:
							result = (m_bOverwriteName)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_COMPLETEURLONSTORE:
							result = (m_bCompleteURLOnStore)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_UNCLASSIFIEDCARD:
							result = (m_bUnclassifiedCard)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_DESCRIPTIONALREADYSET:
							result = (m_bDescriptionAlreadySet)?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INDEXONSTORE:
							result = m_nIndexOnStore;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_HASRELATIVEDOCUMENTURL:
							// Computed on each call from the current URL rather than stored.
							result = (IsRelativeDocURL(m_strURL))?1:0;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_EXISTINGCARD:
							result = (m_bExistingCard)?1:0;
							break;
						case PT_CARD_SETTINGS_dot_PT_CARD_SUBMIT_OPTIONS:
                            result = m_nSubmitOptions;
							break;
						default:
							throw ThrowException("Card::get_Cardsettings: Unsupported card setting.", PT_RESULTCODES.PT_E_INVALIDARG);

					}

					return result;
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetCardSettingsAsInt", "setting", (System.Int32) setting);
				logger.Warn(pERr, strMessage); //@cor(2)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Boxed version of the settings getter, with the extra codes for parent folder IDs,
		/// provider URL info, raw URL and original XML; flags come back as boxed 1 or 0.
		/// </summary>
		public virtual System.Object GetCardSettingsAsObject(int setting)
		{
			System.Object result;

			try
			{
				result = null;

				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						case (int)PT_CARD_SETTINGS.PT_CARD_TEMPORARYCARDID:

							// Unlike the int accessor, a card with an object ID or without a
							// temporary ID yields null here, not 0.
							if (0 == m_lObjectID)
								if (0 != m_lTemporaryObjectID)
									result = (System.Int32) m_lTemporaryObjectID;

							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_SEARCHENGINE:
							result = ((m_bForceReindex)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS:
							result = m_arParentFolderIDs.ToArray();
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INHERITPARENTFOLDERPERMISSIONS:
							result = ((m_bInheritParentFolderPermissions)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED:
							result = ((m_bAddToParentsApproved)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_UPDATEFULLTEXTINDEX:
							result = ((m_bUpdateFullTextIndex)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_NEVERFULLTEXTINDEX:
							result = ((m_bNEVERUpdateFullTextIndex)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION:
							result = ((m_bOverwriteDescription)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_OVERWRITENAME:
							result = ((m_bOverwriteName)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_COMPLETEURLONSTORE:
							result = ((m_bCompleteURLOnStore)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_PROVIDERURLINFO:
							result = m_bstrProviderURLInfo;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_UNCLASSIFIEDCARD:
							result = ((m_bUnclassifiedCard)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_DESCRIPTIONALREADYSET:
							result = ((m_bDescriptionAlreadySet)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INDEXONSTORE:
							result = m_nIndexOnStore;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_RAWDOCUMENTURL:
							// The stored URL without the prefix that GetDocumentURL adds to
							// relative values.
							result = m_strURL;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_HASRELATIVEDOCUMENTURL:
							result = ((IsRelativeDocURL(m_strURL))?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_EXISTINGCARD:
							result = ((m_bExistingCard)?1:0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_ORIG_XML:
							result = m_strOldXML;
							break;
						default:
							throw ThrowException("Card::get_Cardsettings: Unsupported card setting.", PT_RESULTCODES.PT_E_INVALIDARG);

					}

					return result;
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetCardSettingsAsObject", "setting", (System.Int32) setting);
				logger.Warn(pERr, strMessage); //@cor(3)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Accepts only PT_CARD_PARENTFOLDERIDS; any other code is an invalid argument.
		/// </summary>
		public virtual System.Object[] GetCardSettingsAsObject1DArray(int setting)
		{
			System.Object[] result;
			try
			{
				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						case (int)PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS: 
							result = m_arParentFolderIDs.ToArray();
							break;
						default: 
							throw ThrowException("Card::get_Cardsettings: Unsupported card setting.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
					return result;
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetCardSettingsAsObject1DArray", "setting", (System.Int32) setting);
				logger.Warn(pERr, strMessage); //@cor(4)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Covers only the three string-valued settings; numeric codes are rejected as invalid
		/// arguments.
		/// </summary>
		public virtual System.String GetCardSettingsAsString(int setting)
		{
			System.String result;

			try
			{
				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						case (int)PT_CARD_SETTINGS.PT_CARD_PROVIDERURLINFO:
							result = m_bstrProviderURLInfo;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_RAWDOCUMENTURL:
							result = m_strURL;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_ORIG_XML:
							result = m_strOldXML;
							break;
						default:
							throw ThrowException("Card::get_Cardsettings: Unsupported card setting.", PT_RESULTCODES.PT_E_INVALIDARG);

					}
					return result;
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetCardSettingsAsString", "setting", (System.Int32) setting);
				logger.Warn(pERr, strMessage); //@cor(5)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// This getter and the plain getters after it return fields without locking; the try/catch
		/// adds only logging and wrapping.
		/// </summary>
		public virtual System.String GetContentLanguage()
		{
			try
			{
				return m_bstrLanguage;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetContentLanguage");
				logger.Warn(pERr, strMessage); //@cor(6)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetCrawlerID()
		{
			try
			{
				return m_lCrawlerID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetCrawlerID");
				logger.Warn(pERr, strMessage); //@cor(7)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetCrawlerTag()
		{
			try
			{
				return m_bstrCrawlerTag;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetCrawlerTag");
				logger.Warn(pERr, strMessage); //@cor(8)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetDataSourceID()
		{
			try
			{
				return m_lDataSourceID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetDataSourceID");
				logger.Warn(pERr, strMessage); //@cor(9)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual com.dalrilia.openfoundation.util.IXPPropertyBag GetDocumentLocation()
		{
			try
			{
				return m_spDocumentLocation;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetDocumentLocation");
				logger.Warn(pERr, strMessage); //@cor(10)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetDocumentSignature()
		{
			try
			{
				return m_strDocumentSignature;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetDocumentSignature");
				logger.Warn(pERr, strMessage); //@cor(11)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetDocumentTypeID()
		{
			try
			{
				return m_lDocumentTypeID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetDocumentTypeID");
				logger.Warn(pERr, strMessage); //@cor(12)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Example: with prefix P and stored URL /docs/a.pdf the result is P/docs/a.pdf; an
		/// absolute URL or an empty prefix returns the stored value unchanged.
		/// </summary>
		public virtual System.String GetDocumentURL()
		{
			try
			{
				if (IsRelativeDocURL(m_strURL))
				{
					System.String str = MakeNonRelativeDocURL(m_InternalSession.GetRelativeDocURLPrefix(), m_strURL);
					return str;
				}
				return m_strURL;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetDocumentURL");
				logger.Warn(pERr, strMessage); //@cor(13)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual IPTTempfile GetIndexFile()
		{
			try
			{
				// Lazily creates one temp file per card; later calls get the same object.
				if (null == m_spIndexFile)
					m_spIndexFile = PortalObjectsFactory.CreateTempfile();

				return m_spIndexFile;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetIndexFile");
				logger.Warn(pERr, strMessage); //@cor(14)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual IPTCardPropertyValues GetPropertyValues()
		{
			try
			{
				return m_pPropValues;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetPropertyValues");
				logger.Warn(pERr, strMessage); //@cor(15)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Needs a session; opens the card's data source by m_lDataSourceID through the session's
		/// data source manager and asks it to refresh this card in memory, passing no provider.
		/// </summary>
		public virtual void Refresh(bool bSummarize, bool bForceRefresh)
		{
			try
			{
				CheckSessionAvailable();

				IPTSession spSession = GetServerContext().GetSession();
				IPTObjectManager spDSMgr = spSession.GetDataSources();

				IPTDataSource spDS = (IPTDataSource) spDSMgr.Open(m_lDataSourceID, false);
				spDS.RefreshCardInMemory(this, bSummarize, bForceRefresh, (IPTDataSourceProvider) null);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.Refresh", "bSummarize", (System.Boolean) bSummarize, "bForceRefresh", (System.Boolean) bForceRefresh);
				logger.Warn(pERr, strMessage); //@cor(16)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Sets one of the two string settings under the synchronize lock, then marks the card
		/// dirty and stamps the modification time.
		/// </summary>
		public virtual void SetCardSettings(int Setting, System.String vValue)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					System.String newValue = vValue;

					switch (Setting)
					{
						case (int)PT_CARD_SETTINGS.PT_CARD_PROVIDERURLINFO:
							m_bstrProviderURLInfo = newValue;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_ORIG_XML:
                        m_strOldXML = newValue;
                            break;
						default:
							ThrowException("Card::put_CardSettings: Unsupported server context setting.", PT_RESULTCODES.PT_E_INVALIDARG);
							break;
					}

					SetDirty(true);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetCardSettings", "Setting", (System.Int32) Setting, "vValue", vValue);
				logger.Warn(pERr, strMessage); //@cor(17)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Sets one numeric setting under the synchronize lock; nonzero values turn flags on, and
		/// the card is marked dirty after the switch.
		/// </summary>
		public virtual void SetCardSettings(int Setting, int vValue)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					int newValue = vValue;

					switch (Setting)
					{
						case (int)PT_CARD_SETTINGS.PT_CARD_TEMPORARYCARDID:
							// A temporary ID may be assigned only once and only before the card
							// has an object ID.
							OpenCode.Assert(0 == m_lObjectID);
							OpenCode.Assert(0 == m_lTemporaryObjectID);
							m_lTemporaryObjectID = newValue;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_SEARCHENGINE:
							m_bForceReindex = (0 != newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS:
							// An int replaces all parent folders with this single folder; the
							// int[] overload sets several.
							m_arParentFolderIDs.Clear();
							m_arParentFolderIDs.Add(newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INHERITPARENTFOLDERPERMISSIONS:
							m_bInheritParentFolderPermissions = (0 != newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED:
							m_bAddToParentsApproved = (0 != newValue);
							break;
						// Example: with NEVER set, a request to update the index leaves
						// m_bUpdateFullTextIndex false.
						case (int)PT_CARD_SETTINGS.PT_CARD_UPDATEFULLTEXTINDEX:
							// only set, if card is generally allowed to be indexed.
							if (!m_bNEVERUpdateFullTextIndex)
								m_bUpdateFullTextIndex = (0 != newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_NEVERFULLTEXTINDEX:
							// Turning NEVER back off does not restore an earlier update request;
							// it must be set again.
							m_bNEVERUpdateFullTextIndex = (0 != newValue);
							// set update index to false as well!
							if (m_bNEVERUpdateFullTextIndex)
								m_bUpdateFullTextIndex = false;
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_OVERWRITEDESCRIPTION:
							m_bOverwriteDescription = (0 != newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_OVERWRITENAME:
							m_bOverwriteName = (0 != newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_COMPLETEURLONSTORE:
							m_bCompleteURLOnStore = (0 != newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_UNCLASSIFIEDCARD:
							m_bUnclassifiedCard = (0 != newValue);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_DESCRIPTIONALREADYSET:
							m_bDescriptionAlreadySet = (newValue != 0);
							break;
						case (int)PT_CARD_SETTINGS.PT_CARD_INDEXONSTORE:
							// Kept as a number, so values other than 0 and 1 survive and are
							// returned as given.
							m_nIndexOnStore = newValue;
							break;
						case PT_CARD_SETTINGS_dot_PT_CARD_SUBMIT_OPTIONS:
							m_nSubmitOptions = newValue;
							break;
						default:
							ThrowException("Card::put_CardSettings: Unsupported server context setting.", PT_RESULTCODES.PT_E_INVALIDARG);
							break;
					}

					SetDirty(true);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetCardSettings", "Setting", (System.Int32) Setting, "vValue", (System.Int32) vValue);
				logger.Warn(pERr, strMessage); //@cor(18)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Replaces the whole folder list; an empty array is rejected before the list is touched,
		/// and a null array fails on Length and is wrapped.
		/// </summary>
		public virtual void SetCardSettings(int Setting, int[] vValue)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					int[] newValue = vValue;

					switch (Setting)
					{
						case (int)PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS:
							if (0 == (System.Int32) newValue.Length)
							{
								throw ThrowException("Cards must be given at least one parent folder", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							m_arParentFolderIDs.Clear();
							// IDs are copied in the given order; duplicates are kept.
							for (int i = 0; i < (System.Int32) newValue.Length; ++i)
							{
								m_arParentFolderIDs.Add(newValue[i]);
							}
							break;
						default:
							ThrowException("Card::put_CardSettings: Unsupported server context setting.", PT_RESULTCODES.PT_E_INVALIDARG);
							break;
					}

					SetDirty(true);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetCardSettings", "Setting", (System.Int32) Setting, "vValue", vValue);
				logger.Warn(pERr, strMessage); //@cor(19)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetContentLanguage(System.String bstrLanguage)
		{
			try
			{
				// content language is now normalized to lower case.
				// only exceptions are the little sworn languages which do not seem to hav a two letter to three letter mapping.
				System.String bstrNewLanguage = bstrLanguage;
				// A null language fails here and is wrapped. Examples: en-US becomes en, ZH-tw
				// becomes ZH_tw with its case kept, kok-IN becomes kok_IN.
				int nLength = bstrNewLanguage.Length;
				// check out zh-XX-XXXX or zh
				// or for Konkani as a real language (and not a dialect of Hindi) kok
				if (!(XPStringUtility.EqualsIgnoreCase(XPStringUtility.Substring(bstrNewLanguage, 0, 2), "zh") || (nLength > 2 && XPStringUtility.EqualsIgnoreCase(XPStringUtility.Substring(bstrNewLanguage, 0, 3), "kok"))))
					bstrNewLanguage = XPStringUtility.ToLowerCase(XPStringUtility.Substring(bstrNewLanguage, 0, 2));
				else
					// replace '-' with '_' as the \w character class does not include hyphen.
					bstrNewLanguage = Global.Replace(bstrNewLanguage, '-', '_');

				// Only a stored card forces a reindex, and only when the normalized value differs
				// ignoring case. Example: current en, input en-GB normalizes to en, no reindex;
				// input de forces one.
				if ((int)PT_LOCKSTATES.PT_NEWLYCREATED != LockState() && 0 != XPStringUtility.CompareIgnoreCase(bstrNewLanguage, m_bstrLanguage))
				{
					logger.Info("PTCard::put_ContentLanguage changing card status for full text indexing");
					m_bForceReindex = true;
				}

				m_bstrLanguage = bstrNewLanguage;

				// The card is marked dirty even when the language did not change.
				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetContentLanguage", "bstrLanguage", bstrLanguage);
				logger.Warn(pERr, strMessage); //@cor(20)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Stores the crawler ID without checks and marks the card dirty; it is persisted as
		/// CRAWLERID and exported as a reference.
		/// </summary>
		public virtual void SetCrawlerID(int lCrawlerID)
		{
			try
			{
				m_lCrawlerID = lCrawlerID;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetCrawlerID", "lCrawlerID", (System.Int32) lCrawlerID);
				logger.Warn(pERr, strMessage); //@cor(21)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetCrawlerTag(System.String strCrawlerTag)
		{
			try
			{
				// A null tag is stored as empty and returns before the reindex check and SetDirty,
				// so the card is not marked dirty.
				if (null == strCrawlerTag)
				{
					m_bstrCrawlerTag = "";
					return ;
				}

				// The comparison ignores case, so changing Abc to abc stores the new value without
				// forcing a reindex; a newly created card never forces one.
				if ((int)PT_LOCKSTATES.PT_NEWLYCREATED != GetLockState() && 0 != XPStringUtility.CompareIgnoreCase(strCrawlerTag, m_bstrCrawlerTag))
				{
					logger.Info("CPTCard::put_CrawlerTag changing card status for full text indexing");
					m_bForceReindex = true;
				}

				m_bstrCrawlerTag = strCrawlerTag;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetCrawlerTag", "strCrawlerTag", strCrawlerTag);
				logger.Warn(pERr, strMessage); //@cor(22)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetDataSourceID(int lDataSourceID)
		{
			try
			{
				m_lDataSourceID = lDataSourceID;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetDataSourceID", "lDataSourceID", (System.Int32) lDataSourceID);
				logger.Warn(pERr, strMessage); //@cor(23)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetDocumentLocation(com.dalrilia.openfoundation.util.IXPPropertyBag vDocumentLocationBagAsXML)
		{
			try
			{
				// Keeps the caller's bag by reference, so later edits to that bag change the card
				// without marking it dirty.
				m_spDocumentLocation = vDocumentLocationBagAsXML;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetDocumentLocation", "vDocumentLocationBagAsXML", vDocumentLocationBagAsXML);
				logger.Warn(pERr, strMessage); //@cor(24)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}
		
		public virtual void SetDocumentLocation(System.String vDocumentLocationBagAsXML)
		{
			try
			{
                // The XML is parsed into a new bag that replaces the current one only after
                // LoadFromXML returns, so a parse failure leaves the old location in place.
                IXPPropertyBag spDocumentLocationBag   = PortalObjectsFactory.CreatePropertyBag();
				spDocumentLocationBag.LoadFromXML(vDocumentLocationBagAsXML);
				m_spDocumentLocation = spDocumentLocationBag;
				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetDocumentLocation", "vDocumentLocationBagAsXML", vDocumentLocationBagAsXML);
				logger.Warn(pERr, strMessage); //@cor(25)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetDocumentSignature(System.String bstrDocumentSignature)
		{
			try
			{
				m_strDocumentSignature = bstrDocumentSignature;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetDocumentSignature", "bstrDocumentSignature", bstrDocumentSignature);
				logger.Warn(pERr, strMessage); //@cor(26)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetDocumentTypeID(int lDocumentTypeID)
		{
			try
			{
				// The ID must lie between the minimum intrinsic ID and the maximum object ID.
				if ((int)PT_SERVERCONSTANTS.PT_MIN_INTRINSIC_OBJECTID > lDocumentTypeID || (int)PT_SERVERCONSTANTS.PT_MAX_OBJECTID < lDocumentTypeID)
				{
					ThrowException("Invalid Document Type ID", PT_RESULTCODES.PT_E_INVALIDARG);
				}
				// Examples: 0 to 50 is stored; 50 to 50 only logs and returns without marking
				// dirty; 50 to 60 is rejected because a set type ID cannot be changed.
				if (m_lDocumentTypeID == lDocumentTypeID)
				{
					logger.Info("CPTCard::SetDocumentTypeID Document Type ID already set to: " + lDocumentTypeID);
					return ;
				}

				if (0 != m_lDocumentTypeID)
				{
					ThrowException("This Card already has a Document Type ID", PT_RESULTCODES.PT_E_INVALIDARG);
				}

				m_lDocumentTypeID = lDocumentTypeID;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetDocumentTypeID", "lDocumentTypeID", (System.Int32) lDocumentTypeID);
				logger.Warn(pERr, strMessage); //@cor(27)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetDocumentURL(System.String bstrDocumentURL)
		{
			try
			{
				// Example: a 1021-character URL is rejected and 1020 characters are accepted; a
				// null URL fails on Length and is wrapped.
				if (1020 < bstrDocumentURL.Length)
				{
					ThrowException("URL exceeds maximum permitted length (" + 1020 + ").", PT_RESULTCODES.PT_E_INVALIDARG);
				}

				// assumed that sanity checks are done somewhere else and that it is safe to
				// store arbitrary protocol urls here.
				m_strURL = bstrDocumentURL;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetDocumentURL", "bstrDocumentURL", bstrDocumentURL);
				logger.Warn(pERr, strMessage); //@cor(28)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetAdminFolderID()
		{
			try
			{
				// Cards have no admin folder; this and the other not-implemented members below
				// always fail with PT_E_NOTIMPL wrapped by their catch.
				throw ThrowException("PTCard does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetAdminFolderID");
				logger.Warn(pERr, strMessage); //@cor(29)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetClassID()
		{
			// Same class ID as GetObjectClass; Import compares it with the migration element's
			// class ID.
			return (int)PT_CLASSIDS.PT_CATALOGCARD_ID;
		}

		public virtual com.dalrilia.openfoundation.util.XPDateTime GetCreated()
		{
			try
			{
				return m_dtCreated;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetCreated");
				logger.Warn(pERr, strMessage); //@cor(30)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetImageUUID()
		{
			try
			{
				return m_bstrImageUUID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetImageUUID");
				logger.Warn(pERr, strMessage); //@cor(31)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual com.dalrilia.openfoundation.util.XPDateTime GetLastModified()
		{
			try
			{
				return m_dtLastModified;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetLastModified");
				logger.Warn(pERr, strMessage); //@cor(32)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual com.dalrilia.server.IPTObjectProperties GetObjectProperties()
		{
			try
			{
				// Cards expose no object properties; callers get null.
				return null;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetObjectProperties");
				logger.Warn(pERr, strMessage); //@cor(33)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetAdminFolderID(int parm1)
		{
			try
			{
				throw ThrowException("PTCard does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetAdminFolderID", "parm1", (System.Int32) parm1);
				logger.Warn(pERr, strMessage); //@cor(34)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetImageUUID(System.String bstrImageUUID)
		{
			try
			{
				m_bstrImageUUID = bstrImageUUID;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetImageUUID", "bstrImageUUID", bstrImageUUID);
				logger.Warn(pERr, strMessage); //@cor(35)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetLastModified(com.dalrilia.openfoundation.util.XPDateTime dtLastModified)
		{
			try
			{
				// Example: with a creation time of 1000 ms, 900 ms is rejected and 2000 ms is
				// stored; the comparison uses milliseconds.
				XPDateTime newDate = dtLastModified;

				// Don't allow the last modified date to be set before
				// the created date.
				if (m_dtCreated.GetTimeInMilliSeconds() > newDate.GetTimeInMilliSeconds())
				{
					ThrowException("Trying to set an older date", PT_RESULTCODES.PT_E_INVALIDARG);
				}
				// SetDirty(true) stamps the current time, so the given date is set after it.
				SetDirty(true);
				m_dtLastModified = newDate;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetLastModified", "dtLastModified", dtLastModified);
				logger.Warn(pERr, strMessage); //@cor(36)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetDescription()
		{
			try
			{
				// GetDescription and GetLocalizedDescription return the same value from the
				// localized helper.
				return m_LocalizedObject.GetDescription();
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetDescription");
				logger.Warn(pERr, strMessage); //@cor(37)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}
		
		public virtual bool GetIsLocalized()
		{
			try
			{
				// Because this returns false, Export and Import skip their LOCALIZATION blocks for
				// cards.
				return false;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetIsLocalized");
				logger.Warn(pERr, strMessage); //@cor(38)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetLocalizedDescription()
		{
			try
			{
				return m_LocalizedObject.GetDescription();
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetLocalizedDescription");
				logger.Warn(pERr, strMessage); //@cor(39)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.Object[][] GetLocalizedDescriptions()
		{
			try
			{
				throw ThrowException("PTCard does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetLocalizedDescriptions");
				logger.Warn(pERr, strMessage); //@cor(40)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetLocalizedName()
		{
			try
			{
				return m_LocalizedObject.GetName();
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetLocalizedName");
				logger.Warn(pERr, strMessage); //@cor(41)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.Object[][] GetLocalizedNames()
		{
			try
			{
				throw ThrowException("PTCard does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetLocalizedNames");
				logger.Warn(pERr, strMessage); //@cor(42)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetName()
		{
			try
			{
				return m_LocalizedObject.GetName();
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetName");
				logger.Warn(pERr, strMessage); //@cor(43)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetPrimaryLang()
		{
			try
			{
				return m_LocalizedObject.GetPrimaryLang();
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetPrimaryLang");
				logger.Warn(pERr, strMessage); //@cor(44)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual bool GetSupportsLocalization()
		{
			try
			{
				return false;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetSupportsLocalization");
				logger.Warn(pERr, strMessage); //@cor(45)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetDescription(System.String bstrDescription)
		{
			try
			{
				System.String newDescription = bstrDescription;

				// Tabs and newlines become spaces, then FancyTrimString limits the text with 255
				// before it reaches the localized helper.
				newDescription = Global.Replace(newDescription, '\t', ' ');

				newDescription = Global.Replace(newDescription, '\n', ' ');

				newDescription = Global.FancyTrimString(newDescription, 255);

				m_LocalizedObject.SetDescription(newDescription);

				// Marks the description as user edited, so SetMappedPropertyValue stops
				// overwriting it until the flag is set again.
				m_bOverwriteDescription = false;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetDescription", "bstrDescription", bstrDescription);
				logger.Warn(pERr, strMessage); //@cor(46)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetIsLocalized(bool parm1)
		{
			try
			{
				throw ThrowException("PTCard does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetIsLocalized", "parm1", (System.Boolean) parm1);
				logger.Warn(pERr, strMessage); //@cor(47)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetLocalizedDescriptions(System.Object[][] parm1)
		{
			try
			{
				throw ThrowException("PTCard does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetLocalizedDescriptions", "parm1", parm1);
				logger.Warn(pERr, strMessage); //@cor(48)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetLocalizedNames(System.Object[][] parm1)
		{
			try
			{
				throw ThrowException("PTCard does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetLocalizedNames", "parm1", parm1);
				logger.Warn(pERr, strMessage); //@cor(49)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetName(System.String bstrName)
		{
			try
			{
				// Example: "  Report Q1  " trims to "Report Q1"; a name that is empty after
				// trimming becomes "<no title>", and one over 255 characters is cut to 255 before
				// VerifyValidName checks it.
				System.String newName = XPStringUtility.Trim(bstrName);

				newName = Global.Replace(newName, '\t', ' ');

				newName = Global.Replace(newName, '\n', ' ');

				if (newName.Length > 255)
					newName = XPStringUtility.Substring(newName, 0, 255);
				else if (0 == newName.Length)
					newName = "<no title>";

				Global.VerifyValidName(newName, 255, "");

				m_LocalizedObject.SetName(newName);

				// Marks the name as user edited, blocking later mapped updates from a crawler
				// until the flag is reset.
				m_bOverwriteName = false;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetName", "bstrName", bstrName);
				logger.Warn(pERr, strMessage); //@cor(50)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetPrimaryLang(System.String bstrPrimaryLang)
		{
			try
			{
				// Unlike name and description, the primary language is set under the synchronize
				// lock.
				lock (GetSynchronizeLock())
				{
					m_LocalizedObject.SetPrimaryLang(bstrPrimaryLang);

					SetDirty(true);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetPrimaryLang", "bstrPrimaryLang", bstrPrimaryLang);
				logger.Warn(pERr, strMessage); //@cor(51)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}


		public virtual IPTAccessList GetACL()
		{
			try
			{
				// Loads the ACL lazily from the catalog by class ID and object ID and keeps it for
				// later calls; for a new card the object ID passed is 0.
				if (null == m_spACL)
					m_spACL = m_pCatalog.GetACL((int)PT_CLASSIDS.PT_CATALOGCARD_ID, m_lObjectID);
				return m_spACL;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetACL");
				logger.Warn(pERr, strMessage); //@cor(52)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetAccessLevel()
		{
			try
			{
				return m_lAccessLevel;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetAccessLevel");
				logger.Warn(pERr, strMessage); //@cor(53)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetLastModifiedBy()
		{
			try
			{
				return m_lLastModifiedByUserID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetLastModifiedBy");
				logger.Warn(pERr, strMessage); //@cor(54)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetLockState()
		{
			try
			{
				// Public wrapper around LockState that adds logging and wrapping.
				return LockState();
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetLockState");
				logger.Warn(pERr, strMessage); //@cor(55)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetObjectID()
		{
			try
			{
				return m_lObjectID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetObjectID");
				logger.Warn(pERr, strMessage); //@cor(56)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetOwnerID()
		{
			try
			{
				return m_lOwnerID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetOwnerID");
				logger.Warn(pERr, strMessage); //@cor(57)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual IPTSession GetSession()
		{
			try
			{
				// Goes through the internal session; a card without one fails here.
				return GetInternalSession().GetSession();
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetSession");
				logger.Warn(pERr, strMessage); //@cor(58)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetSettings(int setting)
		{
			// Alias for GetServerContextSettings.
			return GetServerContextSettings(setting);
		}

		public virtual int GetServerContextSettings(int setting)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						case (int)PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING:
							return m_bUniqueNaming?1:0;
						case (int)PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_DIRTYACL:
							// Returns 1 only for a loaded ACL that is dirty; an ACL never loaded
							// reads as 0.
							return (null != m_spACL) ? ((((IPTPersist)m_spACL).GetDirty())?1:0) : (0);
						default:
							throw ThrowException("Unsupported server context setting.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetServerContextSettings", "setting", (System.Int32) setting);
				logger.Warn(pERr, strMessage); //@cor(59)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual bool LockObject()
		{
			try
			{
				// Checked in this order: already locked, newly created with no object ID yet, then
				// too little access; each case is an error rather than a false return.
				if ((int)PT_LOCKSTATES.PT_LOCKED == LockState())
				{
                    throw ThrowException("Object already locked.", PT_RESULTCODES.PT_E_OBJECTLOCKED);
				}

				if ((int)PT_LOCKSTATES.PT_NEWLYCREATED == LockState())
				{
                    throw ThrowException("New object can be locked only after storing.", PT_RESULTCODES.PT_E_OBJECTLOCKED);
				}

				if (m_lAccessLevel < (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT)
				{
					throw ThrowException("No permission to modify this object.", PT_RESULTCODES.PT_E_ACCESSDENIED);
				}

                // A null lock from PTObjectLock returns false and leaves the card unlocked; a lock
                // makes LockState report locked.
                m_spLock = PTObjectLock.LockObject(m_InternalSession, (int)PT_CLASSIDS.PT_CATALOGCARD_ID, m_lObjectID);

                if (null == m_spLock)
					return false;

				return true;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.LockObject");
				logger.Warn(pERr, strMessage); //@cor(60)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetLastModifiedBy(int lObjectID)
		{
			try
			{
				// Stores the given ID as the last modifying user and marks the card dirty;
				// persisted as LASTMODIFIEDBY.
				m_lLastModifiedByUserID = lObjectID;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetLastModifiedBy", "lObjectID", (System.Int32) lObjectID);
				logger.Warn(pERr, strMessage); //@cor(61)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetObjectID(int lObjectID)
		{
			try
			{
				// The ID can be assigned only while it is zero; assigning it moves LockState from
				// newly created to unlocked and does not mark the card dirty.
				if (0 == m_lObjectID)
				{
					m_lObjectID = lObjectID;
				}
				else
				{
					ThrowException("Already set", PT_RESULTCODES.PT_E_ACCESSDENIED);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetObjectID", "lObjectID", (System.Int32) lObjectID);
				logger.Warn(pERr, strMessage); //@cor(62)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetOwnerID(int lOwner)
		{
			try
			{
				// Requires edit access; Import depends on this when it sets the imported owner.
				if (GetAccessLevel() < (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT)
				{
					throw ThrowException("Card::put_OwnerIDL: Must have edit access to change owner", PT_RESULTCODES.PT_E_ACCESSDENIED);
				}
				m_lOwnerID = lOwner;

				SetDirty(true);
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetOwnerID", "lOwner", (System.Int32) lOwner);
				logger.Warn(pERr, strMessage); //@cor(63)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetSettings(int setting, int vValue)
		{
			// Alias for SetServerContextSettings.
			SetServerContextSettings(setting, vValue);
		}
		public virtual void SetServerContextSettings(int setting, int vValue)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						// Only automatic unique naming is writable; any nonzero value turns it on
						// and the card is marked dirty.
						case (int)PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING:
							m_bUniqueNaming = (0 != vValue);
							break;
						default:
							ThrowException("Unsupported server context setting.", PT_RESULTCODES.PT_E_INVALIDARG);
							break;
					}

					SetDirty(true);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetServerContextSettings", "setting", (System.Int32) setting, "vValue", (System.Int32) vValue);
				logger.Warn(pERr, strMessage); //@cor(64)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void UnlockObject()
		{
			try
			{
				// The card must be locked; releasing the lock and clearing m_spLock returns
				// LockState to unlocked.
				if ((int)PT_LOCKSTATES.PT_LOCKED != LockState())
				{
					ThrowException("Object not in locked state.",
						PT_RESULTCODES.PT_E_OBJECTNOTLOCKED);
				}

				m_spLock.UnlockObject();
				m_spLock = null;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.UnlockObject");
				logger.Warn(pERr, strMessage); //@cor(65)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Writes the card to a new migration element under the synchronize lock: a BASE element
		/// with identity, name, dates, owner and optionally ACLs, then a PTCARD element with
		/// document data, property values, parent folders with approval states, flags and card
		/// refresh info.
		/// </summary>
		public virtual IPTMigrationElement Export(com.dalrilia.openfoundation.util.IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					IPTMigrationElement spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession()); // Virtual Method!
					
					bool bBaseUseCDATA = true;
					// Each flag defaults to 1 when missing and counts as set only when it equals
					// exactly 1.
					bool bExportAcls = (1 == PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_EXPORT_ACLS", 1));
					bool bExportEod = (1 == PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_EXPORT_EOD", 1));
	
					IPTServerContext spContext = GetServerContext();
					// Export requires the card to be locked first; a newly created or unlocked
					// card is rejected.
					if ((int)PT_LOCKSTATES.PT_LOCKED != spContext.GetLockState())
					{
						ThrowException("PTCard.Export(): Please lock the object before exporting it.", PT_RESULTCODES.PT_E_ACCESSDENIED);
					}

					spME.BeginComplexElement("BASE", bBaseUseCDATA);
					MigrationHelpers.PXSTRING_SAVE(spME, "UUID", m_strObjectUUID);
					int dwClassID = GetClassID(); // Virtual Method!
					spME.SetClassID(dwClassID);
					MigrationHelpers.PXSTRING_SAVE(spME, "NAME", GetName());       // use accessor, to prevent negative effect of locking.
					MigrationHelpers.PXSTRING_SAVE(spME, "DESCRIPTION", GetDescription());
					MigrationHelpers.PXDATE_SAVE(spME, "CREATED", m_dtCreated);
					MigrationHelpers.PXINT_SAVE(spME, "ISLOCALIZED", (GetIsLocalized()?1:0));
					MigrationHelpers.PXSTRING_SAVE(spME, "LANG", GetPrimaryLang());
					// The owner is written as a contained-by reference so the importer can resolve
					// it as a dependency.
					int nOwner = GetServerContext(). GetOwnerID();
					MigrationReference omRef_Owner = new MigrationReference();
					omRef_Owner.SetDependencyType((int)PT_MIGRATEDEPENDENCY.PT_MIGRATEDEPENDENCY_CONTAINEDBY);
					omRef_Owner.SetClassID(1);
					omRef_Owner.SetObjectID(nOwner);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "OWNERID", omRef_Owner);

					if (bExportAcls)
					{
						// The ACL is loaded through GetACL if needed and cast to PTAccessList,
						// which writes itself into the element.
						PTAccessList pAcls = (PTAccessList)GetServerContext().GetACL();
						pAcls.Export(spME);
					}

					if (GetIsLocalized())
					{
						object[][] localizedNames = GetLocalizedNames();
						object[][] localizedDescriptions = GetLocalizedDescriptions();
						spME.BeginComplexElement("LOCALIZATION", bBaseUseCDATA);
						System.String[] arrntNode = new System.String[]{"LANG", "LOCALSTRING"};
						if (null != localizedNames)
						MigrationHelpers.PXARRAY2D_SAVE(spME, "NAMES", "ITEM", arrntNode, localizedNames);
						if (null != localizedDescriptions)
						MigrationHelpers.PXARRAY2D_SAVE(spME, "DESCRIPTIONS", "ITEM", arrntNode, localizedDescriptions);
						spME.EndComplexElement("LOCALIZATION");
					}
					spME.EndComplexElement("BASE");

                    bool bPTCardUseCDATA = bBaseUseCDATA;
					spME.BeginComplexElement("PTCARD", bPTCardUseCDATA);
                    // Data source, crawler and document type are written as references with fixed
                    // class IDs, not as plain numbers.
                    MigrationReference omRef_DataSource = new MigrationReference();
					omRef_DataSource.SetDependencyType((int)PT_MIGRATEDEPENDENCY.PT_MIGRATEDEPENDENCY_REF);
					omRef_DataSource.SetClassID(35);
					omRef_DataSource.SetObjectID(m_lDataSourceID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "DATASOURCEID", omRef_DataSource);
                    MigrationReference omRef_Crawler = new MigrationReference();
					omRef_Crawler.SetDependencyType((int)PT_MIGRATEDEPENDENCY.PT_MIGRATEDEPENDENCY_REF);
					omRef_Crawler.SetClassID(38);
					omRef_Crawler.SetObjectID(m_lCrawlerID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "CRAWLERID", omRef_Crawler);
                    MigrationReference omRef_DocumentType = new MigrationReference();
					omRef_DocumentType.SetDependencyType((int)PT_MIGRATEDEPENDENCY.PT_MIGRATEDEPENDENCY_REF);
					omRef_DocumentType.SetClassID(37);
					omRef_DocumentType.SetObjectID(m_lDocumentTypeID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "DOCUMENTTYPEID", omRef_DocumentType);
					MigrationHelpers.PXINT_SAVE(spME, "NEVERINDEX", ((m_bNEVERUpdateFullTextIndex)?1:0));
					MigrationHelpers.PXINT_SAVE(spME, "OVERWRITEDESC", ((m_bOverwriteDescription)?1:0));
					MigrationHelpers.PXINT_SAVE(spME, "OVERWRITENAME", ((m_bOverwriteName)?1:0));
					// These three values are written as simple elements, and Import reads them
					// back with ReadSimpleElementAsString.
					spME.WriteSimpleElement("IMAGEUUID", m_bstrImageUUID);
					spME.WriteSimpleElement("CONTENTLANGUAGE", m_bstrLanguage);
					spME.WriteSimpleElement("CRAWLERTAG", m_bstrCrawlerTag);
					MigrationHelpers.PXPROPERTYBAG_SAVE(spME, "DOCLOCATIONBAG", m_spDocumentLocation);
					MigrationHelpers.PXSTRING_SAVE(spME, "DOCSIGNATURE", m_strDocumentSignature);
					MigrationHelpers.PXSTRING_SAVE(spME, "DOCURL", m_strURL);

					m_pPropValues.Export(spME); // Virtual Method! (from perspective of card property values)

					int nCardID = GetObjectID(); // Virtual Method!
					IPTCatalog pCatalog = GetInternalSession().GetSession().GetCatalog();
					// Queries the catalog for every folder path holding this card.
					IPTQueryResult pPaths = pCatalog.QueryCardPaths(nCardID, true, true);
					System.Int32 nCount = pPaths.RowCount();
					MigrationReference[] aomRef_Paths = new MigrationReference[nCount];
				int dwDependencyType = (int)PT_MIGRATEDEPENDENCY.PT_MIGRATEDEPENDENCY_SUBSCRIBES;
					object[] anApprovals = new object[nCount];
					// Each row yields a folder reference and the approval state at the same index,
					// keeping PARENTFOLDERIDS and APPROVALSTATES aligned, which Import relies on.
					for (int i = 0; i < nCount; i++)
					{
						aomRef_Paths[i] = new MigrationReference();
						aomRef_Paths[i].SetDependencyType(dwDependencyType);
						aomRef_Paths[i].SetClassID(17);
					aomRef_Paths[i].SetObjectID(pPaths.ItemAsInt(i, 1073741824));
						int nPathApproval = pPaths.ItemAsInt(i, 8388608);
						anApprovals[i] = nPathApproval;
					}
					System.String[] acPath = new System.String[]{"VALUE"};
					MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "PARENTFOLDERIDS", aomRef_Paths);
					MigrationHelpers.PXARRAY1D_SAVE(spME, "APPROVALSTATES", "APPROVALSTATE", acPath, anApprovals);
					MigrationHelpers.PXINT_SAVE(spME, "FORCEREINDEX", ((m_bForceReindex)?1:0));
					MigrationHelpers.PXINT_SAVE(spME, "INSERTAPPROVED", ((m_bAddToParentsApproved)?1:0));
					MigrationHelpers.PXINT_SAVE(spME, "COMPLETEURLONSTORE", ((m_bCompleteURLOnStore)?1:0));
					spME.WriteSimpleElement("PROVIDERURLINFO", m_bstrProviderURLInfo);
					MigrationHelpers.PXINT_SAVE(spME, "DESCRIPTIONALREADYSET", ((m_bDescriptionAlreadySet)?1:0));
					MigrationHelpers.PXINT_SAVE(spME, "INDEXONSTORE", m_nIndexOnStore);
					/*Add support for migrating card refresh settings*/
					int nContextID = spContext.GetObjectID();
					// Card refresh settings come from a global refresh agent keyed by this card's
					// object ID and are saved into a nested bag under REFRESHINFO.
					IPTCardRefreshAgent pCardRefreshAgent = (IPTCardRefreshAgent)GetInternalSession().GetSession().OpenGlobalObject(10, false);
					IPTCardRefreshInfo pRefreshInfo = pCardRefreshAgent.GetCardRefreshInfo(nContextID);
					IPTPersist spRefreshInfoPersist = (IPTPersist)pRefreshInfo;
					IXPPropertyBag pBag = PortalObjectsFactory.CreatePropertyBag();
					spRefreshInfoPersist.Save(pBag);
					MigrationHelpers.PXPROPERTYBAG_SAVE(spME, "REFRESHINFO", pBag);
					spME.EndComplexElement("PTCARD");

					return spME;
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.Export", "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(pERr, strMessage); //@cor(66)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual int GetObjectClass()
		{
			try
			{
				return (int)PT_CLASSIDS.PT_CATALOGCARD_ID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetObjectClass");
				logger.Warn(pERr, strMessage); //@cor(67)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual System.String GetObjectUUID()
		{
			try
			{
				return m_strObjectUUID;
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.GetObjectUUID");
				logger.Warn(pERr, strMessage); //@cor(68)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Reads a migration element written by Export into this card under the synchronize lock.
		/// Elements are read in the same order as written, BASE then PTCARD, and the card is marked
		/// dirty at the end.
		/// </summary>
		public virtual void Import(IPTMigrationElement spME, com.dalrilia.openfoundation.util.IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					bool bUseCDATA = false;

					bool bImportAcls = (1 == PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_ACLS", 1));
					bool bImportEod = (1 == PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_EOD", 1));

					IPTServerContext spContext = GetServerContext();
					// Import works on a locked card or on a newly created one that is being
					// stored.
					if ((int)PT_LOCKSTATES.PT_LOCKED != spContext.GetLockState() && (int)PT_LOCKSTATES.PT_NEWLYCREATED != spContext.GetLockState())
					{
						ThrowException("PTCard.Import(): Please lock the object before importing it.", PT_RESULTCODES.PT_E_ACCESSDENIED);
					}

					if (bImportAcls)
					{
						int nAccessLevel = spContext.GetAccessLevel();
						// Importing ACLs needs admin access, a stricter rule than the edit level
						// for other changes.
						if (nAccessLevel < (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
						{
							ThrowException("PTCard.Import(): User does not have admin access on card id = " + GetObjectID() + " to import ACLs.", PT_RESULTCODES.PT_E_ACCESSDENIED);
						}
					}

					spME.BeginComplexElement("BASE", bUseCDATA);
					m_strObjectUUID = MigrationHelpers.PXSTRING_LOAD(spME, "UUID", m_strObjectUUID);
					int dwClassID = GetClassID();
					// The element must describe the same class ID as this card.
					if (dwClassID != spME.GetClassID())
					{
						ThrowException("PTCard.Import(): ClassID of instantiated object does not match persisted value!", -2147467259);
					}
					// Going through SetName and SetDescription applies their trimming and clears
					// both overwrite flags; the PTCARD section later reloads those flags, so the
					// imported values win.
					System.String newName = MigrationHelpers.PXSTRING_LOAD(spME, "NAME", GetName());
					SetName(newName);
					System.String newDescription = MigrationHelpers.PXSTRING_LOAD(spME, "DESCRIPTION", GetDescription());
					SetDescription(newDescription);
					m_dtCreated = MigrationHelpers.PXDATE_LOAD(spME, "CREATED", new XPDateTime());
					// Falls back to EN when the element has no LANG value.
					System.String languageCode = MigrationHelpers.PXSTRING_LOAD(spME, "LANG", "EN");
					SetPrimaryLang(languageCode);

					MigrationReference omRef_Owner = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "OWNERID");
					int newOwner = omRef_Owner.GetObjectID();
					// An owner reference of 0 becomes the importing user.
					if (0 == newOwner)
					{
						newOwner = GetInternalSession().GetSessionInfo().GetCurrentUserID();
					}
					GetServerContext().SetOwnerID(newOwner);

					if (bImportAcls)
					{
						PTAccessList spAcls = (PTAccessList)GetServerContext().GetACL();
						spAcls.Import(spME, GetInternalSession());
					}

					// read localization

					if (GetIsLocalized())
					{
						// With this class's GetIsLocalized returning false, this block is skipped
						// for cards.
						System.Object[][] localizedNames = (System.Object[][])null;
						System.Object[][] localizedDescriptions = (System.Object[][])null;

						spME.BeginComplexElement("LOCALIZATION", bUseCDATA);
						System.String[] arrntNode = new System.String[]{"LANG", "LOCALSTRING"};

						if (spME.ChildElementExists("NAMES"))
						{
							localizedNames = MigrationHelpers.PXARRAY2D_LOAD(spME, "NAMES", "ITEM", arrntNode);
						}
						if (spME.ChildElementExists("DESCRIPTIONS"))
						{
							localizedDescriptions = MigrationHelpers.PXARRAY2D_LOAD(spME, "DESCRIPTIONS", "ITEM", arrntNode);
						}
						SetLocalizedNames(localizedNames);
						SetLocalizedDescriptions(localizedDescriptions);
						spME.EndComplexElement("LOCALIZATION");
					}
					spME.EndComplexElement("BASE");

					spME.BeginComplexElement("PTCARD", bUseCDATA);
					// Only the referenced object IDs are kept; the reference class IDs are not
					// checked.
					m_lDataSourceID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "DATASOURCEID").GetObjectID();
					m_lCrawlerID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "CRAWLERID").GetObjectID();
					m_lDocumentTypeID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "DOCUMENTTYPEID").GetObjectID();
					m_bNEVERUpdateFullTextIndex = (1 == MigrationHelpers.PXINT_LOAD(spME, "NEVERINDEX", 0));
					// These flags count as true only when exactly 1 is stored, and they override
					// the cleared flags left by SetName and SetDescription above.
					m_bOverwriteDescription = (1 == MigrationHelpers.PXINT_LOAD(spME, "OVERWRITEDESC", 1));
					m_bOverwriteName = (1 == MigrationHelpers.PXINT_LOAD(spME, "OVERWRITENAME", 0));
					m_bstrImageUUID = spME.ReadSimpleElementAsString("IMAGEUUID");
					m_bstrLanguage = spME.ReadSimpleElementAsString("CONTENTLANGUAGE");
					m_bstrCrawlerTag = spME.ReadSimpleElementAsString("CRAWLERTAG");

					m_spDocumentLocation = MigrationHelpers.PXPROPERTYBAG_LOAD(spME, "DOCLOCATIONBAG", m_spDocumentLocation);
					m_strDocumentSignature = MigrationHelpers.PXSTRING_LOAD(spME, "DOCSIGNATURE", m_strDocumentSignature);
					m_strURL = MigrationHelpers.PXSTRING_LOAD(spME, "DOCURL", m_strURL);
					// A relative URL starting with _ gets this card's object ID spliced in after
					// the leading underscore. Example: _123_file.doc on card 456 becomes
					// _456_file.doc.
					if (null != m_strURL && XPStringUtility.StartsWith(m_strURL, "_"))
					{
						int n = XPStringUtility.IndexOf(m_strURL, '_', 1);
						m_strURL = "_" + XPConvert.ToString(m_lObjectID) + XPStringUtility.Substring(m_strURL, n);
					}
					m_pPropValues.Import(spME);
					// Every import forces a reindex.
					m_bForceReindex = true;

					m_arParentFolderIDs.Clear();
					// get parent ids
					MigrationReference[] aPIDs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PARENTFOLDERIDS");
					XPArrayList aApprovals = new XPArrayList();
					object[] anApprovals = null;
					bool bApprovals = false;
					if (spME.ChildElementExists("APPROVALSTATES"))
					{
						System.String[] acPath = new System.String[]{"VALUE"};
						anApprovals = MigrationHelpers.PXARRAY1D_LOAD(spME, "APPROVALSTATES", "APPROVALSTATE", acPath);
						bApprovals = true;
					}
					// Zero folder IDs are dropped together with their approval states, so
					// aApprovals stays aligned with m_arParentFolderIDs.
					for (int i = 0; i < (System.Int32) aPIDs.Length; ++i)
					{
						int nID = aPIDs[i].GetObjectID();
						if (0 != nID)
						{
						    m_arParentFolderIDs.Add(nID);
						    if (bApprovals)
						       aApprovals.Add(anApprovals[i]);
						}
					}
					// assert that this card has at least one parent
					if (0 == m_arParentFolderIDs.GetSize())
					{
						// With no usable folder the card falls back to folder ID 2, and any
						// imported approval states are then not applied.
						m_arParentFolderIDs.Add(2);
					}
					// if the server is currently in the process of storing a card
					// then the approval info has been migrated already via the
					// catalog.import method and is in the database.
					else if (bApprovals && (int)PT_LOCKSTATES.PT_NEWLYCREATED != spContext.GetLockState())
					{
						// Writes each approval state to the catalog for the folder at the same
						// index.
						PTCatalog spCat = new PTCatalog(GetInternalSession());
						int xserverID = spContext.GetObjectID();
						{
							for (int i = 0; i < aApprovals.GetSize(); ++i)
							{
								int nFolder = XPConvert.ToInteger(m_arParentFolderIDs.GetElement(i));
								int nStatus = XPConvert.ToInteger(aApprovals.GetElement(i));
								spCat.SetApprovalState(nFolder, xserverID, nStatus);
							}
						}
					}
					m_bAddToParentsApproved = (1 == MigrationHelpers.PXINT_LOAD(spME, "INSERTAPPROVED", m_bAddToParentsApproved?1:0));
					m_bCompleteURLOnStore = (1 == MigrationHelpers.PXINT_LOAD(spME, "COMPLETEURLONSTORE", m_bCompleteURLOnStore?1:0));
					m_bstrProviderURLInfo = spME.ReadSimpleElementAsString("PROVIDERURLINFO");
					m_bDescriptionAlreadySet = (1 == MigrationHelpers.PXINT_LOAD(spME, "DESCRIPTIONALREADYSET", m_bDescriptionAlreadySet?1:0));
					// Import always sets index-on-store to 1, whatever the element contains.
					m_nIndexOnStore = 1;
					// Refresh info is applied only to a card that already has an object ID; the
					// agent receives the bag as XML keyed by that ID.
					if ((int)PT_LOCKSTATES.PT_NEWLYCREATED != spContext.GetLockState())
					{
						IXPPropertyBag pBag = PortalObjectsFactory.CreatePropertyBag();
						pBag = MigrationHelpers.PXPROPERTYBAG_LOAD(spME, "REFRESHINFO", pBag);
						int nContextID = GetObjectID();
						IPTCardRefreshAgent pCardRefreshAgent = (IPTCardRefreshAgent)GetInternalSession().GetSession().OpenGlobalObject(10, false);
						pCardRefreshAgent.SetCardRefreshInfo(nContextID, pBag.SaveToXML(0));
					}
					spME.EndComplexElement("PTCARD");
					SetDirty(true);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.Import", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(pERr, strMessage); //@cor(69)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		public virtual void SetObjectUUID(System.String bstrUUID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_strObjectUUID = bstrUUID;
					SetDirty(true);
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.SetObjectUUID", "bstrUUID", bstrUUID);
				logger.Warn(pERr, strMessage); //@cor(70)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Locks the card if it is unlocked, stores it, then unlocks it.
		/// </summary>
		public virtual void StoreObject()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					IPTServerContext spContext = GetServerContext();
					if ((int)PT_LOCKSTATES.PT_UNLOCKED == spContext.GetLockState())
					{
						spContext.LockObject();
					}
					((IPTStorable)spContext).Store();
					// UnlockObject requires the locked state, so a card that began newly created
					// depends on what Store leaves behind.
					spContext.UnlockObject();
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.StoreObject");
				logger.Warn(pERr, strMessage); //@cor(71)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		/// <summary>
		/// Checks lock state and parent folders, then stores only when GetDirty is true; a clean
		/// card returns without contacting the catalog.
		/// </summary>
		public virtual void Store()
		{
			try
			{
                int state = LockState();
                if ((int)PT_LOCKSTATES.PT_NEWLYCREATED != state && (int)PT_LOCKSTATES.PT_LOCKED != state)
                {
                    ThrowException( "Card not locked.", PT_RESULTCODES.PT_E_OBJECTNOTLOCKED);
                } 

                if ((int)PT_LOCKSTATES.PT_NEWLYCREATED == state)
				{
                    int n_Parent_Folder_Ids = m_arParentFolderIDs.GetSize();
                    // A new card needs at least one parent folder before it can be stored.
                    if( !( n_Parent_Folder_Ids > 0 ) )
                    {
                        ThrowException("No parent folders have been set.  At least one parent folder must be specified for new cards.  Use card setting PT_CARD_PARENTFOLDERIDS.", -2147467259);
                    } 
				}

				if (GetDirty())
				{
					// Re-marking dirty stamps m_dtLastModified with the current time just before
					// the catalog writes the card.
					SetDirty(true);
				
					try
					{
						// PTCatalog.StoreCard does the actual write using this card's state.
						m_pCatalog.StoreCard(this);
					}
					catch (XPException pERr)
					{
						// On an XPException from the catalog, a held lock is released before
						// rethrowing, so a failed store does not leave the card locked.
						IPTServerContext spContext = GetServerContext();
						if ((int)PT_LOCKSTATES.PT_LOCKED == spContext.GetLockState())
						{
							spContext.UnlockObject();
						}
						throw new XPException(pERr);
					}
				}
			}
			catch (System.Exception pERr)
			{
				System.String strMessage = Global.DescribeFuncForError(pERr, "PTCard.Store");
				logger.Warn(pERr, strMessage); //@cor(77)
				throw XPException.GetInstance(strMessage, pERr);
			}
		}

		//============================================================
		// Public properties
		
		public virtual IPTCatalog GetCatalog()
		{
			// Returns the catalog given to the constructor.
			return m_pCatalog;
		}

		public virtual InternalSession GetInternalSession()
		{
			return m_InternalSession;
		}
		public virtual IPTServerContext GetServerContext()
		{
			// The card is its own server context, but only while it has a session; without one
			// this returns null.
			return null == m_InternalSession ? null : this;
		}

		// end of public properties section
		//============================================================

		// convenience method - to avoid NULL checks in other code
		//
		public virtual void CheckSessionAvailable()
		{
			// Guard used by Refresh, raising PT_E_SESSIONNOTAVAILABLE when the card has no
			// internal session.
			if (null == GetInternalSession())
			{
				ThrowException("Session not available.", PT_RESULTCODES.PT_E_SESSIONNOTAVAILABLE);
			}
		}


		public virtual int LockState()
		{
			// Derived on each call with no stored state: object ID 0 gives newly created, else no
			// held lock gives unlocked, else locked.
			if (0 == m_lObjectID)
				return (int)PT_LOCKSTATES.PT_NEWLYCREATED;
			if (null == m_spLock)
				return (int)PT_LOCKSTATES.PT_UNLOCKED;
			return (int)PT_LOCKSTATES.PT_LOCKED;
		}

		public virtual bool GetReadOnly()
		{
			return m_bReadOnly;
		}
		public virtual void SetReadOnly(bool bReadOnly)
		{
			m_bReadOnly = bReadOnly;
		}

		public virtual void GetMappedPropertyIDs(com.dalrilia.openfoundation.util.XPArrayList arPropertyIDs)
		{
			// Appends the nine intrinsic property IDs that are stored in card fields to the
			// caller's list; they match the mapped cases in IsMappedProperty.
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_OBJECTNAME);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_OBJECTIMAGEUUID);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_DOCUMENTTYPEID);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_DOCUMENTURL);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_CONTENTLANGUAGE);
			arPropertyIDs.Add((int) PT_INTRINSICS.PT_PROPERTY_CRAWLERTAG);
		}
		
		public virtual bool IsMappedProperty(int nPropertyID)
		{
			// Asks the two-value overload and keeps only the mapped flag.
			bool bIsMapped = this.IsMappedProperty(nPropertyID, false)[0];
			return bIsMapped;
		}
		/// <summary>
		/// Returns two flags, mapped and read-only; only name and summary can be writable, and only
		/// when the caller passes true.
		/// </summary>
		public virtual bool[] IsMappedProperty(int nPropertyID, bool pbReadOnlyValue)
		{
			bool bIsMapped = false;
			bool bIsReadOnly = true;

			switch (nPropertyID)
			{
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTNAME:  
                case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY:  
					bIsReadOnly = false;
					bIsMapped = true;
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED:  
                case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED:  
                case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTIMAGEUUID:  
                case (int)PT_INTRINSICS.PT_PROPERTY_DOCUMENTURL:  
                case (int)PT_INTRINSICS.PT_PROPERTY_DOCUMENTTYPEID:  
                case (int)PT_INTRINSICS.PT_PROPERTY_CONTENTLANGUAGE:  
                case (int)PT_INTRINSICS.PT_PROPERTY_CRAWLERTAG:  
					bIsMapped = true;
					break;
				default:
					break;
			}
			// Examples: name with false gives mapped and read-only; name with true gives mapped
			// and writable; created with true gives mapped and read-only; an unknown ID gives not
			// mapped and read-only.
			if (!bIsMapped || !pbReadOnlyValue)
				bIsReadOnly = true;

			bool[] result = new bool[]{(bool) bIsMapped, (bool) bIsReadOnly};
			return result;
		}

		public virtual System.Object GetMappedPropertyValue(int nPropertyID)
		{
			System.Object vValue;

			// Reads each mapped property through its public getter, so the usual wrapping applies.
			switch (nPropertyID)
			{
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTNAME:
					vValue = GetName();
					break;
                    case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY:
					vValue = GetDescription();
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED:
					vValue = GetCreated();
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED:
					vValue = GetLastModified();
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTIMAGEUUID:
					vValue = GetImageUUID();
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_DOCUMENTURL:
					// Returns the resolved URL, with the session prefix added to a relative URL,
					// not the raw stored value.
					vValue = GetDocumentURL();
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_DOCUMENTTYPEID:
					vValue = GetDocumentTypeID();
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_CONTENTLANGUAGE:
					vValue = GetContentLanguage();
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_CRAWLERTAG:
					vValue = GetCrawlerTag();
					break;
				default:
					// Reaching the default means the ID is not in the mapped set; it is rejected
					// as an invalid argument.
					OpenCode.Assert(!IsMappedProperty(nPropertyID));
					throw ThrowException("Not a mapped property.", PT_RESULTCODES.PT_E_INVALIDARG);
			}
			return vValue;
		}

		/// <summary>
		/// Writes a mapped property through the matching setter; no lock is taken and a value of
		/// the wrong type fails on the cast.
		/// </summary>
		public virtual void SetMappedPropertyValue(int nPropertyID, System.Object vValue)
		{
			System.Object newValue = vValue;

			switch (nPropertyID)
			{
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTNAME:
					// Only a name not edited by the user is replaced; SetName clears the flag, so
					// it is set back to true afterwards.
					if (m_bOverwriteName)
					{
						System.String name = (System.String)newValue;
						// Null or empty becomes "<no title>" here, before SetName trims the value.
						if(null == name || 0 == name.Length)
							name = "<no title>";

						SetName(name);
						// after beeing set to user_set, reset it to overwriteable
						m_bOverwriteName = true;
					}
					else
					{
						logger.Info("PTCard::SetMappedPropertyValue, not changing card name (of card with name: {1} and objectid: {0}) because the name has been user edited.", (long) m_lObjectID, GetName()); //@cor(81)
					}
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY:
					// SetDescription clears m_bOverwriteDescription, so the flag is restored after
					// the call.
					if (m_bOverwriteDescription)
					{
						SetDescription((System.String)newValue);
						// after being set to user_set, reset it to overwriteable
						m_bOverwriteDescription = true;
					}
					else
					{
						logger.Info("PTCard::SetMappedPropertyValue, not changing card description (of card with name: {1} and objectid: {0}) because the description has been user edited.", (long) m_lObjectID, GetName()); //@cor(82)
					}
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_DOCUMENTURL:
					SetDocumentURL((System.String)newValue);
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_CONTENTLANGUAGE:
					SetContentLanguage((System.String)newValue);
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_CRAWLERTAG:
					SetCrawlerTag((System.String)newValue);
					break;
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED:
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED:
				case (int)PT_INTRINSICS.PT_PROPERTY_DOCUMENTTYPEID:
				case (int)PT_INTRINSICS.PT_PROPERTY_OBJECTIMAGEUUID:
					// Created, last-modified, document type and image UUID are readable as mapped
					// properties but cannot be written this way.
					throw ThrowException("Cannot modify read only property.", PT_RESULTCODES.PT_E_ACCESSDENIED);
				default:
					OpenCode.Assert(!IsMappedProperty(nPropertyID));
					throw ThrowException("Not a mapped property.", PT_RESULTCODES.PT_E_INVALIDARG);
			}
		}

		//============================================================
		// Class (non interface methods) 

		public static bool IsRelativeDocURL(System.String pszDocURL)
		{
			// Example: /docs/a.pdf and _123_x are relative; a URL with a scheme or a null URL is
			// not.
			return null != pszDocURL && (XPStringUtility.StartsWith(pszDocURL, "/") || XPStringUtility.StartsWith(pszDocURL, "_"));
		}

		public static System.String MakeNonRelativeDocURL(System.String pszPrefix, System.String pszURL)
		{
			// Joins by plain concatenation with no separator added, so the prefix and URL must
			// supply their own slashes; a null or empty prefix returns the URL as given.
			if (null == pszPrefix || 0 == pszPrefix.Length)
				return pszURL;

			return pszPrefix + pszURL;
		}
	}
}
