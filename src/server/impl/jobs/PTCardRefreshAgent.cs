 /*
  * Reads and writes the refresh schedule of catalog cards, crawlers and data sources through the
  * internal session's database cursors, commands and transactions. GetCardRefreshInfo reads one
  * row of refresh data into a PTCardRefreshInfo. SetCardRefreshInfo parses that same object from
  * XML and updates PTInternalCardInfo in batches of twenty card IDs. SetRefreshInfo takes an
  * already built info object, requires the caller to be an administrator, and updates cards ten
  * per transaction or crawlers and data sources one per transaction. Each single-ID overload wraps
  * its ID in a one-element array, and every method logs failures as warnings and rethrows them
  * wrapped in an XPException.
  */
 namespace com.dalrilia.server.impl.jobs { 
using System;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.directory;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

/// <summary>
/// This class represents the Card Refresh Agent.
/// </summary>
public class PTCardRefreshAgent : PTBase, IPTCardRefreshAgent, IPTCardRefreshAdmin
{
    /// <summary>
    /// Appended to the query when SetRefreshInfo targets crawlers; the trailing placeholder
    /// receives the object ID, which is always bound last.
    /// </summary>
    public const String sx_lszCrawler = " AND CrawlerID = ?";
    /// <summary>
    /// Same role as the crawler clause, used when the class ID is PT_DATASOURCE_ID.
    /// </summary>
    public const String sx_lszDataSourceID = " AND DataSourceID = ?";
    /// <summary>
    /// The {0} token is replaced with one placeholder per card in the current batch, e.g. three
    /// cards give "CardID IN (?,?,?)".
    /// </summary>
    public const String sx_lszCardID = " AND CardID IN ({0})";

    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Job, typeof(com.dalrilia.server.impl.jobs.PTCardRefreshAgent));

    /// <summary>
    /// Supplies every cursor, command and transaction used here, so all reads and writes run under
    /// this session's connection and current user.
    /// </summary>
    private InternalSession m_InternalSession;

    /**
     * Constructor
     * @param session Internal session object
     */
    public PTCardRefreshAgent(InternalSession session)
    {
        m_InternalSession = session;
    }

    #region IPTCardRefreshAgent Members

    /// <summary>
    /// Reads only the first row of the cursor result, so a card ID with no matching row fails
    /// inside the try and comes back as a wrapped XPException.
    /// </summary>
    public virtual IPTCardRefreshInfo GetCardRefreshInfo(int nCardID)
    {
        try
        {
            String vQSQueryStatement = JobsPkgSQL.GetQuery("GET_REFRESH_INFO");
            IOKDBCursor spCursor = m_InternalSession.CreateCursor(vQSQueryStatement);

            spCursor.SetInt(0, nCardID);

            IOKDBResultSet spTask = spCursor.Open(1);
            IOKDBRow spData = spTask.GetRow(0);

            PTCardRefreshInfo sipCardRefInfo = new PTCardRefreshInfo();

            // get the next refresh date
            sipCardRefInfo.SetCardNextRefreshDate(spData.GetDate("RefreshDate"));

            // get the last refresh date
            sipCardRefInfo.SetCardLastRefreshedDate(spData.GetDate("LastRefreshed"));

            // get the expiration date
            sipCardRefInfo.SetCardExpirationDate(spData.GetDate("ExpirationDate"));

            // get the check link only state
            sipCardRefInfo.SetCheckLinkOnly(1 == spData.GetInt("CheckLinkOnly"));

            // get the card refresh rate
            int nRefreshUnits, nMissingUnits, nRefreshNum, nMissingNum;
            Object val = spData.GetColumn("RefreshRateUnits");
            // A null units column means no refresh rate is stored; the rate is then reported as
            // units 0, value 0 and RefreshRateNum is not read.
            if (null != val)
            {
                nRefreshUnits = XPConvert.ToInteger(val);
                nRefreshNum = spData.GetInt("RefreshRateNum");
                sipCardRefInfo.SetCardRefreshRate(nRefreshUnits, nRefreshNum);
            }
            else
            {
                sipCardRefInfo.SetCardRefreshRate(0, 0);
            }

            // get the missing document refresh rate
            val = spData.GetColumn("MissingDeleteUnits");
            // Only the units column is tested for null; when it is present, MissingDeleteNum is
            // read as well.
            if (null != val)
            {
                nMissingUnits = XPConvert.ToInteger(val);
                nMissingNum = spData.GetInt("MissingDeleteNum");
                sipCardRefInfo.SetCardMissingDocumentDeletionDelay(nMissingUnits, nMissingNum);
            }
            else
            {
                sipCardRefInfo.SetCardMissingDocumentDeletionDelay(0, 0);
            }

            return sipCardRefInfo;
        }
        catch (Exception e)
        {
            String vsMessage = Global.DescribeFuncForError(e, "PTCardRefreshAgent.GetCardRefreshInfo", "nCardID", nCardID);
            logger.Warn(e, vsMessage);
            // Callers see an XPException carrying the function name and card ID, with the original
            // exception kept as its cause.
            throw XPException.GetInstance(vsMessage, e);
        }
    }

    /// <summary>
    /// An error raised inside the array overload is logged and wrapped there, then logged and
    /// wrapped again here.
    /// </summary>
    public virtual void SetCardRefreshInfo(int nCardID, String vRefreshInfoAsXML)
    {
        int[] arCardIDs;

        try
        {
            int[] tmpIntArray0 = new int[1];
            tmpIntArray0[0] = nCardID;
            arCardIDs = tmpIntArray0;
            SetCardRefreshInfo(arCardIDs, vRefreshInfoAsXML);
        }
        catch (Exception e)
        {
            String vsMessage = Global.DescribeFuncForError(e, "PTCardRefreshAgent.SetCardRefreshInfo", "nCardID", nCardID, "vRefreshInfoAsXML", vRefreshInfoAsXML);
            logger.Warn(e, vsMessage);
            throw XPException.GetInstance(vsMessage, e);
        }
    }

    /// <summary>
    /// The XML is the only source of the values written, and the same values go to every card in
    /// arCardIDs.
    /// </summary>
    public virtual void SetCardRefreshInfo(int[] arCardIDs, String vRefreshInfoAsXML)
    {
        try
        {
            // Null arguments are reported through ThrowException with PT_E_INVALIDARG.
            if (null == arCardIDs)
            {
                ThrowException("Invalid variant type passed into SetCardRefreshInfo", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            int nCardIDQty = arCardIDs.Length;

            if (null == (Object)vRefreshInfoAsXML)
            {
                ThrowException("Invalid Refresh Info String passed into SetCardRefreshInfo", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            PTCardRefreshInfo sipCardRefInfo = new PTCardRefreshInfo();

            // Load the Refresh Info from the XML
            IPTPersist sipPersist = (IPTPersist)sipCardRefInfo;
            // Parsing the XML fills the info object, and every value written below is read back
            // from it.
            sipPersist.LoadFromXML(vRefreshInfoAsXML);

            // Transform the refresh info into values that we can place into the DB
            // Get the refresh date
            XPDateTime vRefreshDate = sipCardRefInfo.GetCardNextRefreshDateAsXPDateTime();

            // Get the expiration date
            XPDateTime vExpirationDate = sipCardRefInfo.GetCardExpirationDateAsXPDateTime();

            // Get the card refresh rate
            int nRefreshUnits = sipCardRefInfo.GetCardRefreshRateUnits();
            int nRefreshNum = sipCardRefInfo.GetCardRefreshRateValue();

            // Get the missing document refresh rate
            int nMissingUnits = sipCardRefInfo.GetCardMissingDocumentDeletionDelayUnits();
            int nMissingNum = sipCardRefInfo.GetCardMissingDocumentDeletionDelayValue();

            // Get the check link only state
            // Are we a card without Check Link Only?
            bool nCheckLinkOnly = sipCardRefInfo.GetCheckLinkOnly();

            // Sqlserver does not support the ? marks in the call to date.  We need to set some 
            // boolean values depending on if the dates are valid or not.
            bool nRefresh = false;
            bool nExpire = false;

            // Build the SQL text for the SET clause
            XPStringBuilder slSQLText = new XPStringBuilder("UPDATE PTInternalCardInfo SET RefreshRateUnits = ?, RefreshRateNum = ?, MissingDeleteUnits = ?, MissingDeleteNum = ?, CheckLinkOnly = ?");

            // An invalid date is written as a SQL null literal rather than bound as a parameter,
            // so it adds no ? mark and the later argument indexes shift down by one.
            if (vRefreshDate != null && !Global.INVALID_DATE.Equals(vRefreshDate))
            {
                slSQLText.Append(", RefreshDate = ?");
                nRefresh = true;
            }
            else
            {
                slSQLText.Append(", RefreshDate = null");
            }

            // Same null-literal handling as RefreshDate, decided independently, so the statement
            // can have zero, one or two date placeholders.
            if (vExpirationDate != null && !Global.INVALID_DATE.Equals(vExpirationDate))
            {
                slSQLText.Append(", ExpirationDate = ?");
                nExpire = true;
            }
            else
            {
                slSQLText.Append(", ExpirationDate = null");
            }

            // The IN list is left as a {0} token and filled once per batch, because the number of
            // placeholders depends on the batch size.
            slSQLText.Append(" WHERE CardID IN ({0})");
            // Break up large updates into batches of 20 cards.
            for (int n = 0; n < nCardIDQty; n += 20)
            {
                // For 45 IDs the loop runs with n = 0, 20, 40 and batch sizes 20, 20, 5. An empty
                // array skips the loop, so nothing is updated.
                int nNumCardsInBatch = nCardIDQty - n;
                nNumCardsInBatch = nNumCardsInBatch > 20 ? 20 : nNumCardsInBatch;

                // Builds "?" followed by ",?" for each further card, e.g. "?,?,?" for a batch of
                // three.
                XPStringBuilder slSQLParams = new XPStringBuilder("?");
                for (int i = 1; i < nNumCardsInBatch; i++)
                {
                    slSQLParams.Append(",?");
                }
                // Format the SQLText String
                String vSQLText = Global.ReplaceTokens(slSQLText.ToString(), slSQLParams.ToString());

                // No transaction is opened in this method; each batch runs as its own command.
                IOKDBCommand spCommand = m_InternalSession.CreateCommand(vSQLText);

                // Binding order must follow the SQL text: the five SET integers, then RefreshDate
                // only if bound, then ExpirationDate only if bound, then the card IDs.
                int nArg = 0;
                spCommand.SetInt(nArg++, nRefreshUnits);
                spCommand.SetInt(nArg++, nRefreshNum);
                spCommand.SetInt(nArg++, nMissingUnits);
                spCommand.SetInt(nArg++, nMissingNum);
                spCommand.SetInt(nArg++, nCheckLinkOnly ? 1 : 0);

                if (nRefresh)
                {
                    spCommand.SetDate(nArg++, vRefreshDate);
                }

                if (nExpire)
                {
                    spCommand.SetDate(nArg++, vExpirationDate);
                }

                for (int i = 0; i < nNumCardsInBatch; i++)
                {
                    // i + n maps the batch position back to the full array; with n = 20 and i = 4
                    // this binds arCardIDs[24].
                    spCommand.SetInt(nArg++, arCardIDs[i + n]);
                }

                spCommand.Execute();
            }
        }
        catch (Exception e)
        {
            String vsMessage = Global.DescribeFuncForError(e, "PTCardRefreshAgent.SetCardRefreshInfo", "arCardIDs", arCardIDs, "vRefreshInfoAsXML", vRefreshInfoAsXML);
            logger.Warn(e, vsMessage);
            throw XPException.GetInstance(vsMessage, e);
        }
    }

    /// <summary>
    /// An error raised inside the array overload is logged and wrapped twice, once there and once
    /// here.
    /// </summary>
    public virtual void SetRefreshInfo(int nClassID, int nObjectID, IPTCardRefreshInfo pIRefreshInfo)
    {
        int[] arObjIDs;

        try
        {
            int[] tmpIntArray0 = new int[1];
            tmpIntArray0[0] = nObjectID;
            arObjIDs = tmpIntArray0;
            SetRefreshInfo(nClassID, arObjIDs, pIRefreshInfo);
        }
        catch (Exception e)
        {
            String vsMessage = Global.DescribeFuncForError(e, "PTCardRefreshAgent.SetRefreshInfo", "nClassID", nClassID, "nObjectID", nObjectID, "pIRefreshInfo", pIRefreshInfo);
            logger.Warn(e, vsMessage);
            throw XPException.GetInstance(vsMessage, e);
        }
    }


    public virtual void SetRefreshInfo(int nClassID, int[] vsaObjectIDs, IPTCardRefreshInfo spRefreshInfo)
    {
        try
        {
            // A null info object stops the call at this assertion, before any security or argument
            // checks.
            OpenCode.Assert(null != (Object)spRefreshInfo);

            // Security
            if (!PTUser.IsUserInGroupHierarchical(m_InternalSession,
                m_InternalSession.GetSessionInfo().GetCurrentUserID(),
                Global.ADMINISTRATORS_GROUP_ID))
            {
                // Membership is checked hierarchically against the administrators group, so
                // membership gained through a nested group also passes.
                ThrowException("Error in CPTCardRefreshAgent::SetRefreshInfo. Must be a member of the Administrators group to call SetRefreshInfo.", PT_RESULTCODES.PT_E_ACCESSDENIED);
            }

            // Parameter checking
            if ((int)PT_CLASSIDS.PT_CATALOGCARD_ID != nClassID && (int)PT_CLASSIDS.PT_CRAWLER_ID != nClassID && (int)PT_CLASSIDS.PT_DATASOURCE_ID != nClassID)
            {
                // Only catalog cards, crawlers and data sources have refresh settings here; any
                // other class ID is rejected with PT_E_INVALIDARG.
                ThrowException("Invalid parameter lClassID. Allowed values are PT_CATALOGCARD_ID, PT_CRAWLER_ID and PT_DATASOURCE_ID.", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            if (null == vsaObjectIDs)
            {
                ThrowException("Invalid variant type for vsaObjectIDs parameter", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            // An empty ID list returns after the security and class checks but before any SQL is
            // built.
            if (vsaObjectIDs.Length == 0)
                return;

            // Get out refresh date
            XPDateTime vRefreshDate = spRefreshInfo.GetCardNextRefreshDateAsXPDateTime();

            // Get out expiration date
            XPDateTime vExpirationDate = spRefreshInfo.GetCardExpirationDateAsXPDateTime();

            // Get our refresh rate
            int nRefreshUnits = spRefreshInfo.GetCardRefreshRateUnits();
            int nRefreshNum = spRefreshInfo.GetCardRefreshRateValue();

            // Get our missing document rate
            int nMissingUnits = spRefreshInfo.GetCardMissingDocumentDeletionDelayUnits();
            int nMissingNum = spRefreshInfo.GetCardMissingDocumentDeletionDelayValue();

            // Are we a card without Check Link Only?
            bool nCheckLinkOnly = spRefreshInfo.GetCheckLinkOnly();
            // This cast requires the concrete PTCardRefreshInfo type. When the flag is false,
            // CheckLinkOnly is left out of the SET list, so stored values stay unchanged.
            bool bValidCheckLinkOnly = ((PTCardRefreshInfo)spRefreshInfo).GetValidCheckLinkOnly();

            // Sqlserver does not support the ? marks in the call to date.  We need to set some 
            // boolean values depending on if the dates are valid or not.
            bool bRefresh = false;
            bool bExpire = false;

            if (vRefreshDate != null &&
                 !Global.INVALID_DATE.Equals(vRefreshDate))
            {
                bRefresh = true;
            }

            if (vExpirationDate != null &&
                !Global.INVALID_DATE.Equals(vExpirationDate))
            {
                bExpire = true;
            }

            // Build the SQL text for the SET clause
            XPStringBuilder slSQLText = new XPStringBuilder();

            // Each assignment ends with a comma so the fragment can be followed by further
            // assignments in the template.
            if (bRefresh)
            {
                slSQLText.Append("RefreshDate = ?,");
            }
            else
            {
                slSQLText.Append("RefreshDate = null,");
            }

            if (bExpire)
            {
                slSQLText.Append("ExpirationDate = ?,");
            }
            else
            {
                slSQLText.Append("ExpirationDate = null,");
            }

            if (bValidCheckLinkOnly)
            {
                slSQLText.Append("CheckLinkOnly = ?,");
            }

            // Get the SQLText and replace any tokens
            String vsInitialSQLText = JobsPkgSQL.GetQuery("UPDATE_REFRESH_INFO");
            // The SET fragment fills the template's token. The bindings below assume that its date
            // and check-link placeholders come before the four rate placeholders.
            String vSQLText = Global.ReplaceTokens(vsInitialSQLText, slSQLText.ToString());

            // For a card, we have to tack on the where clause for the card ids
            if ((int)PT_CLASSIDS.PT_CATALOGCARD_ID == nClassID)
            {
                int nTotalCards;
                int nCurrentPos;

                // Update the cards in batches of at most ten.
                int nPartSize = 10;
                nTotalCards = vsaObjectIDs.Length;
                // The batch size starts at the smaller of 10 and the ID count; 4 IDs give a single
                // batch of 4.
                nPartSize = (nTotalCards > nPartSize ? nPartSize : nTotalCards);
                nCurrentPos = 0;
                while (nTotalCards > 0)
                {
                    // The whole array is converted again on each pass, and only the slice starting
                    // at nCurrentPos with nPartSize elements is used.
                    XPArrayList slPartListCopy = PTSearchMaintenance.GetObjectIDsBatch(Global.ConvertToXPArrayList(vsaObjectIDs), nCurrentPos, nPartSize);

                    String vSQLQuery = vSQLText + sx_lszCardID;

                    // This second token pass fills the IN list with exactly nPartSize
                    // placeholders, so the last, smaller batch gets a shorter list.
                    vSQLQuery = Global.ReplaceTokens(vSQLQuery, Global.CommaSeparatedParamList(nPartSize));

                    int nArg = 0;
                    // Declared outside the try so the catch can roll back the transaction.
                    IOKDBTransaction spTrans = null;
                    try
                    {
                        // Each batch gets its own transaction. A failure rolls back only the
                        // current batch, and batches already committed stay committed.
                        spTrans = m_InternalSession.BeginTrans();
                        IOKDBCommand spCommand = m_InternalSession.CreateCommand(vSQLQuery);

                        // Set the where parameters                                             
                        if (bRefresh)
                        {
                            spCommand.SetDate(nArg++, vRefreshDate);
                        }

                        if (bExpire)
                        {
                            spCommand.SetDate(nArg++, vExpirationDate);
                        }

                        if (bValidCheckLinkOnly)
                        {
                            // Inside this branch the flag is already true, so the value bound is
                            // just the check-link-only state as 1 or 0.
                            spCommand.SetInt(nArg++, bValidCheckLinkOnly ? (nCheckLinkOnly ? 1 : 0) : 0);
                        }

                        // Now the rest of the sql query parameters
                        spCommand.SetInt(nArg++, nRefreshUnits);
                        spCommand.SetInt(nArg++, nRefreshNum);
                        spCommand.SetInt(nArg++, nMissingUnits);
                        spCommand.SetInt(nArg++, nMissingNum);
                        // Set the card ids
                        for (int i = 0; i < nPartSize; i++)
                        {
                            spCommand.SetInt(nArg++, XPConvert.ToInteger(slPartListCopy.GetElement(i)));
                        }

                        spCommand.Execute(spTrans);
                    }
                    catch (Exception e)
                    {
                        m_InternalSession.RollbackTrans(spTrans);
                        // The rethrow skips CommitTrans and the rest of the loop, so no later
                        // batch is attempted.
                        throw XPException.GetInstance(e);
                    }

                    // The commit happens only after Execute succeeds, which closes the batch
                    // before the position moves on.
                    m_InternalSession.CommitTrans(spTrans);

                    nTotalCards -= nPartSize;
                    nCurrentPos += nPartSize;
                    // For 23 IDs the batch sizes go 10, 10, 3. After the last batch nTotalCards
                    // reaches 0, nPartSize becomes 0 and the loop ends.
                    nPartSize = (nTotalCards > nPartSize ? nPartSize : nTotalCards);
                }
            }
            // For a crawler or datasource, we have to tack on the where clause for the crawler id
            else
            {
                // String to use for command passed into DBIMPL
                String vSQLQuery = vSQLText;

                // Parameter checking earlier guarantees one of these two classes, since the card
                // case was handled above.
                OpenCode.Assert(((int)PT_CLASSIDS.PT_CRAWLER_ID == nClassID) || ((int)PT_CLASSIDS.PT_DATASOURCE_ID == nClassID));

                if ((int)PT_CLASSIDS.PT_CRAWLER_ID == nClassID)
                {
                    vSQLQuery += sx_lszCrawler;
                }
                else
                {
                    vSQLQuery += sx_lszDataSourceID;
                }

                // Process a command on each Crawler/Datasource to update the refresh data
                int nCnt = vsaObjectIDs.Length;

                // Each object ID is updated by its own command and transaction, so a failure
                // leaves earlier objects updated.
                for (int n = 0; n < nCnt; n++)
                {
                    // Set up the refresh information
                    int nArg = 0;
                    // The ID is read before the transaction so it can be bound as the last
                    // parameter, for the CrawlerID or DataSourceID placeholder.
                    int nObjectID = vsaObjectIDs[n];
                    IOKDBTransaction spTrans = null;
                    try
                    {
                        spTrans = m_InternalSession.BeginTrans();
                        IOKDBCommand spCommand = m_InternalSession.CreateCommand(vSQLQuery);

                        // Set the where parameters
                        if (bRefresh)
                        {
                            spCommand.SetDate(nArg++, vRefreshDate);
                        }

                        if (bExpire)
                        {
                            spCommand.SetDate(nArg++, vExpirationDate);
                        }

                        if (bValidCheckLinkOnly)
                        {
                            // Unlike the card branch, this binds the check-link-only state
                            // directly; both bind the same 1 or 0.
                            spCommand.SetInt(nArg++, nCheckLinkOnly ? 1 : 0);
                        }
                        // Now the rest of the sql query parameters
                        spCommand.SetInt(nArg++, nRefreshUnits);
                        spCommand.SetInt(nArg++, nRefreshNum);
                        spCommand.SetInt(nArg++, nMissingUnits);
                        spCommand.SetInt(nArg++, nMissingNum);
                        spCommand.SetInt(nArg++, nObjectID);

                        spCommand.Execute(spTrans);
                    }
                    catch (Exception e)
                    {
                        m_InternalSession.RollbackTrans(spTrans);
                        throw XPException.GetInstance(e);
                    }

                    // The commit runs only when the command succeeded; a failing object ends the
                    // loop through the rethrow above.
                    m_InternalSession.CommitTrans(spTrans);
                }
            }
        }
        catch (Exception e)
        {
            // Errors already wrapped inside the batch loops are logged here and wrapped a second
            // time with the call's arguments.
            String vsMessage = Global.DescribeFuncForError(e, "PTCardRefreshAgent.SetRefreshInfo", "nClassID", nClassID, "vsaObjectIDs", vsaObjectIDs, "spRefreshInfo", spRefreshInfo);
            logger.Warn(e, vsMessage);
            throw XPException.GetInstance(vsMessage, e);
        }

    }

    #endregion
}
}
