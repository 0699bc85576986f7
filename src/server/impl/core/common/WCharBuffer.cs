using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.core.common
{
	/// <summary>
	/// A single-pass character buffer to cure white space junk.
	/// </summary>
	public class WCharBuffer
	{
		public WCharBuffer(int iSize)
		{
			m_builder = new XPStringBuilder(iSize);
			m_bAcceptWhitespace = false;
		}
		public virtual void  Add(char ch)
		{
			//replace all white space with just one space
			//don't start off with white space
			if ('\x0009' <= ch && '\x000D' >= ch || ' ' == ch)
			{
				// The flag is false at the start and after any whitespace, so leading whitespace
				// and repeated whitespace are dropped.
				if (!m_bAcceptWhitespace)
				{
					return ;
				}
				ch = ' ';
				// After one space is written, more whitespace is ignored until a non-space
				// character appears.
				m_bAcceptWhitespace = false;
			}
			else
			{
				m_bAcceptWhitespace = true;
			}
			m_builder.Append(ch);
		}
		public override System.String ToString()
		{
			int i = m_builder.GetLength();
			if (0 == i)
			{
				return "";
			}
			// remove possible trailing white space
			if (!m_bAcceptWhitespace)
			{
				m_builder.SetLength(i - 1);
				// Setting the flag again keeps a repeated ToString from cutting a second
				// character.
				m_bAcceptWhitespace = true;
			}
			System.String sOut = m_builder.ToString();
			return sOut;
		}
		public virtual void  Clear()
		{
			m_builder.SetLength(0);
			m_bAcceptWhitespace = false;
		}
		private XPStringBuilder m_builder;
		private bool m_bAcceptWhitespace;
	}
}
