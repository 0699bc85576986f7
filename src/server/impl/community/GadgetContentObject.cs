/*
 * Carries one gadget's GadgetLite row fields plus the state of loading its content: a cached flag
 * cleared on construction, error text and code, service interfaces and a date.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.community
{
    public class GadgetContentObject : GadgetLite
    {
        public GadgetContentObject()
        {
            bCached = false;
        }

        public bool bCached;
        public string strError;
        public int hrError;

        public IPTGadget ptGadget;
        public IPTGadgetCacheSite ptGadgetCacheSite;
        public IPTAsyncGadgetProvider ptAsyncGadgetProvider;
        public IPTGadgetInfo ptGadgetInfo;
        public IPTWebService ptWebService;

        public XPDateTime dtGoodEnoughForMe;
    }
}
