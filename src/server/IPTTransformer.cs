/*
 * Configured from a property bag, then transforms text given as a string or as bytes, together
 * with a source URL and app state.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server
{
	public interface IPTTransformer
	{
		void Initialize(IXPPropertyBag pbagConfigurationInfo);
		Object[][] TransformText(String vText, String bstrSourceURL, IPTState pAppInfo);
		Object[][] TransformText(byte[] vText, String bstrSourceURL, IPTState pAppInfo);
		String GetName();
		String GetDescription();
	}
}
