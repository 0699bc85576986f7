/*
 * Represents a sub-portal's settings (header and footer IDs, access types, first-page choice,
 * navigation scheme, mandatory-links folder, stylesheet and layout options) and moves them between
 * memory, a property bag and a migration element. Serialize writes or reads the fields under fixed
 * key names. Export and Import convert them to and from a "PTSUBPORTAL" element, turning object
 * IDs into migration references. Each setter takes the object's synchronize lock, some check the
 * current user's access first, and each marks the object dirty. Every public method logs a failure
 * and rethrows it wrapped in an XPException that describes the call.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.community
{
	public class PTSubPortal : PTBaseObject, IPTSubPortal
	{
		/// <summary>
		/// These three keys are prefixes; Export and Import append an entry index to them, giving
		/// "LAYOUTFOLDER0", "LAYOUTID0" and so on, one set per layout entry.
		/// </summary>
		private const string LAYOUT_FOLDER_ID = "LAYOUTFOLDER";

		private const string LAYOUT_ID = "LAYOUTID";

		private const string LAYOUT_OVERRIDE = "LAYOUTOVERRIDE";

		int m_nHeaderID;

		int m_nFooterID;

		int m_nAccessType;

		/// <summary>
		/// Selects how the first page is chosen; Export writes a first-page reference only when
		/// this is 2 or 4, and SetDefaultFirstPage refuses to run while it is 1.
		/// </summary>
		int m_nDefaultFirstPageType;

		int m_nFirstPageID;

		int m_nNavigationScheme;

		int m_nMandatoryLinksID;

		int m_nRRAccessType;

		string m_strStyleSheet = null;

		/// <summary>
		/// A new object starts with layout enabled, but a loaded bag without "LAYOUTMODE" turns
		/// this off, because Serialize loads that key with a default of 0.
		/// </summary>
		bool m_bLayoutEnabled = true;

		/// <summary>
		/// Comma-separated "folder:layout" pairs, the form Import builds, such as "5:9,7:-1"; the
		/// setter stores any string unchecked, and Export parses it through SubPortalUtils.
		/// </summary>
		string m_strLayoutOptions = null;

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTSubPortal));

		public PTSubPortal(	IInternalManagedObjectServerContext sc,
									InternalSession internalSession) : base(sc, internalSession)
		{
			// A new sub-portal has a placeholder name and an empty description, and is marked
			// dirty so it is treated as changed even before any setter runs.
			SetName("New SubPortal");
			SetDescription("");
			SetDirty(true);
		}

		//java2vb comment: This method is an override to an inherited class.
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			// The base class handles its own fields first, in both directions, so base and
			// sub-portal keys share one bag.
			base.Serialize(spBag, bStoring);

			if (bStoring)
			{
				PTBasePersist.PXINT_SAVE(spBag, "HEADERID", m_nHeaderID);
				PTBasePersist.PXINT_SAVE(spBag, "FOOTERID", m_nFooterID);
				PTBasePersist.PXINT_SAVE(spBag, "ACCESSTYPE", m_nAccessType);
				PTBasePersist.PXINT_SAVE(spBag, "FIRSTPAGETYPE", m_nDefaultFirstPageType);
				PTBasePersist.PXINT_SAVE(spBag, "FIRSTPAGEID", m_nFirstPageID);
				PTBasePersist.PXINT_SAVE(spBag, "NAVIGATIONSCHEME", m_nNavigationScheme);
				PTBasePersist.PXINT_SAVE(spBag, "MANDATORYLINKSID", m_nMandatoryLinksID);
				PTBasePersist.PXINT_SAVE(spBag, "RRACCESSTYPE", m_nRRAccessType);
				PTBasePersist.PXSTRING_SAVE(spBag, "STYLESHEET", m_strStyleSheet);
				PTBasePersist.PXINT_SAVE(spBag, "LAYOUTMODE", XPConvert.ToInteger(m_bLayoutEnabled));
				PTBasePersist.PXSTRING_SAVE(spBag, "LAYOUTOPTIONS", m_strLayoutOptions);
			}
			else
			{
				// On load, a missing key gives 0 for the IDs, access types and navigation scheme
				// and an empty string for the stylesheet, so a null stylesheet that was saved may
				// come back as "".
				m_nHeaderID =
					PTBasePersist.PXINT_LOAD(spBag,"HEADERID", 0);

				m_nFooterID =
					PTBasePersist.PXINT_LOAD(spBag,"FOOTERID", 0);

				m_nAccessType =
					PTBasePersist.PXINT_LOAD(spBag,"ACCESSTYPE", 0);

				// The first-page type defaults to 1 here, whereas Import defaults the same key to
				// 0.
				m_nDefaultFirstPageType =
					PTBasePersist.PXINT_LOAD(spBag,"FIRSTPAGETYPE",
					1);

				m_nFirstPageID =
					PTBasePersist.PXINT_LOAD(spBag,"FIRSTPAGEID", 0);

				m_nNavigationScheme =
					PTBasePersist.PXINT_LOAD(spBag,"NAVIGATIONSCHEME", 0);

				m_nMandatoryLinksID =
					PTBasePersist.PXINT_LOAD(spBag,"MANDATORYLINKSID", 0);

				m_nRRAccessType =
					PTBasePersist.PXINT_LOAD(spBag,"RRACCESSTYPE", 0);

				m_strStyleSheet =
					PTBasePersist.PXSTRING_LOAD(spBag,"STYLESHEET", "");

				// The flag is stored as an integer, so it is converted back to a boolean; a
				// missing value gives 0 and therefore false.
				m_bLayoutEnabled = XPConvert.ToBoolean(PTBasePersist.PXINT_LOAD(spBag,"LAYOUTMODE", 0));
				m_strLayoutOptions = PTBasePersist.PXSTRING_LOAD(spBag,"LAYOUTOPTIONS", "");
			}
		}

		//java2vb comment: This method is an override to an inherited class.
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			IPTMigrationElement spME;

			bool toplevel = true;
			
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					// The element is created and filled while holding the object's lock, so
					// setters on other threads cannot change fields partway through an export.
					spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());

					toplevel = true;
					// The base fields are exported before the "PTSUBPORTAL" element is opened,
					// which is the same order Import reads them in.
					ExportBasic(spME, pMigrationConfigBag);

					spME.BeginComplexElement("PTSUBPORTAL", toplevel);

					// Header and footer are always written as references, even when the ID is 0,
					// because Import loads both without first checking that they exist.
					MigrationReference refUD = new MigrationReference(1, 43, m_nHeaderID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "HEADERID", refUD);

					MigrationReference refFooter = new MigrationReference(1, 43, m_nFooterID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "FOOTERID", refFooter);

					MigrationHelpers.PXINT_SAVE(spME, "ACCESSTYPE", m_nAccessType);

					MigrationHelpers.PXINT_SAVE(spME, "FIRSTPAGETYPE", m_nDefaultFirstPageType);
					// Only types 2 and 4 carry a first-page reference, each built with a different
					// class number; for any other type no "FIRSTPAGEID" is written, so after a
					// round trip Import sets the page ID to 0.
					if(2 == m_nDefaultFirstPageType)
					{
						MigrationReference refPNS = new MigrationReference(1, 512, m_nFirstPageID);
						MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "FIRSTPAGEID", refPNS);
					}
					else if(4 == m_nDefaultFirstPageType)
					{
						MigrationReference refAP = new MigrationReference(1, 17, m_nFirstPageID);
						MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "FIRSTPAGEID", refAP);
					}

					MigrationHelpers.PXINT_SAVE(spME, "NAVIGATIONSCHEME", m_nNavigationScheme);

					MigrationReference refML = new MigrationReference(1, 515, m_nMandatoryLinksID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "MANDATORYLINKSID", refML);

					MigrationHelpers.PXINT_SAVE(spME, "RRACCESSTYPE", m_nRRAccessType);

					MigrationHelpers.PXSTRING_SAVE(spME, "STYLESHEET", m_strStyleSheet);

					// 10.1.4 - Save out the layout options
					MigrationHelpers.PXINT_SAVE(spME, "LAYOUTMODE", XPConvert.ToInteger(m_bLayoutEnabled));

					// The table maps folder-ID strings to layout-ID strings; both are converted to
					// integers below.
					XPHashtable hashLayouts = SubPortalUtils.ConvertLayoutOptionsToTable(m_strLayoutOptions);
					
					IXPEnumerator keys = hashLayouts.GetKeys();
					// The index runs from 0 with no gaps, which Import needs because it stops at
					// the first missing "LAYOUTFOLDER" index.
					int i = 0;
					while(keys.MoveNext())
					{
						string strFolderID = (string)keys.GetCurrent();
						int nFolderID = XPConvert.ToInteger(strFolderID);
						int nLayoutID = XPConvert.ToInteger(hashLayouts.GetElement(strFolderID));
						
						// Save the values out.
						MigrationHelpers.PXINT_SAVE(spME, LAYOUT_FOLDER_ID + i, nFolderID);

						// A real layout is written as a reference so it can be remapped on import,
						// while -1 is written as a plain override integer. For example, folder 5
						// with layout 9 gives LAYOUTFOLDER0=5 and a LAYOUTID0 reference, and
						// folder 7 with -1 gives LAYOUTFOLDER1=7 and LAYOUTOVERRIDE1=-1.
						if(-1 != nLayoutID)
						{
							MigrationReference refLayout = new MigrationReference(1, 47, nLayoutID);
							MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, LAYOUT_ID + i, refLayout);
						}
						else
						{
							MigrationHelpers.PXINT_SAVE(spME, LAYOUT_OVERRIDE + i, nLayoutID);
						}

						i++;
					}


					// Looks up the guest login linked to this sub-portal's object ID; a result of
					// 0 means there is none, and then no "GUESTLOGIN" entry is written.
					IPTGuestLoginManager gurdguard = (IPTGuestLoginManager) GetInternalSession().GetSession().GetGuestLogins();
					int nGuestID = gurdguard.GetGuestLoginIDFromSubPortalID(GetServerContext().GetObjectID());
					if (0 != nGuestID)
					{
						MigrationReference refGurds = new MigrationReference(32, 520, nGuestID);
						MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "GUESTLOGIN", refGurds);
					}

					spME.EndComplexElement("PTSUBPORTAL");
					return spME;
				}
			}
			catch(Exception e)
			{
				// Any failure, including one raised while building the element, is logged with the
				// config bag included and rethrown wrapped, so callers never receive a partly
				// filled element.
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.Export", "pMigrationConfigBag",pMigrationConfigBag);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		//java2vb comment: This method is an override to an inherited class.
		public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			bool toplevel = false;

			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					toplevel = false;
					// The base fields are read before the "PTSUBPORTAL" element is entered, which
					// mirrors the order Export wrote them in.
					ImportBasic(spME, pMigrationConfigBag);

					spME.BeginComplexElement("PTSUBPORTAL", toplevel);

					// Each reference's object ID is taken directly; the header, footer and
					// mandatory-links entries are expected to be present, as Export always writes
					// them.
					MigrationReference refUD = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "HEADERID");
					m_nHeaderID = refUD.GetObjectID();

					MigrationReference refFooter = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "FOOTERID");
					m_nFooterID = refFooter.GetObjectID();

					m_nAccessType = MigrationHelpers.PXINT_LOAD(spME, "ACCESSTYPE", 0);

					// The type is read without checking the page ID, so a type of 1 combined with
					// a stored page ID is accepted here even though SetDefaultFirstPage would
					// reject that pair.
					m_nDefaultFirstPageType =
						MigrationHelpers.PXINT_LOAD(spME, "FIRSTPAGETYPE",
						0);

					// Exported data has "FIRSTPAGEID" only for types 2 and 4; when it is absent
					// the page ID is reset to 0 instead of keeping its previous value.
					if (spME.ChildElementExists("FIRSTPAGEID"))
					{
						MigrationReference refPNS =
							MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "FIRSTPAGEID");
						m_nFirstPageID = refPNS.GetObjectID();
					}
					else
					{
						m_nFirstPageID = 0;
					}
					

					m_nNavigationScheme =
						MigrationHelpers.PXINT_LOAD(spME, "NAVIGATIONSCHEME", 0);

					MigrationReference refML =
						MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "MANDATORYLINKSID");
					m_nMandatoryLinksID = refML.GetObjectID();

					m_nRRAccessType = MigrationHelpers.PXINT_LOAD(spME, "RRACCESSTYPE", 0);

					// When the element has no "STYLESHEET", the current stylesheet is kept rather
					// than cleared.
					if (spME.ChildElementExists("STYLESHEET"))
					{
						m_strStyleSheet = MigrationHelpers.PXSTRING_LOAD(spME, "STYLESHEET", null);
					}
					
					// 10.1.4 - Load the layout options
					m_bLayoutEnabled = XPConvert.ToBoolean(MigrationHelpers.PXINT_LOAD(spME, "LAYOUTMODE", 0));

					// The layout options string is rebuilt from scratch, so after import it holds
					// only the entries read here and is empty when there are none.
					XPStringBuilder sbLayoutOptions = new XPStringBuilder();
					int i = 0;

					// Reading stops at the first missing folder index; an entry whose folder ID
					// reads back as -1 is skipped, but the index still advances.
					while(spME.ChildElementExists(LAYOUT_FOLDER_ID + i))
					{
						int nFolderID = MigrationHelpers.PXINT_LOAD(spME, LAYOUT_FOLDER_ID + i, -1);
						if(-1 != nFolderID)
						{
							MigrationReference refLayout = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, LAYOUT_ID + i);
							int nLayoutID = refLayout.GetObjectID();
							// A reference with class ID -1 means the layout is taken from the
							// "LAYOUTOVERRIDE" integer instead, which defaults to -999 when that
							// key is absent as well.
							if(-1 == refLayout.GetClassID())
							{
								nLayoutID = MigrationHelpers.PXINT_LOAD(spME, LAYOUT_OVERRIDE + i, -999);
							}
							// An entry resolved to -999 is left out. For example, folder 5 with
							// reference 9 and folder 7 with override -1 produce "5:9,7:-1".
							if(-999 != nLayoutID)
							{
								// A comma is added only before the second and later pairs, so the
								// string never starts or ends with one.
								if(sbLayoutOptions.GetLength() > 0)
								{
									sbLayoutOptions.Append(',');
								}
								sbLayoutOptions.Append(nFolderID);
								sbLayoutOptions.Append(':');
								sbLayoutOptions.Append(nLayoutID);
							}

						}
						i++;
					}

					m_strLayoutOptions = sbLayoutOptions.ToString();

					spME.EndComplexElement("PTSUBPORTAL");
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.Import", "spME", spME, 
					"pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public override int GetClassID()
		{
			string errorString;
			try
			{
				// The class identifier is a fixed value for every sub-portal instance.
				return 8;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetClassID");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}


		public virtual int GetHeaderID()
		{
			string errorString;
			try
			{
				return m_nHeaderID;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetHeaderID");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetHeaderID(int nHeaderID)
		{
			IPTObjectManager objectManager;

			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					// An ID of 0 clears the header and skips the access check. Any other ID must
					// be accessible to the current user at the given level; if it is not, the
					// method throws before changing the field or marking the object dirty.
					if (0 != nHeaderID)
					{
						objectManager = GetInternalSession().GetSession().GetGadgets();
						if (!objectManager.IsObjectAccessible(nHeaderID,
							GetInternalSession().GetSessionInfo().GetCurrentUserID(),
							3))
						{
							ThrowException("Error: current user does not have sufficient access to select Header of id " + nHeaderID,
								-2147205086);
						}
					}

					// The field is assigned only after the check has passed, inside the same lock.
					m_nHeaderID = nHeaderID;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetHeaderID", "nHeaderID", nHeaderID);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual int GetFooterID()
		{
			string errorString;
			try
			{
				return m_nFooterID;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetFooterID");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetFooterID(int nFooterID)
		{
			IPTObjectManager objectManager;

			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					// Follows the same rule as SetHeaderID: 0 skips the check, and a failed check
					// leaves the footer unchanged.
					if (0 != nFooterID)
					{
						objectManager = GetInternalSession().GetSession().GetGadgets();
						if (!objectManager.IsObjectAccessible(nFooterID,
							GetInternalSession().GetSessionInfo().GetCurrentUserID(),
							3))
						{
							ThrowException("Error: current user does not have sufficient access to select Footer of id " + nFooterID,
								-2147205086);
						}
					}

					m_nFooterID = nFooterID;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetFooterID", "nFooterID", nFooterID);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual int GetAccessType()
		{
			string errorString;
			try
			{
				return m_nAccessType;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetAccessType");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetAccessType(int nAccessType)
		{
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_nAccessType = nAccessType;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetAccessType", "nAccessType", nAccessType);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual int GetDefaultFirstPageType()
		{
			string errorString;
			try
			{
				return m_nDefaultFirstPageType;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetDefaultFirstPageType");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetDefaultFirstPageType(int nDefaultFirstPageType)
		{
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					// Changing the type does not clear the stored page ID.
					m_nDefaultFirstPageType = nDefaultFirstPageType;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetDefaultFirstPageType", "nDefaultFirstPageType", nDefaultFirstPageType);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual int GetDefaultFirstPage()
		{
			string errorString;
			try
			{
				return m_nFirstPageID;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetDefaultFirstPage");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetDefaultFirstPage(int nFirstPageID)
		{
			string errorString;
			try
			{
				// Callers need to set a first-page type other than 1 before calling this method;
				// with type 1 it throws and the page ID stays unchanged.
				if (1 == m_nDefaultFirstPageType)
				{
					ThrowException("Default MyPages access does not have a first page", -2147024809);
				}

				lock (GetSynchronizeLock())
				{
					m_nFirstPageID = nFirstPageID;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetDefaultFirstPage", "nFirstPageID", nFirstPageID);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual int GetNavigationScheme()
		{
			string errorString;
			try
			{
				return m_nNavigationScheme;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetNavigationScheme");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetNavigationScheme(int nNavigationScheme)
		{
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_nNavigationScheme = nNavigationScheme;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetNavigationScheme", "nNavigationScheme", nNavigationScheme);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual int GetMandatoryLinksID()
		{
			string errorString;
			try
			{
				return m_nMandatoryLinksID;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetMandatoryLinksID");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetMandatoryLinksID(int nMandatoryLinksID)
		{
			IPTObjectManager siteMapFolderManager;

			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					// Uses the same rule as the header and footer, except that the ID is checked
					// against the site map folder manager instead.
					if (0 != nMandatoryLinksID)
					{
						siteMapFolderManager = GetInternalSession().GetSession().GetSiteMapFolders();
						if (!siteMapFolderManager.IsObjectAccessible(nMandatoryLinksID, GetInternalSession().GetSessionInfo().GetCurrentUserID(), 3))
						{
							ThrowException("Error: current user does not have sufficient access to select Mandatory Links (Sitemap folder of id " + nMandatoryLinksID,
								-2147205086);
						}
					}

					m_nMandatoryLinksID = nMandatoryLinksID;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetMandatoryLinksID", "nMandatoryLinksID", nMandatoryLinksID);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual int GetRelatedResourcesAccessType()
		{
			string errorString;
			try
			{
				return m_nRRAccessType;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetRelatedResourcesAccessType");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetRelatedResourcesAccessType(int nRRAccessType)
		{
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_nRRAccessType = nRRAccessType;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetRelatedResourcesAccessType", "nRRAccessType", nRRAccessType);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual string GetStyleSheet()
		{
			string errorString;
			try
			{
				return m_strStyleSheet;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetStyleSheet");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual void SetStyleSheet(string strStyleSheet)
		{
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_strStyleSheet = strStyleSheet;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetStyleSheet", "strStyleSheet", strStyleSheet);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		// 10.1.4 - Gets whether or not layout management is enabled.
		public virtual bool GetLayoutEnabled()
		{
			string errorString;
			try
			{
				return m_bLayoutEnabled;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetLayoutEnabled");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		// 10.1.4 - Allows someone to set layout management on or off.
		public virtual void SetLayoutEnabled(bool bEnabled)
		{
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_bLayoutEnabled = bEnabled;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetLayoutEnabled", "bEnabled", bEnabled);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		// 10.1.4 - Retrieves the layout options from the subportal.
		public virtual string GetLayoutOptions()
		{
			string errorString;
			try
			{
				return m_strLayoutOptions;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.GetLayoutOptions");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		// 10.1.4 - Allows someone to set the layout options for the subportal.
		public virtual void SetLayoutOptions(string _Options)
		{
			string errorString;
			try
			{
				lock(GetSynchronizeLock())
				{
					// The value is stored exactly as given, with no parsing, so a malformed string
					// only shows up when Export converts it to a table.
					m_strLayoutOptions = _Options;

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.SetLayoutOptions", "_Options", _Options);
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}

		public virtual IPTQueryResult QueryAdminFolders()
		{
			int[]		Metadata;

			PTQueryResult objQueryResult;
			IOKDBCursor objCursor;
			InternalSession intSession;
			IOKDBResultSet rs;
			object[][] Results;

			string errorString;
			try
			{
				intSession = GetInternalSession();

				// Runs a named query from the package's SQL table, bound to this sub-portal's
				// object ID as parameter 0.
				objCursor = intSession.CreateCursor(CommPkgSQL.GetQuery("SUBPORTALSQL_QUERY_SUBPORTAL_FOLDERS"));

				objCursor.SetInt(0, GetServerContext().GetObjectID());

				rs = objCursor.Open(-1);

				// Reshapes the database rows into the object-array form that PTQueryResult and the
				// localizer work on.
				Results = Global.InvertToPortalResultSet(rs);

				// Localize name and description
				PTLocalizedStrings.LocalizeColumnInArray(Results, 
					20, 0,
					2, 1, intSession);

				// These three values are passed unchanged to PTQueryResult as the result's
				// metadata along with the localized rows.
				Metadata = new int[3];
				Metadata[0] = 1; 
				Metadata[1] = 16; 
				Metadata[2] = 8;
				objQueryResult = new PTQueryResult(Metadata, Results);

				return objQueryResult;
			}
			catch(Exception e)
			{
				errorString = Global.DescribeFuncForError(e, "PTSubPortal.QueryAdminFolders");
                logger.Warn(e, errorString);
				throw XPException.GetInstance(errorString, e);
			}
		}
	}
}
