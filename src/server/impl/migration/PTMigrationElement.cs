/*
 * Holds one migrated object as an XML tree under a PTOBJECT root, together with a list of
 * PTMigrationDependency entries, and converts values between that tree and objects in this portal.
 * A caller first gives the element a document, either with CreateEmptyDocument or by attaching to
 * a package element with LoadFromPackage or LoadMWSDataFromPackage. It must call Initialize with a
 * session before any method that queries the portal. Simple values, property bags and arrays are
 * read and written under an active element, which BeginComplexElement moves down and
 * EndComplexElement moves back up. Each tag name passes through EncodeXMLTag on the way in and
 * DecodeXMLTag on the way out. Object references are stored as INDEX positions in the dependency
 * list. On import they are resolved back to local object IDs, first by UUID mapping and then by
 * path or name lookups.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.web;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl.search;

namespace com.dalrilia.server.impl.migration
{
    /// <summary>
    /// The instance state is one DOM root, a movable active element, and a per-object dependency
    /// list. INDEX values stored in the XML are positions in that list, so entries must stay in the
    /// order in which they were written or loaded. Otherwise GetElement(INDEX) in the readers would
    /// return the wrong dependency.
    /// </summary>
    public class PTMigrationElement : 
        com.dalrilia.server.impl.core.PTBase, 
        IPTMigrationElement
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Migration, typeof(PTMigrationElement));
        private const String OUR_NAME = "PTMigrationElement.";
        /// <summary>
        /// Owner document of the root element. It is set by CreateEmptyDocument, or taken from the
        /// package element by the two load methods.
        /// </summary>
        private XPDocument m_xDOMDocument;
        /// <summary>
        /// The PTOBJECT element. CLASSID, FOLDERID, MIGRATIONCOMMENT, BASE and DEPENDENCYARRAY are
        /// looked up directly under it, whatever the current active element is.
        /// </summary>
        private XPElement m_xDERootElement;
        /// <summary>
        /// Target of the public simple read, write, remove and array calls. It starts at the root
        /// and is moved by BeginComplexElement and EndComplexElement.
        /// </summary>
        private XPElement m_xDEActiveElement;
        /// <summary>
        /// The DEPENDENCYARRAY element under the root. It can be null after loading a package
        /// element that has none, and PopulateDependencyMap then clears the dependency list.
        /// </summary>
        private XPElement m_xDEDependencyArray;
        /// <summary>
        /// Dependencies of this object only, stored as PTMigrationDependency entries. On export
        /// AddDependencyArray appends to it. On import PopulateDependencyMap rebuilds it from the
        /// package-wide list.
        /// </summary>
        private XPArrayList m_arDependencies;
        /// <summary>
        /// Stays -1 until SetClassID or LoadFromPackage assigns a class. ExportMappedFolderID reads
        /// it to choose the folder class it refers to.
        /// </summary>
        private int m_nClassID;
        /// <summary>
        /// Makes SetClassID a one-shot call. LoadFromPackage also sets it, so a class read from a
        /// package cannot be replaced afterwards.
        /// </summary>
        private bool m_bClassIDSet;
        /// <summary>
        /// Cached local folder ID. GetFolderID returns it whenever it is nonzero, and only resolves
        /// the FOLDERID reference when it is 0.
        /// </summary>
        private int m_nFolderID;
        /// <summary>
        /// Null until Initialize. CheckSession rejects calls made while it is null, and several
        /// private lookups use it directly.
        /// </summary>
        private InternalSession m_InternalSession;
        /// <summary>
        /// Defaults to false, so ExportMappedFolderID sets bit 64 in the folder dependency type
        /// unless SetMigrationConfigBagSettings turns this option on.
        /// </summary>
        private bool exportParentFolders=false;
        /// <summary>
        /// Leaves the element without a document. Methods that touch the root need
        /// CreateEmptyDocument or one of the load methods to run first, and methods that query the
        /// portal also need Initialize.
        /// </summary>
        public PTMigrationElement()
        {
            m_arDependencies = new XPArrayList();
            m_xDOMDocument = null;
            m_xDERootElement = null;
            m_xDEActiveElement = null;
            m_xDEDependencyArray = null;
            m_nClassID = -1;
            // Because -1 is nonzero, GetFolderID returns -1 as it is until SetFolderID or
            // LoadFromPackage replaces this value.
            m_nFolderID = -1;
            m_bClassIDSet = false;
            m_InternalSession = null;
        }
        /// <summary>
        /// Only the value 1 turns parent-folder export on. A null bag or a read failure leaves the
        /// current setting as it is. The setting is used when SetFolderID writes FOLDERID.
        /// </summary>
        public virtual void SetMigrationConfigBagSettings(IXPPropertyBag migrationConfigBag)
        {
            if(null==migrationConfigBag)
            {
                logger.Debug(Global.ReplaceTokens("{0}.LoadMigrationConfigBagSettings ignored null property bag.",OUR_NAME));
                return;
            }

            try
            {
                int exportParentFoldersSetting=PTBasePersist.PXINT_LOAD(migrationConfigBag, "PTMIGRATION_EXPORT_PARENT_FOLDERS", 0);
                // Only a loaded value of exactly 1 enables the option. Any other value, such as 0
                // or 2, sets it back to false, even if an earlier call had enabled it.
                exportParentFolders=(exportParentFoldersSetting==1);
                if(exportParentFolders)
                {
                    logger.Debug(Global.ReplaceTokens("{0}.LoadMigrationConfigBagSettings enabled export parent folders when exporting dependencies.",OUR_NAME));
                }
            }
            catch(Exception ex)
            {
                logger.Warn(ex,Global.ReplaceTokens("{0}.LoadMigrationConfigBagSettings failed to load migration settings from property bag. Export parent folders option may be lost.",OUR_NAME));
            }
        }
        //////////////////////////////////////////////////////////////////////
        // 
        // return list of dependencies
        // array of 5 rows: dependency type, uuid, name, class, alternate id
        //
        //////////////////////////////////////////////////////////////////////
        public virtual object[][] GetDependencies() 
        {
            // Makes two passes over the list. The first counts entries with a non-empty UUID so
            // the result can be sized exactly, and the second fills the columns. Entries with an
            // empty UUID are skipped in both passes, so a column position in the result need not
            // equal the entry's index in m_arDependencies.
            try
            {
                int nArrayOfDependencies = this.m_arDependencies.GetSize();

                int nValidDependencies = 0;
                for (int nValidDependency = 0; nValidDependency < nArrayOfDependencies; nValidDependency++)
                {
                    PTMigrationDependency ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(nValidDependency);

                    String strUUID = ptmd.GetUUID();

                    if (strUUID.Equals(""))
                        continue;

                    nValidDependencies++;
                }

                // When no entry has a UUID, the result is null rather than five empty arrays, so
                // callers must test for null before indexing.
                if (0 == nValidDependencies)
                    return null;

                // The result is indexed [field][entry]. Example: a list of three dependencies, one
                // of them with an empty UUID, gives five inner arrays of length 2, holding the two
                // remaining entries in list order.
                object[][] rgDependencyInfo = new object[][] {
                                                                  new object[nValidDependencies], 
                                                                  new object[nValidDependencies], 
                                                                  new object[nValidDependencies], 
                                                                  new object[nValidDependencies], 
                                                                  new object[nValidDependencies]};

                int nValidDependency2 = 0;
                for (int nDescDependency = 0; nDescDependency < nArrayOfDependencies; nDescDependency++)
                {
                    PTMigrationDependency ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(nDescDependency);

                    String strUUID = ptmd.GetUUID();

                    if (strUUID.Equals(""))
                        continue;

                    rgDependencyInfo[0][nValidDependency2] = ptmd.GetDependencyType();
                    rgDependencyInfo[1][nValidDependency2] = strUUID;
                    rgDependencyInfo[2][nValidDependency2] = ptmd.GetName();
                    rgDependencyInfo[3][nValidDependency2] = ptmd.GetClassID();
                    rgDependencyInfo[4][nValidDependency2] = ptmd.GetAlternateID();

                    nValidDependency2++;
                }
                return rgDependencyInfo;
            }
            catch(Exception ex)
            {
                // This catch shape recurs across the public methods. The error text names the
                // method and its arguments and is logged as a warning. The original exception is
                // then rethrown as the inner exception of an XPException, so callers see
                // XPException whatever failed underneath.
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetDependencies" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////
        // method checks dependencies and returns array of dependencies that do not exist in this portal
        //
        public virtual object[][] CheckDependencies()
        {
            try 
            {
                // The session is required because DependencyToObjectID queries UUID mappings,
                // users, groups and folders in this portal.
                this.CheckSession();
                int nArrayOfDependencies = this.m_arDependencies.GetSize();
                // Holds the list positions of unresolved entries. It is sized to the whole list,
                // so it cannot overflow, and only the first nDependenciesFound slots are
                // meaningful.
                int[] rgNonExistantDependencies = new int[nArrayOfDependencies];
                int nDependenciesFound = 0;

                for (int i = 0; i < nArrayOfDependencies; i++)
                {
                    PTMigrationDependency ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(i);
                    int nObjectID = 0;
                    bool bDependencyFound = false;
                    //Check 1) UUID
                    String strUUID = ptmd.GetUUID();

                    if (strUUID.Equals("")) {
                        //A dependency without UUID is treated as found.
                        bDependencyFound = true;
                    } else {
                        // Passing false keeps DependencyToObjectID from logging the dropped-ACL
                        // warning. Any nonzero object ID counts as present in this portal.
                        nObjectID = this.DependencyToObjectID(ptmd, false);
                        
                        if (0 != nObjectID) {
                            bDependencyFound = true;
                        }
                    }
                    
                    if (!bDependencyFound) {
                        rgNonExistantDependencies[nDependenciesFound] = i;
                        nDependenciesFound++;
                    }
                }
                
                // Null means every dependency either resolved locally or had no UUID, so nothing
                // is missing.
                if (0 == nDependenciesFound)
                    return null;

                // Uses the same five-field layout as GetDependencies, but lists only the
                // unresolved entries, in the order they appear in the dependency list.
                object[][] rgDependencyInfo = new object[][] {
                                                                  new object[nDependenciesFound], 
                                                                  new object[nDependenciesFound], 
                                                                  new object[nDependenciesFound], 
                                                                  new object[nDependenciesFound], 
                                                                  new object[nDependenciesFound]
                                                              };

                for (int i = 0; i < nDependenciesFound; i++)
                {
                    PTMigrationDependency ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(rgNonExistantDependencies[i]);
                    rgDependencyInfo[0][i] = ptmd.GetDependencyType();
                    rgDependencyInfo[1][i] = ptmd.GetUUID();
                    rgDependencyInfo[2][i] = ptmd.GetName();
                    rgDependencyInfo[3][i] = ptmd.GetClassID();
                    rgDependencyInfo[4][i] = ptmd.GetAlternateID();
                }

                return rgDependencyInfo;
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.CheckDependencies" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////
        // Method applies specific UUID mapping to the dependency array
        // Find a dependency with strSourceUUID and map it to 
        // the presumably existing object with UUID == strMappedUUID
        //
        // While traversing the list, we can also initialize mapping for folder references
        //////////////////////////////
        public virtual void ApplyDependencyMapping(String strSourceUUID, String strMappedUUID)
        {
            try
            {
                // Every entry whose UUID equals strSourceUUID is rewritten, not just the first.
                // Entries that do not match are left untouched.
                int nArrayOfDependencies = this.m_arDependencies.GetSize();

                for (int i = 0; i < nArrayOfDependencies; i++)
                {
                    PTMigrationDependency ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(i);

                    String strPTMDUUID = ptmd.GetUUID();
                    // String.Equals is an exact, case-sensitive comparison, so a UUID that differs
                    // only in letter case does not match.
                    if (strSourceUUID.Equals(strPTMDUUID))
                    {
                        try
                        {
                            // Resolves the target UUID to a pair of class ID and object ID. The
                            // entry's name is then read from the local object, so the entry
                            // carries this portal's name or folder path instead of the source's.
                            int[] retArray = PTMigrationManager.UUIDToObjectIDHelper(this.m_InternalSession, strMappedUUID);
                            if (null == retArray)
                                this.ThrowException(Global.ReplaceTokens("PTMigrationElement.ApplyDependencyMapping(): Could not find object with UUID {0}", strMappedUUID), PT_RESULTCODES.PT_E_INVALIDARG);

                            // The class ID decides how GetNameFromObjectID reads the name. For
                            // example, classes 17 and 20 give a folder path, which GetFolderID can
                            // later open by path.
                            int nClassID = retArray[0];
                            int nObjectID = retArray[1];
                            String strName = this.GetNameFromObjectID(nClassID, nObjectID);
                            ptmd.SetName(strName);
                            ptmd.SetUUID(strMappedUUID);

                            //
                            // update folderID as well if necessary
                            //
                            int nDependencyType = ptmd.GetDependencyType();

                            //check if this dependency represents the objects parent folder
                            if ((nDependencyType & 2) != 0)
                            {
                                // Bit 2 is set in the type 3 that ExportMappedFolderID writes for
                                // FOLDERID. For example, 67 & 2 gives 2. Remapping that folder
                                // dependency therefore also replaces the cached ID that
                                // GetFolderID returns.
                                this.m_nFolderID = nObjectID;
                                logger.Debug("Applied mapping for folder with UUID {0}: source uuid {1} mapped to target UUID {2}.", this.GetUUID(),strSourceUUID,strMappedUUID);
                            }
                            else
                            {
                                logger.Debug("Applied mapping for object with UUID {0}: source uuid {1} mapped to target UUID {2}.", this.GetUUID(), strSourceUUID, strMappedUUID);
                            }
                        }
                        catch (XPException xe)
                        {
                            // Only XPException is handled at this level. A failed lookup or name
                            // query for one entry is logged, and the loop goes on with the next
                            // matching entry. Other exception types reach the outer catch and end
                            // the method.
                            logger.Warn(xe, "PTMigrationElement.ApplyDependencyMapping(): Unknown error!");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.ApplyDependencyMapping","strSourceUUID",strSourceUUID,"strMappedUUID",strMappedUUID});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }

        }
        
        //////////////////////////////////////////////////////////////////////
        // Get dependency object's ClassID
        //////////////////////////////////////////////////////////////////////
        public virtual int GetClassID() 
        {
            try
            {
                // Returns -1 when neither SetClassID nor LoadFromPackage has run.
                return this.m_nClassID;
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetClassID" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Set dependency object's ClassID
        //////////////////////////////////////////////////////////////////////
        public virtual void SetClassID(int nClassID) {
            try
            {
                // LoadFromPackage sets the same flag, so a loaded element rejects this call.
                // LoadMWSDataFromPackage leaves the flag clear, so the call is still allowed once
                // after that load.
                if (this.m_bClassIDSet)
                {
                    this.ThrowException("PTMigrationElement.SetClassID(): ClassID has already been set and cannot be modified.", PT_RESULTCODES.PT_E_FAIL);
                }
                // CLASSID is written under the root, not the active element, and before the fields
                // change. If the write fails, the field and the flag keep their old values and a
                // later call may try again.
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDERootElement, "CLASSID", nClassID);
                // SetFolderID chooses the folder class from this field. Setting the class ID
                // before the folder ID therefore avoids the class-20 default that applies while
                // the value is still -1.
                this.m_nClassID = nClassID;
                this.m_bClassIDSet = true;
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.SetClassID","nClassID",nClassID});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        
        //////////////////////////////////////////////////////////////////////
        // Get folder ID of object
        //////////////////////////////////////////////////////////////////////
        public virtual int GetFolderID() 
        {
            try
            {
                int nFolderID = 0;

                // A nonzero cached ID wins, including the constructor's -1. The FOLDERID reference
                // is resolved only when the cache is 0, which is the case after LoadFromPackage
                // could not resolve it.
                if (0 != this.m_nFolderID)
                {
                    nFolderID = this.m_nFolderID;
                }
                else
                {
                    // FOLDERID is looked up under the root, independent of the active element.
                    XPElement xDEFolderID = (XPElement) PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "FOLDERID");
                    
                    if (null==xDEFolderID)
                    {
                        // A missing FOLDERID element throws PTH_NOT_FOUND instead of returning 0.
                        this.ThrowException("PTMigrationElement.GetFolderID(): Folder not yet set.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
                    }

                    // The INDEX value read here selects the folder's dependency in
                    // m_arDependencies, as filled by PopulateDependencyMap.
                    int nIndex = XPConvert.ToInteger(PTMigrationElement.ReadSimpleElementInternal(xDEFolderID, "INDEX"));
                    
                    PTMigrationDependency ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(nIndex);
                    
                    // First attempt is the UUID mapping. Index 1 of the returned pair is the
                    // object ID, and null means the UUID is not mapped in this portal.
                    int[] retArray = PTMigrationManager.UUIDToObjectIDHelper(this.m_InternalSession, ptmd.GetUUID());
                    
                    if (null == retArray)
                    {
                        //either the UUID mapped array is empty or the object is missing.  We will try to find the folder by other means.
                        nFolderID = 0;
                    }
                    else
                    {
                        nFolderID = retArray[1];
                    }
                        
                        
                    // The fallback uses the stored name, which for folders is the full path that
                    // GetNameFromObjectID wrote on export. Class 20 is walked with
                    // OpenAdminFolderByPath, class 17 is opened through the catalog, and any other
                    // class stays 0.
                    if (0 == nFolderID) 
                    {
                        String strFolderPath= ptmd.GetName();
                        int nClassID = ptmd.GetClassID();

                        if (nClassID == 20)
                        {
                            nFolderID = PTMigrationElement.OpenAdminFolderByPath(strFolderPath, this.m_InternalSession);
                        }
                        else if(nClassID == 17)
                        {
                            IPTCatalog spCatalog = m_InternalSession.GetSession().GetCatalog();
                            // A catalog lookup that throws XPException is swallowed, so the result
                            // stays 0 instead of failing the call.
                            try
                            {
                                IPTFolder spOpenedFolder = spCatalog.OpenFolderByPath(ptmd.GetName(), false);
                                if (null != spOpenedFolder) 
                                {
                                    IPTServerContext spOpenedFolderIS = (IPTServerContext) spOpenedFolder;
                                    nFolderID = spOpenedFolderIS.GetObjectID();
                                }
                            }
                            catch(XPException)
                            {
                            }
                        }
                    }
                }
                
                // A result of 0 means the folder was found neither by UUID nor by path. A missing
                // FOLDERID element has already thrown above.
                return nFolderID;
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetFolderID" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Set folder ID of object
        //////////////////////////////////////////////////////////////////////
        public virtual void SetFolderID(int nFolderID) {
            try
            {
                // Only a changed ID writes anything, so calling again with the same value does
                // nothing. The FOLDERID reference is written before the cache is updated, so if
                // the write throws, the cache keeps its old value.
                if (this.m_nFolderID != nFolderID)
                {
                    // For any ID other than 0 and -1, the session is needed, because the folder's
                    // UUID and path are looked up to build its dependency.
                    this.ExportMappedFolderID(nFolderID);
                    this.m_nFolderID = nFolderID;
                }
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.SetFolderID", "nFolderID", nFolderID }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Get Migration Comment
        //////////////////////////////////////////////////////////////////////
        public virtual String GetMigrationComment() 
        {
            try
            {
                // Read from the root, not the active element. If no comment was ever set,
                // ReadSimpleElementInternal fails with PT_E_OBJECTNOTFOUND, and the caller
                // receives that wrapped in an XPException.
                String strMigrationComment = 
                    XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(this.m_xDERootElement, "MIGRATIONCOMMENT"));
                return strMigrationComment;
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetMigrationComment" }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Set Migration Comment
        //////////////////////////////////////////////////////////////////////
        public virtual void SetMigrationComment(String strMigrationComment)
        {
            try
            {
                // The old comment is removed first, so at most one MIGRATIONCOMMENT element
                // exists.
                XPNode xNode = PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "MIGRATIONCOMMENT");
                
                if (null != xNode) 
                {
                    PTMigrationElement.RemoveElementInternal(this.m_xDERootElement, "MIGRATIONCOMMENT");
                }
                
                // A null comment is rejected by WriteSimpleElementInternal. Since the old element
                // was already removed, that leaves the element with no comment at all.
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDERootElement, "MIGRATIONCOMMENT", strMigrationComment);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.SetMigrationComment", "strMigrationComment", strMigrationComment }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Set active element to root element, before begin or end complex element
        //////////////////////////////////////////////////////////////////////
        public virtual void SetRootAsActiveElement() 
        {
            try
            {
                // Discards any nesting from earlier BeginComplexElement calls, so no matching
                // EndComplexElement calls are needed after this.
                this.m_xDEActiveElement = this.m_xDERootElement;
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.SetRootAsActiveElement" }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Write begin complex element
        //////////////////////////////////////////////////////////////////////
        public virtual void BeginComplexElement(String strElementName, bool bWriting) {
            try
            {
                // The child returned becomes the target of every later simple read, write, remove
                // and array call, until the matching EndComplexElement.
                this.m_xDEActiveElement = PTMigrationElement.BeginComplexElementInternal(this.m_xDEActiveElement, strElementName, bWriting);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.BeginComplexElement", "strElementName", strElementName, "bWriting", bWriting });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Write end complex element
        //////////////////////////////////////////////////////////////////////
        public virtual void EndComplexElement(String strElementName) {
            try
            {
                // Moves back to the parent only when the active element's tag matches the encoded
                // name. On a mismatch the helper throws before the assignment, so the active
                // element stays where it was.
                this.m_xDEActiveElement = PTMigrationElement.EndComplexElementInternal(this.m_xDEActiveElement, strElementName);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.EndComplexElement", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        
        //////////////////////////////////////////////////////////////////////
        // Read simple element
        //////////////////////////////////////////////////////////////////////
        public virtual Object ReadSimpleElementAsObject(String strElementName)
        {
            try
            {
                // Returns whatever the element's xsi:type produced: a string, int, XPDateTime,
                // double, float or IXPPropertyBag.
                return PTMigrationElement.ReadSimpleElementInternal(this.m_xDEActiveElement, strElementName);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.ReadSimpleElementAsObject", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        /// <summary>
        /// Each typed reader below reads the raw object from the active element and passes it
        /// through the matching Global conversion helper. Only the property bag reader uses a plain
        /// cast, which throws InvalidCastException when the element was not stored as
        /// PT:PropertyBag.
        /// </summary>
        public virtual int ReadSimpleElementAsInt(String strElementName)
        {
            try
            {
                return Global.GetAPIMethodValueAsInt(PTMigrationElement.ReadSimpleElementInternal(this.m_xDEActiveElement, strElementName));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.ReadSimpleElementAsInt", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        public virtual String ReadSimpleElementAsString(String strElementName)
        {
            try
            {
                return Global.GetAPIMethodValueAsString(PTMigrationElement.ReadSimpleElementInternal(this.m_xDEActiveElement, strElementName));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.ReadSimpleElementAsString", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        
        public virtual XPDateTime ReadSimpleElementAsXPDateTime(String strElementName)
        {
            try
            {
                return Global.GetAPIMethodValueAsXPDateTime(PTMigrationElement.ReadSimpleElementInternal(this.m_xDEActiveElement, strElementName));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.ReadSimpleElementAsXPDateTime", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        public virtual float ReadSimpleElementAsFloat(String strElementName)
        {
            try
            {
                return Global.GetAPIMethodValueAsFloat(PTMigrationElement.ReadSimpleElementInternal(this.m_xDEActiveElement, strElementName));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.ReadSimpleElementAsFloat", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        public virtual double ReadSimpleElementAsDouble(String strElementName)
        {
            try
            {
                return Global.GetAPIMethodValueAsDouble(PTMigrationElement.ReadSimpleElementInternal(this.m_xDEActiveElement, strElementName));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.ReadSimpleElementAsDouble", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        public virtual IXPPropertyBag ReadSimpleElementAsIXPPropertyBag(String strElementName)
        {
            try
            {
                // A failed cast is wrapped by the catch below like any other error, so the caller
                // sees an XPException.
                return (IXPPropertyBag) PTMigrationElement.ReadSimpleElementInternal(this.m_xDEActiveElement, strElementName);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.ReadSimpleElementAsIXPPropertyBag", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////
        // Write simple element
        //////////////////////////////////////////////////////////////////
        public virtual void WriteSimpleElement(String strElementName, Object oValue)
        { 
            // Appends a new child under the active element and keeps any existing child with the
            // same name. OverwriteSimpleElement is the way to replace a value instead of adding a
            // second element.
            try
            {
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDEActiveElement, strElementName, oValue);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.WriteSimpleElement", "strElementName", strElementName, "oValue", oValue });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex); 
            }
        }
        /// <summary>
        /// The int, float and double overloads box the value, so the runtime type test in
        /// GetTypeString tags it as xsd:int, xsd:float or xsd:double.
        /// </summary>
        public virtual void WriteSimpleElement(String strElementName, int nValue)
        {
            try
            {
                object intObject = (object)nValue;
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDEActiveElement, strElementName, intObject);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.WriteSimpleElement", "strElementName", strElementName, "nValue", nValue }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        /// <summary>
        /// A null string is rejected by WriteSimpleElementInternal with PT_E_INVALIDARG, and
        /// nothing is added to the tree.
        /// </summary>
        public virtual void WriteSimpleElement(String strElementName, String strValue)
        {
            try
            {
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDEActiveElement, strElementName, strValue);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.WriteSimpleElement", "strElementName", strElementName, "strValue", strValue }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        /// <summary>
        /// Dates are formatted in the en locale as a SHORT date with MEDIUM time. That is the first
        /// format GetObjectOfType tries when reading the value back.
        /// </summary>
        public virtual void WriteSimpleElement(String strElementName, XPDateTime xpdtValue)
        {
            try
            {
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDEActiveElement, strElementName, xpdtValue);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.WriteSimpleElement", "strElementName", strElementName, "xpdtValue", xpdtValue }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        public virtual void WriteSimpleElement(String strElementName,float fValue) 
        {
            try
            {
                object floatObject = (object)fValue;
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDEActiveElement, strElementName, floatObject);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.WriteSimpleElement", "strElementName", strElementName, "fValue", fValue });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        public virtual void WriteSimpleElement(String strElementName, double dValue)
        {
            try
            {
                object doubleObject = (object)dValue;
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDEActiveElement, strElementName, doubleObject);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.WriteSimpleElement", "strElementName", strElementName, "dValue", dValue });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);  
            }
        }
        /// <summary>
        /// The bag becomes a nested element with one child per non-null entry, built by
        /// WritePropertyBagToDOM.
        /// </summary>
        public virtual void WriteSimpleElement(String strElementName, IXPPropertyBag pbagValue)
        {
            try
            {
                PTMigrationElement.WriteSimpleElementInternal(this.m_xDEActiveElement, strElementName, pbagValue);
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.WriteSimpleElement", "strElementName", strElementName, "pbagValue", pbagValue });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Overwrite simple element
        //////////////////////////////////////////////////////////////////////
        public virtual void OverwriteSimpleElement(String strElementName, int nNewValue)
        {
            // The removal comes first and throws when no child of that name exists, so these
            // overloads cannot create a value. The first write must use WriteSimpleElement.
            try
            {
                // Boxing selects the object overload of WriteSimpleElement. The runtime type still
                // gives xsd:int.
                object intObject = (object)nNewValue;
                this.RemoveElement(strElementName);
                this.WriteSimpleElement(strElementName, intObject);
            }
            catch(Exception ex)
            {
                String ourError =Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.OverwriteSimpleElement", "strElementName", strElementName, "nNewValue", nNewValue });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        /// <summary>
        /// If the new value is null, the old element is already gone when the write throws, so the
        /// name ends up absent.
        /// </summary>
        public virtual void OverwriteSimpleElement(String strElementName, String strNewValue)
        {
            try
            {
                this.RemoveElement(strElementName);
                this.WriteSimpleElement(strElementName, strNewValue);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.OverwriteSimpleElement","strElementName",strElementName,"strNewValue",strNewValue});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        public virtual void OverwriteSimpleElement(String strElementName, XPDateTime xpdtNewValue)
        {
            try
            {
                this.RemoveElement(strElementName);
                this.WriteSimpleElement(strElementName, xpdtNewValue);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.OverwriteSimpleElement","strElementName",strElementName,"xpdtNewValue",xpdtNewValue});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        public virtual void OverwriteSimpleElement(String strElementName, float fNewValue)
        {
            try
            {
                object floatObject = (object)fNewValue;
                this.RemoveElement(strElementName);
                this.WriteSimpleElement(strElementName, floatObject);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.OverwriteSimpleElement","strElementName",strElementName,"fNewValue",fNewValue});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        public virtual void OverwriteSimpleElement(String strElementName, double dNewValue)
        {
            try
            {
                object doubleObject = (object)dNewValue;
                this.RemoveElement(strElementName);
                this.WriteSimpleElement(strElementName, doubleObject);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.OverwriteSimpleElement","strElementName",strElementName,"dNewValue",dNewValue});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        public virtual void OverwriteSimpleElement(String strElementName, IXPPropertyBag pbagNewValue)
        {
            try
            {
                this.RemoveElement(strElementName);
                this.WriteSimpleElement(strElementName, pbagNewValue);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.OverwriteSimpleElement","strElementName",strElementName,"pbagNewValue",pbagNewValue});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Remove element
        //////////////////////////////////////////////////////////////////////
        public virtual void RemoveElement(String strElementName) 
        {
            try
            {
                // Removes the single child that GetChildNodeXPath finds under the active element.
                // It throws PT_E_OBJECTNOTFOUND, wrapped in an XPException, when there is none.
                PTMigrationElement.RemoveElementInternal(this.m_xDEActiveElement, strElementName);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.RemoveElement", "strElementName", strElementName }); 
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Read array of object references
        //////////////////////////////////////////////////////////////////////
        public virtual int[][] ReadArrayOfObjectReferences(String strElementName)
        {
            try
            {
                // The session is needed because each stored INDEX is resolved to an object ID in
                // this portal.
                this.CheckSession();
                // The result is indexed [kind][reference]: row 0 holds the dependency type, row 1
                // the class ID, and row 2 the local object ID, which is 0 when the reference could
                // not be resolved.
                return this.ReadArrayOfObjectReferencesInternal(this.m_xDEActiveElement, strElementName);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.ReadArrayOfObjectReferences","strElementName",strElementName});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Write array of object references
        //////////////////////////////////////////////////////////////////////
        public virtual void WriteArrayOfObjectReferences(String strElementName, int[][] iaObjects)
        {            
            try
            {
                // iaObjects uses the same three-row layout. Each object ID other than 0 and -1 is
                // looked up, and the resulting dependency is appended to m_arDependencies.
                this.CheckSession();
                this.WriteArrayOfObjectReferencesInternal(this.m_xDEActiveElement, strElementName, iaObjects);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.WriteArrayOfObjectReferences","strElementName",strElementName,"iaObjects",iaObjects});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Read array as 1-D object array
        //////////////////////////////////////////////////////////////////////
        public virtual Object[] ReadArrayAsObject1DArray(String strArrayName, String[] asColumnNames)
        {
            try
            {
                // ReadArrayInternal returns object[] for dims such as "[5]" and object[][] for
                // dims such as "[2,5]".
                object oArray = PTMigrationElement.ReadArrayInternal(this.m_xDEActiveElement, strArrayName, asColumnNames);
                Object[] retArray = null;
                
                // In C#, object[][] is also an object[] through array covariance, so this test
                // lets 2-D arrays through. The next branch reduces such an array to its single
                // inner array.
                if (null == oArray || !(oArray is object [])) 
                {
                    this.ThrowException(Global.ReplaceTokens("PTMigrationElement.ReadArrayAsObject1DArray(): element '{0}' is not a 1-D array.", strArrayName), PT_RESULTCODES.PT_E_INVALIDFORMAT);
                } else if(oArray is object[][]) 
                {
                    // A 2-D array passes only with exactly one inner array. For example, dims
                    // "[1,4]" yield that column's four values.
                    retArray = Read2DArrayWith1RowAsObject1DArray((object[][])oArray);
                }else
                {
                    retArray = (object[])oArray;
                }
                return retArray;
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.ReadArrayAsObject1DArray","strArrayName",strArrayName,"asColumnNames",asColumnNames});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }

        /// <summary>
        /// Accepts only an outer array of length 1. In the [column][row] layout used by
        /// WriteArrayInternal, that is one column, and the inner array holds its rows.
        /// </summary>
        private Object[] Read2DArrayWith1RowAsObject1DArray(Object[][] ao2D) 
        {

            if (null == ao2D || 1 != ao2D.Length)
            {
                this.ThrowException(Global.ReplaceTokens("PTMigrationElement.Read2DArrayWith1RowAsObject1DArray(): element '{0}' is not a 2-D array with 1 row.", ao2D), PT_RESULTCODES.PT_E_INVALIDFORMAT);
            }

            Object o = ao2D[0];
            // The inner array must itself be flat, so an object[][] nested one level deeper is
            // rejected.
            if (null == o || !(o is object[]) || o is object[][]) 
            {
                this.ThrowException(Global.ReplaceTokens("PTMigrationElement.Read2DArrayWith1RowAsObject1DArray(): element '{0}' is not a 2-D array with 1 column.", ao2D), PT_RESULTCODES.PT_E_INVALIDFORMAT);
            }

            Object[] ao = (Object[])o;

            return ao;
        }
        //////////////////////////////////////////////////////////////////////
        // Read array as 2-D object array
        //////////////////////////////////////////////////////////////////////
        public virtual Object[][] ReadArrayAsObject2DArray(String strArrayName, String[] asColumnNames) 
        {
            //
            // Read the entire 2-D array of objects (used to read 1-D arrays with rows > 1 and also 2-D arrays)
            //
            try
            {
                object oArray = PTMigrationElement.ReadArrayInternal(this.m_xDEActiveElement, strArrayName, asColumnNames);
                
                // Data stored with single-number dims such as "[5]" comes back as a plain object[]
                // and fails this test. Only two-number dims produce object[][].
                if (null == oArray || !(oArray is object [][])) 
                {
                    this.ThrowException(Global.ReplaceTokens("PTMigrationElement.ReadArrayAsObject2DArray(): element '{0}' is not a 2-D array.", strArrayName), PT_RESULTCODES.PT_E_INVALIDFORMAT);
                }
                object[][] ret = (object[][])oArray;
                return ret;
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.ReadArrayAsObject2DArray","strArrayName",strArrayName, "asColumnNames",asColumnNames});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Write array from object array with 1 column
        //////////////////////////////////////////////////////////////////////
        public virtual void WriteArray(String strArrayName, String strElementName, String[] asColumnNames, Object[] oaValues)
        {
            try
            {
                // Each value becomes one row element named strElementName, holding one cell named
                // by the single column name, so asColumnNames must have length 1. Null values
                // produce empty rows.
                PTMigrationElement.WriteArrayInternal(this.m_xDEActiveElement, strArrayName, strElementName, asColumnNames, oaValues);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.WriteArray","strArrayName",strArrayName,"strElementName",strElementName,"asColumnNames",asColumnNames,"oaValues",oaValues});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Write array from object array with multiple columns
        //////////////////////////////////////////////////////////////////////
        public virtual void WriteArray(String strArrayName, String strElementName, String[] asColumnNames, Object[][] oaValues) 
        { 
            try
            {
                // oaValues is indexed [column][row], and the row count is taken from oaValues[0].
                // Every column must therefore have at least that many entries.
                PTMigrationElement.WriteArrayInternal(this.m_xDEActiveElement, 
                    strArrayName, strElementName, 
                    asColumnNames, oaValues);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.WriteArray","strArrayName",strArrayName,"strElementName",strElementName,"asColumnNames",asColumnNames,"oaValues",oaValues});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // RestoreFromXML
        //////////////////////////////////////////////////////////////////////
        public virtual void RestoreFromXML(String strXML) 
        {
            // Always throws PTH_NOT_IMPLEMENTED, which is wrapped by the catch below.
            try
            {
                this.ThrowException("IPTMigrationElement.RestoreFromXML() is deprecated and is no longer implemented.", PT_RESULTCODES.PT_E_NOTIMPL);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.RestoreFromXML","strXML",strXML});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        public virtual String SerializeToXML() 
        {
            try
            {
                // Serializes from the root, not the active element, so complex elements that are
                // still open do not change the output.
                return PTDomHelper.ConvertDOMToString(this.m_xDERootElement).ToString();
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.SerializeToXML"});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // ChildElementExists
        //////////////////////////////////////////////////////////////////////
        public virtual bool ChildElementExists(String strElementName)
        {
            try
            {
                // Looks only under the active element and uses the name exactly as given. Unlike
                // the read and write methods, it does not pass the name through EncodeXMLTag, so a
                // name that needs escaping is searched for in its raw form.
                XPNode xpNode = PTDomHelper.GetChildNodeXPath(this.m_xDEActiveElement, strElementName);

                if(null==xpNode)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.ChildElementExists", "strElementName", strElementName });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError, ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Get UUID of dependency
        //////////////////////////////////////////////////////////////////////
        public virtual String GetUUID()
        {
            try
            {
                // BASE is not created by this class itself. GetUUID, GetName and GetDescription
                // fail with PT_E_FAIL, wrapped in an XPException, until a BASE element exists
                // under the root.
                XPElement xDBase = (XPElement)PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "BASE");
                if (null == xDBase)
                {
                    this.ThrowException(Global.ReplaceTokens("PTMigrationElement.GetUUID(): Element {0} not found.","BASE")
                        , PT_RESULTCODES.PT_E_FAIL);
                }

                // A BASE element without a UUID child fails with PT_E_OBJECTNOTFOUND from
                // ReadSimpleElementInternal.
                return XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(xDBase, "UUID"));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetUUID" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Set UUID of dependency
        //////////////////////////////////////////////////////////////////////
        public virtual void SetUUID(String strUUID) {
            // Requires the BASE element to exist. Any old UUID is removed before the new one is
            // written, so only one remains.
            try
            {
                XPElement xDBase = (XPElement)PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "BASE");
                if (null == xDBase) 
                {
                    this.ThrowException("PTMigrationElement.SetUUID(): element must be populated first!", PT_RESULTCODES.PT_E_FAIL);
                }
                XPNode xpNode = PTDomHelper.GetChildNodeXPath(xDBase, "UUID");
                if (null!=xpNode) 
                {
                    PTMigrationElement.RemoveElementInternal(xDBase, "UUID");
                }
                PTMigrationElement.WriteSimpleElementInternal(xDBase, "UUID", strUUID);
            }
            catch(Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex,new Object[]{"PTMigrationElement.SetUUID","strUUID",strUUID});
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Get name of dependency
        //////////////////////////////////////////////////////////////////////
        public virtual String GetName()
        {
            try
            {
                XPElement xDBase = (XPElement)PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "BASE");
                if (null == xDBase)
                {
                    this.ThrowException(Global.ReplaceTokens("PTMigrationElement.GetName(): Element '{0}' not found.","BASE")
                        , PT_RESULTCODES.PT_E_FAIL);
                }

                return XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(xDBase, "NAME"));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetName" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Get description of dependency
        //////////////////////////////////////////////////////////////////////
        public virtual String GetDescription() 
        {
            try
            {
                XPElement xDBase = (XPElement)PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "BASE");
                
                if (null == xDBase)
                {
                    this.ThrowException(Global.ReplaceTokens("PTMigrationElement.GetDescription(): Element '{0}' not found.","BASE"), PT_RESULTCODES.PT_E_FAIL);
                }

                return XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(xDBase, "DESCRIPTION"));
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetDescription" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Get Folder Path of dependency
        //////////////////////////////////////////////////////////////////////
        public virtual String GetFolderPath()
        {
            try
            {
                XPElement xDEFolderID = (XPElement)PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "FOLDERID");
                if (null == xDEFolderID)
                {
                    this.ThrowException("PTMigrationElement.GetFolderPath(): folder not yet set.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
                }
                // The folder path is the stored name of the FOLDERID dependency. No lookup in this
                // portal is made.
                int nIndex = XPConvert.ToInteger(PTMigrationElement.ReadSimpleElementInternal(xDEFolderID, "INDEX"));

                PTMigrationDependency ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(nIndex);

                return ptmd.GetName();
            }
            catch (Exception ex)
            {
                String ourError = Global.DescribeFuncForError(ex, new Object[] { "PTMigrationElement.GetFolderPath" });
                logger.Warn(ex, ourError);
                throw XPException.GetInstance(ourError,ex);
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Internal use methods
        //////////////////////////////////////////////////////////////////////
        public virtual void LoadFromPackage(XPElement xDE, XPArrayList arPackageDependencyArray)
        {
            // The order matters. The dependency map must be filled before ImportMappedFolderID,
            // because the FOLDERID reference is resolved through its INDEX. CLASSID is read last,
            // and m_bClassIDSet is then set so SetClassID cannot change an imported class.
            this.m_xDOMDocument = xDE.GetOwnerDocument();
            // The package element is referenced directly, so later writes through this object
            // change the package's own DOM.
            this.m_xDERootElement = xDE;
            // May be null. In that case PopulateDependencyMap only clears the dependency list.
            this.m_xDEDependencyArray = (XPElement)PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "DEPENDENCYARRAY");
            this.SetRootAsActiveElement();
            this.PopulateDependencyMap(arPackageDependencyArray);
            this.m_nFolderID = this.ImportMappedFolderID();

            // CLASSID is required here. A package element without it makes LoadFromPackage throw
            // after the folder has already been resolved, leaving the class ID at its old value.
            int nClassID = XPConvert.ToInteger(PTMigrationElement.ReadSimpleElementInternal(this.m_xDERootElement, "CLASSID"));
            this.m_nClassID = nClassID;
            this.m_bClassIDSet = true;
        }
		/// <summary>
		/// Loads like LoadFromPackage but leaves the folder ID and class ID unresolved. m_nFolderID
		/// stays -1 and m_bClassIDSet stays false, so SetClassID can still be called once.
		/// </summary>
		public virtual void LoadMWSDataFromPackage(XPElement xDE, XPArrayList arPackageDependencyArray) {
            this.m_xDOMDocument = xDE.GetOwnerDocument();
            this.m_xDERootElement = xDE;
            this.m_xDEDependencyArray = (XPElement)PTDomHelper.GetChildNodeXPath(this.m_xDERootElement, "DEPENDENCYARRAY");
            this.SetRootAsActiveElement();
            // No CLASSID is read here, and the folder cache keeps whatever value it held before
            // this call.
            this.PopulateDependencyMap(arPackageDependencyArray);
        }
        public virtual void Initialize(InternalSession spIS)
        {
            // The session is stored without any checks. CheckSession later only tests whether it
            // is null.
            this.m_InternalSession = spIS;
        }
        public virtual void CreateEmptyDocument()
        {
            // DEPENDENCYARRAY is added right after the root is created, so it is the root's first
            // child.
            this.m_xDOMDocument = XPBuilder.LoadDocumentFromString("<?xml version=\"1.0\" encoding=\"utf-8\"?><PTOBJECT></PTOBJECT>");
            this.m_xDERootElement = this.m_xDOMDocument.GetDocumentElement();
            this.SetRootAsActiveElement();
            this.m_xDEDependencyArray = PTDomHelper.AddChildElement(this.m_xDERootElement, "DEPENDENCYARRAY");
        }
        //////////////////////////////////////////////////////////////////////
        // Private methods
        //////////////////////////////////////////////////////////////////////
        private static String GetTypeString(Object oValue) 
        {
            if (null == oValue)
            {
                PTBase.ThrowExceptionStatic("PTMigrationElement.GetTypeString(): cannot pass null value.", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            // For arrays, the type comes from the first cell, [0][0] or [0]. A mixed array is
            // tagged by its first value alone, and later cells are converted with that type's
            // parser when read back.
            if (oValue is object[][])
            {
                oValue = ((object[][])oValue)[0][0];
            }
            else if (oValue is object[])
            {
                oValue = ((object[])oValue)[0];
            }
			// Every tag returned here except PT:PropertyBag has a matching branch in
			// GetObjectOfType. Bags are routed to ReadPropertyBagFromDOM before that parser is
			// reached.
			if (oValue is String) {
                return "xsd:string";
            } else if (oValue is int) {
                return "xsd:int";
            } else if (oValue is IXPPropertyBag) {
                return "PT:PropertyBag";
            } else if (oValue is XPDateTime) {
                return "xsd:date";
            } else if (oValue is double) {
                return "xsd:double";
            } else if (oValue is float) {
                return "xsd:float";
            } else {
                // Any other runtime type, for example a boxed long or bool, is rejected with
                // PT_E_INVALIDARG.
                PTBase.ThrowExceptionStatic("PTMigrationElement.GetTypeString(): Invalid object type.", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            return "";
        }
        /// <summary>
        /// Inverse of GetTypeString for non-bag values. Dates are first parsed as SHORT date with
        /// MEDIUM time in the "en" locale, which is the format WriteSimpleElementInternal writes.
        /// Date-only parsing is tried next, then time-only. If all three fail, PTH_INVALIDARG is
        /// thrown.
        /// </summary>
        private static Object GetObjectOfType(String strValue, String strType)
        {
            // The cast to object makes this a plain reference test against null.
            if (null == (object)strValue)
            {
                throw PTBase.ThrowExceptionStatic("PTMigrationElement.GetObjectOfType(): cannot pass null value.", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            Object oValue;
            if (strType.Equals("xsd:string"))
            {
                oValue = XPConvert.ToString(strValue);
            }
            else if (strType.Equals("xsd:int"))
            {
                // The decoded text is converted with XPConvert.ToInteger. A non-numeric value
                // fails there, and this method does not catch that failure.
                oValue = XPConvert.ToInteger(strValue);
            }
            else if ( strType.Equals("xsd:date") )
            {
                //try parsing datetime, if it fails, try parsing date, if that fails, parse time
                XPDateFormat df;

                //parse datetime
                try 
                {
                    // Each attempt builds a new en locale and XPTimeZone. The writer builds the
                    // same pair, so a date written by WriteSimpleElementInternal parses on this
                    // first attempt.
                    df= XPDateFormat.GetDateTimeInstance(XPDateFormat.SHORT, XPDateFormat.MEDIUM, new XPLocale("en"), new XPTimeZone());
                    oValue = (Object)df.Parse(strValue);
                }
                catch (XPException) 
                {
                    logger.Warn("Could not parse datetime string {0} with XPDateFormat.SHORT datetype and XPDateFormat.MEDIUM timetype.  Trying again, will treat this as a date only string (no time).", strValue);

                    //try parsing as date only
                    try 
                    {
                        df= XPDateFormat.GetDateInstance(XPDateFormat.SHORT, new XPLocale("en"), new XPTimeZone());
                        oValue = (Object)df.Parse(strValue);
                    } 
                    catch (XPException) 
                    {
                        logger.Warn("Could not parse date string {0} with XPDateFormat.SHORT datetype.  Trying again, will treat this as a time-only string (no date).", strValue);

                        //try parsing as time only
                        try 
                        {
                            df= com.dalrilia.openfoundation.util.XPDateFormat.GetTimeInstance(XPDateFormat.MEDIUM, new XPLocale("en"), new XPTimeZone());
                            oValue = (Object)df.Parse(strValue);
                        } 
                        catch (XPException) 
                        {
                            logger.Warn("Could not parse time string {0} with XPDateFormat.MEDIUM timetype.", strValue);
                            throw PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.GetObjectOfType(): Could not parse date string {0}: unknown format.", strValue), PT_RESULTCODES.PT_E_INVALIDARG);
                        }
                    }
                }
            }
            else if (strType.Equals("xsd:double"))
            {
                oValue = XPConvert.ToDouble(strValue);
            }
            else if (strType.Equals("xsd:float"))
            {
                oValue = XPConvert.ToFloat(strValue);
            }
            else
            {
                // Any other xsi:type string, including PT:PropertyBag if it ever reaches here,
                // throws PT_E_INVALIDARG.
                throw PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.GetObjectOfType(): Invalid object type string '{0}'.", strType), PT_RESULTCODES.PT_E_INVALIDARG);
            }

            return oValue;
        }
        /// <summary>
        /// Parses the PT:ArrayDims attribute. "[5]" is a 1-D array with 5 rows and 0 columns.
        /// "[3,4]" is a 2-D array with 3 columns and 4 rows, so the column count always comes
        /// first. A string with no '[' throws PTH_FAIL.
        /// </summary>
        private static PTArrayDims GetArrayDims(String strDims)
        {
            int nDims = 0;
            int nNumRows = 0;
            int nNumColumns = 0;

            int nBracketLeft = XPStringUtility.IndexOf(strDims, '[');

            if (-1 == nBracketLeft) 
            {
                throw PTBase.ThrowExceptionStatic(Global.ReplaceTokens("Warning in PTMigrationElement.GetArrayDims: couldn't find dimensions in '{0}', ignoring.", strDims) , PT_RESULTCODES.PT_E_FAIL);
            }

            // Both searches start at the '[' position, so any text before the bracket is ignored.
            int nComma = XPStringUtility.IndexOf(strDims, ',', nBracketLeft);
            int nBracketRight = XPStringUtility.IndexOf(strDims, ']', nBracketLeft);


            String strSubString;
            // A comma that appears only after ']' does not count, so the value is read as a 1-D
            // size.
            if (-1 == nComma || nComma > nBracketRight) 
            {
                nDims = 1;
                strSubString = XPStringUtility.Substring(strDims, nBracketLeft + 1, nBracketRight);
                strSubString = XPStringUtility.Trim(strSubString);
                nNumRows = XPConvert.ToInteger(strSubString);
                nNumColumns = 0;
            } 
            else 
            {
                // For "[3,4]" the indexes are '[' at 0, ',' at 2 and ']' at 4. The column text
                // therefore lies between 1 and 2, and the row text between 3 and 4.
                nDims = 2;
                strSubString = XPStringUtility.Substring(strDims, nBracketLeft + 1, nComma);
                strSubString = XPStringUtility.Trim(strSubString);

                nNumColumns = XPConvert.ToInteger(strSubString);
                String strCommaBracket = XPStringUtility.Substring(strDims, nComma + 1, nBracketRight);
                String strColumnSubstring = XPStringUtility.Trim(strCommaBracket);

                nNumRows = XPConvert.ToInteger(strColumnSubstring);
            }

            // PTArrayDims is built from the dims count, then rows, then columns, in that order.
            return new PTArrayDims(nDims, nNumRows, nNumColumns);
        }
        /// <summary>
        /// Throws PTH_NOT_FOUND when the child or its xsi:type is missing. ReadArrayInternal relies
        /// on this code to turn missing cells into null.
        /// </summary>
        public static Object ReadSimpleElementInternal(XPElement xDEActiveElement, String strElementName)
        {
            // Encoding the name means the same raw name that was given to
            // WriteSimpleElementInternal finds the escaped tag it created.
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);

            XPElement xDESimpleElement = (XPElement)PTDomHelper.GetChildNodeXPath(xDEActiveElement, strElementName);
            if (null == xDESimpleElement)
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadSimpleElementInternal(): Element \"{0}\" has no child named \"{1}\"", xDEActiveElement.GetTagName(), strElementName), PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
            }
            // xsi:type decides how the text is parsed. An element without it cannot be read, even
            // if it has text.
            String strType = PTDomHelper.GetChildValueXPath(xDESimpleElement, "@xsi:type");
            if (strType == null || strType.Equals("")) 
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadSimpleElement(): no type specified for element \"{0}\"", strElementName), PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
            }
            Object oParsedData=null;    
            if (strType.Equals("PT:PropertyBag")) 
            {
                // Property bags keep their data in child elements, so their text value is never
                // read.
                oParsedData = PTMigrationElement.ReadPropertyBagFromDOM(xDESimpleElement);
            } else {
                String strData = PTDomHelper.GetNodeValue(xDESimpleElement);
                
                String strDecodedData = null;
                try 
                {
                    // Reverses the XML encoding applied on write. For example, "&amp;" in the
                    // stored text comes back as "&" before the typed parse.
                    strDecodedData = XPHttpUtility.HtmlDecode(strData);
                    oParsedData = PTMigrationElement.GetObjectOfType(strDecodedData, strType);
                }
                catch(XPUnsupportedEncodingException xee)
                {
                    //invalid encoding, can't proceed with this dependency
                    String message = Global.ReplaceTokens("PTMigrationElement.ReadSimpleElement(): invalid encoding detected in \"{0}\" with value \"{1}\". The object will not be imported. This prevents import of the entire package. Cause: ",strElementName,strData)+xee;
                    // Only an encoding error is caught. It is logged as an error and rethrown as
                    // an XPException. Parse errors from GetObjectOfType pass up unchanged.
                    logger.Error(message);
                    throw XPException.GetInstance(message, xee);
                }

            }
            return oParsedData;
        }
        /// <summary>
        /// Null values are rejected, so callers that want an absent value must skip the write. The
        /// text is XML-encoded here and HTML-decoded in ReadSimpleElementInternal. Each element
        /// carries an xsi:type attribute that tells the reader how to parse it. Property bags
        /// become a nested element instead of text.
        /// </summary>
        private static void WriteSimpleElementInternal(XPElement xDEActiveElement, String strElementName, Object oValue) 
        {
            if (null == oValue)
            {
                PTBase.ThrowExceptionStatic("PTMigrationElement.WriteSimpleElementInternal(): cannot pass null value.", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);
            // GetTypeString runs before anything is created, so an unsupported value type throws
            // without changing the DOM.
            String strType = PTMigrationElement.GetTypeString(oValue);
            if (oValue is IXPPropertyBag) 
            {
                IXPPropertyBag spBag = (IXPPropertyBag)oValue;
                PTMigrationElement.WritePropertyBagToDOM(xDEActiveElement, spBag, strElementName);
            } else {
                String strValue;
                if (oValue is XPDateTime) 
                { 
                    XPDateFormat df = XPDateFormat.GetDateTimeInstance(XPDateFormat.SHORT,XPDateFormat.MEDIUM, new XPLocale("en"), new XPTimeZone());
                    strValue = df.Format((XPDateTime)oValue);
                } 
                else 
                {
                    strValue = XPConvert.ToString(oValue);
                }
                // The element is created from the owner document and appended last, after its text
                // and xsi:type are set. A failure earlier in this branch therefore adds nothing.
                XPElement xDEElement = xDEActiveElement.GetOwnerDocument().CreateElement(strElementName);

                strValue = Global.XMLEncode(strValue, false);
                PTDomHelper.SetTEXTSection(xDEElement, strValue);

                PTDomHelper.SetAttribute(xDEElement, "xsi:type", strType);
                xDEActiveElement.AppendChild(xDEElement);
            }
        }
        private static void RemoveElementInternal(XPElement xDEActiveElement, String strElementName) 
        {
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);
            XPElement xDESimpleElement = (XPElement)PTDomHelper.GetChildNodeXPath(xDEActiveElement, strElementName);
            if (null == xDESimpleElement) 
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.RemoveElementInternal(): element \"{0}\" has no child named \"{1}\"", xDEActiveElement.GetTagName(), strElementName),PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
            }
            xDEActiveElement.RemoveChild(xDESimpleElement);
        }
        /// <summary>
        /// When writing, a new child is always appended. When reading, the first child with the
        /// encoded name is used, and PTH_NOT_FOUND is thrown if there is none.
        /// </summary>
        private static XPElement BeginComplexElementInternal(XPElement xDEActiveElement, String strElementName, bool bWriting) 
        {
            XPNode xpNode = null;

            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);
            if (bWriting) 
            {
                xpNode = PTDomHelper.AddChildElement(xDEActiveElement, strElementName);
            } 
            else 
            {
                xpNode = PTDomHelper.GetChildNodeXPath(xDEActiveElement, strElementName);
                if (null==xpNode) 
                {
                    PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.BeginComplexElement(): element \"{0}\" has no child named \"{1}\"", xDEActiveElement.GetTagName(), strElementName), PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
                }
            }
            return (XPElement)xpNode;
        }
        /// <summary>
        /// The active element must be the one begun under strElementName. The parent is returned
        /// and becomes the active element again.
        /// </summary>
        private static XPElement EndComplexElementInternal(XPElement xDEActiveElement, String strElementName) 
        {
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);
            XPElement xDEParentElement = (XPElement) xDEActiveElement.GetParentNode();
            if (null == xDEParentElement) 
            {
                PTBase.ThrowExceptionStatic("MigrationElement.EndComplexElement(): Unmatched Begin/End statements.", PT_RESULTCODES.PT_E_FAIL);
            }
            // The tag is compared after encoding, so callers pass the same raw name they gave
            // BeginComplexElement. Example: BeginComplexElement("a-b") creates "a_PTENC45_b", and
            // EndComplexElement("a-b") matches it.
            if (!xDEActiveElement.GetTagName().Equals(strElementName)) 
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.EndComplexElement(): Unmatched End statement, element was begun as \"{0}\"", xDEParentElement.GetTagName()), PT_RESULTCODES.PT_E_FAIL);
            }
            return xDEParentElement;
        }
        /// <summary>
        /// Child tag names are decoded back to the original property names. Elements with PT:Array
        /// are read through ReadArrayInternal, which encodes the name again to find the same child.
        /// </summary>
        private static IXPPropertyBag ReadPropertyBagFromDOM(XPElement xDEPropertyBag) 
        {

            // A new bag is filled and returned, and the DOM itself is not changed.
            IXPPropertyBag spBag = PortalObjectsFactory.CreatePropertyBag();

            XPNodeList spNodeList = xDEPropertyBag.GetChildNodes();
            int nSize;

            nSize = spNodeList.GetLength();
            // Text and other non-element children are skipped. Each element child becomes one bag
            // entry, named by its decoded tag.
            for (int i = 0; i < nSize; i++) 
            {
                XPNode spNode = spNodeList.Item(i);

                if (spNode is XPElement) 
                {
                    XPElement spElement = (XPElement)spNode;

                    String strName = spElement.GetTagName();
                    Object oValue = null;

                    strName = PTMigrationElement.DecodeXMLTag(strName);
                    
                    // PT:Array is tested only for presence here. Its value is not compared.
                    XPNode xpNode = PTDomHelper.GetChildNodeXPath(spElement, "@PT:Array");
                    if (null!=xpNode) 
                    {
                        //handle as array:
                        //read [] which describes in what format to read the array, then read as normal.

                        String strDims = (String) PTDomHelper.GetChildValueXPath(spElement, "@PT:ArrayDims");

                        PTArrayDims pad = PTMigrationElement.GetArrayDims(strDims);
                        int nCol;

                        // 1-D arrays were written with the single column COLUMN0, and 2-D arrays
                        // with COLUMN0 up to the stated column count. Example: dims "[2,5]" give
                        // the names COLUMN0 and COLUMN1.
                        if (1 == pad.GetDims()) 
                        {
                            nCol = 1;
                        } 
                        else 
                        {
                            nCol = pad.GetNumColumns();
                        }

                        // These names must match the "COLUMN" + j names used when the bag was
                        // written.
                        String[] asCol = new String[nCol];
                        for (int j = 0; j < nCol; j++)
                        {
                            asCol[j] = "COLUMN" + j;
                        }

                        oValue = PTMigrationElement.ReadArrayInternal(xDEPropertyBag, strName, asCol);

                    } else {
                        oValue = PTMigrationElement.ReadSimpleElementInternal(xDEPropertyBag, strName);
                    }
                    spBag.Write(strName, oValue);
                }
            }
            return spBag;
        }
        /// <summary>
        /// Writes one child per bag entry. Null values and empty 1-D arrays are left out, so they
        /// are absent from the bag when it is read back. Arrays use the columns COLUMN0..n, which
        /// are the names ReadPropertyBagFromDOM rebuilds from the stored dims.
        /// </summary>
        private static void WritePropertyBagToDOM(XPElement xDEActiveElement, IXPPropertyBag spBag, String strElementName) 
        {
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);
            XPElement xDEPropertyBag;
            xDEPropertyBag = xDEActiveElement.GetOwnerDocument().CreateElement(strElementName);

            logger.Debug("PTMigrationElement::WritePropertyBagToDOM serializing property bag \'{0}\'",strElementName);
                                   
            string propertyName;
            object propertyValue;

            // Values are read back by key with ReadAsObject while the bag's keys are enumerated.
            IXPEnumerator itr = spBag.GetEnumerator();
            while (itr.MoveNext()) 
            {
                Object propName = itr.GetCurrent();
                propertyName = (String)propName;
                propertyValue = spBag.ReadAsObject(propertyName);

                logger.Debug("WritePropertyBagToDOM writing propertybag element \'{0}\'",propertyName);
                // Arrays are recognised by runtime type. Through covariance, any array of a
                // reference type, such as string[], also matches object[] and is written as a 1-D
                // array.
                if (propertyValue != null && (propertyValue is object[] || propertyValue is object[][])) 
                {
                    String strElementWithinArray = "ARRAYELEMENT";

                    int nDims = 1;
                    if (propertyValue is object[][])
                    {
                        nDims = 2;
                    }

                    logger.Debug("WritePropertyBagToDOM found array '{0}' (dim={1})",propertyName,nDims);
                    int colSize;
                    if (1 == nDims) 
                    {
                        // For a 1-D array, colSize first holds the element count and is then
                        // reduced to one column. Example: four values give one column name,
                        // COLUMN0, and dims "[4]".
                        colSize=((object[])propertyValue).Length;
                        logger.Debug("WritePropertyBagToDOM found 1-D array '{0}' with {1} columns",propertyName,colSize);
                        if(colSize > 0) 
                        {
                            colSize = 1;
                        } else {
                            logger.Debug("WritePropertyBagToDOM will not serialize empty 1-D array '{0}' (has {1} columns).",propertyName, colSize);
                        }

                    } 
                    else 
                    {
                        // For a 2-D array, the outer length is the column count, which is the
                        // layout WriteArrayInternal expects.
                        colSize=((object[][])propertyValue).Length;
                        logger.Debug("WritePropertyBagToDOM found 2-D array '{0}' with {1} columns",propertyName,colSize);
                    }

                    // Arrays with no columns, 1-D or 2-D, are left out, so the key is absent when
                    // the bag is read back.
                    if(colSize > 0) 
                    {
                        String[] asCol = new String[colSize];
                        for (int j = 0; j < colSize; j++)
                        {
                            asCol[j] = "COLUMN" + j;
                        }

                        logger.Debug("WritePropertyBagToDOM writing array '{0}'.",propertyName);
                        // Written into the bag element, not the active element. Each row element
                        // is named ARRAYELEMENT.
                        PTMigrationElement.WriteArrayInternal(xDEPropertyBag,propertyName, strElementWithinArray, asCol, propertyValue);
                    }                    
                    else 
                    {
                        logger.Debug("WritePropertyBagToDOM: array '{0}' has {1} columns.",propertyName,colSize);
                    }
                    // End of dealing with arrays
                }
                else if (null != propertyValue) 
                {
                    logger.Debug("WritePropertyBagToDOM: writing item '{0}'",propertyName);
                    PTMigrationElement.WriteSimpleElementInternal(xDEPropertyBag , propertyName, propertyValue);
                }
                else
                {
                    logger.Debug("WritePropertyBagToDOM: item '{0}' was passed as null.",propertyName);
                }
            }
            // The bag element is attached only after all entries are written. It is then tagged
            // PT:PropertyBag, the xsi:type that ReadSimpleElementInternal uses to route it back to
            // ReadPropertyBagFromDOM.
            xDEActiveElement.AppendChild(xDEPropertyBag);
            PTDomHelper.SetAttribute(xDEPropertyBag, "xsi:type", "PT:PropertyBag");
        }
        /// <summary>
        /// Builds the result from the stated dims, not from the number of children. A 1-D array
        /// becomes Object[rows]. A 2-D array becomes object[columns][rows], matching the layout of
        /// WriteArrayInternal. Non-element children such as whitespace text are skipped and do not
        /// count as rows.
        /// </summary>
        private static Object ReadArrayInternal(XPElement xDEActiveElement, String strArrayName, String[] asColumnNames) 
        {
            
            strArrayName = PTMigrationElement.EncodeXMLTag(strArrayName);
            XPElement xDEArray = (XPElement) PTDomHelper.GetChildNodeXPath(xDEActiveElement, strArrayName);
            
            if (null == xDEArray) 
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadArrayInternal(): active element \"{0}\" has no child named \"{1}\"", xDEActiveElement.GetTagName(), strArrayName), PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
            }
            // The PT:Array attribute must be present, although its value is not compared. Without
            // it the read fails with PT_E_INVALIDARG.
            String strIsArray = (String) PTDomHelper.GetChildValueXPath(xDEArray, "@PT:Array");
            if (null == strIsArray) 
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadArrayInternal(): element \"{0}\" is not an array.", strArrayName), PT_RESULTCODES.PT_E_INVALIDARG);
            }
            String strDims = (String) PTDomHelper.GetChildValueXPath(xDEArray, "@PT:ArrayDims");
            if (null == strDims) 
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadArrayInternal(): array element \"{0}\" has no array dimensions specified", strArrayName), PT_RESULTCODES.PT_E_FAIL);
            }

            PTArrayDims pads = PTMigrationElement.GetArrayDims(strDims);

            Object retArray;
            object[][] retSingle;
            if (1 == pads.GetDims()) 
            {
                // Rows that are missing from the XML stay null in the result, because the array is
                // sized from the dims.
                retArray = new Object[pads.GetNumRows()];
                // A 1-D array has exactly one value per row, so exactly one column name is needed
                // to find it.
                if (1 != asColumnNames.Length) 
                {
                    PTBase.ThrowExceptionStatic("PTMigrationElement.ReadArrayInternal(): Array of column names must be of size 1 for a 1-D array.", PT_RESULTCODES.PT_E_INVALIDARG);
                }
            } else {
                // The outer index is the column and the inner index is the row. For example, dims
                // "[2,3]" give two arrays of three values.
                retSingle = new object[pads.GetNumColumns()][];
                for(int i=0; i<pads.GetNumColumns();i++)
                {
                    retSingle[i]=new object[pads.GetNumRows()];
                }

                retArray = retSingle;
            }

            int nRowsRead = 0;
            for (XPNode xnChildElement = xDEArray.GetFirstChild(); null != xnChildElement; xnChildElement = xnChildElement.GetNextSibling()) 
            {
                if (xnChildElement is XPElement) 
                {
                    // When more row elements exist than the dims state, the read fails with
                    // PT_E_FAIL.
                    if (0 < nRowsRead && nRowsRead >= pads.GetNumRows()) 
                    {
                        PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadArrayInternal(): number of elements of '{0}' exceeded stated dimensions.", strArrayName), PT_RESULTCODES.PT_E_FAIL);
                    }
                    for (int nColumnsRead = 0; nColumnsRead < asColumnNames.Length; nColumnsRead++) 
                    {
                        String strChildElementName = asColumnNames[nColumnsRead];
                        Object oCell;
                        try 
                        {
                            oCell = PTMigrationElement.ReadSimpleElementInternal((XPElement)xnChildElement, strChildElementName);
                        }
                        catch (PTException ptex) 
                        {
                            // A cell missing from a row becomes null, which mirrors the writer
                            // skipping null cells. Any other read error is rethrown.
                            if(PT_RESULTCODES.PT_E_OBJECTNOTFOUND == ptex.GetErrorCode()) 
                            {
                                oCell = null;
                            } 
                            else 
                            {
                                throw PTBase.ThrowExceptionStatic(ptex, "Error in PTMigrationElement.ReadArrayInternal()", ptex.GetErrorCode());
                            }
                        }

                        // In 1-D mode, the single column's value is stored at the row index.
                        if (1 == pads.GetDims()) 
                        {
                            ((object[])retArray)[nRowsRead] = oCell;
                        } else {
                            //then its 2d
                            ((object[][])retArray)[nColumnsRead][nRowsRead] = oCell;
                        }
                    }

                    ++nRowsRead;//increment row. 
                }
            }
            return retArray;
        }
        /// <summary>
        /// Writes one child element per row. Each row holds one simple element per column name. 2-D
        /// data is indexed [column][row], and the row count comes from column 0. Example: two
        /// columns of three values give dims "[2,3]" and three row elements. The number of column
        /// names must equal the number of columns, or PTH_FAIL is thrown.
        /// </summary>
        private static void WriteArrayInternal(XPElement xDEActiveElement, String strArrayName, String strElementName, String[] asColumnNames, Object oaValues) 
        {
            
            // Any array of a reference type passes as 1-D through covariance. An array of a value
            // type, such as int[], is rejected.
            if ((null != oaValues) && !(oaValues is object[][]) && !(oaValues is Object[])) 
            {
                PTBase.ThrowExceptionStatic("PTMigrationElement.WriteArray(): data values must be passed as a 1-D or 2-D array.", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            int nDims;
            int nRows;
            int nColumns;
            if (oaValues is object[][]) 
            {
                nDims = 2;
                nRows = ((object[][])oaValues)[0].Length;
                nColumns = ((object[][])oaValues).Length;
            } 
            else 
            {
                nDims = 1;
                nRows = ((object[])oaValues).Length;
                nColumns = 1;
            }

            if (asColumnNames.Length != nColumns) 
            {
                PTBase.ThrowExceptionStatic("PTMigrationElement.WriteArray(): column names and value array have different numbers of columns.", PT_RESULTCODES.PT_E_FAIL);
            }
            strArrayName = PTMigrationElement.EncodeXMLTag(strArrayName);
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);

            XPElement xDEArray = xDEActiveElement.GetOwnerDocument().CreateElement(strArrayName);
            // The value is "True". Readers only check that the attribute exists.
            PTDomHelper.SetAttribute(xDEArray, "PT:Array", "True");
            for (int j = 0; j < nRows; j++) 
            {
                // Every row gets an element, even when all its cells are null, so row positions
                // survive the round trip.
                XPElement xDERow = PTDomHelper.AddChildElement(xDEArray, strElementName);

                for (int i = 0; i < asColumnNames.Length; i++) 
                {
                    Object oValue;
                    if (1 == nDims)
                    {
                        oValue = ((object[])oaValues)[j];
                    }
                    else
                    {
                        oValue = ((object[][])oaValues)[i][j];
                    }

                    // Null cells are left out of the row. ReadArrayInternal reads the missing cell
                    // back as null through its PTH_NOT_FOUND handling.
                    if (null != oValue) 
                    {
                        PTMigrationElement.WriteSimpleElementInternal(xDERow, asColumnNames[i], oValue);
                    }
                }
            }

            String strDims;
            if (1 == nDims) 
            {
                // Example: five values give "[5]".
                strDims = "[" + nRows + "]";
            } 
            else 
            {
                strDims = "[" + asColumnNames.Length + "," + nRows + "]";
            }

            PTDomHelper.SetAttribute(xDEArray, "PT:ArrayDims", strDims);

            // The array element is appended last. If writing a cell fails, the active element is
            // left unchanged.
            xDEActiveElement.AppendChild(xDEArray);
        }

        //////////////////////////////////////////////////////////////////////
        //	Instance use methods                                            //
        //////////////////////////////////////////////////////////////////////

        //input 2-dimensional array of object reference info, currently 3 rows:
        //						dependencytype | classid | id
        //
        private int[][] ReadArrayOfObjectReferencesInternal(XPElement xDEActiveElement, String strElementName) 
        {
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);
            // The reference element is looked up under the given parent. Each INDEX it holds is
            // resolved through m_arDependencies and the session.
            XPElement xDEObjectReferenceArray = (XPElement) PTDomHelper.GetChildNodeXPath(xDEActiveElement, strElementName);

            String strDims = (String) PTDomHelper.GetChildValueXPath(xDEObjectReferenceArray, "@PT:ArrayDims");
            if (null == strDims) 
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadArrayOfObjectReferencesInternal(): array element \"{0}\" has no array dimensions specified",strElementName), PT_RESULTCODES.PT_E_FAIL);
            }
            PTArrayDims pads = PTMigrationElement.GetArrayDims(strDims);
            // AddDependencyArray writes dims "[3,n]", which here gives three outer arrays of n
            // references each.
            int[][] rgObjectReferenceInfo = new int[pads.GetNumColumns()][];
            for (int i = 0; i < pads.GetNumColumns(); i++) 
            {
                rgObjectReferenceInfo[i] = new int[pads.GetNumRows()];
            }

            int nRowsRead = 0;
            for (XPNode xpNodeDepRef = xDEObjectReferenceArray.GetFirstChild(); null != xpNodeDepRef; xpNodeDepRef = xpNodeDepRef.GetNextSibling()) 
            {
                if (xpNodeDepRef is XPElement) 
                {
                    XPElement xDEDependencyRef = (XPElement) xpNodeDepRef;
                    // More DEPENDENCYREF children than the stated count fail with PT_E_FAIL.
                    if (0 < nRowsRead && nRowsRead >= pads.GetNumRows()) 
                    {
                        PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.ReadArrayOfObjectReferencesInternal(): number of elements of '{0}' exceeded stated dimensions.", strElementName), PT_RESULTCODES.PT_E_FAIL);
                    }

                    // Read INDEX of dependency from PTOBJECT
                    int nIndex = XPConvert.ToInteger(PTMigrationElement.ReadSimpleElementInternal(xDEDependencyRef, "INDEX"));
                    int nObjectID = 0;
                    PTMigrationDependency ptmd;

                    // Non-negative INDEX values point into m_arDependencies, which must already be
                    // filled by PopulateDependencyMap.
                    if (nIndex >= 0) 
                    {
                        ptmd = (PTMigrationDependency) this.m_arDependencies.GetElement(nIndex);
                        // Resolution tries the UUID mapping first, then a name or path lookup
                        // chosen by class. Passing true enables the dropped-ACL warning for users
                        // and groups.
                        nObjectID = this.DependencyToObjectID(ptmd, true);
                        
                        // The SSO pseudo dependency never resolves by UUID lookup, so it is forced
                        // to object ID 3, mirroring AddDependencyArray.
                        if (nObjectID==0 && ptmd.GetUUID()!=null && ptmd.GetUUID().Equals("{SSO-INTRINSIC-UUID}"))
                        {
                            logger.Debug(Global.ReplaceTokens("{0} ReadArrayOfObjectReferencesInternal: Detected SSO Auth Source dependency by UUID: {1}. Forcing object ID: {2}",OUR_NAME,"{SSO-INTRINSIC-UUID}",3));
                            nObjectID=3;
                        }
                        else if (0 == nObjectID) 
                        {
                            logger.Warn(Global.ReplaceTokens("PTMigrationElement.ReadArrayOfObjectReferencesInternal: object \"{0}\" with UUID {1} not found.", ptmd.GetName(), ptmd.GetUUID()));
                        } 
                    } 
                    else 
                    {
                        //A negative index marks a local placeholder dependency;
                        //  the negated index holds its class ID.
                        int nType = 1;
                        // Example: INDEX -20 gives a placeholder of class 20 with dependency type
                        // 1 and object ID 0.
                        ptmd = new PTMigrationDependency(nType, "", "", -nIndex, "");
                        nObjectID = 0;
                    }

                    // For resolved entries, the type comes from the stored dependency, which
                    // PopulateDependencyMap set from the package DEPTYPE. The DEPTYPE written next
                    // to this INDEX is not read here.
                    int nDependencyType = ptmd.GetDependencyType();
                    int nClassID = ptmd.GetClassID();
                    rgObjectReferenceInfo[0][nRowsRead] = nDependencyType;
                    rgObjectReferenceInfo[1][nRowsRead] = nClassID;
                    // 0 means unresolved or a placeholder, and callers must treat it as "no
                    // object".
                    rgObjectReferenceInfo[2][nRowsRead] = nObjectID;

                    ++nRowsRead;//increment row. 
                }
            }

            return rgObjectReferenceInfo;
        }
        
        //////////////////////////////////////////////////////////////////////
        // Write 3 * x array.
        // 1st row onlyneeds to be filled with dependency MIGRATION_ constants
        // 2nd row could be anything, but will be whatever the second row of iaObject is
		// 3rd row needs the object id.
        //////////////////////////////////////////////////////////////////////
        private void WriteArrayOfObjectReferencesInternal(XPElement xDEActiveElement, String strElementName, int[][] iaObjects) 
        {

            if (null == iaObjects) 
            {
                PTBase.ThrowExceptionStatic("PTMigrationElement.WriteArrayOfObjectReferencesInternal(): Cannot pass null object array", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            strElementName = PTMigrationElement.EncodeXMLTag(strElementName);
            // Created detached and appended only after AddDependencyArray fills it, so a failure
            // leaves the active element unchanged. Entries that AddDependencyArray already
            // appended to m_arDependencies stay in the list.
            XPElement xDEObjectReferenceArray = xDEActiveElement.GetOwnerDocument().CreateElement(strElementName);

            this.AddDependencyArray(xDEObjectReferenceArray, iaObjects);
            xDEActiveElement.AppendChild(xDEObjectReferenceArray);
        }
        
        //////////////////////////////////////////////////////////////////////
        // Create a migration element that references a pseudo dependency
        // for the "SSO Auth Source Intrinsic" Auth Source.
        //////////////////////////////////////////////////////////////////////
        private PTMigrationDependency CreateSSOMigrationDependency(int dependencyType)
        {
            // Uses a fixed UUID and name with class 3 and an empty alternate ID. No portal lookup
            // is made.
            PTMigrationDependency ptmd = new PTMigrationDependency(
                dependencyType,
                "{SSO-INTRINSIC-UUID}",
                "SSO Auth Source Intrinsic",
                3,
                "");
            logger.Debug(Global.ReplaceTokens("{0}.CreateSSOMigrationDependency: Creating SSO Auth Source dependency with UUID: {1}",OUR_NAME,ptmd.GetUUID()));
            return ptmd;
        }
        
        //////////////////////////////////////////////////////////////////////
        // Internal use methods
        //////////////////////////////////////////////////////////////////////
        private void AddDependencyArray(XPElement xDEObjectReferenceArray, int[][] iaObjects) 
        {
            // The reference count comes from row 0, so rows 1 and 2 must be at least as long.
            int nColumns = iaObjects[0].Length;
            // There are always three rows per reference, so the dims have the form "[3,n]". For
            // example, two references give "[3,2]".
            String strDims = "[3," + nColumns + "]";
            PTDomHelper.SetAttribute(xDEObjectReferenceArray, "PT:ArrayDims", strDims);

            for (int i = 0; i < nColumns; i++) 
            {
                int nDependencyType = iaObjects[0][i];
                int nClassID = iaObjects[1][i];
                int nObjectID = iaObjects[2][i];

                //add to dependency array - first check existance
                PTMigrationDependency ptmd = null;

                // Each reference becomes one DEPENDENCYREF holding only INDEX and DEPTYPE. The
                // class ID and object ID are carried through the dependency entry or, for
                // placeholders, through the negative INDEX.
                XPElement xDEDependencyRef = xDEObjectReferenceArray.GetOwnerDocument().CreateElement("DEPENDENCYREF");
                // Object IDs 0 and -1 mean a local or absent object, so no lookup is made for
                // them.
                if (0 != nObjectID && -1 != nObjectID) 
                {
                    // Looks up the object's UUID and name in this portal. Null means the object
                    // has no UUID row.
                    ptmd = this.ObjectIDToDependency(nDependencyType, nClassID, nObjectID);
                    
                    // Class 3 with object 3 has no UUID row, so it is written as the fixed SSO
                    // pseudo dependency. ReadArrayOfObjectReferencesInternal maps that UUID back
                    // to object ID 3.
                    if(ptmd==null && nClassID==3 && nObjectID==3)
                        ptmd=this.CreateSSOMigrationDependency(nDependencyType);

                    if (null == ptmd) 
                    {
                        logger.Warn(Global.ReplaceTokens("PTMigrationElement.AddDependencyArray(): Dependency with classid {0}, objectid {1} missing on export",nClassID,nObjectID));
                        // Setting 0 sends the reference down the placeholder branch below, so no
                        // null dependency is added to the list.
                        nObjectID = 0;//indicate to the next block to treat this as local, even though we couldn't find it.
                    }
                }
                if (0 == nObjectID || -1 == nObjectID) 
                {
                    // Object ID indicates that this is a local dependency, or its just
                    //   not in the system.  What we need to do is to add a bogus placeholder
                    //   dependency. 
                    PTMigrationElement.WriteSimpleElementInternal(xDEDependencyRef, "INDEX", -nClassID);
                    // The negated class ID becomes the INDEX. For example, class 17 gives -17,
                    // which the reader turns back into a class-17 placeholder with object ID 0.
                    PTMigrationElement.WriteSimpleElementInternal(xDEDependencyRef, "DEPTYPE", nDependencyType);	
                } 
                else 
                {
                    // No duplicate check is made. The same object referenced twice is appended
                    // twice, each time with its own INDEX.
                    this.m_arDependencies.Add(ptmd);
                    logger.Info(Global.ReplaceTokens("PTMigrationElement.AddDependencyArray(): adding dependency to UUID {0}",ptmd.GetUUID()));
                    
                    // Must be written after Add. GetSize() - 1 is then the index of the entry just
                    // added, which readers pass to GetElement.
                    PTMigrationElement.WriteSimpleElementInternal(xDEDependencyRef, "INDEX", this.m_arDependencies.GetSize() - 1);
                    PTMigrationElement.WriteSimpleElementInternal(xDEDependencyRef, "DEPTYPE", nDependencyType); 
                }
                xDEObjectReferenceArray.AppendChild(xDEDependencyRef);
            }
        }
        /// <summary>
        /// Rebuilds this object's dependency list from the package-wide list. GINDEX selects the
        /// package entry, INDEX is the slot in this object, and DEPTYPE replaces the type. Each
        /// entry is cloned, so changing its type leaves the shared package entry untouched. With no
        /// DEPENDENCYARRAY element the list is just cleared.
        /// </summary>
        private void PopulateDependencyMap(XPArrayList arPackageDependencyArray) 
        {
            if (null==m_xDEDependencyArray) 
            {
                this.m_arDependencies.Clear();
                return;
            }
            String[] asDepReferenceColumns = new String[3];
            
            asDepReferenceColumns[0]="GINDEX";
            asDepReferenceColumns[1]="INDEX";
            asDepReferenceColumns[2]="DEPTYPE";
            
            // This reads through the public method, which uses the active element. Both load
            // methods reset it to the root just before this call, and the root is where
            // DEPENDENCYARRAY lies. The stored dims must be 2-D, or the read fails.
            object[][] rgDependencyReferences = this.ReadArrayAsObject2DArray("DEPENDENCYARRAY", asDepReferenceColumns);        

            int nIndexes = rgDependencyReferences[0].Length;
            // Rows may arrive in any order, so entries are first placed by INDEX and then added in
            // slot order. A later GetElement(INDEX) only works if each dependency sits at its own
            // INDEX.
            object[] rgNewDependencyArray = new object[nIndexes];
            for (int i = 0; i < nIndexes; i++) 
            {
                int nGlobalIndex = XPConvert.ToInteger(rgDependencyReferences[0][i]);
                int nNewIndex = XPConvert.ToInteger(rgDependencyReferences[1][i]);
                int nNewDependencyType = XPConvert.ToInteger(rgDependencyReferences[2][i]);

                //now find nIndex here and that is new index.						
                PTMigrationDependency ptmdFromPreamble = ((PTMigrationDependency)
                    (arPackageDependencyArray.GetElement(nGlobalIndex)));
                // Example: a row with GINDEX 7, INDEX 0 and DEPTYPE 3 clones package entry 7 into
                // slot 0 with type 3.
                PTMigrationDependency ptmdFromObject = ptmdFromPreamble.Clone();
                ptmdFromObject.SetDependencyType(nNewDependencyType);

                // If two rows share an INDEX, the later row's dependency is the one kept in that
                // slot.
                rgNewDependencyArray[nNewIndex] = ptmdFromObject;
            }
            this.m_arDependencies = new XPArrayList(nIndexes);
            for (int i = 0; i < nIndexes; i++) 	                // We have to add the dependency in this order, otherwise the indexes won't be right
            {
                this.m_arDependencies.Add(rgNewDependencyArray[i]);
            }
        }

        /// <summary>
        /// Returns the resolved object ID of the first FOLDERID reference. A missing or unreadable
        /// FOLDERID is logged and gives 0, which makes GetFolderID fall back to the stored path.
        /// </summary>
        private int ImportMappedFolderID()
        {

            int nFolderID = 0;
            try 
            {
                // Read INDEX of dependency from PTOBJECT
                int[][] rgDependencyReference = this.ReadArrayOfObjectReferencesInternal(this.m_xDERootElement, "FOLDERID");

                if (null != rgDependencyReference)
                {
                    // [2][0] is the object ID of the first reference. It is 0 when the reference
                    // was unresolved or a placeholder.
                    nFolderID = rgDependencyReference[2][0];
                }

            }
            catch (XPException xe) 
            {
                logger.Info(xe, "PTMigrationElement.ImportMappedFolderID(): could not set folder id for this object.");
            }
            return nFolderID;
        }
        /// <summary>
        /// Writes a single-column FOLDERID reference. The type is 3, and bit 64 is also set unless
        /// exportParentFolders is on, for example 3 | 64 = 67. Objects of class 17 or 18 refer to a
        /// class 17 folder. Every other class refers to a class 20 admin folder.
        /// </summary>
        private void ExportMappedFolderID(Int32 nFolderID) 
        {
            int dependencyType = 3;
            if(!exportParentFolders)
            {
                dependencyType |= 64;
            }

            int nClassID;
            if (17 == this.m_nClassID || 18 == this.m_nClassID)
            {
                nClassID = 17;
            } else 
            {
                //All other object types (including most)
                //are exported against admin folders.
                nClassID = 20;
            }

            // A three-by-one table in the layout AddDependencyArray reads: type, class and object
            // ID for the single folder reference.
            int[][] rgObjectReferenceInfo = new int[3][];
            for (int i = 0; i < 3; i++) 
            {
                rgObjectReferenceInfo[i] = new int[1];
            }
            rgObjectReferenceInfo[0][0] = dependencyType;
            rgObjectReferenceInfo[1][0] = nClassID;
            rgObjectReferenceInfo[2][0] = nFolderID;

            // For folder ID 0 or -1, no lookup happens, and a placeholder INDEX of -17 or -20 is
            // written.
            this.WriteArrayOfObjectReferencesInternal(this.m_xDERootElement, "FOLDERID", rgObjectReferenceInfo);
        }

        /// <summary>
        /// Returns the local object ID for a dependency, or 0 if none is found. The UUID mapping is
        /// tried first. Then users and groups (1, 2) are matched by their alternate ID, catalog
        /// folders (17) by path, and admin folders (20) by admin path. Lookup errors are logged and
        /// treated as not found.
        /// </summary>
        private int DependencyToObjectID(PTMigrationDependency ptmd, bool warnOnMissingACL) 
        {
            Int32 nClassID = ptmd.GetClassID();
            Int32 nObjectID = 0;

            bool bDependencyMapped = false;
            // Index 1 of the returned pair is the object ID, as in ApplyDependencyMapping. Any
            // mapped UUID ends the search here.
            int[] retArray = PTMigrationManager.UUIDToObjectIDHelper(this.m_InternalSession, ptmd.GetUUID());
            if (null != retArray)
            {
                nObjectID = retArray[1];
                bDependencyMapped = true;
            }

            if (bDependencyMapped) 
            {
                return nObjectID;
            }

            switch(nClassID) 
            {
                case 1:
                case 2:
                    IPTObjectManager spUOMIS;
                    if (nClassID==2) 
                    {
                        spUOMIS = this.m_InternalSession.GetSession().GetUserGroups();
                    } else 
                    {
                        spUOMIS = this.m_InternalSession.GetSession().GetUsers();
                    }

                    // The alternate ID has the form "{auth source UUID}/name", as built by
                    // ObjectIDToDependency. An empty value, or one without '}' followed by '/',
                    // skips the name search.
                    String strUserSourceString = ptmd.GetAlternateID();
                    try {
                        //Break up the user or group specification into it's user source
                        //and group name or user name components.
                        int nUserGroupUserDelimiterIndex = XPStringUtility.IndexOf(strUserSourceString, '}');
                        if (-1 != nUserGroupUserDelimiterIndex) 
                        {
                            // Example: "{A}/CN=x" has '}' at index 2, so the UUID part is "{A}",
                            // and the name starts at index 4, giving "CN=x".
                            String strUserSourceUUID = XPStringUtility.Substring(strUserSourceString, 0, nUserGroupUserDelimiterIndex + 1);
                            if ('/' == XPStringUtility.CharAt(strUserSourceString, nUserGroupUserDelimiterIndex + 1)) 
                            {
                                int nUserGroupNameIndex = nUserGroupUserDelimiterIndex + 2;
                                
                                String strUserOrGroupName = XPStringUtility.Substring(strUserSourceString, nUserGroupNameIndex);

                                // The auth source UUID must itself map to a local object before
                                // the name search runs.
                                int[] retArray2 = PTMigrationManager.UUIDToObjectIDHelper(this.m_InternalSession, strUserSourceUUID);
                                if (null != retArray2) 
                                {
                                    int nUserSourceID = retArray2[1];
                                    // An auth source that maps to object ID 1 is skipped, so those
                                    // users and groups resolve only by UUID.
                                    if (nUserSourceID != 1) 
                                    {
                                        //Check to see if object exists
                                        Int32 nUserGroupAttribute;
                                        Int32 nAuthSourceAttribute;
                                        if (nClassID == 2) 
                                        {
                                            // These are the same property IDs that
                                            // ObjectIDToDependency reads when building the
                                            // alternate ID, so export and import compare the same
                                            // auth source and name values. Users and groups differ
                                            // only in the auth source property.
                                            nUserGroupAttribute = 1048576;
                                            nAuthSourceAttribute = 131072;
                                        } 
                                        else 
                                        {
                                            nUserGroupAttribute = 1048576;
                                            nAuthSourceAttribute = 65536;
                                        }

                                        // A filter with two conditions, one on the auth source ID
                                        // and one on the user or group name.
                                        PTQueryFilter spQueryFilter = new PTQueryFilter(2);
                                        spQueryFilter.SetOperand(0, nAuthSourceAttribute);
                                        spQueryFilter.SetOperator(0, 1);
                                        spQueryFilter.SetValue(0, nUserSourceID);

                                        spQueryFilter.SetOperand(1, nUserGroupAttribute);
                                        spQueryFilter.SetOperator(1, 1);
                                        spQueryFilter.SetValue(1, strUserOrGroupName);

                                        // Column 1 of the single matching row is read below as the
                                        // object ID.
                                        IPTQueryResult spResult = spUOMIS.Query(1, -1, 16, 0, -1, spQueryFilter.ToArray());
                                        // Only a single exact match counts. Zero matches or more
                                        // than one leave the dependency unmapped.
                                        if (1 == spResult.RowCount()) 
                                        {
                                            nObjectID = spResult.ItemAsInt(0, 1);
                                            bDependencyMapped = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (XPException xe) 
                    {
                        logger.Debug(Global.ReplaceTokens("PTMigrationElement.DependencyToObjectID(): When attempting to resolve Remote User or Group, no match found for {0}",strUserSourceString));
                    }
                    
                    // The warning is logged only for callers reading references, where a missing
                    // user or group means the ACL entry is dropped. CheckDependencies passes false
                    // and reports the dependency instead.
                    if (!bDependencyMapped && warnOnMissingACL)
                    {
                        String strName = ptmd.GetName();
                        String strUUID=ptmd.GetUUID();
                        logger.Warn(Global.ReplaceTokens("{0}DependencyToObjectID: Dropped ACL due to missing User or Group dependency: {1}  ({2})",PTMigrationElement.OUR_NAME,strName,strUUID));
                    }
					break;
                case 17:
                    // Catalog folders are matched by the stored name, which GetNameFromObjectID
                    // set to the folder path on export.
                    IPTCatalog spCatalog = this.m_InternalSession.GetSession().GetCatalog();
                    try 
                    {
                        IPTFolder spOpenedFolder = spCatalog.OpenFolderByPath(ptmd.GetName(), false);
                        if (null != spOpenedFolder) 
                        {
                            IPTServerContext spOpenedFolderIS = (IPTServerContext) spOpenedFolder;
                            nObjectID = spOpenedFolderIS.GetObjectID();
                            bDependencyMapped = true;
                        }
                    }
                    catch (XPException xe) 
                    {                        
                        logger.Debug(Global.ReplaceTokens("PTMigrationElement.DependencyToObjectID(): No match found by catalog folder for {0}",ptmd.GetName()));
                    }
                    break;
                // OpenAdminFolderByPath returns 0 rather than throwing for a missing segment, so
                // the result is tested against 0 explicitly.
                case 20:
                    try 
                    {
                        String strFolderPath= ptmd.GetName();
                        nObjectID = PTMigrationElement.OpenAdminFolderByPath(strFolderPath, this.m_InternalSession);

                        if(0!=nObjectID)
                            bDependencyMapped = true;
                    }
                    catch (XPException xe) 
                    {
                        logger.Debug(Global.ReplaceTokens("PTMigrationElement.DependencyToObjectID(): No match found by admin folder for {0}",ptmd.GetName()));
                    }
                    break;
                // Every other class has no fallback and resolves only through UUID mapping.
                default:break;
            }

            if (bDependencyMapped) 
            {
                return nObjectID;
            }

            return 0;
        }
        /// <summary>
        /// Builds a dependency from a local object. It returns null when the object has no UUID
        /// row. For users (1) and groups (2), it also stores "{auth source UUID}/name", so
        /// DependencyToObjectID can match by name on import.
        /// </summary>
        private PTMigrationDependency ObjectIDToDependency(int nDependencyType, int nClassID, int nObjectID) 
        {

            String strUUID = PTMigrationManager.RetrieveObjectUUID(this.m_InternalSession, nClassID, nObjectID);
            if (null==strUUID)
            {
                // Probably the object has been deleted somehow and not removed from the containment
                // row, we will just have null entry.
                return null;
            }

            // The name is read before the user or group queries. For folders it is the full path
            // that import later opens.
            String strName = GetNameFromObjectID(nClassID, nObjectID);

            //Build a string used to refer to remote users and groups
            //by the auth source they belong to and there name on that
            //auth source.  Eg:
            //{UUID}/CN=username
            String strUserSourceString = "";
            if (1==nClassID)
            {
                IPTQueryResult spResult;

                IPTObjectManager spUOMIS;
                spUOMIS = m_InternalSession.GetSession().GetUsers();

                // The auth source ID and the unique name are read by property ID from the single
                // result row. Together they form the alternate ID.
                spResult = spUOMIS.QuerySingleObject(nObjectID);

                int nAuthSourceIDOfUser = spResult.ItemAsInt(0, 65536);
                String strUserName = spResult.ItemAsString(0, 1048576);

                // The auth source's UUID is looked up as class 3, the same class that the fixed
                // SSO pseudo dependency uses.
                String strUserAuthSourceUUID = PTMigrationManager.RetrieveObjectUUID(m_InternalSession, 3, nAuthSourceIDOfUser);
                // If the auth source has no UUID, the alternate ID stays empty. The user can then
                // be matched on import only by UUID.
                if (null == strUserAuthSourceUUID) 
                {
                    logger.Info(Global.ReplaceTokens("PTMigrationElement.ObjectIDToDependency(): Could not resolve authsourceid/authuniquename for user '{0}'",strName));
                } else 
                {
                    // Example: auth source UUID "{A}" and name "CN=x" give "{A}/CN=x".
                    strUserSourceString = strUserAuthSourceUUID + "/" + strUserName;
                }
            }
            else if (2==nClassID)
            {
                IPTQueryResult spResult;

                IPTObjectManager spUOMIS;
                spUOMIS = m_InternalSession.GetSession().GetUserGroups();

                spResult = spUOMIS.QuerySingleObject(nObjectID);

                int nAuthSourceIDOfGroup = spResult.ItemAsInt(0, 131072);
                String strGroupName = spResult.ItemAsString(0, 1048576);

                String strGroupAuthSourceUUID = PTMigrationManager.RetrieveObjectUUID(m_InternalSession, 3, nAuthSourceIDOfGroup);
                if (null == strGroupAuthSourceUUID) 
                {
                    logger.Info(Global.ReplaceTokens("PTMigrationElement.ObjectIDToDependency(): Could not resolve authsourceid/authuniquename for group '{0}'",strName));
                } else 
                {
                    strUserSourceString = strGroupAuthSourceUUID + "/" + strGroupName;
                }
            }
            PTMigrationDependency ptmd = new PTMigrationDependency(nDependencyType, strUUID, strName, nClassID, strUserSourceString);
            return ptmd;
        }

        /// <summary>
        /// Folders (20, 17) are named by their full path, which the import side opens by path.
        /// Classes 6 and 18 get an empty name. All other classes use the property queried with ID
        /// 16.
        /// </summary>
        private String GetNameFromObjectID(int nClassID, int nObjectID) 
        {
            String strName = "";

            if (20==nClassID)
            {
                IPTAdminCatalog spCatalog = this.m_InternalSession.GetSession().GetAdminCatalog();
                IPTAdminFolder spOpenedFolder = spCatalog.OpenAdminFolder(nObjectID, false);
                strName = spOpenedFolder.GetPath();
            } else if (17==nClassID)
            {
                IPTCatalog spCatalog = this.m_InternalSession.GetSession().GetCatalog();
                IPTFolder spOpenedFolder = spCatalog.OpenFolder(nObjectID, false);
                strName = spOpenedFolder.GetPath();
            } else if(
                (6==nClassID)||
                (18==nClassID)) 
            {
                //no name is looked up for these classes.
            }else
            {
                IPTObjectManager spOM = this.m_InternalSession.GetSession().GetObjectManagers(nClassID);
                IPTQueryResult spQR = spOM.QuerySingleObject(nObjectID);
                // Property 16 is also the property OpenAdminFolderByPath filters on when it
                // matches path segments.
                strName = spQR.ItemAsString(0, 16);
            }

            return strName;
        }

        /// <summary>
        /// The path must start with a backslash. The first segment after it is skipped as the
        /// root's own name, and each later segment is matched under the current folder. Example:
        /// "\Root\A\B" walks "A", then "B". The result is 0 if the path is malformed or any segment
        /// is missing. Two subfolders with the same name throw PTH_FAIL.
        /// </summary>
        public static int OpenAdminFolderByPath(String strPath , InternalSession spIS)
        {
            IPTAdminCatalog spAdminCatalog = spIS.GetSession().GetAdminCatalog();
            IPTAdminFolder spAdminFolder = spAdminCatalog.GetRootAdminFolder();
            int nRetVal = 0;

            // The path must begin with a backslash at index 0. Otherwise only an Info entry is
            // logged, and the method returns 0.
            int nSlashIndex = XPStringUtility.IndexOf(strPath, "\\" );
            if (nSlashIndex != 0)
            {
                logger.Info(Global.ReplaceTokens("PTMigrationElement.OpenAdminFolderByPath(): invalid Path string {0}", strPath));
            }
            else
            {
                // Jumps to the second backslash and walks the text after it. Example: "\Root\A\B"
                // has its second backslash at 5, which leaves "A\B".
                nSlashIndex = (XPStringUtility.IndexOf(strPath, "\\", nSlashIndex + 1));
                strPath = XPStringUtility.Substring(strPath,nSlashIndex + 1);

                bool bNotFound = false;
                while( (strPath.Length > 0) && (!bNotFound) )
                {
                    // ParseFolderPath splits off the next segment, in Tokens[0], from the rest, in
                    // Tokens[1]. The loop ends when the rest is empty or a segment is not found.
                    String[] Tokens = PTMigrationManager.ParseFolderPath(strPath);
                    String strName = Tokens[0];
                    strPath = Tokens[1];
                    
                    PTQueryFilter spQueryFilter = new PTQueryFilter(1);
                    spQueryFilter.SetOperand(0, 16);
                    spQueryFilter.SetOperator(0, 1);
                    spQueryFilter.SetValue(0, strName);

                    // Only the direct children of the current folder are searched, with one filter
                    // on property 16 equal to the segment name.
                    IPTQueryResult spResult = spAdminFolder.QuerySubfolders(17,0,null,0,-1,spQueryFilter.ToArray());

                    int nRows = spResult.RowCount();
                    if (nRows > 1) 
                    {
                        ThrowExceptionStatic("PTMigrationManager.CreateFolderAtPath(): two folders with same name!", PT_RESULTCODES.PT_E_FAIL);
                    } 
                    else if(1 == nRows) 
                    {
                        int dwAdminFolderID = spResult.ItemAsInt(0, 1);
                        // Descends one level, so the next segment is searched under this folder.
                        spAdminFolder = spAdminCatalog.OpenAdminFolder(dwAdminFolderID, false);
                    }
                    else
                    {
                        bNotFound = true;
                    }
                }
                // If no segment remains after the root, the root folder's own ID is returned. For
                // example, "\Root\" returns the root's ID.
                if (!bNotFound)
                    nRetVal = ((IPTServerContext)spAdminFolder).GetObjectID();
            }
            return nRetVal;
        }


        //////////////////////////////////////////////////////////////////////
        // Static helper method to find return invalid xml characters in
        // a tag name.
        //////////////////////////////////////////////////////////////////////
        public static void CheckForInvalidXMLCharacters(String strName)
        {
            // Throws on the first invalid character. It uses the same character rules as
            // EncodeXMLTag, so a name that passes here needs no character escaping there.
            char ch = XPStringUtility.CharAt(strName, 0);
            if (!PTMigrationElement.IsValidTagStartChar(ch))
            {
                PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.CheckForInvalidXMLCharacters(): Invalid first character in tag name '{0}'.  Tag names must start with either a letter or underscore.", strName), PT_RESULTCODES.PT_E_INVALIDARG);
            }

            for (int i = 1; i < strName.Length; i++)
            {
                ch = XPStringUtility.CharAt(strName, i);
                if (!PTMigrationElement.IsValidTagMiddleChar(ch))
                {
                    PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.CheckForInvalidXMLCharacters(): Invalid character in tag name '{0}'.  Must use only alphanumeric characters, underscore or colon.", strName), PT_RESULTCODES.PT_E_INVALIDARG);
                }
            }
        }

        private static bool IsValidTagStartChar(char ch) 
        {
            // Accepts only ASCII letters and underscore. Letters outside A-Z and a-z, such as
            // accented ones, are escaped by EncodeXMLTag.
            if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || '_' == ch) 
            {
                return true;
            }
            return false;
        }

        private static bool IsValidTagMiddleChar(char ch) 
        {
            // Digits and colon are allowed after the first character. A hyphen or a dot is not,
            // and either one is escaped.
            if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || '_' == ch || ':' == ch) 
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Escapes each character that is not allowed in a tag as "_PTENC&lt;decimal code&gt;_".
        /// Example: "my-tag" becomes "my_PTENC45_tag", because '-' is 45. A first character must be
        /// a letter or underscore, so "1abc" becomes "_PTENC49_abc". The result is returned
        /// unchanged when nothing was escaped.
        /// </summary>
        private static String EncodeXMLTag(String strTagName) 
        {
            bool bModified = false;

            //Currently no meaningful tags contain the token _PTENC
            //We cannot support it because the sequence of say _PTENC95_ will be encoded into _PTENC_PTENC95__
            //Although it's probably not necessary (there's no reason to worry about the count in an ENC sequence) we handle
            //the situation by encoding the literal string _PTENC into a specific token.

            int nEncTokenIndex=XPStringUtility.IndexOf(strTagName, "_PTENC");
            XPStringBuilder convertedNameWithEncToken;
            // A literal "_PTENC" found after the first character is rewritten to "_PTENC0_" first.
            // DecodeXMLTag turns code 0 back into the text "_PTENC" rather than a character.
            // Without this, a name already holding "_PTENC45_" would decode into a different name.
            if (nEncTokenIndex>0)
            {
                // Example: "a_PTENCb" has the token at index 1, so the builder gets "a", then
                // "_PTENC0_", then "b", giving "a_PTENC0_b". The later pass keeps it as is,
                // because every character in it is valid.
                convertedNameWithEncToken=new XPStringBuilder(strTagName.Length*2);
                int readIndex=0;
                while(nEncTokenIndex>0)
                {
                    convertedNameWithEncToken.Append(XPStringUtility.Substring(strTagName,readIndex,nEncTokenIndex));
                    convertedNameWithEncToken.Append("_PTENC0_");
                    readIndex=nEncTokenIndex+"_PTENC".Length;
                    nEncTokenIndex=XPStringUtility.IndexOf(strTagName, "_PTENC", readIndex);
                }
                convertedNameWithEncToken.Append(XPStringUtility.Substring(strTagName,readIndex));

                strTagName=convertedNameWithEncToken.ToString();

            }

  
            XPStringBuilder spBuilder = new XPStringBuilder(strTagName.Length * 2);

            char ch = XPStringUtility.CharAt(strTagName, 0);
            if (!PTMigrationElement.IsValidTagStartChar(ch))
            {
                // The first character uses the stricter start rule. A leading digit is escaped,
                // while the same digit later in the name is kept.
                spBuilder.Append("_PTENC"+(int)ch+"_");
                bModified = true;
            } 
            else 
            {
                spBuilder.Append(ch);
            }

            for (int i = 1; i < strTagName.Length; i++) 
            {
                ch = XPStringUtility.CharAt(strTagName, i);
                if (!PTMigrationElement.IsValidTagMiddleChar(ch)) 
                {
                    spBuilder.Append("_PTENC"+(int)ch+"_");
                    bModified = true;
                } 
                else 
                {
                    spBuilder.Append(ch);
                }
            }

            // A name changed only by the _PTENC rewrite is still returned rewritten, because
            // strTagName was replaced, but nothing is logged for it.
            if (bModified) 
            {
                String ret = spBuilder.ToString();
                logger.Info(Global.ReplaceTokens("PTMigrationElement.EncodeXMLTag(): Encoded Tag '{0}' to '{1}'",strTagName,ret));
                return ret;
            } else {
                return strTagName;
            }
        }

        /// <summary>
        /// Reverses EncodeXMLTag. Each "_PTENC&lt;n&gt;_" becomes the character with code n, and
        /// "_PTENC0_" becomes the literal "_PTENC". A token with no closing underscore throws
        /// PTH_INVALIDARG.
        /// </summary>
        private static String DecodeXMLTag(String strEncodedTagName) 
        {

            int nTokenIndex = XPStringUtility.IndexOf(strEncodedTagName, "_PTENC");

            if (nTokenIndex < 0) 
            {
                return strEncodedTagName;
            }

            XPStringBuilder spBuilder = new XPStringBuilder(strEncodedTagName.Length);

            while (nTokenIndex>=0)
            {
                // Text before the token is copied, and the digits up to the next underscore give
                // the character code.
                if(nTokenIndex>0)
                {
                    spBuilder.Append(XPStringUtility.Substring(strEncodedTagName, 0, nTokenIndex));
                }
                // The search starts after "_PTENC", so the token's own leading underscore is not
                // taken as its end. Example: "my_PTENC45_tag" has the token at 2 and the closing
                // underscore at 10. The digits "45" give '-', and the remaining "tag" is appended
                // at the end, giving "my-tag".
                int nNextUnderscore = XPStringUtility.IndexOf(strEncodedTagName, '_', nTokenIndex + "_PTENC".Length);

                if (nNextUnderscore < 0) 
                {
                    PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationElement.DecodeXMLTag(): could not decode invalid XML tag name '{0}'", strEncodedTagName), PT_RESULTCODES.PT_E_INVALIDARG);
                }
                String strIntegerRep = XPStringUtility.Substring(strEncodedTagName, nTokenIndex + "_PTENC".Length, nNextUnderscore);
                int nInteger = XPConvert.ToInteger(strIntegerRep);

                char ch = XPConvert.ToChar(nInteger);
                if (0 == ch) 
                {
                    spBuilder.Append("_PTENC");
                } 
                else 
                {
                    spBuilder.Append(ch);
                }

                // Drops the consumed token and carries on with the rest of the string. Text
                // between tokens is appended on the next pass.
                strEncodedTagName = XPStringUtility.Substring(strEncodedTagName, nNextUnderscore + 1);

                nTokenIndex = XPStringUtility.IndexOf(strEncodedTagName, "_PTENC");

                //If we are done, and there's leftover chars, append them.
                if(nTokenIndex<0)
                {
                    spBuilder.Append(strEncodedTagName);
                }

            }

            String ret = spBuilder.ToString();
            logger.Info(Global.ReplaceTokens("PTMigrationElement.DecodeXMLTag(): Decoded tag name '{0}' to actual name '{1}'",strEncodedTagName,ret));
            return ret;
        }

        /// <summary>
        /// Methods that query the portal need the session from Initialize. Without it they throw
        /// PTH_NOT_INITIALIZED.
        /// </summary>
        private void CheckSession()
        {
		    if (null==this.m_InternalSession)
            {
                ThrowException("MigrationElement has not been initialized properly.", PT_RESULTCODES.PT_E_NOTINITIALIZED);
            }
        }
	}

}
