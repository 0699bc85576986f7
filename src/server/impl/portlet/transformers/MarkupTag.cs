/*
 * Holds an attribute array and two integer type fields, all public and filled by its constructor.
 */
namespace com.dalrilia.server.impl.portlet.transformers
{
	internal class MarkupTag
	{
		public string[] pAttributes;
		public int lType;
		public int lTagType;
		public MarkupTag(string[] p, int i, int i2)
		{
			this.pAttributes = p;
			this.lType = i;
			this.lTagType = i2;
		}
	}
}
