/*
 * Holds a list of links and a robots value exactly as passed to the constructor, and returns both
 * unchanged through its getters.
 */
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server.impl.portlet.transformers
{
	public class HtmlFilterLinks
	{
		internal XPArrayList m_arrLinks;
		internal string m_sRobots;
		public HtmlFilterLinks(XPArrayList arrLinks, string sRobotsValue)
		{
			this.m_arrLinks = arrLinks;
			this.m_sRobots = sRobotsValue;
		}
		public virtual XPArrayList GetLinks()
		{
			return this.m_arrLinks;
		}
		public virtual string GetRobotsValue()
		{
			return this.m_sRobots;
		}
	}
}
