 namespace com.dalrilia.server.impl.jobs { 
using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;

/// <summary>
/// Class for an external operation
/// </summary>
public class PTExternalOperation : PTBaseObject, IPTExternalOperation
{
    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Job, typeof(com.dalrilia.server.impl.jobs.PTExternalOperation));

    // Object data
    string m_CommandLine = "";
    /// <summary>
    /// These start as a single space rather than empty, because the RUNASUSER and RUNASPASSWORD
    /// columns must not be empty. Only Serialize writes them, and it never loads them back.
    /// </summary>
    String m_RunAsUser = " ";  //they can't be empty
    String m_RunAsEncryptedPassword = " ";
    int m_Timeout = 0;


    /**
	 * PTExternalOperation Constructor
	 * @param serverContext The owner manager
	 * @param session The session object
	 */
    public PTExternalOperation(IInternalManagedObjectServerContext serverContext, InternalSession session) :
        base(serverContext, session)
    {
    }


    #region IPTExternalOperation Members

    /// <summary>
    /// GetCommandLine
    /// </summary>
    public virtual System.String GetCommandLine()
    {
        return m_CommandLine;
    }
    /// <summary>
    /// SetCommandLine
    /// </summary>
    public virtual void SetCommandLine(System.String commandLine)
    {
        CheckReadOnly();
        lock (GetSynchronizeLock())
        {
            m_CommandLine = commandLine;
            SetDirty(true);
        }
    }

    /// <summary>
    /// The run-as user and password accessors always throw. Only the command line and timeout can
    /// be read or changed through this object.
    /// </summary>
    public virtual System.String GetUser()
    {
        throw ThrowException("GetUser is deprecated", -2147205084);
    }
    /// <summary>
    /// SetUser
    /// </summary>
    public virtual void SetUser(System.String userID)
    {
        throw ThrowException("SetUser is deprecated", -2147205084);
    }
    /// <summary>
    /// GetEncryptedPassword
    /// </summary>
    public virtual System.String GetEncryptedPassword()
    {
        throw ThrowException("GetEncryptedPassword is deprecated", -2147205084);
    }
    /// <summary>
    /// SetPassword
    /// </summary>
    public virtual void SetPassword(System.String password)
    {
        throw ThrowException("SetPassword is deprecated", -2147205084);
    }
    /// <summary>
    /// GetTimeout
    /// </summary>
    public virtual int GetTimeout()
    {
        lock (GetSynchronizeLock())
        {
            return m_Timeout;
        }
    }
    /// <summary>
    /// SetTimeout
    /// </summary>
    public virtual void SetTimeout(int timeout)
    {
        // Read-only objects are rejected before the lock is taken. The new value marks the object
        // dirty so that it gets saved.
        CheckReadOnly();
        lock (GetSynchronizeLock())
        {
            m_Timeout = timeout;
            SetDirty(true);
        }
    }

    #endregion


    #region IPTObject Members

    /// <summary>
    /// Export external operation to migration element
    /// </summary>
    override public IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
    {

        // The export holds only the command line and timeout. The run-as credentials are never put
        // into a migration element.
        lock (GetSynchronizeLock())
        {
            IPTMigrationElement spME = migration.MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
            bool isExportDifferentials = true;

            // Export basic fields
            ExportBasic(spME, spMigrationConfigBag);

            // Start my section
            spME.BeginComplexElement("PTEXTERNALOPERATION", isExportDifferentials);
            {
                // Export our Commandline
                migration.MigrationHelpers.PXSTRING_SAVE(spME, "COMMANDLINE", m_CommandLine);

                // Export our Timeout
                migration.MigrationHelpers.PXINT_SAVE(spME, "TIMEOUT", m_Timeout);
            }
            // End our section
            spME.EndComplexElement("PTEXTERNALOPERATION");

            return spME;
        }
    }

    /// <summary>
    /// Import external operation from migration element, overwrite existing object
    /// </summary>
    override public void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
    {
        // Missing COMMANDLINE or TIMEOUT entries keep their current values, because those values
        // are passed in as the load defaults.
        lock (GetSynchronizeLock())
        {
            bool isLocalizationElement = false;

            // Import of basic fields
            ImportBasic(spME, spMigrationConfigBag);

            // Start our section
            spME.BeginComplexElement("PTEXTERNALOPERATION", isLocalizationElement);
            {
                // Get the commandline
                m_CommandLine = migration.MigrationHelpers.PXSTRING_LOAD(spME, "COMMANDLINE", m_CommandLine);

                // Get the timeout
                m_Timeout = migration.MigrationHelpers.PXINT_LOAD(spME, "TIMEOUT", m_Timeout);

            }
            // Close our section
            spME.EndComplexElement("PTEXTERNALOPERATION");
        }
    }


    /// <summary>
    /// Used for loading and storing the serialized version of the objects.
    /// </summary>
    override public void Serialize(IXPPropertyBag bag, bool storing)
    {
        // Get the base class to do any serialization
        base.Serialize(bag, storing);

        if (storing)
        {
            // The run-as fields are still saved, and their single-space defaults are what keep
            // those columns from being empty.
            PTBasePersist.PXSTRING_SAVE(bag, "COMMANDLINE", this.m_CommandLine);
            PTBasePersist.PXSTRING_SAVE(bag, "RUNASUSER", this.m_RunAsUser);
            PTBasePersist.PXSTRING_SAVE(bag, "RUNASPASSWORD", this.m_RunAsEncryptedPassword);
            PTBasePersist.PXINT_SAVE(bag, "TIMEOUT", this.m_Timeout);
        }
        else
        {
            // The run-as fields are not loaded, so after loading they keep the single-space
            // defaults from construction.
            this.m_CommandLine = PTBasePersist.PXSTRING_LOAD(bag, "COMMANDLINE", this.m_CommandLine);
            // The run-as user and password are not loaded.
            this.m_Timeout = PTBasePersist.PXINT_LOAD(bag, "TIMEOUT", this.m_Timeout);
        }
    }
    override public Int32 GetClassID()
    {
        return (Int32)PT_CLASSIDS.PT_EXTOPERATION_ID;
    }

    #endregion
}

    #region Manager Code

    public class PTExternalOperationManager : PTBaseObjectManager
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Job, typeof(com.dalrilia.server.impl.jobs.PTExternalOperationManager));
    private static readonly OMExternalOperationSchema OMSCHEMA = new OMExternalOperationSchema();
    private class OMExternalOperationSchema : OMSchema
    {

        public OMExternalOperationSchema()
        {
            OMCLASS_BEGIN((int)PT_CLASSIDS.PT_EXTOPERATION_ID, "PTEXTOPERATIONS", "PTVEXTOPERATIONS", "PTOBJECTSECURITY");
            {
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_OWNERID, "OWNERID");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_NAME, "NAME");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_DESCRIPTION, "DESCRIPTION");
                OM_SCHEMAPROP_DATE((int)PT_PROPIDS.PT_PROPID_CREATED, "CREATED");
                OM_SCHEMAPROP_DATE((int)PT_PROPIDS.PT_PROPID_LASTMODIFIED, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_LASTMODIFIEDBY, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_FOLDERID, "FOLDERID");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_ISLOCALIZED, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_LANG, "LANG");
                // The UUID columns hold 38 characters.
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_UUID, "UUID", 38);
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_IMAGEUUID, "IMAGEUUID", 38);
                // New columns for the jobs
                OM_SCHEMAPROP_STRING(
                    65536,
                    "COMMANDLINE",
                    2040);
                OM_SCHEMAPROP_STRING(
                    131072,
                    "RUNASUSER",
                    255);
                OM_SCHEMAPROP_STRING(
                    262144,
                    "RUNASPASSWORD", 50);
            }
            OMCLASS_END();
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="internalSession"></param>		
    public PTExternalOperationManager(InternalSession internalSession) : base(internalSession)
    {
        // This controls who can create elements of this object type.
        SetCreationRight(9);

    }

    /// <summary>
    /// This method returns the OMSchema for external operations
    /// </summary>
    /// <returns>OMSchema object containing the information</returns>
    override public OMSchema GetSchemaInfo()
    {
        return OMSCHEMA;
    }

    override protected PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, com.dalrilia.server.impl.core.InternalSession session)
    {
        return new PTExternalOperation(serverContext, session);
    }

    /// <summary>
    /// Nothing extra is stored when an object is created. The command-line columns are filled
    /// through Serialize.
    /// </summary>
    override protected void OnCreateObject(Int32 nObjID, PTBaseObject spSC)
    {
    }

    #endregion

}
}
