/*
 * A wizard-style service with a name, a description and a URI. Its pages are addressed by number
 * for the title, image, instructions, help, content, XML and validation against a settings bag.
 * Initialize, which also takes a timeout, and Finalize both receive that bag.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.xui
{
    public interface IService
    {
        string GetName();
        void SetName(string Value);
        string GetDescription();
        void SetDescription(string Value);
        string GetURI();
        void SetURI(string Value);
        string GetImageFile();
        bool GetInitialized();
        int GetPageCount();
        string GetWizardPageTitle(int lPageNumber);
        string GetWizardPageImageFile(int lPageNumber);
        /// <summary>
        /// Content also takes XSL parameters as an untyped object.
        /// </summary>
        IServiceContent GetContent(int lPageNumber, IXPPropertyBag pPBagSettings, object vsaXSLParameters);
        bool Validate(int lPageNumber, IXPPropertyBag pPBagSettings);
        void Initialize(IXPPropertyBag pPBagSettings, int lTimeoutSeconds);
        string GetWizardPageInstructions(int lPageNumber);
        void Finalize(IXPPropertyBag pPBagSettings);
        string GetWizardPageHelp(int lPageNumber);
        object GetContentXML(int lPageNumber, IXPPropertyBag pPBagSettings);
        string GetXSLPath();
    }
}
