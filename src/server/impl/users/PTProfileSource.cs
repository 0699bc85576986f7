/*
 * Holds the settings of one profile source and uses them to refresh user profiles from a profile
 * provider. The settings are a provider class id, a provider config bag, a group list, an auth
 * source partner id, a web service id, a property map, a unique key and a clear-history flag.
 * Every setter takes the object's synchronize lock and calls SetDirty(true), and the interface
 * methods wrap failures in an XPException after logging. Export/Import move the settings through
 * migration elements, and Serialize moves them through a property bag. UpdateUserProfile gets a
 * provider from GetInitializedProvider and calls AttachToUser. It then maps the returned
 * attributes to property IDs through GetAttributesToPropertyIDsMap, writes name, description and
 * properties, and records the signature with UpdateUserSignature.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.users.providers;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.users
{
public class PTProfileSource : PTBaseObject, IPTProfileSource
	{
		/// <summary>
		/// Starts with an empty config bag, no auth partner or web service (0), and a unique key of
		/// -1; the provider id, property map and group list stay null until set or loaded.
		/// </summary>
		public PTProfileSource(IInternalManagedObjectServerContext sc, InternalSession internalSession)
			: base(sc, internalSession)
		{
			m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
			m_AuthPartner = 0;
			m_WebServiceID = 0;
			m_UniqueKey = -1;
		}


		//	IPTProfileSource interface functions
		public virtual string GetProviderCLSID()
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_ProviderCLSID;
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.GetProviderCLSID"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void SetProviderCLSID(string providerCLSID)
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// Upper-casing here means GetInitializedProvider always passes
					// ProvidersFactory an upper-case id, whatever case the caller used.
					m_ProviderCLSID = XPStringUtility.ToUpperCase(providerCLSID);
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetProviderCLSID", "providerCLSID", providerCLSID});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		/// <summary>
		/// Returns a clone, so a caller editing the bag does not change this object's config
		/// without going through SetProviderInfo and marking it dirty.
		/// </summary>
		public virtual IXPPropertyBag GetProviderInfo()
		{
			IXPPropertyBag r;
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					if (null == m_BagConfig)
					{
						return PortalObjectsFactory.CreatePropertyBag();
					}
					r = m_BagConfig.Clone();
					return r;
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.GetProviderInfo"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void SetProviderInfo(string providerInfoBagAsXML)
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// The field is replaced before LoadFromXML runs, so if the XML fails to load
					// the source is left with a fresh empty bag rather than its old config, and
					// the exception is rethrown.
					m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
					m_BagConfig.LoadFromXML(providerInfoBagAsXML);
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetProviderInfo", "providerInfoBagAsXML", providerInfoBagAsXML});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void SetProviderInfo(IXPPropertyBag bag)
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// Stores a clone so later changes to the caller's bag do not reach this
					// object.
					m_BagConfig = bag.Clone();
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetProviderInfo", "bag", bag});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		/// <summary>
		/// Returns the stored array itself, not a copy; edits made by the caller change this
		/// object's group list without setting it dirty.
		/// </summary>
		public virtual object[] GetGroupList()
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_Groups;
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.GetGroupList"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void SetGroupList(int[] groups)
		{
			int i;
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// Each int is boxed into the object array, which is the element type Export,
					// Serialize and the other overload work with.
					m_Groups = new object[groups.Length];
					for (i = 0; i < groups.Length; i++)
					{
						// store group allUsers as 0
						// store other groups as positive number.
						// store deleted groups as negative number.

						m_Groups[i] = groups[i];
					}
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetGroupList", "groups", groups});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void SetGroupList(object[] groups)
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// A null list becomes an empty array, so Export skips the USERGROUPIDS element
					// instead of failing on null.
					if (groups == null)
					{
						m_Groups = new object[0];
					}
					else
					{
						m_Groups = new object[groups.Length];
						XPArray.Copy(groups, 0, m_Groups, 0, groups.Length);
					}
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetGroupList", "groups", groups});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual int GetAuthSourcePartner()
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					return this.m_AuthPartner;
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.GetAuthSourcePartner"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void SetAuthSourcePartner(int authSourceID)
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					m_AuthPartner = authSourceID;
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetAuthSourcePartner", "authSourceID", authSourceID});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		/// <summary>
		/// Returns null when no map was ever set. Otherwise it first drops property IDs that are no
		/// longer valid user properties (syncPropertyMap) and then hands back a row-by-row copy, so
		/// callers can edit the result freely.
		/// </summary>
		public virtual object[][] GetPropertyMap()
		{
			object[][] newPropMap;
			int x, y, idx;
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					if (m_PropertyMap == null)
					{
						return null;
					}
					// The lock is re-entrant, so syncPropertyMap can take it again while this
					// method holds it, and the map cannot change between the sync and the copy.
					syncPropertyMap();
					newPropMap = new object[m_PropertyMap.Length][];
					for (idx = 0; idx < m_PropertyMap.Length; idx++)
						newPropMap[idx] = new object[m_PropertyMap[0].Length];

					for (x = 0; x < m_PropertyMap.Length; x++)
					{
						for (y = 0; y < m_PropertyMap[0].Length; y++)
						{
							newPropMap[x][y] = m_PropertyMap[x][y];
						}
					}
					return newPropMap;
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.GetPropertyMap"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		/// <summary>
		/// Row 0 holds property IDs and row 1 the attribute names they map to. The array is kept by
		/// reference, not copied.
		/// </summary>
		public virtual void SetPropertyMap(object[][] vsaPropertyMap)
		{
			int i;
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// expect a 2D array with 2 columns and a non-empty first column.
					if (vsaPropertyMap == null || vsaPropertyMap.Length != 2 || vsaPropertyMap[0].Length == 0)
					{
						// Null, or two rows with an empty row 0, resets to an empty two-row map. A
						// non-null array with any other row count throws, and the outer catch logs
						// it and rethrows it as an XPException.
						if (null != vsaPropertyMap && 2 != vsaPropertyMap.Length)
							throw ThrowException("PTProfileSource.SetPropertyMap, expected a 2D array, with 2 columns.", -2147024809);

						m_PropertyMap = new object[2][];
						for (i = 0; i < 2; i++)
							m_PropertyMap[i] = new object[0];						
					}
					else
					{
						m_PropertyMap = vsaPropertyMap;
					}					
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetPropertyMap", "vsaPropertyMap", vsaPropertyMap});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual int GetWebServiceID()
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_WebServiceID;
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.GetWebServiceID"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void SetWebServiceID(int webServiceID)
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					m_WebServiceID = webServiceID;
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.SetWebServiceID", "webServiceID", webServiceID});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual void ClearHistory()
		{
			string bstrMsg;
			try
			{
				lock (GetSynchronizeLock())
				{
					// Sets a flag only; Serialize stores it as CLEAR_HISTORY, and
					// ResetClearHistory clears it again.
					m_bClearHistory = true;
					SetDirty(true);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.ClearHistory"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		public virtual bool GetClearHistory()
		{
			return m_bClearHistory;
		}

		/// <summary>
		/// Clearing also marks the object dirty, so the false value is persisted by the next store.
		/// </summary>
		public virtual void ResetClearHistory()
		{
			lock (GetSynchronizeLock())
			{
				m_bClearHistory = false;
				SetDirty(true);
			}
		}

		//	IPTObject interface functions
		public override int GetClassID()
		{
			string bstrMsg;
			try
			{
				return 7;
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.GetClassID"});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}

		//	IPTMigratable interface functions

		/// <exception cref="XPException">	when an error occurs.
		/// </exception>
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			IPTMigrationElement r;
			bool shallow;
			MigrationReference dependency;
			XPArrayList groupDeps;
			int i;
			MigrationReference groupDep;
			int k;
			object[][] map;
			int size;
			object[] attrNames;
			XPArrayList propertyIDDeps;
			object nextAttrName, nextPropertyID;
			string[] tagNames;
			string bstrMsg;

			try
			{
				lock (GetSynchronizeLock())
				{
					r = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					shallow = true;
					base.ExportBasic(r, pMigrationConfigBag);
					r.BeginComplexElement("PTPROFILESOURCE", shallow);
					MigrationHelpers.PXSTRING_SAVE(r, "PROVIDER", m_ProviderCLSID);
					dependency = new MigrationReference();
					dependency.SetDependencyType(1);
					dependency.SetClassID(3);
					dependency.SetObjectID(m_AuthPartner);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(r, "AUTHPARTNER", dependency);
					dependency = new MigrationReference();
					dependency.SetDependencyType(1);
					dependency.SetClassID(47);
					dependency.SetObjectID(m_WebServiceID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(r, "WEBSERVICEID", dependency);
					//NOT SAVING THE STATUS
					//status data
					if (m_Groups != null && m_Groups.Length > 0)
					{
						groupDeps = new XPArrayList();
						for (i = 0; i < m_Groups.Length; ++i)
						{
							groupDep = new MigrationReference();
							groupDep.SetDependencyType(5);
							k = XPConvert.ToInteger(m_Groups[i]);
							// Positive ids go out with class 2. Zero and negative ids go out with
							// class 1 and the id negated, so the exported object id is never
							// negative. For example, groups {5, 0, -3} become references (2,5),
							// (1,0) and (1,3), and Import turns them back into 5, 0 and -3.
							if (k > 0)
							{
								groupDep.SetClassID(2);
								groupDep.SetObjectID(k);
							}
							else
							{
								groupDep.SetClassID(1);
								groupDep.SetObjectID(- k);
							}
							groupDeps.Add(groupDep);
						}
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(r, "USERGROUPIDS", groupDeps);
					}
					// The map is split into a PROPERTYIDS reference array and a parallel
					// ATTRIBUTENAMES array whose elements are written with a NAME tag; Import
					// pairs them again by index.
					if (m_PropertyMap != null && m_PropertyMap.Length > 0)
					{
						r.BeginComplexElement("PROPERTYMAP", shallow);
						map = m_PropertyMap;
						size = map[0].Length;
						attrNames = new object[size];
						propertyIDDeps = new XPArrayList();
						for (i = 0; i < size; i++)
						{
							nextPropertyID = map[0][i];
							nextAttrName = map[1][i];
							dependency = new MigrationReference();
							dependency.SetDependencyType(5);
							dependency.SetClassID(36);
							dependency.SetObjectID(XPConvert.ToInteger(nextPropertyID));
							propertyIDDeps.Add(dependency);
							attrNames[i] = nextAttrName;
						}
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(r, "PROPERTYIDS", propertyIDDeps);
						string[] by = new string[1];
						by[0] = "NAME";
						tagNames = by;
						MigrationHelpers.PXARRAY1D_SAVE(r, "ATTRIBUTENAMES", "ATTRIBUTE", tagNames, attrNames);
						r.EndComplexElement("PROPERTYMAP");
					}
					MigrationHelpers.PXPROPERTYBAG_SAVE(r, "PT_PROFILESOURCE_CONFIG", m_BagConfig);
					MigrationHelpers.PXINT_SAVE(r, "UNIQUEKEY", m_UniqueKey);
					r.EndComplexElement("PTPROFILESOURCE");
					return r;
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.Export", "pMigrationConfigBag", pMigrationConfigBag});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}


		/// <exception cref="XPException">	when an error occurs.
		/// </exception>
		public override void  Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			bool shallow;
			MigrationReference providerDep, authPartnerDep, webServiceIDDep;
			MigrationReference[] groupsDepArray, propertyIDDepArray;
			int i, currGroup, k;
			string[] tagNames;
			object[] attrNames;
			int numProps;
			object[][] map;
			int propID;
			object attrName;
			string bstrMsg;

			try
			{
				lock (GetSynchronizeLock())
				{
					base.ImportBasic(spME, pMigrationConfigBag);
					shallow = false;
					spME.BeginComplexElement("PTPROFILESOURCE", shallow);
					m_ProviderCLSID = MigrationHelpers.PXSTRING_LOAD(spME, "PROVIDER", "Default Provider");
					providerDep = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "AUTHPARTNER");
					m_AuthPartner = providerDep.GetObjectID();
					authPartnerDep = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "WEBSERVICEID");
					m_WebServiceID = authPartnerDep.GetObjectID();
					//status data
					groupsDepArray = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "USERGROUPIDS");
					m_Groups = new object[groupsDepArray.Length];
					for (i = 0; i < groupsDepArray.Length; ++i)
					{
						// Class 1 marks a group exported with a zero or negative id; negating
						// restores the stored sign, so 0 stays 0 and 3 becomes -3.
						if (1 == groupsDepArray[i].GetClassID())
						{
							// group on the old machine has been deleted
							currGroup = - groupsDepArray[i].GetObjectID();
							m_Groups[i] = currGroup;
						}
						else
						{
							k = groupsDepArray[i].GetObjectID();
							m_Groups[i] = k;
						}
					}

					// The property map is optional in the element; when it is absent,
					// m_PropertyMap keeps whatever value it had before the import.
					if (spME.ChildElementExists("PROPERTYMAP"))
					{
						spME.BeginComplexElement("PROPERTYMAP", shallow);
						string[] by = new string[1];
						by[0] = "NAME";
						tagNames = by;
						propertyIDDepArray = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PROPERTYIDS");
						attrNames = MigrationHelpers.PXARRAY1D_LOAD(spME, "ATTRIBUTENAMES", "ATTRIBUTE", tagNames);
						// The attribute name count sets the map size, and the reference at the
						// same index supplies each property ID, so the two arrays must be the same
						// length or longer for the IDs.
						numProps = attrNames.Length;
						map = new object[2][];
						for (i = 0; i < 2; i++)
							map[i] = new object[numProps];

						for (i = 0; i < numProps; i++)
						{
							propID = propertyIDDepArray[i].GetObjectID();
							// The ID is boxed explicitly because the map stores objects and later
							// code looks IDs up as boxed ints.
							object boxedPropID = propID;
							attrName = attrNames[i];
							map[0][i] = boxedPropID;
							map[1][i] = attrName;
						}
						m_PropertyMap = map;
						spME.EndComplexElement("PROPERTYMAP");
					}
					m_BagConfig = MigrationHelpers.PXPROPERTYBAG_LOAD(spME, "PT_PROFILESOURCE_CONFIG", m_BagConfig);
					m_UniqueKey = MigrationHelpers.PXINT_LOAD(spME, "UNIQUEKEY", m_UniqueKey);
					spME.EndComplexElement("PTPROFILESOURCE");
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.Import", "spME", spME, "pMigrationConfigBag", pMigrationConfigBag});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}


		//	IPTBasePersist interface functions //
		public static bool ProfileSourceUsesWebService(int nWebServiceID, InternalSession spIS, IOKDBTransaction vTransContext)
		{
			IOKDBCursor spdbCursor = spIS.CreateCursor(UsersPkgSQL.GetQuery("WEB_SERVICE_IS_USED_PROFILE_SOURCE"));
			spdbCursor.SetInt(0, nWebServiceID);
			IOKDBResultSet spRst = spdbCursor.Open(1);

			bool isEmpty = spRst.IsEmpty();
			if (!isEmpty)
			{
				logger.Warn("CPTProfileSource::ProfileSourceUsesWebService- web service " + nWebServiceID + " can't be deleted. It is used by existing profile sources.");
				return true;
			}

			return false;
		}

		/// <exception cref="XPException">	when an error occurs.
		/// </exception>
		public override void  Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			string bstrMsg;
			try
			{
				base.Serialize(spBag, bStoring);
				if (bStoring)
				{
					PTBasePersist.PXSTRING_SAVE(spBag, "PROVIDER", m_ProviderCLSID);
					PTBasePersist.PXINT_SAVE(spBag, "AUTHPARTNER", m_AuthPartner);
					PTBasePersist.PXINT_SAVE(spBag, "WEBSERVICEID", m_WebServiceID);
					PTBasePersist.PXINT_SAVE(spBag, "UNIQUEKEY", m_UniqueKey);
					// Changed from using PXBOOL because of issues with dbless operation
					PTBasePersist.PXINT_SAVE(spBag, "CLEAR_HISTORY", m_bClearHistory ? 1 : 0);

					PTBasePersist.PXARRAY1D_SAVE(spBag, "PT_PROFILESOURCE_GROUPS", m_Groups);
					PTBasePersist.PXARRAY2D_SAVE(spBag, "PT_PROFILESOURCE_PROPERTYMAP", m_PropertyMap);
					PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "PT_PROFILESOURCE_CONFIG", m_BagConfig);
				}
				else
				{
					// Unlike Import, a missing PROVIDER here loads as an empty string rather than
					// a default provider name.
					m_ProviderCLSID = PTBasePersist.PXSTRING_LOAD(spBag, "PROVIDER", "");
					m_AuthPartner = PTBasePersist.PXINT_LOAD(spBag, "AUTHPARTNER", m_AuthPartner);
					m_WebServiceID = PTBasePersist.PXINT_LOAD(spBag, "WEBSERVICEID", m_WebServiceID);
					m_UniqueKey = PTBasePersist.PXINT_LOAD(spBag, "UNIQUEKEY", m_UniqueKey);

					// Changed from using PXBOOL because of issues with dbless operation
					int tempBool = PTBasePersist.PXINT_LOAD(spBag, "CLEAR_HISTORY", 0);
					m_bClearHistory = (1 == tempBool);

					m_Groups = PTBasePersist.PXARRAY1D_LOAD(spBag, "PT_PROFILESOURCE_GROUPS", m_Groups);
					m_PropertyMap = PTBasePersist.PXARRAY2D_LOAD(spBag, "PT_PROFILESOURCE_PROPERTYMAP", m_PropertyMap);
					m_BagConfig = PTBasePersist.PXPROPERTYBAG_LOAD(spBag, "PT_PROFILESOURCE_CONFIG", m_BagConfig);
				}
			}
			catch (Exception e)
			{
				bstrMsg = Global.DescribeFuncForError(e, new object[]{"PTProfileSource.Serialize", "spBag", spBag, "bStoring", bStoring});
				logger.Warn(e, bstrMsg);
				throw XPException.GetInstance(bstrMsg, e);
			}
		}


		/// <summary>
		/// Drops every entry of the property map whose property ID is not among the user object
		/// properties reported by the global object property map. Entries that survive keep their
		/// attribute names.
		/// </summary>
		private void syncPropertyMap()
		{
			// This maps PropertyId to Attribute
			XPHashtable tempHash = null;
			int idx;
			IPTObjectPropertyMap propertyMap;
			IPTQueryResult queryResult;
			int cnt;
			int size;
			XPHashtable resultPropMap;
			int currentPropId;
			int tempIdx;

			lock (GetSynchronizeLock())
			{
				// - At this point we have an in-memory copy of what the user selected as
				// properties in Admin UI to be synchronized to the portal.
				// - now we should make sure they are valid against the props alredy defined in
				// Init_Props.mqd. E.g. Prop IDs 1 and 2 (for login and desc) are not valid.
				// also it is checked whether the prop ID assigned is still valid. it should
				// have been altered and sent to smugglers to be altered, or deleted etc.
				if (null == m_PropertyMap || 0 == m_PropertyMap.Length || 0 == m_PropertyMap[0].Length)
				{
					// don't have anything to check against.
					return;
				}

				// Builds a property ID to attribute name table from rows 0 and 1 of the current
				// map, taken while holding the lock.
				tempHash = new XPHashtable(m_PropertyMap[0].Length);
				for (idx = 0; idx < m_PropertyMap[0].Length; idx ++)
				{
					tempHash.PutElement(m_PropertyMap[0][idx], m_PropertyMap[1][idx]);
				}
			}

			propertyMap = (IPTObjectPropertyMap)GetInternalSession().GetSession().OpenGlobalObject(4, false);

			// get the set of props considered to be valid user object props.
			queryResult = propertyMap.QueryClassPropertyMappings(1, 1);
			cnt = queryResult.RowCount();

			// get the number of props that the profile source is currently provisioned for.
			size = tempHash.GetSize();
			resultPropMap = new XPHashtable(size); // We will save the result of rechecking here.
			// Note: Here we are only checking the propIDs.
			// For each propID stored in objectpropertymap that is a user object property,
			//     see if that ID is also in the profilesource's propertymap.
			for (idx = 0; idx < cnt; idx ++)
			{
				// note, get the value as an `int', otherwise the hashtable will not have an
				// element after 'PutElement()', only has the element if type is an 'integer'.
				currentPropId = queryResult.ItemAsInt(idx, 1);
				tempIdx = currentPropId; // just wante to make an object out of it.
				if (tempHash.ContainsKey(tempIdx))
				{
					logger.Debug("PTProfileSource.syncPropMap() - Property with id {0} is a valid user object property.", (long) currentPropId);
					// Found the same ID, map it to the attribute. and get it added to the resultant set.
					resultPropMap.PutElement(tempIdx, tempHash.GetElement(tempIdx));
				}
			}

			// Equal sizes mean every stored ID is still valid, so the map is left as it is and its
			// column order is kept.
			if (tempHash.GetSize() == resultPropMap.GetSize())
			{
				logger.Debug("PTProfileSource.syncPropMap() - no properties were changed.");
				return;
			}

			// any props were removed due to changes in underlying objectpropertymap.
			logger.Debug("PTProfileSource.syncPropMap() - profile source properties map has invalid propeties, resizing.");
			lock (GetSynchronizeLock())
			{
				logger.Debug("PTProfileSource.syncPropMap() - new prop map will have {0} properties.", (long) resultPropMap.GetSize());
				int memberIdx = 0;
				// The rebuilt map follows the hashtable's enumeration order, so column order can
				// differ from the one the user saved. For example, IDs {12, 40, 7}, where 40 is no
				// longer valid, become a two-column map holding 12 and 7 in whatever order the
				// table yields.
				object[][] newProps = new object[2][];
				for (int x = 0; x < 2; x++)
					newProps[x] = new object[resultPropMap.GetSize()];

				// now resize the ProfileSource's propertymap and add in everythin that
				// was determined to be valid in this sync operation.
				IXPDictionaryEnumerator pdEnum = resultPropMap.GetEnumerator();
				while (pdEnum.MoveNext())
				{
					IXPDictionaryEntry pdEntry = pdEnum.GetCurrentDictionaryEntry();
					newProps[0][memberIdx] = pdEntry.GetKey();
					newProps[1][memberIdx] = pdEntry.GetValue();
					memberIdx ++;
					// remove the processed stuff here. doing the intersection
					// operation and then keeping the left over tempHash.
					tempHash.RemoveElement(pdEntry.GetKey());
				}

				// log the removed props.
				if (logger.IsDebugEnabled())
				{
					// The capacity is only a size hint for about 15 characters per removed entry
					// plus a fixed prefix; a longer text still fits.
					XPStringBuilder removedProps = new XPStringBuilder(tempHash.GetSize() * 15 + 255);
					removedProps.Append("PTProfileSource.syncPropMap() - Removing props ");
					pdEnum = tempHash.GetEnumerator();
					while (pdEnum.MoveNext())
					{
						IXPDictionaryEntry pdEntry = pdEnum.GetCurrentDictionaryEntry();
						removedProps.Append("(");
						removedProps.Append(pdEntry.GetKey());
						removedProps.Append(" ,");
						removedProps.Append(pdEntry.GetValue());
						removedProps.Append("), ");
					}
					removedProps.Append(" from profile source property map.");
					logger.Debug(removedProps.ToString());
				}

				// make the new map the current prop map.
				m_PropertyMap = newProps;
			}
		}

		/// <summary>
		/// Read without the lock; the value is an int, so the read itself cannot be torn.
		/// </summary>
		public virtual int GetPortalUniqueKey()
		{
			return m_UniqueKey;
		}

		public virtual void SetPortalUniqueKey(int nUniqueKeyID)
		{
			lock (GetSynchronizeLock())
			{
				m_UniqueKey = nUniqueKeyID;
				SetDirty(true);
			}
		}


		/// <summary>
		/// Pulls one user's data from the provider and applies it. The old signature is read first
		/// and passed to AttachToUser. Name and description come from attributes mapped to property
		/// IDs 1 and 2; every other mapped attribute is written as user property data. The new
		/// signature is stored at the end, and any failure is logged and rethrown with a single
		/// error code.
		/// </summary>
		public virtual void UpdateUserProfile(int nUserID)
		{
			IPTUser spUser = null;
			// When the user being updated is the session's own user, that object is reused instead
			// of opening a second copy through the user manager.
			if (GetSession().GetUser().GetObjectID() == nUserID)
			{
				spUser = GetSession().GetUser();
			}
			else
			{
				spUser = (IPTUser) GetSession().GetUsers().Open(nUserID, false);

			}
			string bstrLoginName = spUser.GetLoginName();
			string bstrUniqueAuthName = spUser.GetUniqueAuthName();
			// QueryUserSignature returns an empty string when no signature row exists; that
			// emptiness later tells UpdateUserSignature whether to insert or update.
			string bstrSignature = QueryUserSignature(nUserID);

			bool bProfileSourceRequestedSignature = false;
			XPHashtable attrsToPropIDsMap = GetAttributesToPropertyIDsMap();

			int nProfileSourceID = GetObjectID();
			IProfileProvider spProvider = GetInitializedProvider();

			string logMessage = Global.ReplaceTokens("The Profile Source is updating profile for user '{0}', id {1}.", bstrLoginName, nUserID);
			logger.Info(logMessage);

			try
			{
				// Info to be returned by the provider
				string strMsg = "";

				// Call the provider with the appropriate information
				try
				{
					strMsg = spProvider.AttachToUser(nUserID, bstrLoginName, bstrUniqueAuthName, bstrSignature);
				}
				catch (PTException e)
				{
					// Thrown if provider doesn't initialize user and no-guest = false

					int errCode = e.GetErrorCode();
					strMsg = e.GetMessage();
					string errorString;

					// Each provider error code gets its own message wording; the original code is
					// kept on the thrown exception, and the outer catch then wraps it again.
					switch (errCode)
					{
						case -2147467259: // E_FAIL
							errorString = Global.ReplaceTokens(
								"The Profile Source Provider encountered an error when processing the user '{0}'.\n " +
								"The error description was: {1}", bstrLoginName, strMsg);
							break;
						case -2147203836:
							errorString = Global.ReplaceTokens(
								"The user '{0}' was unavailable from the Profile Source.\n " +
								"The error description was: {1}", bstrLoginName, strMsg);
							break;
						case -2147203837:
							errorString = Global.ReplaceTokens(
								"The user '{0}' was not found on the Profile Source.\n " +
								"The error description was: {1}", bstrLoginName, strMsg);
							break;
						default:
							errorString = Global.ReplaceTokens(
								"The Profile Source Provider returned error code {0} for the user '{1}'.\n " +
								"The error description was: {2}", errCode, bstrLoginName, strMsg);
							break;
					}
					throw ThrowException(e, errorString, errCode);
				}
				logger.Debug("Profile Source Provider message: {0}", strMsg);

				// If someone endlessly returns us valid errors, we don't want to requery them upon every mismatch
				string bstrNewSignature = spProvider.GetUserSignature();
				// A null signature is treated as empty, so UpdateUserSignature can take its Length
				// without a null check.
				if (bstrNewSignature == null)
				{
					bstrNewSignature = "";
				}
				if (bstrNewSignature.Length > 0 && bstrNewSignature.Equals(bstrSignature) && bProfileSourceRequestedSignature)
				{
					logMessage = Global.ReplaceTokens("Profile Source is skipping user '{0}' because their signature is unchanged.", bstrLoginName);
					logger.Info(logMessage);
					return;
				}

				// Check the new properties...
				bool bPropertiesEmpty = false;
				int nNumProps = 0;

				object[][] vsaProperties = spProvider.GetUserProperties();
				// A null result is treated as two empty rows, which passes the shape check with
				// zero properties.
				if (vsaProperties == null)
				{
					vsaProperties = new object[2][];
					for (int i = 0; i < 2; i++)
						vsaProperties[i] = new object[0];
				}

				// bPropertiesEmpty ends true for a zero-row or two-row array, and any other row
				// count throws. Only the two-row case sets nNumProps, from row 0, which holds
				// attribute names while row 1 holds the values.
				if (vsaProperties.Length == 0)
				{
					bPropertiesEmpty = true;
				}
				else if (2 == vsaProperties.Length)
				{
					bPropertiesEmpty = true;
					nNumProps = vsaProperties[0].Length;
				}

				if (!bPropertiesEmpty)
				{
					logger.Warn("The Provider returned an invalid set of properties for the user '{0}'; must be a 2-column array.", bstrLoginName);
					throw ThrowException("The Provider returned an invalid set of properties for the user; must be a 2-column array.", -2147205116);
				}

				string newName = null, newDescription = null;
				// Rewrites vsaProperties in place so row 0 ends up holding property IDs instead of
				// attribute names. For example, with "a" mapped to IDs 10 and 11 and provider data
				// [["a"],["v"]], the first ID replaces the name and the second appends a column,
				// giving [[10,11],["v","v"]].
				for (int i = 0; i < nNumProps; i++)
				{
					string nextAttrName = XPConvert.ToString(vsaProperties[0][i]);
					bool first = true;
					XPArrayList pdgid_propids = (XPArrayList)attrsToPropIDsMap.GetElement(nextAttrName);
					if (null != pdgid_propids)
					{
						// The attribute name is passed as an extra argument that the message does
						// not use.
						logger.Debug("PTProfileSource::ProcessUser, found {0} properties for attribute.", (long) pdgid_propids.GetSize(), nextAttrName);
						for (int k = 0; k < pdgid_propids.GetSize(); k++)
						{
							int nextPropertyID = XPConvert.ToInteger(pdgid_propids.GetElement(k));
							logger.Debug("PTProfileSourcet::ProcessUser, found prop id {0} for attribute {1}.", (long) nextPropertyID, nextAttrName);
							switch (nextPropertyID)
							{
								// IDs 1 and 2 are not written as properties; their values become
								// the user's name and description, and they do not clear `first`.
								case 1:
									newName = XPConvert.ToString(vsaProperties[1][i]);
									break;
								case 2:
									newDescription = XPConvert.ToString(vsaProperties[1][i]);
									break;
								default:
									if (first)
									{
										vsaProperties[0][i] = nextPropertyID;
										first = false;
									}
									else
									{
										// Appended columns sit past nNumProps, so the outer loop
										// never reads their int IDs back as attribute names.
										object[][] newAttVals = new object[vsaProperties.Length][];
										for (int i1 = 0; i1 < vsaProperties.Length; i1++)
											newAttVals[i1] = new object[vsaProperties[0].Length + 1];

										for (int x = 0; x < vsaProperties[0].Length; x++)
										{
											newAttVals[0][x] = vsaProperties[0][x];
											newAttVals[1][x] = vsaProperties[1][x];
										}
										vsaProperties = newAttVals;
										int last = vsaProperties[0].Length - 1;
										vsaProperties[0][last] = nextPropertyID;
										vsaProperties[1][last] = vsaProperties[1][i];
									}
									break;
							}
						}
					}
					else
					{
						// this attribute is not defined in attrsToPropIDsMap, probably the provider
						// returned some junk. just log it and continue and don't assume that
						// don't assume that this is any reason to halt everything.
						logger.Info(
							"PTProfileSourceAgent::ProcessUser, provider returned an unknown attribute '{0}'; ignoring this attribute.",
							nextAttrName);
					}

					// Dequeue the used attribute value.
					if (first)
					{
						object[][] newAttVals = new object[vsaProperties.Length][];
						for (int i1 = 0; i1 < vsaProperties.Length; i1++)
							newAttVals[i1] = new object[vsaProperties[0].Length - 1];

						int q;
						for (q = 0; q < i; q ++)
						{
							newAttVals[0][q] = vsaProperties[0][q];
							newAttVals[1][q] = vsaProperties[1][q];
						}
						for (q = i + 1; q < vsaProperties[0].Length; q ++)
						{
							newAttVals[0][q-1] = vsaProperties[0][q];
							newAttVals[1][q-1] = vsaProperties[1][q];
						}
						i--;
						nNumProps--;
						vsaProperties = newAttVals;
					}
				}

				// The user object doubles as its server context, so locking, storing and unlocking
				// apply to the same object whose name and description are being set.
				IPTServerContext spNewPropSC = spUser;
				bool bUpdatedName = false;
				if (newName != null && !newName.Equals(""))
				{
					spNewPropSC.LockObject();
					bUpdatedName = true;
					logger.Debug("PTProfileSource::ProcessUser, setting name of user {0} to '{1}'.", (long) nUserID, newName);
					spUser.SetName(newName);
				}
				if (newDescription != null && !newDescription.Equals(""))
				{
					// Locking is skipped when the lock state is 1. bUpdatedName is set on both
					// paths, so Store and UnlockObject run once whenever either the name or the
					// description changed.
					if (spNewPropSC.GetLockState() != 1)
					{
						spNewPropSC.LockObject();
						bUpdatedName = true;
					}
					logger.Debug("PTProfileSource::ProcessUser, setting description of user {0} to '{1}'.", (long) nUserID, newDescription);
					string desc = newDescription;
					// Descriptions are cut to their first 255 characters before being set.
					if (desc.Length > 255)
					{
						desc = XPStringUtility.Substring(desc,0, 255);
					}
					spUser.SetDescription(desc);
				}
				if (bUpdatedName)
				{
					((IPTStorable)spNewPropSC).Store();
					spNewPropSC.UnlockObject();
				}

				// Property data is written only if at least one mapped column remains. With no
				// properties and no name or description change, the method returns before the
				// signature is touched, so the next run finds the old signature again.
				if (nNumProps > 0 && vsaProperties[0].Length > 0)
				{
					// Write out the user properties to the database
					PTProfileManager mgr = new PTProfileManager(GetInternalSession());
					IPTObjectProperties props = mgr.GetUserProperties(nUserID, true);
					props.SetPropertyData(vsaProperties);
				}
				else if (! bUpdatedName)
				{
					//nothing changed api user or user properties
					logMessage = Global.ReplaceTokens("Profile Source is skipping user '{0}' because the Profile Source Provider returned no valid attributes.", bstrLoginName);
					logger.Debug(logMessage);
					return;
				}

				// Write out the new signature...
				UpdateUserSignature(nUserID, bstrNewSignature, (bstrSignature.Length > 0), null);

				logMessage = Global.ReplaceTokens("The Profile Source updated properties for the user '{0}', id {1}.", bstrLoginName, nUserID);
				logger.Info(logMessage);
			}
			catch (Exception e)
			{
				logMessage = Global.ReplaceTokens("The Profile Source Provider encountered an error when processing the user '{0}'.", bstrLoginName);
				logger.Error(e, logMessage);
				throw ThrowException(e, logMessage, -2147418113);
			}
		}

		// Added bSignatureExists param. When the user's signature existed and does not exist following the operation we want to empty the signature
		public virtual void UpdateUserSignature(int nUserID, string bstrSignature, bool bSignatureExists, XPArrayList pMsgList)
		{
			int nProfileSourceID = GetObjectID();
			int length = bstrSignature.Length;
			// Check that the signature length is valid...
			if (length > 255)
			{
				string strWarning = Global.ReplaceTokens(("Warning: the Profile Source Provider returned a signature for user id {0} " +
					"that is too long to be stored. Properties for this user will be reimported each time"), nUserID);
				logger.Warn(strWarning);
				if (pMsgList != null)
				{
					pMsgList.Add(strWarning);
				}
				length = 0;
			}

			// nothing will change
			if (length == 0 && !bSignatureExists)
			{
				return;
			}

			IOKDBCommand spCmd;
			// OK, now what to do
			if (bSignatureExists)
			{
				// We already have a signature, find out if we are updating it or deleting it
				if (length > 0)
				{
					// update signature
					string strUpdQuery = UsersPkgSQL.GetQuery("UPDATE_USER_SIGNATURE");
					spCmd = GetInternalSession().CreateCommand(strUpdQuery);
					spCmd.SetString(0, bstrSignature);
					spCmd.SetInt(1, nProfileSourceID);
					spCmd.SetInt(2, nUserID);
				}
				else
				{
					// delete signature
					string strDelQuery = UsersPkgSQL.GetQuery("DELETE_USER_SIGNATURE");
					spCmd = GetInternalSession().CreateCommand(strDelQuery);
					spCmd.SetInt(0, nProfileSourceID);
					spCmd.SetInt(1, nUserID);
				}
			}
			else
			{
				// We know we are inserting a signature
				string strInsQuery = UsersPkgSQL.GetQuery("INSERT_USER_SIGNATURE");
				spCmd = GetInternalSession().CreateCommand(strInsQuery);
				spCmd.SetInt(0, nProfileSourceID);
				spCmd.SetInt(1, nUserID);
				spCmd.SetString(2, bstrSignature);
			}
			spCmd.Execute();
		}


		/// <summary>
		/// Creates the provider for the stored class id and initializes it with the distinct portal
		/// attribute names from the property map, a copy of the provider config, the auth partner's
		/// provider info (null when the partner id is 0) and the web service id.
		/// </summary>
		public virtual IProfileProvider GetInitializedProvider()
		{
			// Load the provider
			string CLSID = GetProviderCLSID();
			IProfileProvider profileProvider = ProvidersFactory.CreateProfileProvider(CLSID);

			if (null == profileProvider)
			{
				ThrowExceptionStatic("The Profile Source was not able to instantiate the Provider.", -2147467259);
			}

			// Initialize the providers
			IXPPropertyBag authSourceData = null;
			IPTObjectManager authSources;
			IPTAuthSource authSource;
			if (GetAuthSourcePartner() != 0)
			{
				authSources = GetSession().GetAuthSources();
				authSource = (IPTAuthSource)authSources.Open(GetAuthSourcePartner(), false);
				authSourceData = authSource.GetProviderInfo();
			}

			// Sort our database to portal mapping table
			XPHashtable mapTable = new XPHashtable();
			// GetPropertyMap prunes invalid property IDs first, so the provider is only asked for
			// attributes whose IDs are still valid.
			object[][] map = GetPropertyMap();
			int size = 0;

			try
			{
				// A null or zero-row map becomes two empty rows, and the provider is then
				// initialized with no attributes.
				if (null == map || 0 == map.Length)
				{
					map = new object[2][];
					for (int i = 0; i < 2; i++)
						map[i] = new object[0];
				}

				for (size = 0; size < map[0].Length; size++)
				{
					// Row 1 must hold strings; a non-string value makes the cast throw, and the
					// catch below logs it and returns null instead of a provider.
					string portalAttribute = (string)map[1][size];
					object retVal = mapTable.GetElement(portalAttribute);
					if (retVal == null)
					{
						// Using the name as both key and value removes duplicates, since several
						// property IDs may map to one attribute.
						mapTable.PutElement(portalAttribute, portalAttribute);
					}
				}
			}
			catch (Exception e)
			{
				logger.Error(e, "The Profile Source was unable to access the property map. Please ensure that at least one property is selected for import.");
				return null;
			}

			// Copy our keys to a string[]
			string[] propList = new String[mapTable.GetSize()];
			int index = 0;
			IXPEnumerator enm = mapTable.GetElements();
			while (enm.MoveNext())
			{
				propList[index++] = (string)enm.GetCurrent();
			}

			// Initialize the profile provider
			profileProvider.Initialize(GetSession(), propList, GetProviderInfo(), authSourceData, GetWebServiceID());

			return profileProvider;
		}

		// This maps a portal prop to a bunch of provider property ID/variant attribute values
		
		public virtual XPHashtable GetAttributesToPropertyIDsMap()
		{
			XPHashtable attrsToPropertyIDsMap = new XPHashtable();
			object[][] map = GetPropertyMap();
			if (null == map || 0 == map.Length)
			{
				map = new object[2][];
				for (int i = 0; i < 2; i++)
					map[i] = new object[0];
			}

			for (int i = 0; i < map[0].Length; i++)
			{
				object nextPropertyID = map[0][i];
				object nextAttrName = map[1][i];

				// IDs are converted to int before storage so UpdateUserProfile can switch on them
				// directly.
				int nPropID = XPConvert.ToInteger(nextPropertyID);
				XPArrayList oPropIDList = (XPArrayList)attrsToPropertyIDsMap.GetElement(nextAttrName);
				if (null != oPropIDList)
				{
					oPropIDList.Add(nPropID);
				}
				else
				{
					oPropIDList = new XPArrayList();
					oPropIDList.Add(nPropID);
					attrsToPropertyIDsMap.PutElement(nextAttrName, oPropIDList);
				}
			}

			return attrsToPropertyIDsMap;
		}

		/// <exception cref="PTException">	when a database error occurs.
		/// </exception>
		public virtual string QueryUserSignature(int nUserID)
		{
			// Looks up the signature for this profile source and the given user; any row count
			// other than one yields an empty string, which callers treat as no stored signature.
			IOKDBCursor spCursor = GetInternalSession().CreateCursor(UsersPkgSQL.GetQuery("QUERY_USER_SIGNATURE"));

			spCursor.SetInt(0, GetObjectID());
			spCursor.SetInt(1, nUserID);

			IOKDBResultSet spRS = spCursor.Open(1);

			// This should only return one row since we only query for one user on
			// one profile source...
			if (1 == spRS.GetNumRows())
			{
				// NOTE: We can assume the signature doesn't exceed 255 bytes because
				// we checked this when it was imported...
				return spRS.GetRow(0).GetString("signature");
			}
			return "";
		}


		internal static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTProfileSource));

		private string m_ProviderCLSID = null;

		/// <summary>
		/// Two rows of equal length: row 0 holds property IDs and row 1 the attribute names they
		/// map to.
		/// </summary>
		private object[][] m_PropertyMap;
		/// <summary>
		/// Group ids as boxed ints; Export and Import keep zero and negative values apart from
		/// positive ones by giving them a different reference class.
		/// </summary>
		private object[] m_Groups;

		private IXPPropertyBag m_BagConfig = null;
		private int m_AuthPartner;
		private int m_WebServiceID;
		/// <summary>
		/// Starts at -1 from the constructor; Import and Serialize keep the current value when the
		/// key is missing.
		/// </summary>
		private int m_UniqueKey;
		private bool m_bClearHistory = false;
	}
}
