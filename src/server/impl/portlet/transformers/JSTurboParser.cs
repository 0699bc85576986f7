/*
 * Registers TurboParser's transform as a separate transformer with type code 4. The shared
 * m_parser instance forwards every argument to TurboParser.m_parser.Transform, adding a final
 * true.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
namespace com.dalrilia.server.impl.portlet.transformers
{
	public class JSTurboParser : ITransformer
	{
		public static readonly JSTurboParser m_parser = new JSTurboParser();
		private JSTurboParser()
		{
		}
		public virtual XPArrayList Transform(string sMarkup, string sSourceURL, string sUniqueID, string sStartFunction, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace)
		{
			return TurboParser.m_parser.Transform(sMarkup, sSourceURL, sUniqueID, sStartFunction, spRedirectSpace, spRefreshSpace, true);
		}
		public virtual int GetType()
		{
			return 4;
		}
	}
}
