/*
 * Declares a gadget provider that is configured once through Initialize with a cache site, two
 * property bags and a content server. Per request, it begins processing and produces HTML text
 * from a session, gadget info, states, admin settings, an application state object and a user
 * interface. It also supplies collapsed or error content and reports its capabilities, names,
 * CLSIDs and image UUID.
 */
using System;

namespace com.dalrilia.server
{
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	
	public interface IPTAsyncGadgetProvider
	{
		void  Initialize(IPTGadgetCacheSite pCacheSite, IXPPropertyBag pbagConfigurationInfo, IXPPropertyBag pbagWebServiceConfigurationInfo, IPTGadgetContentServer pGCServer);
		
		/// <summary>
		/// BeginProcessing and GetHTMLText each come in two overloads that differ only by the
		/// trailing nStateMode int. BeginProcessing returns an int and GetHTMLText returns a jagged
		/// object array.
		/// </summary>
		int BeginProcessing(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, System.Object vAppDataStateObject, IPTUserInterface pUserInterface, int nStateMode);
		
		int BeginProcessing(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, System.Object vAppDataStateObject, IPTUserInterface pUserInterface);
		
		System.Object[][] GetHTMLText(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, System.Object vAppDataStateObject, IPTUserInterface pUserInterface, int nStateMode);
		
		System.Object[][] GetHTMLText(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, System.Object vAppDataStateObject, IPTUserInterface pUserInterface);
		
		/// <summary>
		/// The bCollapsed flag selects between the collapsed and the error form of content within
		/// one method.
		/// </summary>
		System.Object[][] GetCollapsedOrErrorContent(System.Object spAppGatewayInfo, IPTGadgetInfo spGadgetInfo, bool bCollapsed);
		
		/// <summary>
		/// A capability is requested by an int ID and returned as an int or as an object by the two
		/// variants.
		/// </summary>
		int GetCapabilitiesAsInt(int lGadgetCapability);
		
		System.Object GetCapabilitiesAsObject(int lGadgetCapability);
		
		System.String GetName();
		
		System.String GetDescription();
		
		System.String GetGadgetProviderCLSID();
		
		System.String GetGadgetBrowserCLSID();
		
		System.String GetImageUUID();
		
		/// <summary>
		/// Unlike the other descriptive getters, this one takes a configuration property bag, so
		/// its text can vary per configuration.
		/// </summary>
		System.String SpecificGadgetDescription(IXPPropertyBag pbagConfigurationInfo);
	}
}
