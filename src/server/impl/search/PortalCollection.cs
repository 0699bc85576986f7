using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.search
{
  /// <summary>
  /// This class represents a searchable collection of Portal objects.
  /// </summary>
  public class PortalCollection : DalriliaCollection, IPTSPortalCollection
  {
    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PortalCollection));

    /// <summary>
    /// The id of the root folder.
    /// </summary>
    private const int ROOT_FOLDER=1;

    /// <summary>
    /// Creates a collection for the given internal session.
    /// </summary>
    public PortalCollection(InternalSession internalSession) : base(internalSession)
    {
    }


    //******************************************************************
    //                         START OF of property lookup code

    // This is somewhat complicated...we need a way to look up searchable
    // property fields by name AND by ID.  We use a simple cache for
    // this that must be refreshed after 30 minutes.
    // To make field lookup as fast as possible, there is only one copy
    // of the cache, and it is accessed synchronously.


    private static object _propMapLock=new object();

    private static long _propMapNextUpdateTime=0;
    private static bool _isPropMapDirty=false;

    // Map ID -> type.
    private static IntMapping _idToTypeMap=null;

    // Map Name -> ID for non-duplicated property names
    private static IXPDictionary _nameToIDMap=null;

    // Contains duplicated names so someone doesn't think they're using
    // the wrong one unknowingly.
    private static IXPDictionary _duplicateNames=null;

    /// <summary>
    /// Each time any one of the data property attributes is updated, this method must be
    /// called in order to flush the property cache.
    /// </summary>
    public static void dirtyPropertyMap()
    {
      lock(_propMapLock)
      {
        _isPropMapDirty=true;
      }
    }

    /// <summary>
    /// Check to see if the property cache is out of date.  If so, perform an update.
    /// This is only called when holding the _propMapLock.
    /// </summary>
    private void checkForPropMapUpdate()
    {
      // Check for initialization case.
      if(_isPropMapDirty || _idToTypeMap == null || _nameToIDMap == null || null == _duplicateNames)
      {
        // Rebuilds at once when the map was marked dirty or any of the three maps is still null,
        // so the first lookup always loads the cache before reading it.
        initializePropertyMap(_session.GetSession());
      }
      else
      {
        // Otherwise the cache is reloaded only after its expiry time has passed, so edits made
        // without calling dirtyPropertyMap can stay unseen for up to 30 minutes.
        long curTime = XPSystem.GetCurrentTimeMilliSec();
        if(curTime>_propMapNextUpdateTime)
        {
          initializePropertyMap(_session.GetSession());
        }
      }
    }

    /// <summary>
    /// Perform an update on the property map.
    /// </summary>
    private static void initializePropertyMap(IPTSession session)
    {
      logger.Info("PortalCollection.initializePropertyMap performing initialization of searchable property map");
      // The maps are swapped for new empty ones before the query runs; if the query throws, the
      // maps stay empty and the dirty flag and expiry keep their old values, so the next lookup
      // tries again.
      _idToTypeMap=new IntMapping();
      _nameToIDMap=new XPHashtable();
      _duplicateNames=new XPHashtable();

      // QUERY
      int searchable=196625; int select=-1; int[][] orderings=null; int startAt=0; int numRows=-1; object[][] whereParams=null;
      // A numRows of -1 and null where parameters ask for every property row, so the cache holds
      // the full set rather than a page.
      IPTQueryResult result=session.GetProperties().Query(searchable, select, orderings, startAt, numRows, whereParams);

      // For each property, add it to the hash table and remove it if it conflicts
      // with an existing property
      int resultCount=result.RowCount();
      for(int i=0; i<resultCount; i++)
      {
        string name=result.ItemAsString(i, 16);
        int propID=result.ItemAsInt(i, 1);
        int propType=result.ItemAsInt(i, 65536);
        int propFlags=result.ItemAsInt(i, 131072);

        // Only properties with nonzero flags enter the cache; a property with zero flags is
        // unknown to both Property overloads.
        if(0!=propFlags)
        {
          addSinglePropertyToCache(name, propID, propType);
        }
      }

      // 1800000 ms is 30 minutes; the expiry is measured from when the rebuild ends, not when it
      // starts.
      _propMapNextUpdateTime=XPSystem.GetCurrentTimeMilliSec() + 1800000L;
      _isPropMapDirty=false;
    }

    /// <summary>
    /// Add a single property to the map, unless the name conflicts with
    /// an existing property.  In this case, we have to remove the existing
    /// mapping and not insert the new one (since we can't tell which one
    /// the user wants).
    /// </summary>
    private static void addSinglePropertyToCache(string name, int lPropID, int lType)
    {
      // The ID-to-type entry is added before any name checks, so a property with a null or
      // duplicated name can still be looked up by ID.
      _idToTypeMap.PutElementAsInt(lPropID, lType);

      // Some properties may have a null name...

      if(null==name) return;

      // There is already a duplicate, so the property shouldn't be searched on
      if(_duplicateNames.ContainsKey(name))
      {
        logger.Info("PortalCollection.initializePropertyMap: more than one other property has the same name as property "+XPConvert.ToString(lPropID)+" (\""+name+"\").  These properties may only be queried by ID.");
        return;
      }

      // We ran into a new duplicate
      if(_nameToIDMap.ContainsKey(name))
      {
        // The first holder of the name is moved into the duplicate set and the new one is not
        // added, so lookup by that name fails for every property sharing it.
        object prevValue=_nameToIDMap.RemoveElement(name);
        _duplicateNames.PutElement(name, prevValue);

        logger.Info("PortalCollection.initializePropertyMap: at least one other property has the same name as property "+XPConvert.ToString(lPropID)+" (\""+name+"\").  These properties may only be queried by ID.");
      }
      else
      {
        _nameToIDMap.PutElement(name, lPropID);

        if(logger.IsDebugEnabled())
        {
          logger.Debug("PortalCollection.initializePropertyMap: adding property "+XPConvert.ToString(lPropID)+" (\""+name+"\") to the property cache.");
        }
      }

    }

    //                         END OF of property lookup code
    //******************************************************************

    /// <summary>
    /// Return a field from a property name.  The field may be a well-known one
    /// already defined or may be one of the lookup-able portal object properties.
    /// Field names must be given in a specific case (this restriction isn't
    /// likely to stick around forever), and behavior is undefined if the name is not in
    /// that case.
    /// </summary>
    public virtual IPTSField Property(string propertyName)
    {
      // First, check to make sure non-null
      if(null == propertyName || 0==propertyName.Length)
      {
        PTSearchHelper.ThrowNullArgument("propertyName", logger);
      }

      IPTSField result=null;
      int propID;
      object tmpPropID;
      // All cache reads and the refresh run under one static lock, so a rebuild cannot swap the
      // maps while another thread is reading them.
      lock(_propMapLock)
      {
        checkForPropMapUpdate();

        // The name lookup matches case exactly as the hash table compares keys; a name in another
        // case is treated as unknown.
        tmpPropID=_nameToIDMap.GetElement(propertyName);
        if(null != tmpPropID)
        {
          propID=XPConvert.ToInteger(tmpPropID);
          result=generateFieldForProperty(propID);
        }
        else
        {
          // Check for whether the property is duplicated
          if(_duplicateNames.ContainsKey(propertyName))
          {
            PTSearchHelper.ThrowException(new PTSInvalidSearchException("There is more than one property named \""+propertyName+"\".  In this case, you must specify the property by ID instead."), logger);
          }
          else
          {
            PTSearchHelper.ThrowException(new PTSInvalidSearchException("Unknown or nonsearchable property \""+propertyName+"\"."), logger);
          }
        }
      } // end synchronized

      // This check is also reached when the name resolved to an ID but no field could be built
      // from its cached type.
      if(null==result)
      {
        PTSearchHelper.ThrowException(new PTSInvalidSearchException("Unknown or nonsearchable property \""+propertyName+"\"."), logger);
      }

      return result;
    }

    /// <summary>
    /// Return a field from a property id. The field may be a well-known one
    /// already defined or may be one of the lookup-able portal object properties.
    /// </summary>
    public virtual IPTSField Property(int propertyID)
    {
      // Zero and negative IDs are rejected before the lock is taken, so they never trigger a cache
      // refresh.
      if(propertyID<=0) PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Property id must be positive."), logger);

      IPTSField result=null;
      lock(_propMapLock)
      {
        checkForPropMapUpdate();
        // The field is built while the lock is held because it reads the ID-to-type map, which a
        // rebuild replaces.
        result=generateFieldForProperty(propertyID);
      } // end synchronized

      if(null==result)
      {
        PTSearchHelper.ThrowException(new PTSInvalidSearchException("Unknown or nonsearchable property "+propertyID+"."), logger);
      }

      return result;
    }

    /// <summary>
    /// Generate a field given a propID by retrieving the data from the cache.
    /// If a property with the given ID cannot be found, null is returned.
    /// </summary>
    private IPTSField generateFieldForProperty(int propID)
    {
      // Portal property IDs require a search right on the property
      if(propID>=100 && propID<=9999)
      {
        // Check portal right to search on property
        if (!_session.GetSessionInfo().CheckPropertySearchRight(propID))
        {
          PTSearchHelper.ThrowException(new PTSInvalidSearchException("Current user does not have the right to search on property " + propID + ".  SELECT access is required."), logger);
        }
      }
      // Special IDs for Portal built-in and container fields -- return them directly
      if (propID<100)
      {
        // Built-in IDs map to fixed fields and never touch the type cache; an ID below 100 that is
        // not listed here falls through to the cache lookup.
        if (50==propID) return this.TextContent();
        else if (1==propID)  return this.Name();
        else if (2==propID) return this.Description();
        else if (3==propID) return this.Created();
        else if (4==propID) return this.LastModified();
        else if (5==propID) return this.URL();
        else if (6==propID) return this.DocumentTypeID();
        else if (8==propID) return this.Language();
        else if (9==propID) return this.CrawlerTag();
        else if (10==propID) return this.NameSortKey();
        else if (53==propID) return this.IconURL();
        else if (7==propID) return this.IconUUID();
        else if (51==propID) return this.ObjectID();
        else if (56==propID) return this.ClassID();
        else if (57==propID) return this.ProviderClassUUID();
        else if (58==propID) return this.FolderPath();
        else if (11==propID) return this.FolderDepth();
        else if (26==propID) return this.EmailAddress();
        else if (61==propID) return this.DocUploadServer();
        else if (62==propID) return this.DocUploadID();
      }

      int propertyType=0;

      try
      {
        // A missing ID raises XPException from the map, and that is turned into a null return so
        // callers can report an unknown property.
        propertyType=_idToTypeMap.GetElementAsInt(propID);
      }
      catch(XPException)
      {
        // Property does not exist
        return null;
      }

      // Each property has two names: "PT" plus the ID is the index field name, and the portal
      // prefix with the ID is the printable name; ID 123 gives "PT123".
      string propIDString="PT"+XPConvert.ToString(propID);
      string portalPropIDString=PTSConstants.PORTAL_PROPERTY_PREFIX+"."+XPConvert.ToString(propID);

      // Only the type codes tested here produce a field; any other cached type returns null and
      // the caller reports it as nonsearchable.
      if(8==propertyType || 72==propertyType)
      {
        return new OrdinaryStringField(portalPropIDString, propIDString);
      }
      else if(3==propertyType)
      {
        return new OrdinaryIntField(portalPropIDString, propIDString, true);
      }
      else if(5==propertyType)
      {
        return new OrdinaryFloatField(portalPropIDString, propIDString);
      }
      else if(7==propertyType)
      {
        // IDs 3 and 4 are the created and last-modified dates and get the create flag; other date
        // properties do not.
        bool isCreate=((3==propID) || (4==propID));
        return new OrdinaryDateField(portalPropIDString, propIDString, isCreate);
      }
      else return null;
    }

    //******************************************************************
    //         Implementation of portal-specific IPTSCollection

    /// <summary>
    /// Return an object ID
    /// </summary>
    public virtual IPTSField ObjectID()
    {
      return new PortalObjectIDField();
    }

    /// <summary>
    /// Return a class ID
    /// </summary>
    public virtual IPTSField ClassID()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".classID", "PT56");
    }

    /// <summary>
    /// Return a read ACL.  This type is deprecated because access to this field is not correctly
    /// respected on recommend calls.
    /// </summary>
    public virtual IPTSField ReadACL()
    {
      return new NonsearchableStringField(PTSConstants.PORTAL_PREFIX+".readACL", "ptacl");
    }

    /// <summary>
    /// Return the folder update acl
    /// </summary>
    public virtual IPTSField FolderACL()
    {
      return new NonsearchableStringField(PTSConstants.PORTAL_PREFIX+".folderACL", "ptfacl");
    }

    /// <summary>
    /// Return the select acl
    /// </summary>
    public virtual IPTSField SelectACL()
    {
      return new NonsearchableStringField(PTSConstants.PORTAL_PREFIX+".selectACL", "ptselectacl");
    }

    /// <summary>
    /// Return the edit acl
    /// </summary>
    public virtual IPTSField EditACL()
    {
      return new NonsearchableStringField(PTSConstants.PORTAL_PREFIX+".editACL", "pteditacl");
    }

    /// <summary>
    /// Return the admin acl
    /// </summary>
    public virtual IPTSField AdminACL()
    {
      return new NonsearchableStringField(PTSConstants.PORTAL_PREFIX+".adminACL", "ptadminacl");
    }

    /// <summary>
    /// Return the set of folders this item is located in
    /// </summary>
    public virtual IPTSField ParentFolderIDs()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".parentFolderIDs", "parentids");
    }

    /// <summary>
    /// Return the set of folders this item is located in, and all
    /// their ancestors as well.
    /// </summary>
    public virtual IPTSField AncestorFolderIDs()
    {
      return new NonsearchableStringField(PTSConstants.PORTAL_PREFIX+".ancestorFolderIDs", "ancestors");
    }

    /// <summary>
    /// Return a searchable version of the folders that this portal object resides in
    /// </summary>
    public virtual IPTSField FolderPath()
    {
      return new FolderPathField();
    }

    /// <summary>
    /// Return the Portal categories query field
    /// </summary>
    public virtual IPTSField Categories()
    {
      return new CategoriesField();
    }

    /// <summary>
    /// Return the folder depth
    /// </summary>
    public virtual IPTSField FolderDepth()
    {
      return new OrdinaryIntField(PTSConstants.PORTAL_PREFIX+".folderDepth", "PT11", false);
    }

    /// <summary>
    /// Return the community link
    /// </summary>
    public virtual IPTSField CommunityLinks()
    {
      return new NonsearchableStringField(PTSConstants.PORTAL_PREFIX+".communityLinks", "community");
    }

    /// <summary>
    /// Return the provider class UUID
    /// </summary>
    public virtual IPTSField ProviderClassUUID()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".providerClassUUID", "PT57");
    }

    /// <summary>
    /// Return the email address
    /// </summary>
    public virtual IPTSField EmailAddress()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".emailAddress", "PT26");
    }

    /// <summary>
    /// Return the crawler tag
    /// </summary>
    public virtual IPTSField CrawlerTag()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".crawlerTag", "PT9");
    }

    /// <summary>
    /// Return the document type id
    /// </summary>
    public virtual IPTSField DocumentTypeID()
    {
      // The index field name is "PT6t", not "PT6" like the pattern used by the other built-in
      // fields.
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".docTypeID", "PT6t");
    }

    /// <summary>
    /// Return the doc upload server
    /// </summary>
    public virtual IPTSField DocUploadServer()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".docUploadServer", "PT61");
    }

    /// <summary>
    /// Return the doc upload ID
    /// </summary>
    public virtual IPTSField DocUploadID()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".docUploadID", "PT62");
    }

    /// <summary>
    /// Return the name sort key
    /// </summary>
    public virtual IPTSField NameSortKey()
    {
      return new OrdinaryFloatField(PTSConstants.PORTAL_KD_PREFIX+".nameSortKey", "PT10");
    }

    /// <summary>
    /// Return the portlet type.
    /// </summary>
    public virtual IPTSField PortletType()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".portletType", "gadgettype");
    }

    /// <summary>
    /// Return the portlet alignment.
    /// </summary>
    public virtual IPTSField PortletAlignment()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".portletAlignment", "gadgetalignment");
    }

    /// <summary>
    /// Return the portlet user interfaces.
    /// </summary>
    public virtual IPTSField PortletUserInterfaces()
    {
      return new OrdinaryStringField(PTSConstants.PORTAL_PREFIX+".portletUIs", "gadgetuserinterfaces");
    }

    //******************************************************************
    //          Implementation of portal-specific IPTSRecommendable

    /// <summary>
    /// Query for all portal search directory objects contained only in the root folder.
    /// </summary>
    public virtual IPTSQuery DocDirectory()
    {
      return makeDirectoryQuery(false, ROOT_FOLDER, true, null);
    }

    /// <summary>
    /// Query for all portal search directory objects contained only in the root folder
    /// and of the given type (PortalCollection.OBJ_TYPE_DOC, PortalCollection._FOLDER, etc...)  If the
    /// given type is null, return everything.
    /// </summary>
    public virtual IPTSQuery DocDirectory(string objType)
    {
      return makeDirectoryQuery(false, ROOT_FOLDER, true, new string[] {objType});
    }

    /// <summary>
    /// Query for all portal search directory objects contained in the given
    /// folder.  If the given folder does not exist, this throws an exception.
    /// If includeSubfolders is true, then the search will span all subfolders
    /// of the given folder, merging their contents in.  In other words, asking
    /// a portal directory for a query with includeSubfolders=true is like saying
    /// "in this directory as well as all subfolders, find..."  Note that an
    /// object may appear in the results for each time that it is in a folder.
    /// Also, the result list is unsorted and may change between runs.
    ///
    /// Only the given types will be found.  If objTypes is null, then everything
    /// will be found.  At least one of the given types must be non-null or an exception
    /// will be thrown.
    /// </summary>
    public virtual IPTSQuery DocDirectory(int folderID, bool includeSubfolders, string[] objTypes)
    {
      if(folderID<=0) PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Folder ID must be positive."), logger);
      return makeDirectoryQuery(false, folderID, includeSubfolders, objTypes);
    }

    /// <summary>
    /// Query for all portal search directory objects contained only in the root folder.
    /// </summary>
    public virtual IPTSQuery AdminDirectory()
    {
      return makeDirectoryQuery(true, ROOT_FOLDER, true, null);
    }

    /// <summary>
    /// Query for all portal search directory objects contained only in the root folder
    /// and of the given type (PortalCollection.OBJ_TYPE_USER, PortalCollection. ....)  If
    /// type is null, return all.
    /// </summary>
    public virtual IPTSQuery AdminDirectory(string objType)
    {
      return makeDirectoryQuery(true, ROOT_FOLDER, true, new string[] {objType});
    }

    /// <summary>
    /// Query for portal objects in the root folder and of the
    /// given types.  If the array is null, search all.
    /// </summary>
    public virtual IPTSQuery AdminDirectory(string[] objTypes)
    {
      return makeDirectoryQuery(true, ROOT_FOLDER, true, objTypes);
    }

    /// <summary>
    /// Query for all portal admin objects contained in the given
    /// folder.  If the given folder does not exist, this throws an exception.
    /// If includeSubfolders is true, then the search will span all subfolders
    /// of the given folder, merging their contents in.  In other words, asking
    /// a portal directory for a query with includeSubfolders=true is like saying
    /// "in this directory as well as all subfolders, find..."  Note that an
    /// object may appear in the results for each time that it is in a folder.
    /// Also, the result list is unsorted and may change between runs.
    ///
    /// Only the given types will be found.  If objTypes is null, then everything
    /// will be found.  At least one of the given types must be non-null or an exception
    /// will be thrown.
    /// </summary>
    public virtual IPTSQuery AdminDirectory(int folderID, bool includeSubfolders, string[] objTypes)
    {
      if(folderID<=0) PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Folder ID must be positive."), logger);
      return makeDirectoryQuery(true, folderID, includeSubfolders, objTypes);
    }

    // Internal method
    private IPTSQuery makeDirectoryQuery(bool isAdmin, int folderID, bool includeSubfolders, string[] objTypes)
    {
      // First, specify containment in the folder or folders

      string containerName = includeSubfolders ? "ancestors":"parentids";
      // Admin directories use the "od" prefix and knowledge directories "dd", so the same folder
      // ID gives separate container terms, for example folder 42 becomes "od42" or "dd42".
      string folderIdentifier = (isAdmin?"od":"dd") + XPConvert.ToString(folderID);

      // Use GenericContainerQuery so that special characters in DDs can't mess with our query.
      IPTSQuery directoryQuery = new GenericContainerQuery(containerName, folderIdentifier, true, false, false);

      // We're done if the user doesn't care about types
      if(null==objTypes) return directoryQuery;
      // Null means every type, but an empty array is rejected so that no caller gets a query that
      // quietly matches nothing.
      if(0==objTypes.Length) PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Object type list may not be zero-length.  Pass null to search all possible types."), logger);

      // Now specify the types the user cares about
      IPTSBooleanQuery typesQuery = new BooleanQuery(_session, 2);

      for(int i=0; i<objTypes.Length; i++)
      {
        if(null==objTypes[i])
        {
          PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Element "+i+" of object type array is null."), logger);
        }

        // TypeID comes out of objTypes[i]...
        string subtypeIDString=null;

        // We accept PT.k.17, PT.k.18... and PT.a.5, PT.a.6...
        string kdPrefix=PTSConstants.PORTAL_KD_PREFIX+".";
        string adPrefix=PTSConstants.PORTAL_AD_PREFIX+".";
        string objTypePrefix=isAdmin ? adPrefix : kdPrefix;

        // Admin queries accept only the admin prefix and directory queries only the
        // knowledge-directory prefix; a type with the other prefix is rejected.
        if(!XPStringUtility.StartsWith(objTypes[i], objTypePrefix))
        {
          if(isAdmin)
          {
            PTSearchHelper.ThrowException(new PTSInvalidArgumentException("\""+objTypes[i]+"\" is not a valid admin object type."), logger);
          }else{
            PTSearchHelper.ThrowException(new PTSInvalidArgumentException("\""+objTypes[i]+"\" is not a valid knowledge directory object type."), logger);
          }
        }

        subtypeIDString=XPStringUtility.Substring(objTypes[i], objTypePrefix.Length);

        int subtypeID=0;
        try
        {
          subtypeID=XPConvert.ToInteger(subtypeIDString);
        }
        catch(System.Exception)
        {
          // A suffix that is not a number becomes 0, which then fails the class ID lookup below
          // and is reported as a type that is not searchable.
          subtypeID=0;
        }

        string subtypeString=PTSearchHelper.TypeStringFromClassID(subtypeID);
        if(null==subtypeString)
        {
          PTSearchHelper.ThrowException(new PTSInvalidArgumentException("\""+objTypes[i]+"\" is not a searchable object type."), logger); // should never happen anyway
        }

        IPTSQuery partialTypeQuery=new GenericContainerQuery("subtype", subtypeString, true, false, false);
        typesQuery.addSubquery(partialTypeQuery);
      }

      // If we're in the top folder, add nothing more.
      if(ROOT_FOLDER==folderID)
      {
        // In the root folder every object already sits in the directory, so the container clause
        // is dropped and only the OR of subtypes is returned.
        return typesQuery;
      }

      // Otherwise, AND them together with the directoryContainer clause that we built above.
      IPTSBooleanQuery andQuery=new BooleanQuery(_session, 1);
      andQuery.addSubquery(typesQuery);
      andQuery.addSubquery(directoryQuery);
      return andQuery;
    }

    //******************************************************************
    //                           Special collection methods

    /// <summary>
    /// PortalCollections require a community right to search.  If a community id
    /// is known, requiring this community right will make the search run faster since
    /// fewer objects must be filtered to hits the user is allowed to see.
    /// </summary>
    /// <param name="communityID">A community ID.</param>
    /// <returns>A query given a community right.</returns>
    public virtual IPTSQuery Community(int communityID)
    {
      IPTSBooleanQuery boolQuery=new BooleanQuery(_session, 1);
      boolQuery.addSubquery(new GenericContainerQuery("@type", "PTPORTAL", true, false, false));
      // The community term is built with different flags from the other container terms, and it is
      // ANDed with the portal type term so that only portal objects are matched.
      boolQuery.addSubquery(new GenericContainerQuery("community", XPConvert.ToString(communityID), true, true, true));
      return boolQuery;
    }

    /// <summary>
    /// Return a query that can be used to determine if portlet of a given type and a given portlet
    /// alignment.
    /// </summary>
    /// <param name="portletTypes">null if the user doens't care what type(s) of portlets are searched for.</param>
    /// <param name="portletAlignments">null if the user doens't care what portlet alignment(s) are searched for.</param>
    /// <param name="nonCommunityFolderOnly">If true, select only portlets that are not located in a community folder.</param>
    /// <param name="nonTemplatingPortletsOnly">If true, select only portlets that are not banner portlets.</param>
    /// <returns>A valid query.</returns>
    public virtual IPTSQuery portletTypes(int[] portletTypes, int[] portletAlignments, bool nonCommunityFolderOnly, bool nonTemplatingPortletsOnly)
    {
      IPTSBooleanQuery boolQuery=new BooleanQuery(_session, 1);
      boolQuery.addSubquery(new GenericContainerQuery("subtype", "PTGADGET", true, false, false));

      // A null or empty list adds no clause, so every portlet type or alignment matches; the
      // values in one list are ORed together and each list is ANDed with the others.
      if(null!=portletTypes && 0<portletTypes.Length)
      {
        IPTSBooleanQuery portletQuery=new BooleanQuery(_session, 2);
        for(int i=0; i<portletTypes.Length; i++)
        {
          portletQuery.addSubquery(new GenericContainerQuery("gadgettype", XPConvert.ToString(portletTypes[i]), true, false, false));
        }
        boolQuery.addSubquery(portletQuery);
      }
      if(null!=portletAlignments && 0<portletAlignments.Length)
      {
        IPTSBooleanQuery portletQuery=new BooleanQuery(_session, 2);
        for(int i=0; i<portletAlignments.Length; i++)
        {
          portletQuery.addSubquery(new GenericContainerQuery("gadgetalignment", XPConvert.ToString(portletAlignments[i]), true, false, false));
        }
        boolQuery.addSubquery(portletQuery);
      }
      if(nonCommunityFolderOnly)
      {
        boolQuery.addSubquery(new GenericContainerQuery("gadgetsearchtype", "noncommunityfolder", true, false, false));
      }
      if(nonTemplatingPortletsOnly)
      {
        boolQuery.addSubquery(new GenericContainerQuery("gadgetsearchtype", "bannersearch", true, false, false));
      }

      return boolQuery;
    }

    /// <summary>
    /// Return a query that can be used to determine if a person is a guest user,
    /// a regular user, or both.
    /// </summary>
    /// <param name="wantRegularUsers">True if the regular users should be returned.</param>
    /// <param name="wantGuestUsers">True if guest users should be returned.</param>
    /// <returns>A valid query.</returns>
    public virtual IPTSQuery userTypes(bool wantRegularUsers, bool wantGuestUsers)
    {
      if(!wantRegularUsers && !wantGuestUsers)
      {
        PTSearchHelper.ThrowException(new PTSInvalidArgumentException("At least one type of user must be requested."), logger);
      }

      // will include both
      IPTSQuery userQuery=new GenericContainerQuery("subtype", "PTUSER", true, false, false);

      // With both kinds wanted the subtype term alone is enough, and no user type filter is added.
      if(wantRegularUsers && wantGuestUsers)
      {
        return userQuery;
      }

      IPTSBooleanQuery boolQuery=new BooleanQuery(_session, 1);
      boolQuery.addSubquery(userQuery);
      // Guest users are marked with user type "1"; when regular users are wanted this term is
      // negated, and when guests are wanted it is kept as is.
      GenericContainerQuery notTypeQuery=new GenericContainerQuery("usertype", "1", true, false, false);
      if(wantRegularUsers)
      {
        notTypeQuery.wrapWithNot();
      }
      boolQuery.addSubquery(notTypeQuery);
      return boolQuery;
    }

    /// <summary>
    /// Return an inspectable-only query for a specific portal item.
    /// </summary>
    /// <param name="classID">The item class ID.</param>
    /// <param name="objectID">The object ID.</param>
    /// <returns>A query.</returns>
    public virtual IPTSQuery specificPortalItem(int classID, int objectID)
    {
      return new PortalItemQuery(classID, objectID);
    }

    /// <summary>
    /// Convert a numeric portal class ID to the type used to represent the object
    /// in the searchable collection.  If the class id is invalid, returns null,
    /// but this is not an error (the user might be asking about a class id and have to
    /// be told whether it's valid).
    /// </summary>
    /// <param name="classId">classId to convert.</param>
    /// <returns>A search object type.</returns>
    public virtual string classIdToObjectType(int classId)
    {
      // There are two knowledge directory types with their own class IDs -- catch them now.
      if (18 == classId || 17 == classId)
      {
        return PTSConstants.PORTAL_KD_PREFIX+"."+XPConvert.ToString(classId);
      }

      // Otherwise, classId is really a subtype, so going to portal classIDs
      string subtypeString = PTSearchHelper.TypeStringFromClassID(classId);
      if(null != subtypeString)
      {
        return PTSConstants.PORTAL_AD_PREFIX + "." + XPConvert.ToString(classId);
      }
      else
      {
        return null;
      }
    }

  } // end PortalCollection

  /// <summary>
  /// Simple internal query class.
  /// </summary>
  internal class PortalItemQuery: IPTSQuery, IInternalQuery
  {
    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PortalItemQuery));

    private int _classID;
    private int _objectID;

    /// <summary>
    /// Standard constructor takes an item ID.
    /// </summary>
    public PortalItemQuery(int classID, int objectID)
    {
      // Both IDs are checked here so the key query built later never holds a zero or negative
      // part.
      if(classID<=0 || objectID<=0)
      {
        PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Class ID and object ID must be positive."), logger);
      }

      _classID=classID;
      _objectID=objectID;
    }

    /// <summary>
    /// Return an internal OK query representing the portal item query.
    /// </summary>
    /// <param name="searchService">The search service to use to instantiate the query.</param>
    /// <returns>A query.</returns>
    public virtual ISearchQuery getOKQuery(ISearchService searchService, string language, bool isRelevanceRanked)
    {
      // Key query is a totally non-authenticated query with the two terms joined with a dot, since that's how keys are generated
      ISearchQuery okQuery=searchService.CreateKeyQuery(XPConvert.ToString(_classID)+"."+XPConvert.ToString(_objectID), "PTPORTAL", "--");
      // A weight of zero keeps this lookup from adding anything to relevance scores.
      okQuery.SetWeight(0.0f);
      return okQuery;
    }

    /// <summary>
    /// An item query can return a portal object.
    /// </summary>
    public virtual bool canReturnPortalObjects()
    {
      return true;
    }

    /// <summary>
    /// An item query cannot return a collab object.
    /// </summary>
    public virtual bool canReturnCollabObjects()
    {
      return false;
    }

    /// <summary>
    /// An item query cannot return a content object.
    /// </summary>
    public virtual bool canReturnContentObjects()
    {
      return false;
    }

    /// <summary>
    /// An item query does not use a "tagged OR", since the generated query
    /// is a single key query
    /// </summary>
    /// <returns></returns>
    public virtual bool usesTaggedOr()
    {
      return false;
    }
  } // end PortalItemQuery

  /// <summary>
  /// This class represents a generated symbol representing the object
  /// ID of an object in the Portal collection.
  /// </summary>
  public class PortalObjectIDField : AInternalField, IInternalField
  {
    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PortalObjectIDField));

    /// <summary>
    /// Register the new field. Fields are non-sortable and single-valued.
    /// </summary>
    public PortalObjectIDField() : base(PTSConstants.PORTAL_PREFIX+".objectID", true, true, PTSFieldType.INT)
    {
    }

    public override string getNumericQueryFieldName()
    {
      return "PT51";
    }

    /// <summary>
    /// Extract the object ID from the search ID of the result document.
    /// </summary>
    public override int getIntValue(ISearchDoc doc, ISearchQueryResponse response)
    {
      // Property values are easily extractable using the raw method.
      string searchID=doc.GetField("@id");
      if(null==searchID) PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);

      // Note: it should always be true that the search ID is of the form <numeric class id>.<numeric object id>

      int dotIndex=XPStringUtility.IndexOf(searchID, '.');
      if(-1==dotIndex) PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
      string objectIDString=XPStringUtility.Substring(searchID, dotIndex+1);

      int objectID=-1;
      try
      {
        objectID=XPConvert.ToInteger(objectIDString);
      }
      catch(System.Exception)
      {
        PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
      }

      // A parsed ID of zero or less is treated the same as a missing value, matching the positive
      // IDs required when queries are built.
      if(objectID<=0) PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
      return objectID;
    }
  } // end PortalObjectIDField
} // end namespace
