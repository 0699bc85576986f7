/*
 * Maps a provider identifier string to a new provider object for five kinds of provider:
 * authentication sources, profile sources, portlets, data sources and federated search. Each
 * method compares the identifier against its own fixed set of values, case-insensitively, and
 * constructs the class for the first match. Any identifier a method does not recognize makes it
 * throw XPException, so callers never receive null. No state is shared between calls, and each
 * successful call returns a new instance.
 */
using System;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.portlet;
using com.dalrilia.server.impl.portlet.providers;
using com.dalrilia.server.impl.users.providers;
using com.dalrilia.server.impl.directory.providers;
using com.dalrilia.openfoundation.security;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.search.providers;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.core
{
    public sealed class ProvidersFactory
    {
        /// <summary>
        /// The private constructor blocks instantiation, so these methods can only be called
        /// through the type name.
        /// </summary>
        private ProvidersFactory() { }

        public static IAuthProvider CreateAuthSourceProvider(String guid)
        {
            // Every branch that does not throw assigns this variable, so the null start value is
            // never returned.
            IAuthProvider provider = null;

            // Matching ignores case, so "dalrilia" and "Dalrilia" both select the intrinsic
            // provider.
            if (XPStringUtility.EqualsIgnoreCase(guid, "DALRILIA"))
            {
                provider = new IntrinsicAuthProvider();
            }
           else if (XPStringUtility.EqualsIgnoreCase(guid, "{0BBF2983-0825-4C6F-8D85-71681A7D2B1D}"))
            {
                provider = new SSOAuthProvider();
            }
           else if (XPStringUtility.EqualsIgnoreCase(guid, "{8F2AF072-EB29-42F1-9F81-EA871C95B252}"))
           {
               // This identifier also selects PRIVOMEXProvider in CreateProfileProvider, so the same
               // source can supply both login and profile data.
               provider = new AWSProvider();
           }
            else if (XPStringUtility.EqualsIgnoreCase(guid, "TEST"))
            {
                provider = new TestProvider();
            }
            else if (XPStringUtility.EqualsIgnoreCase(guid, "{B3D7C321-6FB6-11D3-80D8-005004D6561E}"))
            {
                // This identifier is recognized but rejected with its own message, instead of
                // reaching the generic unknown-provider error below.
                throw new XPException("The native LDAP authsource provider is not supported in this version.");
            }
            else
            {
                // Any identifier that matches no branch ends here, including a known identifier
                // with a typo. The message includes the identifier exactly as it was passed in.
                throw new XPException("Unknown authsource provider specified: " + guid);
            }

            return provider;
        }

        public static IProfileProvider CreateProfileProvider(String guid)
        {
            IProfileProvider provider = null;

            if (XPStringUtility.EqualsIgnoreCase(guid, "{8F2AF072-EB29-42F1-9F81-EA871C95B252}"))
            {
                provider = new PRIVOMEXProvider();
            } 
            else if (XPStringUtility.EqualsIgnoreCase(guid, "TEST"))
            {
                provider = new TestProfileProvider();
            }
            else
            {
                throw new XPException("Unknown authsource provider specified: " + guid);
            }

            return provider;
        }

        public static IPTAsyncGadgetProvider CreatePortletProvider(String guid)
        {
            IPTAsyncGadgetProvider provider = null;

            if (XPStringUtility.EqualsIgnoreCase(guid, "{61266621-F525-11D3-9BE3-0050DAC4C6FA}"))
            {
                provider = new CSPPortletProvider();
            }
            else if (XPStringUtility.EqualsIgnoreCase(guid, "{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}"))
            {
                provider = new IntrinsicPortletProviderObject();
            }
            else
            {
                // Only the two identifiers above produce a portlet provider; any other value
                // throws.
                throw new XPException("Unknown portlet provider specified: " + guid);
            }

            return provider;
        }

        public static IPTDataSourceProvider CreateDataSourceProvider(String guid)
        {
            IPTDataSourceProvider provider = null;

            // Unlike the other branches, this one compares against a constant defined on
            // PTSoapProvider, so that class supplies the identifier it accepts.
            if (XPStringUtility.EqualsIgnoreCase(guid, PTSoapProvider.SOAP_PROV_CLSID_IDENTIFIER))
            {
                provider = new PTSoapProvider();
            }
            else if (XPStringUtility.EqualsIgnoreCase(guid, "{C0DD5910-8ADA-11d2-A0C6-0060979C42D8}"))
            {
                provider = new PTWebProvider();
            }
            else if (XPStringUtility.EqualsIgnoreCase(guid, "{DUMMY}"))
            {
                provider = new DummyProvider();
            }
            else
            {
                throw new XPException("Unknown datasource provider specified: " + guid);
            }

            return provider;
        }

        public static IPTFederatedSearchProvider CreateSearchProvider(String guid)
        {
            IPTFederatedSearchProvider provider = null;

            // Either of these two identifiers produces the same PTFederatedSearchProvider class,
            // and each call still builds a separate instance.
            if (XPStringUtility.EqualsIgnoreCase(guid, "{16153543-D12F-460F-9331-E7F1595F3A1E}")
                || XPStringUtility.EqualsIgnoreCase(guid, "{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}"))
            {
                provider = new PTFederatedSearchProvider();
            }
            else
            {
                throw new XPException("Unknown search provider specified: " + guid);
            }

            return provider;
        }
    }
}
