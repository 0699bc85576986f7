/*
 * Serves a fixed, read-only table of two federated search providers as query results. A static
 * constructor fills the table. GetFederatedSearchProviderInfo finds one row by a case-insensitive
 * match on its CLSID column, and GetRegisteredFederatedSearchProviders returns every row. Both lay
 * values out column by column for PTQueryResult under the same four column IDs. Register and
 * UnRegister always throw, so the table cannot change at run time.
 */
using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.search.providers
{

    public class PTFederatedSearchProviderRegistry: IPTFederatedSearchProviderRegistry
    {

        /// <summary>
        /// Positions within each row of the provider table. INDEX_INVALID is one past the last
        /// position, so it doubles as the column count (4) used to size the result arrays.
        /// </summary>
        private const int INDEX_PROVIDERCLSID = 0;
        private const int INDEX_NAME = 1;
        private const int INDEX_DESCRIPTION = 2;
        private const int INDEX_IMAGEUUID = 3;
        private const int INDEX_INVALID = 4;

        /// <summary>
        /// Shared by the catch blocks, which log each failure at warning level before rethrowing
        /// it.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(
            PortalLogComponents.Search, typeof(PTFederatedSearchProviderRegistry));

        public PTFederatedSearchProviderRegistry()
        {
        }

        /// <summary>
        /// Registration is not supported: the registry is read-only.
        /// </summary>
        public virtual void Register(IPTFederatedSearchProvider pFederatedSearchProvider)
        {
            // Always fails: the PTException is caught below, logged and rethrown as an
            // XPException.
            try
            {
                throw new PTException("PTFederatedSearchProviderRegistry is read-only, new providers cannot be registered."
                    , -2147467263);
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_12;
                 _desc_12 = Global.DescribeFuncForError(_curexception, 
                     "PTFederatedSearchProviderRegistry.Register", "pFederatedSearchProvider", 
                     pFederatedSearchProvider);
                 logger.Warn(_, _desc_12);
                 throw XPException.GetInstance(_desc_12, _);
            }
        }

        /// <summary>
        /// Unregistration is not supported: the registry is read-only.
        /// </summary>
        public virtual void UnRegister(string strFederatedSearchProviderCLSID)
        {
            // Unlike Register, this throws the PTException directly, without logging it or
            // wrapping it in an XPException.
            throw new PTException("PTFederatedSearchProviderRegistry is read-only, providers cannot be unregistered."
                , -2147467263);
        }

        /// <summary>
        /// Returns the information about a provider based on the provider CLSID.  This information includes the CLSID
        /// for column #1, the Name for column #2, the Description for column #3, and the image UUID for column #4.
        /// </summary>
        public virtual IPTQueryResult GetFederatedSearchProviderInfo(string strFederatedSearchProviderCLSID)
        {
            try
            {
                // A null CLSID is rejected before the search; an empty string simply matches no
                // row and falls through to the unknown-CLSID error.
                if (null == strFederatedSearchProviderCLSID)
                {
                    throw new PTException("PTFederatedSearchProviderRegistry.GetFederatedSearchProviderInfo, cannot pass a null ProviderCLSID."
                        , -2147024809);
                }

                // One column ID for each of the four columns, in INDEX order;
                // GetRegisteredFederatedSearchProviders passes the same IDs.
                int[] lpdbidColumnIDs = new int[]{1048576, 2097152, 4194304, 8388608};

                //Search for match on field 0, return it.
                object[] varProviderInfo = null;

                int i = 0;
                // Compares case-insensitively against the CLSID column and stops at the first
                // match, so lower-case input still finds its row.
                for (i = 0; i < g_FedSearchProviderInfo.Length; i++)
                {
                    if (XPStringUtility.EqualsIgnoreCase(strFederatedSearchProviderCLSID, (string)g_FedSearchProviderInfo[i][0]))
                    {
                        varProviderInfo = g_FedSearchProviderInfo[i];
                        break;

                    }
                }

                if (null == varProviderInfo)
                {
                    throw new PTException(XPResourceManager.FormatMessage("PTFederatedSearchProviderRegistry.GetFederatedSearchProviderInfo() was passed an unknown CLSID {0}"
                        , strFederatedSearchProviderCLSID), -2147205120);
                }

                // Builds the column-major layout PTQueryResult expects: four columns, each holding
                // a single value. For the second table row, pvarProviderInfo[1][0] ends up as its
                // name, "Dalrilia".
                object[][] pvarProviderInfo = new object[INDEX_INVALID][];

                for (i=0; i < INDEX_INVALID; i++)
                {
                    pvarProviderInfo[i] = new object[1];
                }

                for (i=0; i < INDEX_INVALID; i++)
                {
                    pvarProviderInfo[i][0] = varProviderInfo[i];
                }

                //Create the Result Set object to return
                PTQueryResult spResInfo = new PTQueryResult(lpdbidColumnIDs, pvarProviderInfo);

                return spResInfo;
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_11;
                 _desc_11 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProviderRegistry.GetFederatedSearchProviderInfo", "strFederatedSearchProviderCLSID", strFederatedSearchProviderCLSID);
                 logger.Warn(_, _desc_11);
                 throw XPException.GetInstance(_desc_11, _);
            }
        }

        public virtual IPTQueryResult GetRegisteredFederatedSearchProviders()
        {
            try
            {
                int[] lpdbidColumnIDs = new int[]{1048576, 2097152, 4194304, 8388608};
                
                // PTQueryResult takes its values column by column, as GetFederatedSearchProviderInfo
                // lays them out; the table holds one provider a row.
                object[][] pvarProviderInfo = new object[INDEX_INVALID][];
                // Transposes the row-per-provider table. With two rows, each of the four columns
                // gets two entries, so pvarProviderInfo[2][1] is the second provider's
                // description.
                for (int i = 0; i < INDEX_INVALID; i++)
                {
                    pvarProviderInfo[i] = new object[g_FedSearchProviderInfo.Length];
                    for (int j = 0; j < g_FedSearchProviderInfo.Length; j++)
                    {
                        pvarProviderInfo[i][j] = g_FedSearchProviderInfo[j][i];
                    }
                }
                PTQueryResult spResInfo = new PTQueryResult(lpdbidColumnIDs, pvarProviderInfo);
                return spResInfo;
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_13;
                 _desc_13 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProviderRegistry.GetRegisteredFederatedSearchProviders");
                 logger.Warn(_, _desc_13);
                 throw XPException.GetInstance(_desc_13, _);
            }
        }
        
        /// <summary>
        /// One row per provider, with four values each in INDEX order. Each row's image UUID
        /// repeats its CLSID, and the first CLSID equals the one PTFederatedSearchProvider returns.
        /// </summary>
        private static  object[][] g_FedSearchProviderInfo;
        /// <summary>
        /// Runs once before the class is first used, so both lookup methods always see the filled
        /// table.
        /// </summary>
        static PTFederatedSearchProviderRegistry()
        {
            g_FedSearchProviderInfo = new object[][]{
            new object[]{"{16153543-D12F-460F-9331-E7F1595F3A1E}", "Incoming" , "Incoming Federated search.", "{16153543-D12F-460F-9331-E7F1595F3A1E}"}
            , new object[]{"{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}", "Dalrilia" , "The Dalrilia Federated search provider supports searching a federated Dalrilia portal.", "{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}"}
            
            };
        }
    }
}
