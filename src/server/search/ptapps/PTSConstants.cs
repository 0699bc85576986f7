using System;

namespace com.dalrilia.server.search.ptapps
{
	
	/// <summary>
	/// Type-name strings for indexed objects, built as prefix plus numeric id, e.g.
	/// TYPE_KD_DOCUMENTS is "com.dalrilia.portal.kd.18".
	/// </summary>
	public class PTSConstants
	{
		/// <summary>
		/// Root of every prefix below; changing it changes every type string that is built from it.
		/// </summary>
		public const System.String DALRILIA_PREFIX = "com.dalrilia";
		
		/// <summary> Portal Types prefix </summary>
		public static readonly System.String PORTAL_PREFIX = DALRILIA_PREFIX + ".portal";
		
		/// <summary> KDoc Types prefix </summary>
		public static readonly System.String PORTAL_KD_PREFIX = PORTAL_PREFIX + ".kd";
		
		/// <summary> ADmin Types prefix </summary>
		public static readonly System.String PORTAL_AD_PREFIX = PORTAL_PREFIX + ".ad";
		
		/// <summary> the portal document type </summary>
		public static readonly System.String TYPE_KD_DOCUMENTS = PORTAL_KD_PREFIX + "." + 18;
		
		/// <summary> the portal knowledge directory folder type </summary>
		public static readonly System.String TYPE_KD_FOLDERS = PORTAL_KD_PREFIX + "." + 17;
		
		/// <summary> the portal admin folder type type </summary>
		public static readonly System.String TYPE_ADMIN_FOLDERS = PORTAL_AD_PREFIX + "." + 20;
		
		/// <summary> the portal community type </summary>
		public static readonly System.String TYPE_COMMUNITIES = PORTAL_AD_PREFIX + "." + 512;
		
		/// <summary> the portal pages type </summary>
		public static readonly System.String TYPE_PAGES = PORTAL_AD_PREFIX + "." + 514;
		
		/// <summary> the portal users type </summary>
		public static readonly System.String TYPE_USERS = PORTAL_AD_PREFIX + "." + 1;
		
		/// <summary> the portal portlets type </summary>
		public static readonly System.String TYPE_PORTLETS = PORTAL_AD_PREFIX + "." + 43;
		
		/// <summary> the portal groups type </summary>
		public static readonly System.String TYPE_GROUPS = PORTAL_AD_PREFIX + "." + 2;
		
		/// <summary> the portal authentication source type </summary>
		public static readonly System.String TYPE_AUTHSOURCES = PORTAL_AD_PREFIX + "." + 3;
		
		/// <summary> the portal profile source type </summary>
		public static readonly System.String TYPE_PROFILESOURCES = PORTAL_AD_PREFIX + "." + 7;
		
		/// <summary> the portal filter type </summary>
		public static readonly System.String TYPE_FILTERS = PORTAL_AD_PREFIX + "." + 32;
		
		/// <summary> the portal snapshot query type </summary>
		public static readonly System.String TYPE_SNAPSHOT_QUERIES = PORTAL_AD_PREFIX + "." + 33;
		
		/// <summary> the portal datasource type </summary>
		public static readonly System.String TYPE_DATASOURCES = PORTAL_AD_PREFIX + "." + 35;
		
		/// <summary> the portal property type </summary>
		public static readonly System.String TYPE_PROPERTIES = PORTAL_AD_PREFIX + "." + 36;
		
		/// <summary> the portal document type type </summary>
		public static readonly System.String TYPE_DOCUMENT_TYPES = PORTAL_AD_PREFIX + "." + 37;
		
		/// <summary> the portal crawler type </summary>
		public static readonly System.String TYPE_CRAWLERS = PORTAL_AD_PREFIX + "." + 38;
		
		/// <summary> the portal invitation type </summary>
		public static readonly System.String TYPE_INVITATIONS = PORTAL_AD_PREFIX + "." + 44;

		/// <summary> the portal federated portals type </summary>
		public static readonly System.String TYPE_FEDERATED_PORTALS = PORTAL_AD_PREFIX + "." + 46;
        
		/// <summary> the portal remote servers type </summary>
		public static readonly System.String TYPE_REMOTE_SERVERS = PORTAL_AD_PREFIX + "." + 48;
        
		/// <summary> the portal community templates type </summary>
		public static readonly System.String TYPE_COMMUNITY_TEMPLATES = PORTAL_AD_PREFIX + "." + 54;
        
		/// <summary> the portal portlet bundles type </summary>
		public static readonly System.String TYPE_PORTLET_BUNDLES = PORTAL_AD_PREFIX + "." + 55;
        
		/// <summary> the portal page templates type </summary>
		public static readonly System.String TYPE_PAGE_TEMPLATES = PORTAL_AD_PREFIX + "." + 56;
        
		/// <summary> the portlet content provider type </summary>
		public static readonly System.String TYPE_WEB_SERVICES = PORTAL_AD_PREFIX + "." + 47;
        
		/// <summary> portlet external operations type </summary>
		public static readonly System.String TYPE_EXTERNAL_OPERATIONS = PORTAL_AD_PREFIX + "." + 58;
		
		/// <summary> the portal portlet templates </summary>
		public static readonly System.String TYPE_PORTLET_TEMPLATES = PORTAL_AD_PREFIX + "." + 61;
		
		/// <summary> the portal jobs type </summary>
		public static readonly System.String TYPE_JOBS = PORTAL_AD_PREFIX + "." + 256;

        /// <summary> the portal subportals type </summary>
        public static readonly System.String TYPE_SUBPORTALS = PORTAL_AD_PREFIX + "." + 8;


		
		/// <summary> Portal Properties prefix </summary>
		public static readonly System.String PORTAL_PROPERTY_PREFIX = PORTAL_PREFIX + ".property";
		
		
		/// <summary> Collab Types prefix </summary>
		public static readonly System.String COLLAB_PREFIX = DALRILIA_PREFIX + ".collab";
		
		/// <summary> the collab project type </summary>
		public static readonly System.String TYPE_COLLAB_PROJECTS = COLLAB_PREFIX + ".2";
		
		/// <summary> the collab document type </summary>
		public static readonly System.String TYPE_COLLAB_DOCUMENTS = COLLAB_PREFIX + ".3";
		
		/// <summary> the collab folder type </summary>
		public static readonly System.String TYPE_COLLAB_FOLDERS = COLLAB_PREFIX + ".4";
		
		/// <summary> the collab announcement type </summary>
		public static readonly System.String TYPE_COLLAB_ANNOUNCEMENTS = COLLAB_PREFIX + ".5";
		
		/// <summary> the collab discussion type </summary>
		public static readonly System.String TYPE_COLLAB_DISCUSSIONS = COLLAB_PREFIX + ".6";
		
		/// <summary> the discussion message type </summary>
		public static readonly System.String TYPE_COLLAB_DISCUSSION_MESSAGES = COLLAB_PREFIX + ".7";
		
		/// <summary> the task list type </summary>
		public static readonly System.String TYPE_COLLAB_TASK_LISTS = COLLAB_PREFIX + ".8";
		
		/// <summary> the task item type </summary>
		public static readonly System.String TYPE_COLLAB_TASKS = COLLAB_PREFIX + ".9";
		
		/// <summary> the collab event type </summary>
		public static readonly System.String TYPE_COLLAB_EVENTS = COLLAB_PREFIX + ".10";
		
		/// <summary> the collab milestone type </summary>
		public static readonly System.String TYPE_COLLAB_MILESTONES = COLLAB_PREFIX + ".11";
		
		/// <summary> Content Types prefix </summary>
		public static readonly System.String CONTENT_PREFIX = DALRILIA_PREFIX + ".content";
		/// <summary> The content item type </summary>
		public static readonly System.String TYPE_CONTENT_ITEMS = CONTENT_PREFIX + ".item";
		
		
		/// <summary> the minimum for the property id for non-intrinsic properties </summary>
		public const int MIN_PROPERTY_ID_FOR_NONINTRINSIC_PROPERTIES = 100;
	}
}
