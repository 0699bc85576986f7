/*
 * Creates the portal's search objects for one session: query requests, indexers, several kinds of
 * queries, weighted field lists and admin objects. Most of them are gated behind a search node
 * license check. The check runs lazily on the first gated call: it asks SAdmin for cluster status,
 * compares the reported node count with a licensed limit, and stores the outcome in static fields
 * shared by every factory instance. After a failed check, each gated call logs a fatal message and
 * throws XPException. The three collection objects are built once in the constructor and, like the
 * admin object, are returned without the check.
 */
using System;

using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.search;
using com.dalrilia.server.search.admin;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.core;


namespace com.dalrilia.server.impl.search
{
	public class SearchFactory : IPTSearchFactory
	{
        public const string PORTAL_DOCTYPE = "PTPORTAL";
        public const string COLLAB_DOCTYPE = "PTCOLLAB";
        public const string CONTENT_DOCTYPE = "PTCONTENT";
        public const string BRANDING_DOCTYPE = "PTCONTENTTEMPLATE";

        public const int DEFAULT_MAX_NUM_GROUPS = 10;

		private InternalSession _session;

        private PortalCollection _portalCollection;
        private CollabCollection _collabCollection;
        private ContentCollection _contentCollection;

        /// <summary>
        /// Builds the portal, collab and content collections once, so each accessor returns the
        /// same instance for the life of this factory.
        /// </summary>
        public SearchFactory(InternalSession session)
        {
            _session = session;
            _portalCollection = new PortalCollection(_session);
            _collabCollection = new CollabCollection(_session);
            _contentCollection = new ContentCollection(_session);
        }

        /// <summary>
        /// License state is static, so it is shared across all factories and sessions.
        /// licensedNodes stays at 999 unless setNumberSearchNodes is called.
        /// </summary>
        private static int UNVERIFIED_NODES = 999;
        private static bool passedLicenseTest = true;
        private static bool licenseCheckDone = false;
        private static string licensingFailedMessage;
        private static int licensedNodes = UNVERIFIED_NODES;

        /// <summary>
        /// Sets the node limit for all factories. It changes the outcome only if called before the
        /// first gated call triggers the one-time check.
        /// </summary>
        public virtual void setNumberSearchNodes(int numNodes)
        {
            licensedNodes = numNodes;
        }
        /// <summary>
        /// Marks the check as done before trying, so it is attempted once even if it fails. With 4
        /// licensed nodes and 6 reported in NUMBER_OF_NODES, the test fails and the message reads
        /// "licensed for 4, but has 6 deployed". An XPException during the lookup leaves
        /// passedLicenseTest true, so search stays enabled.
        /// </summary>
        private void getLicInfo()
        {
            int numNodes = 0;
            licenseCheckDone = true; //only try once (not thread-safe)
            try
            {
                IXPPropertyBag pb = new SAdmin(this, _session).retrieveClusterStatus().ReadAsIXPPropertyBag("CLUSTERSTATUS");
                numNodes = pb.ReadAsInt("NUMBER_OF_NODES");
                if (numNodes > licensedNodes)
                {
                    passedLicenseTest = false;
                    licensingFailedMessage = "Search functionality is disabled: Search server is only licensed for " + //LINT
                        licensedNodes + ", but has " + numNodes + " deployed"; //LINT
                }
            }
            catch (XPException)
            {
                //don't handle it here
            }
        }
        /// <summary>
        /// Runs at the start of each gated create method. After a failed check it logs and throws
        /// on every later call, not only the first.
        /// </summary>
        private void verifyLicense()
        {
            if (!licenseCheckDone)
                getLicInfo();
            if (!passedLicenseTest)
            {
                logger.Fatal(licensingFailedMessage);
                throw new XPException(licensingFailedMessage);
            }
        }

        public virtual IPTSQueryRequest createQueryRequest()
		{
            verifyLicense();
			return new SQueryRequest(this, _session);
        }

        public virtual IPTIndexer createIndexer()
        {
            verifyLicense();
            return new PTIndexer(_session);
        }

        public virtual IPTSModifiableQuery createTextQuery(IPTSField field, string queryString)
        {
            verifyLicense();
            return new TextQuery(_session, field, queryString);
        }

        public virtual IPTSModifiableQuery createTextQuery(IPTSField field, string queryString, PTSTextQueryParseMode parseMode)
        {
            verifyLicense();
            return new TextQuery(_session, field, queryString, parseMode);
        }

        public virtual IPTSBooleanQuery createBooleanQuery(int booleanOperator)
        {
            verifyLicense();
            return new BooleanQuery(_session, booleanOperator);
        }

        public virtual IPTSModifiableQuery createPropertyFilterQuery(IPTFilter filter)
        {
            verifyLicense();
            return new PropertyFilterQuery(_session, filter);
        }

        public virtual IPTSQuery createComparisonQuery(IPTSField booleanField, bool comparisonValue)
        {
            verifyLicense();
            return new ComparisonQuery(booleanField, comparisonValue);
        }

        public virtual IPTSQuery createComparisonQuery(IPTSField numericField, int comparisonOperator, int comparisonValue)
        {
            verifyLicense();
            return new ComparisonQuery(numericField, comparisonOperator, comparisonValue);
        }

        public virtual IPTSQuery createComparisonQuery(IPTSField numericField, int comparisonOperator, long comparisonValue)
        {
            verifyLicense();
            return new ComparisonQuery(numericField, comparisonOperator, comparisonValue);
        }

        public virtual IPTSQuery createComparisonQuery(IPTSField numericField, int comparisonOperator, float comparisonValue)
        {
            verifyLicense();
            return new ComparisonQuery(numericField, comparisonOperator, comparisonValue);
        }

        public virtual IPTSQuery createComparisonQuery(IPTSField dateField, int comparisonOperator,
            XPDateTime comparisonValue)
        {
            verifyLicense();
            return new ComparisonQuery(dateField, comparisonOperator, comparisonValue);
        }

        public virtual IPTSQuery createBestBetTargetQuery(String trigger)
        {
            verifyLicense();
            return new BestBetQuery(_session, trigger);
        }
         
        /// <summary>
        /// The collection accessors and createAdmin skip verifyLicense, so they keep working after
        /// the license test fails.
        /// </summary>
        public virtual IPTSPortalCollection PortalCollection()
        {
            return _portalCollection;
        }

        public virtual IPTSCollabCollection CollabCollection()
        {
            return _collabCollection;
        }
        public virtual IPTSContentCollection ContentCollection()
        {
            return _contentCollection;
        }

        public virtual IPTSWeightedFieldList createWeightedFieldList()
        {
            verifyLicense();
            return new SWeightedFieldList();
        }

        public virtual IPTSAdmin createAdmin()
        {
            return new SAdmin(this, _session);
        }


        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(SearchFactory)); //LINT
       
	}
}
