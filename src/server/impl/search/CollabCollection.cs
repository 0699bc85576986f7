/*
 * Provides the collaboration-server side of search: field descriptors that map collab property
 * names to index fields, queries that limit results to collab objects, object types or projects,
 * and a per-community project lookup. The constructor reads a server configuration parameter to
 * decide whether collab is installed. If it is, the clickthrough URL prefix and portlet or
 * webservice ID are loaded into static fields shared by all instances, under a lock with a double
 * check. Project IDs per community go into a static cache guarded by a separate lock. URLPrefix
 * and PortletOrWSID read those static values when called: they are null before initialization and
 * empty strings after a failed attempt.
 */
using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.io;

namespace com.dalrilia.server.impl.search
{
	public class CollabCollection : DalriliaCollection, IPTSCollabCollection
	{
		/// <summary>
		/// Passed to the CollabProjectIDCache constructor when the cache is first created.
		/// </summary>
		private const int MAX_CACHED_COMMUNITY_PROJECT_MAPPINGS = 100;

		public CollabCollection(InternalSession session):base(session)
		{
			// Any nonzero value of this parameter counts as installed; only 0 means not installed.
			int collabInstalled = PTSearchHelper.GetServerConfigParameterAsInt(_session, 69, 0);
			_isCollabInstalled = !(collabInstalled==0);

			if (_isCollabInstalled)
			{
				initCollabClickthroughInfo(session);
			}
		}

		/// <summary>
		/// The unlocked check skips the lock once initialization has succeeded. The check inside
		/// the lock stops two threads that both passed the first check from querying twice. Only
		/// the success path sets the flag, so each failure leaves it false and a later construction
		/// retries the lookup.
		/// </summary>
		public static void initCollabClickthroughInfo(InternalSession session)
		{
			if (_collabClickthroughInitialized)
			{
				return;
			}

			lock(_collabClickthroughLock)
			{
				if (_collabClickthroughInitialized)
				{
					return;
				}

				logger.Info("Looking up Collaboration Server clickthrough info.");

				IOKDBCursor collabClickthruCursor = session.CreateCursor(SearchPkgSQL.GetQuery("QUERY_COLLAB_CLICKTHRU_INFO"));

				bool clickthroughThrowException = false;
				IOKDBResultSet clickthroughResultSet = null;
				try
				{
					// Only the first row of the result is read below.
					clickthroughResultSet = collabClickthruCursor.Open(1);
				}
				catch (Exception)
				{
					clickthroughThrowException = true;
				}

				if (clickthroughThrowException)
				{
					logger.Error("Unable to look up Collaboration Server clickthrough info.  The connection between the portal and Collaboration Server databases is not working.  Check for errors from the Collab installer and restart the portal.");
					// On each failure path both values become empty strings, so the pseudo fields
					// built later carry "" rather than null.
					_collabPortletOrWSId = "";
					_collabUrlPrefix = "";
					return;
				}

				IOKDBRow collabRow = null;
				if (clickthroughResultSet.GetNumRows() > 0)
				{
					collabRow = clickthroughResultSet.GetRow(0);
				}

				if (null == collabRow)
				{
					logger.Error("Unable to look up Collaboration Server clickthrough info in view CSVPORTALGATEWAYDATA.  Try using the Project Selector portlet to open a project, and check the Collaboration Server Administration utility for incorrect settings.  If this does not fix the problem, check for Collab installer errors.");
					_collabPortletOrWSId = "";
					_collabUrlPrefix = "";
					return;
				}

				// The ID's sign selects the path: zero is treated as invalid below, a negative
				// value marks a webservice, and a positive value is kept as stored.
				int gadgetID = collabRow.GetInt("gadgetID");
				if (0 != gadgetID)
				{
					_collabPortletOrWSId = XPConvert.ToString(gadgetID);
				}
				else
				{
					_collabPortletOrWSId =  null;
				}
				_collabUrlPrefix = collabRow.GetString("collabServerURL");

				// A zero ID or a missing URL makes the whole result invalid. The checks on
				// _collabPortletOrWSId are met when gadgetID is zero, because that branch set it
				// to null.
				if (gadgetID == 0 || _collabPortletOrWSId == null || _collabPortletOrWSId.Length == 0 || _collabUrlPrefix == null || _collabUrlPrefix.Length == 0)
				{
					logger.Error("View CSVPORTALGATEWAYDATA seems to have invalid Collaboration Server clickthrough info.  Try using the Project Selector portlet to open a project, and check the Collaboration Server Administration utility for incorrect settings.  If this does not fix the problem, check for Collab installer errors.");
					_collabPortletOrWSId = "";
					_collabUrlPrefix = "";
					return;
				}

				// Only for negative IDs, one trailing "/" is removed from the prefix; positive IDs
				// keep the URL exactly as stored.
				if (gadgetID < 0)
				{
					// webservice
					if (XPStringUtility.EndsWith(_collabUrlPrefix, "/"))
					{
						_collabUrlPrefix = XPStringUtility.Substring(_collabUrlPrefix, 0, _collabUrlPrefix.Length-1);
					}
				}


				_collabClickthroughInitialized = true;
				logger.Info("Got Collaboration Server clickthrough info: url " + _collabUrlPrefix + ", portlet or webservice ID " + _collabPortletOrWSId);
			}
		}

		/// <summary>
		/// Each accessor builds a new field object that pairs a collab-prefixed property name with
		/// the index field it reads.
		/// </summary>
		public virtual IPTSField ObjectTypeCode()
		{
			return new OrdinaryStringField(PTSConstants.COLLAB_PREFIX + ".collabTypeCode", "collab_type");
		}

		public virtual IPTSField ACL()
		{
			return new NonsearchableStringField(PTSConstants.COLLAB_PREFIX + ".ACL", "collab_acl");
		}

		/// <summary>
		/// The value is captured when this is called, so a field created before initialization
		/// holds null.
		/// </summary>
		public virtual IPTSField URLPrefix()
		{
			return new ConstantPseudoField(PTSConstants.COLLAB_PREFIX + ".urlPrefix", _collabUrlPrefix);
		}

		public virtual IPTSField PropertiesURLSuffix()
		{
			return new OrdinaryStringField(PTSConstants.COLLAB_PREFIX + ".propertiesURL", "collab_properties");
		}

		public virtual IPTSField ParentProjectURLSuffix()
		{
			return new OrdinaryStringField(PTSConstants.COLLAB_PREFIX + ".projectURL", "collab_project_url");
		}

		public virtual IPTSField ParentProjectName()
		{
			return new OrdinaryStringField(PTSConstants.COLLAB_PREFIX + ".projectName", "collab_project_name");
		}

		public virtual IPTSField ParentProjectID()
		{
			return new OrdinaryStringField(PTSConstants.COLLAB_PREFIX + ".projectID", "projectID");
		}

		public virtual IPTSField IconAltTextID()
		{
			return new OrdinaryStringField(PTSConstants.COLLAB_PREFIX + ".iconAltTextID", "collab_icon_alttext_index");
		}

		public virtual IPTSField PortletOrWSID()
		{
			return new ConstantPseudoField(PTSConstants.COLLAB_PREFIX + ".portletID", _collabPortletOrWSId);
		}

		public virtual IPTSQuery CollabServer()
		{
			return new GenericContainerQuery("@type", "PTCOLLAB", false, true, false);
		}

		/// <summary>
		/// Each entry must be COLLAB_PREFIX + "." followed by an integer, which becomes a
		/// collab_type match; all matches are ORed. Example: the prefix followed by ".007" parses
		/// to 7 and matches collab_type "7".
		/// </summary>
		public virtual IPTSQuery CollabServer(String[] objTypes)
		{
			if (objTypes == null || 0 == objTypes.Length)
			{
				PTSearchHelper.ThrowNullArrayArgument("objTypes", logger);
			}

			IPTSBooleanQuery toReturn = new BooleanQuery(_session, PT_BOOLOPS.PT_BOOLOP_OR);
			String prefix = PTSConstants.COLLAB_PREFIX + ".";

			for (int i = 0; i < objTypes.Length; i++)
			{
				String currentObj = objTypes[i];
				if (null == currentObj)
				{
					PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Argument " + i + " of objTypes is null."), logger);
				}

				if (currentObj == null || !XPStringUtility.StartsWith(currentObj, prefix))
				{
					PTSearchHelper.ThrowException(new PTSInvalidArgumentException("\"" + currentObj + "\" is not a valid Collab object type."), logger);
				}

				// A parse failure is caught here and reported as an invalid argument that names
				// the whole entry, not the underlying parse exception.
				int value = 0;
				bool threwException = false;
				try
				{
					value = XPConvert.ToInteger(XPStringUtility.Substring(currentObj, prefix.Length));
				}
				catch (Exception)
				{
					threwException = true;
				}

				if (threwException)
				{
					PTSearchHelper.ThrowException(new PTSInvalidArgumentException("\"" + currentObj + "\" is not a valid Collab object type."), logger);
				}

				toReturn.addSubquery(new GenericContainerQuery("collab_type", XPConvert.ToString(value), false, true, false));
			}
			return toReturn;
		}

		public virtual IPTSQuery Project(int projectID)
		{
			return new GenericContainerQuery("projectID", XPConvert.ToString(projectID), false, true, false);
		}

		/// <summary>
		/// When no IDs come back, because the community has none or collab is not installed, a
		/// query on "noprojectsforcommunity" with the community ID is returned. Otherwise one
		/// Project query per ID is ORed.
		/// </summary>
		public virtual IPTSQuery ProjectsForCommunity(int communityID)
		{
			int[] collabProjectIDs = getCollabProjectIDsForCommunity(communityID);

			if (collabProjectIDs == null || 0 == collabProjectIDs.Length)
			{
				return new GenericContainerQuery("noprojectsforcommunity", XPConvert.ToString(communityID), false, true, false);
			}
			else
			{
				IPTSBooleanQuery toReturn = new BooleanQuery(_session, PT_BOOLOPS.PT_BOOLOP_OR);

				for (int i = 0; i < collabProjectIDs.Length; i++)
				{
					toReturn.addSubquery(Project(collabProjectIDs[i]));
				}

				return toReturn;
			}
		}

		/// <summary>
		/// ANDs the project match with the object-type restriction; objTypes gets the same
		/// validation as in CollabServer(String[]).
		/// </summary>
		public virtual IPTSQuery Project(int projectID, String[] objTypes)
		{
			IPTSBooleanQuery returnQuery = new BooleanQuery(_session, PT_BOOLOPS.PT_BOOLOP_AND);
			returnQuery.addSubquery(Project(projectID));
			returnQuery.addSubquery(CollabServer(objTypes));

			return returnQuery;
		}

		/// <summary>
		/// Returns null when collab is not installed. The lock is held for the whole lookup,
		/// including the database query, so all callers are serialized and concurrent misses for
		/// one community query only once.
		/// </summary>
		private int[] getCollabProjectIDsForCommunity(int communityID)
		{
			// We cache community -> [ Collab project IDs ] mappings.

			if (!_isCollabInstalled)
			{
				return null;
			}

			int[] toReturn = null;

			lock(_collabCacheLock)
			{
				if (null == _collabProjectIDCache)
				{
					_collabProjectIDCache = new CollabProjectIDCache(MAX_CACHED_COMMUNITY_PROJECT_MAPPINGS);
				}

				// The cache is keyed by community ID.
				DalriliaObjectCacheEntry potentiallyCachedMapping = _collabProjectIDCache.FindObjectInsecure(communityID);

				if (null != potentiallyCachedMapping)
				{
					toReturn = ((CollabProjectIDCacheEntry) potentiallyCachedMapping).GetProjectIDs();
				}
				else
				{
					logger.Info("Looking up Collab project IDs for community " + communityID + ".");

					IOKDBCursor getProjectsCursor = _session.CreateCursor(SearchPkgSQL.GetQuery("QUERY_COLLAB_PROJECTS_FOR_COMMUNITY"));
					getProjectsCursor.SetInt(0, communityID);

					IOKDBResultSet results = getProjectsCursor.Open(-1);

					// A row is skipped only when its ID equals the previous row's ID, so
					// duplicates are removed only if rows arrive grouped. Example: 5, 5, 7 gives
					// 5, 7, but 5, 7, 5 keeps all three.
					int prevProjectID = -1;
					XPArrayList projectIDs = new XPArrayList();

					for (int i = 0; i < results.GetNumRows(); i++)
					{
						IOKDBRow currentRow = results.GetRow(i);
						int projectID = currentRow.GetInt("value1");

						if (projectID != prevProjectID)
						{
							projectIDs.Add(projectID);
							prevProjectID = projectID;
						}
					}

					logger.Info("Got " + projectIDs.GetSize() + " project IDs for community " + communityID + ". Caching this info.");

					// An empty list is cached too, so later calls for a community with no projects
					// skip the database while the entry remains in the cache.
					CollabProjectIDCacheEntry newMapping = new CollabProjectIDCacheEntry(communityID, projectIDs);
					_collabProjectIDCache.InsertObject(newMapping);

					toReturn = newMapping.GetProjectIDs();
				}
			}
			return toReturn;
		}

		private bool _isCollabInstalled;

        /// <summary>
        /// Static, so one cache is shared by every instance; it is created lazily under
        /// _collabCacheLock.
        /// </summary>
        private static CollabProjectIDCache _collabProjectIDCache;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search,typeof(CollabCollection));
        private static String _collabPortletOrWSId = null;
        private static String _collabUrlPrefix = null;
        private static bool _collabClickthroughInitialized = false;
        private static Object _collabClickthroughLock = new Object();
        private static Object _collabCacheLock = new Object();
	}
}
