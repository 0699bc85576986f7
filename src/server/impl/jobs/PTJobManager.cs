using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using System;
namespace com.dalrilia.server.impl.jobs
{
  /// <summary>
  /// The creation right is set to 14 when the manager is built.
  /// </summary>
  public class PTJobManager : PTBaseObjectManager
  {
    public PTJobManager(InternalSession internalSession)
      : base(internalSession)
    {
      SetCreationRight(14);
    }

    protected override void OnDelete(int nObjectID, IOKDBTransaction vTransContext)
    {
      int taxonomistID = 0;
      // Any failure while opening the job or removing the classifier is only logged, so the job's
      // own info is still deleted below.
      try
      {
        IPTJob ptJob = (IPTJob)Open(nObjectID, false);

        // If delete flag is on, and the job is the special one that deletes the taxonomist
        if (ptJob.GetDeleteWhenDone())
        {
          IPTQueryResult result = ptJob.QueryJobList();
          // Only a job whose list holds exactly one task is treated as the classifier removal job;
          // any other count leaves classifiers alone.
          if (result.RowCount() == 1)
          {
            int actionID = result.ItemAsInt(0, 67108864);
            
            if (actionID == 42)
            {
              //This job deleted the taxonomist, we can delete the Taxonomist now
              taxonomistID = result.ItemAsInt(0, 33554432);
              GetInternalSession().GetSession().GetTaxonomists().Delete(taxonomistID);
              logger.Info("Job manager has deleted taxonomist id=" + taxonomistID);
            }
          }
        }
      }
      catch (Exception)
      {
        // taxonomistID is still 0 here if the failure came before the classifier ID was read, so
        // the logged ID can be 0.
        logger.Warn("Job manager failed to delete taxonomist id=" + taxonomistID);
      }

      // Delete this job from the list of jobs
      PTJob.DeleteJobInfo(GetInternalSession(), nObjectID);
    }



    protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
    {
      return new PTJob(serverContext, session);
    }

    protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
    {
    }

    /// <summary>
    /// Runs after the clone is stored, so the new ID already exists when the task list is copied to
    /// it.
    /// </summary>
    protected override void OnCloneAfterStore(int nObjectID, int nNewObjID, PTBaseObject spObj)
    {
      string queryStr;
      IOKDBCommand command;

      // Copy the complete job list to the new job
      queryStr = JobsPkgSQL.GetQuery("COPY_JOB_LIST");
      // The new job's ID is placed in the query text by token replacement, while the source job ID
      // is bound as a parameter.
      queryStr = Global.ReplaceTokens(queryStr, nNewObjID);
      command = GetInternalSession().CreateCommand(queryStr);
      command.SetInt(0, nObjectID);
      command.Execute();

      //  Clear the last runtime in the newly cloned job
      //
      queryStr = JobsPkgSQL.GetQuery("CLEAR_LAST_RUNTIME");
      command = GetInternalSession().CreateCommand(queryStr);
      command.SetInt(0, nNewObjID);
      command.Execute();
    }

    protected override int ParsePropIDMask(int nPropIDs, IXPList columnsStrings, IXPList propIDsIntegers)
    {
      // The base mask is parsed first; each job bit set in the mask then adds its ID and column
      // name in matching order.
      nPropIDs = base.ParsePropIDMask(nPropIDs, columnsStrings, propIDsIntegers);
      if ((nPropIDs & 268435456) != 0)
      {
        propIDsIntegers.Add(268435456);
        columnsStrings.Add("Message");
      }
      if ((nPropIDs & 536870912) != 0)
      {
        propIDsIntegers.Add(536870912);
        columnsStrings.Add("Status");
      }
      if ((nPropIDs & 134217728) != 0)
      {
        propIDsIntegers.Add(134217728);
        columnsStrings.Add("ServerName");
      }
      return nPropIDs;
    }

    /// <summary>
    /// Implementation of the interface method, so we can fetch the schema of this manager
    /// </summary>
    /// <returns>The schem associated with this class</returns>
    public override OMSchema GetSchemaInfo()
    {
      return OMSCHEMA;
    }

    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTJobManager));
    private static readonly OMJobSchema OMSCHEMA = new OMJobSchema();

    /// <summary>
    /// Private inner class used to define the OMSchema instance
    /// </summary>
    private class OMJobSchema : OMSchema
    {
      public OMJobSchema()
      {
        OMCLASS_BEGIN(256, "PTJOBS", "PTVJOBS", "PTOBJECTSECURITY");
        OM_SCHEMAPROP_LONG(4, "OWNERID");
        OM_SCHEMAPROP_STRING(16, "NAME");
        OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
        OM_SCHEMAPROP_DATE(64, "CREATED");
        OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
        OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
        OM_SCHEMAPROP_LONG(2048, "FOLDERID");
        OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
        OM_SCHEMAPROP_STRING(512, "LANG");
        OM_SCHEMAPROP_STRING(1024, "UUID", 38);
        OM_SCHEMAPROP_DATE(131072, "LASTRUNTIME");
        OM_SCHEMAPROP_DATE(65536, "NEXTRUNTIME");
        OMCLASS_END();
      }
    }
  }
}
