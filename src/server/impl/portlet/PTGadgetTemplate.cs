/*
 * Turns a stored portlet template into new portlet objects and keeps the template's own type,
 * migration format and database mapping consistent. PTGadgetTemplate.CreateGadgetInstance checks
 * the session, the target folder and the caller's rights. It then copies the template's saved
 * properties into a fresh PTGadget and gives that gadget its own identity, folder, type and name.
 * PTGadgetTemplateManager loads and stores templates through OMGadgetTemplateSchema, and its
 * CheckUserAccessToSingleObject result decides whether the template may be used as a source. Every
 * public method logs a failure and rethrows it wrapped in XPException with its arguments
 * described.
 */
using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.admin;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.portlet
{
	/// <summary>
	/// A gadget whose type is fixed to template and that acts as the source from which personal or
	/// community portlets are created.
	/// </summary>
	public class PTGadgetTemplate : PTGadget, IPTGadgetTemplate
	{
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTGadgetTemplate));
		public PTGadgetTemplate(IInternalManagedObjectServerContext sc, InternalSession internalSession) : base(sc, internalSession)
		{
			// Each template starts typed as a template, and SetGadgetType below refuses any other
			// type, so the type cannot drift after construction.
			SetGadgetTypeTemplate();
		}

		public override int GetClassID()
		{
			try
			{
				return PT_CLASSIDS.PT_GADGETTEMPLATE_ID;
			}
			catch (Exception e)
			{
				string strError;
				strError =  Global.DescribeFuncForError(e, "PTGadgetTemplate.GetClassID");
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}
		/// <summary>
		/// Creates an unsaved PTGadget based on this template inside the admin folder lFolderID;
		/// lCommunityID of 0 gives a personal portlet and any other value gives a community
		/// portlet.
		/// </summary>
		public virtual IPTGadget CreateGadgetInstance(IPTSession pUserSession, int lFolderID, int lCommunityID)
		{
			try
			{
				IPTSession spSessionInfo = pUserSession;
				if (null == spSessionInfo)
				{
					logger.Warn("Error in PTGadgetTemplate::CreateGadgetInstance, NULL Session pointer, returning PT_E_INVALIDARG");
					ThrowException("Unable to create a new gadget instance due to invalid session.", unchecked((int) 0x80070057));
				}
				OpenCode.Assert(null != this.GetInternalSession());
				InternalSession ise = this.GetInternalSession();

				PTAdminCatalog spPTAdminCatalog = new PTAdminCatalog(ise);

				IPTAdminCatalog spCatalog = spPTAdminCatalog;
				// The root folder, id 1, is refused before the existence and permission checks
				// run.
				if (1 == lFolderID)
				{
					ThrowException("Cannot create object in the Root Folder", unchecked((int) 0x80070005));
				}
				if (!PTBaseObjectManager.AdminFolderExists(ise, lFolderID))
				{
					ThrowException("Admin Folder of id = " + lFolderID + " does not exist.", unchecked((int) 0x80070057));
				}

				// The folder permission check runs for both personal and community creation,
				// before the branch on lCommunityID adds its own check.
				PTAdminCatalog.VerifyPermission(ise, 7, lFolderID);

				if (lCommunityID == 0)
				{
					// Global portal objects, i.e. portal pages, must be created from an admin folder, not a
					// community folder
					if (!spSessionInfo.GetSessionInfo().CheckForActivityRight(16))
					{
						ThrowException("Error: Current user does not have the right to create portlets", unchecked((int) 0x80070005));
					}
				}
				else
				{
					// Community folder must be created under a community admin folder.
					IPTAdminFolder spAdminFolder = spCatalog.OpenAdminFolder(lFolderID, false);
					// For community creation the folder must be a community admin folder; an admin
					// folder of any other type is rejected even if it exists and the user has
					// rights on it.
					if (spAdminFolder.GetFolderType() != PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER)
					{
						ThrowException("Error: trying to create a portlet in a non-community folder on a community", unchecked((int) 0x80070005));
					}
				}

				// The rights check is made against this template's own object id, taken from its
				// server context, not against the target folder.
				int sourceId = ((IPTServerContext) GetServerContext()).GetObjectID();
				PTGadgetTemplateManager spOMgr = new PTGadgetTemplateManager(ise);
				PTGadgetManager sgcmanager = new PTGadgetManager(ise);
				int rights = spOMgr.CheckUserAccessToSingleObject(ise, sourceId);
				// Any rights value from the manager below 3 stops creation before an object id is
				// generated.
				if (rights < 3)
				{
					ThrowException("You do not have permission to select the portlet template.", unchecked((int) 0x80044022));
				}

				// The id comes from the gadget class counter, matching
				// PTGadgetTemplateManager.GetObjectCounterClassID.
				int nID = ise.GenerateObjectID(PT_CLASSIDS.PT_GADGET_ID);

				PTAccessList spACLCatalog = spPTAdminCatalog.GetACL(lFolderID);

				// OK, let's see what properties set to be inherited from parent folder
				PTServerContext spSC = new PTServerContext(ise, sgcmanager, nID, 15, spACLCatalog, PTObjectLock.GetNewlyCreatedLock());
				IPTServerContext serverContext = spSC;


				PTGadget portlet = new PTGadget(spSC, ise);

				serverContext = portlet;

				IXPPropertyBag spBag = PortalObjectsFactory.CreatePropertyBag();
				IPTPersist spPers = this;
				// Saving the template into the bag copies all of its properties; the writes that
				// follow set the identity, dates and folder for the new object before the bag is
				// loaded into the gadget.
				spPers.Save(spBag);

				XPDateTime spTime = new XPDateTime();

				spBag.Write("CLASSID", PT_CLASSIDS.PT_GADGET_ID);
				spBag.Write("OBJECTID", nID);
				spBag.Write("CREATED", spTime);
				spBag.Write("LASTMODIFIED", spTime);
				spBag.Write("FOLDERID", lFolderID);
				// serverContext now refers to the new PTGadget, so spObject is that gadget and not
				// the template.
				IPTObject spObject = (IPTObject) serverContext;
				((IPTPersist) spObject).Load(spBag);

				spObject.SetAdminFolderID(lFolderID);

				// Generate UUID for this provider.
				String strUUID = Global.PTGenerateObjectUUID();
				((IPTMigratable) spObject).SetObjectUUID(strUUID);


				IPTGadget iGadget = (IPTGadget) spObject;

				// Records which template the portlet came from, using this template's object id.
				iGadget.SetGadgetTemplateID(this.GetObjectID());

				if (lCommunityID == 0)
				{
					iGadget.SetGadgetType(PT_GADGET_TYPES.PT_GADGETTYPE_PERSONAL);
				}
				else
				{
					iGadget.SetGadgetType(PT_GADGET_TYPES.PT_GADGETTYPE_COMMUNITY);
				}

				// The token is filled with the name loaded from the template's bag, so the result
				// reads as the template's name inside the fixed phrase.
				String strName = Global.ReplaceTokens("Portlet created of {0} template", spObject.GetName());

				// Names longer than 255 characters are truncated.
				if (strName.Length > 255)
				{
					// Example: a 256-character result keeps its first 252 characters and gains
					// "...", giving exactly 255 characters.
					strName = XPStringUtility.Substring(strName, 0, 252) + "...";
				}

				spObject.SetName(strName);


				// The gadget is returned without being stored, so saving it is left to the caller.
				return (IPTGadget) spObject;
			}
			catch (Exception e)
			{
				string strError;
				strError = Global.DescribeFuncForError(e, "PTGadgetTemplate.CreateGadgetInstance","pUserSession", pUserSession, "lFolderID", lFolderID, "lCommunityID", lCommunityID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Accepts only the template type and then re-applies it through the base method; any other
		/// value fails with an exception.
		/// </summary>
		public override void SetGadgetType(int nGadgetType)
		{
			try
			{
				int lExpr = nGadgetType;
				if (lExpr != PT_GADGET_TYPES.PT_GADGETTYPE_TEMPLATE)
				{
					ThrowException("Invalid GadgetType. Must be 'Template'.", unchecked((int) 0x80070057));
				}
				base.SetGadgetTypeTemplate();
			}
			catch (Exception e)
			{
				string strError;
				strError = Global.DescribeFuncForError(e, "PTGadgetTemplate.SetGadgetType","nGadgetType", nGadgetType);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public override void AddMandatoryGroup(int lGroupID)
		{
			try
			{
				// Templates have no mandatory groups, so this method and the two below always
				// throw, and the catch block logs the error and wraps it.
				throw ThrowException("PTGadgetTemplate does not implement this method.", unchecked((int) 0x80004001));
			}
			catch (Exception e)
			{
				string strError;
				strError = Global.DescribeFuncForError(e, "PTGadgetTemplate.AddMandatoryGroup", "lGroupID", lGroupID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public override void RemoveMandatoryGroup(int parm1)
		{
			try
			{
				throw ThrowException("PTGadgetTemplate does not implement this method.", unchecked((int) 0x80004001));
			}
			catch (Exception e)
			{
				string strError;
				strError = Global.DescribeFuncForError(e, "PTGadgetTemplate.RemoveMandatoryGroup","parm1", parm1);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public override IPTQueryResult QueryMandatoryGroups()
		{
			try
			{
				throw ThrowException("PTGadgetTemplate does not implement this method.", unchecked((int) 0x80004001));
			}
			catch (Exception e)
			{
				string strError;
				strError = Global.DescribeFuncForError(e, "PTGadgetTemplate.QueryMandatoryGroups");
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Writes the basic properties first and then this template's own properties inside a
		/// PTPORTLETTEMPLATE complex element, all under the object's synchronize lock.
		/// </summary>
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					IPTMigrationElement spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());

					bool bLockManual = true;
					this.ExportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTPORTLETTEMPLATE", bLockManual);
					this.ExportHelper(spME, pMigrationConfigBag);
					spME.EndComplexElement("PTPORTLETTEMPLATE");

					return spME;
				}
			}
			catch (Exception e)
			{
				string strError;
				strError =  Global.DescribeFuncForError(e, "PTGadgetTemplate.Export", "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Reads in the same order that Export writes: basic properties first, then the
		/// PTPORTLETTEMPLATE element with the template-specific properties.
		/// </summary>
		public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					bool bLockManual = false;

					ImportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTPORTLETTEMPLATE", bLockManual);
					ImportHelper(spME, pMigrationConfigBag);
					spME.EndComplexElement("PTPORTLETTEMPLATE");
				}
			}
			catch (Exception e)
			{
				string strError;
				strError = Global.DescribeFuncForError(e, "PTGadgetTemplate.Import","spME", spME, "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

	}
	
	/// <summary>
	/// Object manager for templates; it creates PTGadgetTemplate instances from stored rows and
	/// maps them to the gadget tables through OMGadgetTemplateSchema.
	/// </summary>
	public class PTGadgetTemplateManager : PTBaseObjectManager
	{
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(PTGadgetTemplateManager));
		public PTGadgetTemplateManager(InternalSession internalSession):base(internalSession)
		{
			// Queries are restricted on the GADGETTYPE column using the community and template
			// gadget types, and 17 is set as the creation right for this manager.
			m_QueryRestriction = new OMQueryRestriction("GADGETTYPE", PT_GADGET_TYPES.PT_GADGETTYPE_COMMUNITY, PT_GADGET_TYPES.PT_GADGETTYPE_TEMPLATE);
			SetCreationRight(17);
		}
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTGadgetTemplate(serverContext, session);
		}
		/// <summary>
		/// Creating a template needs no extra work beyond what the base manager does.
		/// </summary>
		protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{
			return;
		}
		/// <summary>
		/// The cache entry is removed whether or not bNewObject is set.
		/// </summary>
		protected override void OnStore(int nObjectID, IXPPropertyBag spBag, com.dalrilia.openkernel.db.IOKDBTransaction vTransContext, bool bNewObject)
		{
			//invalidate the cache of this object, in case we're updating an existing record. This prevents us from missing clobberring
			//changes in the cached copy. This might not be necessary, but we do it anyway.
			GadgetCache.CACHE_INSTANCE.RemoveObject(nObjectID);
		}
		/// <summary>
		/// Returns the gadget class id rather than the template class id, the same id
		/// CreateGadgetInstance uses when it generates a new portlet id.
		/// </summary>
		public override int GetObjectCounterClassID()
		{
			return PT_CLASSIDS.PT_GADGET_ID;
		}
		protected override int ParsePropIDMask(int nPropIDs, IXPList columnsStrings, IXPList propIDsIntegers)
		{
			// The base class parses the mask first; the check below then looks at the mask the
			// base class returned.
			nPropIDs = base.ParsePropIDMask(nPropIDs, columnsStrings, propIDsIntegers);
			//if the user interfaces are requested, their propid and column are added as well
			if ((nPropIDs & 67108864) > 0)
			{
				// When bit 67108864 is set, its prop id and the USERINTERFACES column are added to
				// the lists, since that column is not part of OMSCHEMA.
				propIDsIntegers.Add(67108864);
				columnsStrings.Add("USERINTERFACES");
			}
			return nPropIDs;
		}
		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}
		protected override OMQueryRestriction GetQueryRestriction()
		{
			return m_QueryRestriction;
		}
		private OMQueryRestriction m_QueryRestriction;
		
		/// <summary>
		/// Built once and shared by all manager instances; GetSchemaInfo always returns this same
		/// object.
		/// </summary>
		private static readonly OMGadgetTemplateSchema OMSCHEMA = new OMGadgetTemplateSchema();
		
		private class OMGadgetTemplateSchema : OMSchema
		{
			public OMGadgetTemplateSchema()
			{
				// Templates use the template class id together with the named gadget tables and
				// view, and each property below maps a bit of the property mask to a column.
				OMCLASS_BEGIN(PT_CLASSIDS.PT_GADGETTEMPLATE_ID, "PTGADGETS", "PTVGADGETTEMPLATES", "PTGADGETSECURITY");
				OM_SCHEMAPROP_LONG(4, "OWNERID");
				OM_SCHEMAPROP_STRING(16, "NAME");
				OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				OM_SCHEMAPROP_DATE(64, "CREATED");
				OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512, "LANG");
				// The UUID, IMAGEUUID and PROVIDERCLSID string columns are declared with an extra
				// length argument of 38.
				OM_SCHEMAPROP_STRING(1024, "UUID", 38);
				OM_SCHEMAPROP_STRING(256, "IMAGEUUID", 38);
				OM_SCHEMAPROP_STRING(65536, "PROVIDERCLSID", 38);
				OM_SCHEMAPROP_LONG(524288, "ALIGNMENT");
				OM_SCHEMAPROP_LONG(8388608, "FLAGS");
				OM_SCHEMAPROP_LONG(268435456, "MANDATORYORDER");
				OM_SCHEMAPROP_LONG(4194304, "GADGETTYPE");
				// int.MinValue is the sign bit, so WEBSERVICEID takes the one bit of the 32-bit
				// mask that no other property here uses.
				OM_SCHEMAPROP_LONG(int.MinValue, "WEBSERVICEID");
				OM_SCHEMAPROP_LONG(536870912, "TEMPLATEID");
				OMCLASS_END();
			}
		}
	}
}
