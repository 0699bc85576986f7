using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Runs first at submit and makes the request fit to send: a POST or PUT without a body still
	/// says "Content-Length: 0", since servers may refuse one without a length.
	/// </summary>
	public class PTSanityCheckProcessor : PTBaseProcessor
	{
		public PTSanityCheckProcessor(PTOpenHttpService service) : base(service)
		{
		}

		public override string GetName()
		{
			return "PTSanityCheckProcessor";
		}

		public override bool OnRequestSubmitted(PTRequest req)
		{
			IOKHttpHeaders headers = req.GetRequestHeaders();
			string strMethod = headers.GetMethod();
			bool bSendsBody = XPStringUtility.CompareIgnoreCase(strMethod, PTHttpHeaders.METHOD_POST) == 0
				|| XPStringUtility.CompareIgnoreCase(strMethod, PTHttpHeaders.METHOD_PUT) == 0;
			if (bSendsBody && null == req.GetRequestBody() && null == req.GetRequestStream() && null == headers.GetHeader("Content-Length"))
			{
				Logger.Debug("OnRequestSubmitted() - {0} request for [{1}] has no body. Sending Content-Length 0.", strMethod, req.GetRequestURL());
				headers.SetHeader("Content-Length", "0", false);
			}
			return true;
		}
	}
}
