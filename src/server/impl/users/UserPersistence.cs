/*
 * Manages two kinds of stored profile objects: profile pages and profile sections. Each manager
 * makes empty instances of its object, forces FOLDERID to 4 before the base store checks run,
 * requires read access for everyone, and hands out one static schema that maps property bits to
 * table and view columns. A profile section holds an array of integer property ids. It saves and
 * loads that array through a property bag, and writes and reads it as migration references. It
 * also turns the array into a column-based query result that contains only the properties the
 * calling session can see in cache 36.
 */
using System;
using System.Collections;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.properties;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.users
{
	/// <summary>
	/// PTProfilePageManager
	/// </summary>
	public class PTProfilePageManager : PTBaseObjectManager
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTProfilePageManager));
		/// <summary>
		/// Built once when the class is first used and shared by every manager instance;
		/// GetSchemaInfo returns this same object each time.
		/// </summary>
		private static readonly OMProfilePageSchema OMSCHEMA = new OMProfilePageSchema();
		public PTProfilePageManager(InternalSession internalSession)
			: base(internalSession)
		{
			SetCreationRight(16);
		}

		/// <summary>
		/// The bag argument is not read here; the page is built only from the server context and
		/// session.
		/// </summary>
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			PTProfilePage pTProfilePage = new PTProfilePage(serverContext, session);
			return pTProfilePage;
		}

		/// <summary>
		/// A folder id other than 4 is removed and then written again as 4, so the bag holds a
		/// single FOLDERID before base validation runs, for new and existing objects alike.
		/// </summary>
		protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
		{
			//This must go to the users folder
			int folderid = spBag.ReadAsInt("FOLDERID");
			if (folderid != 4)
			{
				spBag.Remove("FOLDERID");
				spBag.Write("FOLDERID", 4);
			}
			base.OnValidateStore(nObjectID, spBag, bNewObject);
		}

		public override bool EveryoneMustHaveReadAccess()
		{
			return true;
		}

		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}

		private class OMProfilePageSchema : OMSchema
		{

			public OMProfilePageSchema()
			{
				// Each property that follows is registered with a bit value and a column name
				// between the begin and end calls; the page schema adds POSITION and ISPRIVATE,
				// which the section schema lacks.
				OMCLASS_BEGIN(PT_CLASSIDS.PT_PROFILEPAGE_ID, "PTPROFILEPAGES", "PTVPROFILEPAGES", "PTOBJECTSECURITY");
				OM_SCHEMAPROP_LONG(4, "OWNERID");
				OM_SCHEMAPROP_STRING(16, "NAME");
				OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				OM_SCHEMAPROP_DATE(64, "CREATED");
				OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512, "LANG");
				OM_SCHEMAPROP_STRING(1024, "UUID", 38);	// UUID format {xxxxx-xxxxx-xxxxx}
				OM_SCHEMAPROP_LONG(65536, "POSITION");
				OM_SCHEMAPROP_LONG(131072, "ISPRIVATE");
				OMCLASS_END();
			}
		}
	}

	/// <summary>
	/// PTProfileSection
	/// </summary>
	public class PTProfileSection : PTBaseObject, IPTProfileSection
	{
		/// <summary>
		/// m_Properties is an 1-d array of ints
		/// </summary>
		private object[] m_Properties;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTProfileSection));

		public PTProfileSection(PTServerContext sc, InternalSession internalSession)
			: base(sc, internalSession)
		{
		}

		public override int GetClassID()
		{
			return 60;
		}

		/// <summary>
		/// Base fields go first in both directions, so the array is always read back in the order
		/// it was written; any failure is logged with the arguments described and rethrown wrapped.
		/// </summary>
		public override void Serialize(IXPPropertyBag bag, bool storing)
		{
			try
			{
				base.Serialize(bag, storing);
				if (storing)
				{
					PTBasePersist.PXARRAY1D_SAVE(bag, "PT_PROFILESECTION_PROPERTIES", m_Properties);
				}
				else
				{
					m_Properties = PTBasePersist.PXARRAY1D_LOAD(bag, "PT_PROFILESECTION_PROPERTIES", m_Properties);
				}
			}
			catch (Exception exc)
			{
				String msg = Global.DescribeFuncForError(exc, "PTProfileSection.Serialize", "bag", bag, "storing", storing);
                ((IOKLogger)logger).Warn(exc, msg);
				throw XPException.GetInstance(msg, exc);
			}
		}

		/// <summary>
		/// Returns a copy, so the caller cannot change the stored array through it; if no array has
		/// been set or loaded yet, the failed Length access is logged and rethrown as an
		/// XPException.
		/// </summary>
		public virtual Object[] GetChildProperties()
		{
			try
			{
				Object[] retArray = new Object[m_Properties.Length];
				XPArray.Copy(m_Properties, 0, retArray, 0, m_Properties.Length);
				return (retArray);
			}
			catch (Exception exc)
			{
				String msg = Global.DescribeFuncForError(exc, "PTProfileSection.GetChildProperties");
                ((IOKLogger)logger).Warn(exc, msg);
				throw XPException.GetInstance(msg, exc);
			}
		}

		/// <summary>
		/// Every element must be a boxed int; with {1, "2"} the check fails at index 1 and
		/// m_Properties is left unchanged. An empty array passes. The array is stored by reference,
		/// not copied. The exception thrown inside the loop is caught by the catch below and
		/// wrapped again.
		/// </summary>
		public virtual void SetChildProperties(Object[] Value)
		{
			try
			{
				for (int i = 0; i < Value.Length; i++)
				{
					if ((Value[i] is int) == false)
					{
						throw ThrowException("CPTProfileSection::put_ChildProperties, expected a 1d array of Integers.", -2147024809);
					}
				}

				m_Properties = Value;
				SetDirty(true);
			}
			catch (Exception exc)
			{
				String msg = Global.DescribeFuncForError(exc, "PTProfileSection.SetChildProperties", "Value", Value);
                ((IOKLogger)logger).Warn(exc, msg);
				throw XPException.GetInstance(msg, exc);
			}
		}

		public override IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
		{
			// Holds the object's lock so that m_Properties cannot be swapped by another call while
			// the references are built.
			lock (this.GetSynchronizeLock())
			{
				IPTMigrationElement retVal = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
				bool recursive = true;
				ExportBasic(retVal, spMigrationConfigBag);
				retVal.BeginComplexElement("PTPROFILESECTION", recursive);
				int len = m_Properties.Length;
				XPArrayList localMigrationRefs = new XPArrayList();
				for (int i = 0; i < len; ++i)
				{
					// Each stored id becomes one reference with class id 36 and dependency type
					// 33, and the stored order is kept in the saved list.
					int id = XPConvert.ToInteger(m_Properties[i]);
					MigrationReference localMigrationRef = new MigrationReference();
					localMigrationRef.SetDependencyType(33);
					localMigrationRef.SetClassID(36);
					localMigrationRef.SetObjectID(id);
					localMigrationRefs.Add(localMigrationRef);
				}

				MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(retVal, "PT_PROFILESECTION_PROPERTIES", localMigrationRefs);
				retVal.EndComplexElement("PTPROFILESECTION");
				return retVal;
			}
		}

		/// <summary>
		/// Must stay paired with Export: the same element name and property key are read between
		/// the begin and end calls.
		/// </summary>
		public override void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			lock (this.GetSynchronizeLock())
			{
				bool recursive = false;
				ImportBasic(spME, spMigrationConfigBag);
				spME.BeginComplexElement("PTPROFILESECTION", recursive);
				MigrationReference[] localMigrationRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME,
					"PT_PROFILESECTION_PROPERTIES");
				// A missing or empty reference list leaves the current m_Properties as it was
				// instead of clearing it.
				if (localMigrationRefs != null && localMigrationRefs.Length > 0)
				{
					IPTSession spOKSession = GetServerContext().GetSession();
					IPTObjectManager spObjMgr = spOKSession.GetProperties();
					m_Properties = new Object[localMigrationRefs.Length];
					for (int n = 0; n < localMigrationRefs.Length; ++n)
					{
						// Only the object id of each reference is kept, so the array again holds
						// plain ids as SetChildProperties expects.
						m_Properties[n] = localMigrationRefs[n].GetObjectID();
					}
				}
				spME.EndComplexElement("PTPROFILESECTION");
			}
		}

		/// <summary>
		/// Return a query result describing the properties of this profile section that the session may see
		/// </summary>
		public virtual IPTQueryResult GetProperties()
		{
			InternalSession pSession = GetInternalSession();
			int[] columns = new int[] { 1,			// id
                                        4194304,	// visible
										16,			// Name
 										1048576,	// ref class
										262144,		// is href
                                        65536,		// Type
                                        2097152,	// multi value
                                        524288,		// read only profile
                                        8388608,	// Mandatory
                                        16777216,	// PickType
                                        33554432	// pickTable
                                        };
			// The two lists grow in step, so an index into one matches the other; entries keep the
			// stored order.
			ArrayList sortedIds = new ArrayList();
			ArrayList propertyIds = new ArrayList();
			for (int i = 0; i < m_Properties.Length; i++)
			{
				int columnId = XPConvert.ToInteger(m_Properties[i]);
				// A null result from the cache lookup leaves that id out of the result completely.
				PTPropertyCacheEntry attribCacheEntry = (PTPropertyCacheEntry)Global.GetCache(36).FindOrCreateObjectCheckSecurity(columnId, pSession);
				if (attribCacheEntry != null)
				{
					sortedIds.Add(attribCacheEntry);
					propertyIds.Add(m_Properties[i]);
				}
			}

			//columns.length x properties.length
			Object[][] valsMatrix = new Object[columns.Length][];
			for (int j = 0; j < columns.Length; j++)
			{
				valsMatrix[j] = new Object[sortedIds.Count];
			}
			//Put the result in matrix
			for (int colIndex = 0; colIndex < sortedIds.Count; colIndex++)
			{
				PTPropertyCacheEntry attribCacheEntry = (PTPropertyCacheEntry)sortedIds[colIndex];

				// The row indexes here must follow the order of the columns array above; adding a
				// column means adding a row in the same position.
				valsMatrix[0][colIndex] = propertyIds[colIndex];
				valsMatrix[1][colIndex] = attribCacheEntry.GetVisible();
				valsMatrix[2][colIndex] = attribCacheEntry.GetName(pSession);
				valsMatrix[3][colIndex] = attribCacheEntry.GetRefClass();
				valsMatrix[4][colIndex] = attribCacheEntry.GetIsHref();// is href
				valsMatrix[5][colIndex] = (attribCacheEntry).GetType(); // Type
				valsMatrix[6][colIndex] = (attribCacheEntry).GetMultiValued(); // multi value
				valsMatrix[7][colIndex] = (attribCacheEntry).GetReadOnlyValue(); // read only profile
				valsMatrix[8][colIndex] = (attribCacheEntry).GetMandatory(); //Mandatory
				valsMatrix[9][colIndex] = (attribCacheEntry).GetPickType(); //PickType
				valsMatrix[10][colIndex] = (attribCacheEntry).GetPickTable(); //pickTable
			}
			return new PTQueryResult(columns, 1, valsMatrix, true);
		}
	}

	/// <summary>
	/// PTProfileSectionManager
	/// </summary>
	public class PTProfileSectionManager : PTBaseObjectManager
	{
		/// <summary>
		/// Mirrors PTProfilePageManager: the same creation right, the same folder forcing and
		/// everyone read access, but it builds profile sections and uses its own schema.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTProfileSectionManager));
		private static readonly OMProfileSectionSchema OMSCHEMA = new OMProfileSectionSchema();
		public PTProfileSectionManager(InternalSession internalSession)
			: base(internalSession)
		{
			SetCreationRight(16);
		}

		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			PTProfileSection pTProfileSection = new PTProfileSection(serverContext, session);
			return pTProfileSection;
		}

		protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
		{
			//This must go to the users folder
			int folderid = spBag.ReadAsInt("FOLDERID");
			// Same rule as for profile pages: any folder other than 4 is replaced with 4 before
			// the base store validation.
			if (folderid != 4)
			{
				spBag.Remove("FOLDERID");
				spBag.Write("FOLDERID", 4);
			}
			base.OnValidateStore(nObjectID, spBag, bNewObject);
		}

		public override bool EveryoneMustHaveReadAccess()
		{
			return true;
		}

		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}

		private class OMProfileSectionSchema : OMSchema
		{

			public OMProfileSectionSchema()
			{
				// Uses the same property bits and names as the page schema, but different tables
				// and views, and it has no POSITION or ISPRIVATE column.
				OMCLASS_BEGIN(PT_CLASSIDS.PT_PROFILESECTION_ID, "PTPROFILESECTIONS", "PTVPROFILESECTIONS", "PTOBJECTSECURITY");
				OM_SCHEMAPROP_LONG(4, "OWNERID");
				OM_SCHEMAPROP_STRING(16, "NAME");
				OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				OM_SCHEMAPROP_DATE(64, "CREATED");
				OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512, "LANG");
				OM_SCHEMAPROP_STRING(1024, "UUID", 38);	// UUID format {xxxxx-xxxxx-xxxxx}
				OMCLASS_END();
			}
		}
	}
}
