namespace com.dalrilia.server
{
	using System;

	/// <summary>
	/// Warning Results
	/// </summary>
	/// <remarks>
	/// Values and descriptions should be added to the error
	/// resource file (ptsrv.rc).
	/// </remarks>
	public sealed class PT_RESULTCODES
	{
		// General
		public const int PT_S_OK = 0;
		/// <summary>
		/// Nonzero success code, so callers testing for success must check the sign rather than
		/// compare with PT_S_OK.
		/// </summary>
		public const int PT_S_FALSE = 1;
		/// <summary>
		/// Positive success codes report how a long operation ended; any value of zero or more
		/// counts as success.
		/// </summary>
		public const int PT_S_OP_SUCCESSFULLY_COMPLETED = 282609;
		public const int PT_S_OP_COMPLETED_WITH_ERRORS = 282610;
		public const int PT_S_OP_INTERRUPTED = 282611;


		// Errors

		//UserGroups
		public const int PT_E_PROPERTY_IN_USE_DGROUP = unchecked(-2147199475);


		/// <summary>
		/// General failure
		/// </summary>
		public const int PT_E_FAIL = unchecked(-2147467259);
		/// <summary>
		/// Invalid argument
		/// </summary>
		public const int PT_E_INVALIDARG = unchecked(-2147024809);
		/// <summary>
		/// Access is denied
		/// </summary>
		public const int PT_E_ACCESSDENIED = unchecked(-2147024891);
		/// <summary>
		/// Method not implemented
		/// </summary>
		public const int PT_E_NOTIMPL = unchecked(-2147467263);
		/// <summary>
		/// Method out of memory
		/// </summary>
		public const int PT_E_OUTOFMEMORY = unchecked(-2147024882);
		/// <summary>
		/// Unexpected failure
		/// </summary>
		public const int PT_E_UNEXPECTED = unchecked(-2147418113);

		/// <summary>
		/// Object not found
		/// </summary>
		public const int PT_E_OBJECTNOTFOUND = unchecked(-2147205120);
		/// <summary>
		/// Invalid property value
		/// </summary>
		public const int PT_E_INVALIDPROPERTYVALUE = unchecked(-2147205119);
		/// <summary>
		/// Could not edit a read only object
		/// </summary>
		public const int PT_E_CANNOTEDITREADONLY = unchecked(-2147205118);
		/// <summary>
		/// A requested object wasn't loaded
		/// </summary>
		public const int PT_E_NOTINITIALIZED = unchecked(-2147205117);
		/// <summary>
		/// Invalid format
		/// </summary>
		public const int PT_E_INVALIDFORMAT = unchecked(-2147205116);
		/// <summary>
		/// Invalid argument
		/// </summary>
		public const int PT_E_INVALIDARGUMENT = unchecked(-2147205114);
		/// <summary>
		/// Object locked
		/// </summary>
		public const int PT_E_OBJECTLOCKED = unchecked(-2147205113);
		/// <summary>
		/// Object isn't locked
		/// </summary>
		public const int PT_E_OBJECTNOTLOCKED = unchecked(-2147205112);
		/// <summary>
		/// Session isn't connected
		/// </summary>
		public const int PT_E_SESSIONNOTCONNECTED = unchecked(-2147205111);
		/// <summary>
		/// Session is already connected
		/// </summary>
		public const int PT_E_SESSIONALREADYCONNECTED = unchecked(-2147205110);
		/// <summary>
		/// Session isn't available
		/// </summary>
		public const int PT_E_SESSIONNOTAVAILABLE = unchecked(-2147205109);
		/// <summary>
		/// Name must be unique
		/// </summary>
		public const int PT_E_NAMENOTUNIQUE = unchecked(-2147205108);

		//Error codes 2147205107 - 2147205097 are already taken in ptsrv.rc

		/// <summary>
		/// Cannot delete a datasource
		/// </summary>
		public const int PT_E_CANTDELETEDATASOURCE = unchecked(-2147205088);

		/// <summary>
		/// Cannot delete a datasource because it has documents in it
		/// </summary>
		public const int PT_E_CANTDELETEDATASOURCE_DOCS = unchecked(-2147199230);

		/// <summary>
		/// An intrinsic object can not be deleted.
		/// </summary>
		public const int PT_E_CANTDELETEINTRINSICS = unchecked(-2147205087);

		/// <summary>
		/// The supplied credentials do not have
		/// sufficient role access.
		/// </summary>
		public const int PT_E_INSUFFICIENTROLEACCESS = unchecked(-2147205086);

		/// <summary>
		/// An authentication source can not be deleted.
		/// </summary>
		public const int PT_E_CANTDELETEAUTHSOURCE = unchecked(-2147205085);

		/// <summary>
		/// The method called is deprecated and is no longer
		/// supported.
		/// </summary>
		public const int PT_E_METHODDEPRECATED = unchecked(-2147205084);

		/// <summary>
		/// A group isn't allowed to be the member of a group when the group has 
		/// been included as a member of another group -- parent or further up the
		/// heirarchy of the member group.
		/// </summary>
		public const int PT_E_CIRCULAR_GROUP_STRUCTURE = unchecked(-2147205083);

		// Database errors  
		/// <summary>
		/// Generic database access error
		/// </summary>
		public const int PT_E_DBERROR = unchecked(-2147204864);
		/// <summary>
		/// Cannot connect to the database
		/// </summary>
		public const int PT_E_CANNOTCONNECTTODB = unchecked(-2147204863);
		/// <summary>
		/// Cannot execute SQL statement
		/// </summary>
		public const int PT_E_DBEXECUTESQL = unchecked(-2147204860);		
		
		// Filesystem Errors
		/// <summary>
		/// Cannot create file
		/// </summary>
		public const int PT_E_FILESYS_CREATE = unchecked(-2147204598);

		// Search Errors
		/// <summary>
		/// Search failed
		/// </summary>
		public const int PT_E_SEARCH_FAIL = unchecked(-2147204351);
		/// <summary>
		/// Error indexing search collection
		/// </summary>
		public const int PT_E_SEARCH_INDEXFAILED = unchecked(-2147204349);
		/// <summary>
		/// Invalid search
		/// </summary>
		public const int PT_E_SEARCH_INVALIDSEARCH = unchecked(-2147204347);
		/// <summary>
		/// Free text empty query error.
		/// </summary>
		public const int PT_E_SEARCH_EMPTY_QUERY = unchecked(-2147204320);
		/// <summary>
		/// Wildcard characters not allowed mid-string (for Free Text queries)
		/// </summary>
		public const int PT_E_SEARCH_MIDSTRING_WILDCARD = unchecked(-2147204319);
		/// <summary>
		/// Wildcard characters unsuitable for exact match or substring queries
		/// </summary>
		public const int PT_E_SEARCH_SYNTAX_ERROR = unchecked(-2147204313);
		/// <summary>
		/// Unable to connect to search server
		/// </summary>
		public const int PT_E_SEARCH_SERVER_CONNECTION = unchecked(-2147204312);
		
		// Logon Errors
		/// <summary>
		/// Username does not exist in authentication source / isn't valid
		/// </summary>
		public const int PT_E_USERNAMENOTFOUND = unchecked(-2147204095);
		/// <summary>
		/// Password given is not valid
		/// </summary>
		public const int PT_E_PASSWORDINVALID = unchecked(-2147204094);
		/// <summary>
		/// The server configuration is invalid
		/// </summary>
		public const int PT_E_BADSERVERCONFIG = unchecked(-2147204093);
		/// <summary>
		/// Cannot logon using the requested account on the authentication source...
		/// It is either not supported or is not valid
		/// </summary>
		public const int PT_E_AUTHSOURCENOTFOUND = unchecked(-2147204092);
		/// <summary>
		/// Account is lock out because of too many failed logon attempts
		/// </summary>
		public const int PT_E_ACCOUNTLOCKED = unchecked(-2147204091);
		/// <summary>
		/// An attempt was made to lockout the guest account
		/// </summary>
		public const int PT_E_CANNOTLOCKGUESTACCOUNT = unchecked(-2147204090);
		/// <summary>
		/// Invitation has expired
		/// </summary>
		public const int PT_E_INVITATIONEXPIRED = unchecked(-2147204089);
		/// <summary>
		/// Invitation has been used up
		/// </summary>
		public const int PT_E_INVITATIONEXHAUSTED = unchecked(-2147204088);
		/// <summary>
		/// Invitation is invalid
		/// </summary>
		public const int PT_E_INVITATIONINVALID = unchecked(-2147204087);

		/// <summary>
		/// Document could not be found
		/// </summary>
		public const int PT_E_DOCUMENTNOTFOUND = unchecked(-2147203840);
		/// <summary>
		/// Unknown Mode
		/// </summary>
		public const int PT_E_UNKNOWNMODE = unchecked(-2147203839);
		/// <summary>
		/// Unsupported Mode
		/// </summary>
		public const int PT_E_UNSUPPORTEDMODE = unchecked(-2147203838);
		/// <summary>
		/// User not found
		/// </summary>
		public const int PT_E_USERNOTFOUND = unchecked(-2147203837);
		/// <summary>
		/// User unavailable
		/// </summary>
		public const int PT_E_USERUNAVAILABLE = unchecked(-2147203836);
		
		//My Portal
		/// <summary>
		/// Duplicate Topic
		/// </summary>
		public const int PT_E_MYPORTAL_DUPLICATETOPIC = unchecked(-2147203536);
		/// <summary>
		/// The code between this and PT_E_MYPORTAL_DUPLICATETOPIC is skipped, so the next free
		/// value here is not simply one more than the last.
		/// </summary>
		public const int PT_E_MYPORTAL_GADGETDISABLED = unchecked(-2147203534);
		
		// web service datasource
		public const int PT_E_GADGET_RUNTIME_ERROR = unchecked(-2147203533);
		/// <summary>
		/// Gadget codes continue straight on from the My Portal block, so the two groups share one
		/// numeric run.
		/// </summary>
		public const int PT_E_GADGET_TIMEOUT = unchecked(-2147203532);
		/// <summary>
		/// Reports the HTTP status returned by a remote gadget as a portal error, not the status
		/// itself.
		/// </summary>
		public const int PT_E_GADGET_HTTP_ERROR_CODE = unchecked(-2147203531);
		/// <summary>
		/// Keep these values in step with their entries in ptsrv.rc; a value with no resource entry
		/// has no message to show.
		/// </summary>
		public const int PT_E_GADGET_REDIRECT_OUTSIDE_GATEWAY = unchecked(-2147203530);

		// Error Codes -2147203527 - -2147203521 are already taken in ptsrv.rc

		// plum.adm.artemis
		public const int PT_E_REMOTESERVER_IN_USE_WEBSRVC = unchecked(-2147200512); //Remote Server in use by a web service.
		/// <summary>
		/// The "in use" codes block a delete while something still refers to the object, and each
		/// value names the kind of referrer.
		/// </summary>
		public const int PT_E_WEBSERVICE_IN_USE_PORTLET = unchecked(-2147200511); //Web Service is still in use by a portlet instance.
		public const int PT_E_WEBSERVICE_IN_USE_AUTHSRC = unchecked(-2147200510); //Web Service is still in use by a web service authentication source.
		public const int PT_E_WEBSERVICE_IN_USE_FEDSRCH = unchecked(-2147200509); //Web Service is still in use by a federated search source.
		public const int PT_E_WEBSERVICE_IN_USE_DATASOURCE = unchecked(-2147200508); //Web Service is still in use by a web service data source.	
		public const int PT_E_WEBSERVICE_IN_USE_PROFILESRC = unchecked(-2147200507); //Web Service is still in use by a web service profile source.

		// #3	Validate the Recover password supplied for numeric authentication
		public const int PT_E_NUM_AUTH_INVALID_USERNAME = unchecked(-2147200000); //The user associated with the specified Recover username does not exist.
		public const int PT_E_NUM_AUTH_INVALID_PASSWORD = unchecked(-2147199999); //The password supplied for the specified Recover username is invalid.
		/// <summary>
		/// Numeric authentication accepts digits only, so any other character is rejected with this
		/// code before the password is checked.
		/// </summary>
		public const int PT_E_NUM_AUTH_NONNUMERIC_STRING = unchecked(-2147199998); //The Recover password supplied contains non-numeric characters -- Only numeric passwords are accepted.
		public const int PT_E_NUM_AUTH_DISABLED = unchecked(-2147199997); //Numeric authentication is currently disabled.
		public const int PT_E_NUM_AUTH_NONUNIQUE_USERNAME = unchecked(-2147199996); //The supplied username is not unique.  Please contact the server administrator for assistance.
		/// <summary>
		/// Value -2147199742 is not used in this block.
		/// </summary>
		public const int PT_E_COMM_DUPLICATE_PAGETEMPLATE = unchecked(-2147199744); //The page template belongs to a community template.
		public const int PT_E_COMM_DUPLICATE_GADGET_PAGETEMPLATE = unchecked(-2147199743); //The gadget belongs to a page template that belongs to a collaboration template.
		public const int PT_E_COMM_DUPLICATE_GADGET_GADGETBUNDLE = unchecked(-2147199741); //The gadget belongs to a gadget bundle that belongs to a page template that belongs to a collaboration template
		public const int PT_E_COMM_IN_USE_COMMUNITYTEMPLATE = unchecked(-2147199740); //The community could not be deleted because it is in use by a collaboration template.
		/// <summary>
		/// PT_E_COMM_PAGE_FROM_COMM_TEMP and PT_E_PAGE_NOT_DELETABLE share one value, so a caller
		/// cannot tell them apart by code; keep both equal if either one changes.
		/// </summary>
		public const int PT_E_COMM_PAGE_FROM_COMM_TEMP = unchecked(-2147199738); //A page that came from a collaboration template can not be deleted/moved/altered by the user.
		/// <summary>
		/// Same value as the line above; a switch on these codes may list only one of the two
		/// names.
		/// </summary>
		public const int PT_E_PAGE_NOT_DELETABLE = unchecked(-2147199738); //A page that came from a collaboration template can not be deleted/moved/altered by the user.
		public const int PT_E_MYPAGES_PAGE_DOES_NOT_EXIST = unchecked(-2147199737); //The My Pages home page does not exist --  -- Please notify a site administrator.
		public const int PT_E_MYPAGES_NO_PAGES = unchecked(-2147199736); //You are not allowed to create any New Pages in My Pages.
		public const int PT_E_COMMUNITY_NO_ACL_ON_PAGE = unchecked(-2147199735); //There is no ACL on the page so access to the page was denied.
		public const int PT_E_COMMUNITY_NO_ACL_ON_ALL_PAGES = unchecked(-2147199734); //There is no ACL on all the pages of the community so access to the resource was denied.


		// #10	plum.adm.fedsrchservice #1
		public const int PT_E_FED_BLANKPORTALNAME = unchecked(-2147199488); //Please include a Portal Name
		/// <summary>
		/// Federated search input checks come first in this block, then the remote lookup failures,
		/// then internal errors.
		/// </summary>
		public const int PT_E_FED_BLANKUSERNAME = unchecked(-2147199487); //Please include a UserName
		public const int PT_E_FED_BLANKSEARCHSTRING = unchecked(-2147199486); //Please include a Search String
		public const int PT_E_FED_PORTALNOTRECOGNIZED = unchecked(-2147199485); //Remote Portal Unrecognized Portal Name
		public const int PT_E_FED_USERNOTRECOGNIZED = unchecked(-2147199484); //Remote Portal Unrecognized User username
		public const int PT_E_FED_INVALIDPASSWORD = unchecked(-2147199483); //Undecodable Password, Invalid Password
		public const int PT_E_FED_BADADMINPREF = unchecked(-2147199482); //Internal error: Bad Admin Preferences
		public const int PT_E_FED_BADUSERPREF = unchecked(-2147199481); //Internal error: Bad User Preference
		public const int PT_E_FED_BADUSERINFO = unchecked(-2147199480); //Internal error: Bad User Information
		public const int PT_E_FED_BADHTTPRESPONSE = unchecked(-2147199479); //Internal error: Unrecognized HTTP Response Code

		/// <summary>
		/// -2147199475 comes just after this value and is PT_E_PROPERTY_IN_USE_DGROUP near the top
		/// of the class, so check for it before using that number.
		/// </summary>
		public const int PT_E_USERGROUP_IS_REMOTE = unchecked(-2147199478); //The user or group is a remote type (non-portal).

		/// <summary>
		/// The login failure codes run down from here, so a new one takes the next lower free
		/// value.
		/// </summary>
		public const int PT_E_LOGIN_FAILED_MUST_CHANGE_PASSWORD = unchecked(-2147199474); //The password has expired and must be changed
		public const int PT_E_LOGIN_FAILED_ACCOUNT_EXPIRED = unchecked(-2147199473); //The user's account has expired
		public const int PT_E_LOGIN_FAILED_ACCOUNT_LOCKED = unchecked(-2147199472); //The authenticating authority does not allow the logon because the account is currently locked
		public const int PT_E_LOGIN_FAILED_PASSWORD_EXPIRED = unchecked(-2147199471); //The password has expired and can no longer be used
		public const int PT_E_LOGIN_FAILED = unchecked(-2147199470); //The user's authentication failed

		/// <summary>
		/// Authentication web service codes continue straight on from the login codes.
		/// </summary>
		public const int PT_E_AWS_FAILED_INVALID_CONFIG = unchecked(-2147199469); //The authentication source configuration is invalid
		public const int PT_E_AWS_SERVICE_UNREACHABLE = unchecked(-2147199468); //The authentication service could not be reached.  Verify that the server portal can access the web service addresss specified in the authentication source
		public const int PT_E_AWS_SERVICE_UNAVAILABLE = unchecked(-2147199467); //The authentication service has replied that it cannot authenticate the user at this time.
		public const int PT_E_AWS_FAILED = unchecked(-2147199466); //The user could not be authenticated
		/// <summary>
		/// These two dynamic rule codes sit before the AWS codes, while the rest of the group
		/// follows them; check the whole range for gaps before adding a code.
		/// </summary>
		public const int PT_E_DYNAMICRULE_INVALID_OPERATOR = unchecked(-2147199477); //The operator specified is invalid for the property type
		public const int PT_E_DYNAMICRULE_INVALID_PROP_TYPE = unchecked(-2147199476); //The property's type is invalid to use in a dynamic rule
		/// <summary>
		/// The dynamic rule codes continue from here after the AWS block.
		/// </summary>
		public const int PT_E_DYNAMICRULE_INVALID_COMPARISON_VALUE = unchecked(-2147199465); //The comparison value is invalid for the property type specified
		public const int PT_E_DYNAMICRULE_INVALID_FILTERITEM_TYPE = unchecked(-2147199464); //An invalid dynamic filter item type was found
		public const int PT_E_DYNAMICRULE_INVALID_PROPERTY = unchecked(-2147199463); // The property specified was not found for a dynamic rule.
	}
}
