using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Web;
using com.dalrilia.uiinfrastructure.web;

namespace Dalrilia.Examples.WebPage {
    /// <summary>
    /// Sets the application up the way ApplicationManager expects: before a page asks for it by
    /// name (XPPage.Init), it is created from web.config's name and var-pack file.
    /// </summary>
    public class ExampleSetup : IHttpModule {

        public void Init(HttpApplication context) {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            ApplicationManager.GetInstance().GetApplication(settings[XPPage.APPLICATION_NAME],
                Path.Combine(HttpRuntime.AppDomainAppPath, settings[XPPage.VAR_PACK_XML_FILE_NAME]),
                HttpRuntime.BinDirectory);
        }

        public void Dispose() {
        }
    }
}
