/*
 * Wraps one piece of transformed markup, either text or a PTXMLTag, with an integer type and an
 * estimated memory size. Transformers collect these in an XPArrayList. ConvertListToObjectArray
 * turns such a list into two parallel rows of types and contents, and GetArrayTotalSize sums the
 * sizes.
 */
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server.impl.portlet.transformers
{
	public class MarkupFragment
	{
		private object m_objFragment;
		private int m_iType;
		private int m_iSize;
		/// <summary>
		/// The size estimate is 16 bytes per object plus 2 per character, so a 10-character text
		/// counts 16 + 10 * 2 = 36.
		/// </summary>
		private const int c_iObjectSizeBytes = 16;
		private const int c_iCharBytes = 2;
		public MarkupFragment(int iType)
		{
			this.m_objFragment = null;
			this.m_iType = iType;
			this.m_iSize = 16;
		}
		/// <summary>
		/// The size counts iEndPos - iStartPos characters, matching the substring taken between
		/// those positions.
		/// </summary>
		public MarkupFragment(string sMainBuffer, int iStartPos, int iEndPos)
		{
			this.m_objFragment = XPStringUtility.Substring(sMainBuffer, iStartPos, iEndPos);
			this.m_iType = 1;
			this.m_iSize = 16 + (iEndPos - iStartPos) * 2;
		}
		public MarkupFragment(string sMarkup)
		{
			this.m_objFragment = sMarkup;
			this.m_iType = 1;
			this.m_iSize = 16 + sMarkup.Length * 2;
		}
		public MarkupFragment(string sMarkup, int iType)
		{
			this.m_objFragment = sMarkup;
			this.m_iType = iType;
			this.m_iSize = 16 + sMarkup.Length * 2;
		}
		public MarkupFragment(PTXMLTag tag)
		{
			this.m_objFragment = tag;
			this.m_iType = 2;
			this.m_iSize = 16 + tag.GetSize();
		}
		public virtual int GetType()
		{
			return this.m_iType;
		}
		public virtual object GetFragment()
		{
			return this.m_objFragment;
		}
		public virtual int GetSize()
		{
			return this.m_iSize;
		}
		/// <summary>
		/// Row 0 receives the type and row 1 the content. Type-2 fragments are stored in their
		/// ToObject() form.
		/// </summary>
		public virtual void AddToMarkupArray(int iRow, object[][] objArrMarkup)
		{
			if (2 == this.m_iType)
			{
				PTXMLTag pTXMLTag = (PTXMLTag)this.m_objFragment;
				objArrMarkup[1][iRow] = pTXMLTag.ToObject();
			}
			else
			{
				objArrMarkup[1][iRow] = this.m_objFragment;
			}
			objArrMarkup[0][iRow] = this.m_iType;
		}
		public static object[][] ConvertListToObjectArray(XPArrayList arChunks)
		{
			int size = arChunks.GetSize();
			// Each row gets one slot per fragment, so an empty list yields two empty rows.
			object[][] objArrMarkup = new object[2][];
			for (int i = 0; i < 2; i++)
			{
				objArrMarkup[i] = new object[size];
			}
			for (int j = 0; j < size; j++)
			{
				MarkupFragment markupFragment = (MarkupFragment)arChunks.GetElement(j);
				markupFragment.AddToMarkupArray(j, objArrMarkup);
			}
			return objArrMarkup;
		}
		public static int GetArrayTotalSize(XPArrayList arChunks)
		{
			int num = 0;
			int size = arChunks.GetSize();
			for (int i = 0; i < size; i++)
			{
				MarkupFragment markupFragment = (MarkupFragment)arChunks.GetElement(i);
				num += markupFragment.GetSize();
			}
			return num;
		}
	}
}
