using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>The keyword-in-context windows of one result document, by field or token.</summary>
	public partial class PRFKWICSet
	{
		/// <summary>Each iterator handed out is kept, so Free releases it with the set.</summary>
		private IXPEnumerator Iterate(IRFKWICList list)
		{
			PRFKWICIterator it = new PRFKWICIterator(list);
			_children.Add(it);
			return it;
		}

		public virtual IXPEnumerator GetKWICsForField(String field) { return Iterate(_peer.Select(field, null)); }
		public virtual IXPEnumerator GetKWICsForToken(String token) { return Iterate(_peer.Select(null, token)); }
		public virtual IXPEnumerator GetKWICs() { return Iterate(_peer.Select(null, null)); }
		public virtual IXPEnumerator GetMatchingFields() { return new XPEnumerator(_peer.GetFields()); }
		public virtual IXPEnumerator GetMatchingTokens() { return new XPEnumerator(_peer.GetTokens()); }

		/// <summary>The field's text with the query's hits in it between the tags, or null when no window of the field holds a hit.</summary>
		public virtual String HighlightFieldInDoc(ISearchDoc doc, String field, String highlightStartTag, String highlightEndTag)
		{
			String text = doc.GetField(field);
			if (text == null)
				return null;
			bool found = false;
			foreach (IRFKWIC k in _peer.Select(field, null))
				foreach (String token in k.GetTokens())
				{
					int at = text.IndexOf(token, StringComparison.OrdinalIgnoreCase);
					while (at >= 0)
					{
						found = true;
						String hit = text.Substring(at, token.Length);
						text = text.Substring(0, at) + highlightStartTag + hit + highlightEndTag + text.Substring(at + token.Length);
						at = text.IndexOf(token, at + highlightStartTag.Length + hit.Length + highlightEndTag.Length, StringComparison.OrdinalIgnoreCase);
					}
				}
			return found ? text : null;
		}

		protected override void FreeChildren()
		{
			for (int i = 0; i < _children.GetSize(); i++)
				((PRFKWICIterator)((XPArrayList)_children).GetElement(i)).Free();
			_children.Clear();
		}
	}
}
