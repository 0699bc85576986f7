using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Text a user typed into a search box, parsed in its parse mode when the query is read or sent; text that does
	/// not parse raises OpenSearchSyntaxException then.
	/// </summary>
	public class PRFSearchBoxQuery : PRFBaseQuery, ISearchSearchBoxQuery
	{
		public PRFSearchBoxQuery(String userQuery, String searchField, String queryLanguage)
			: this(new IRFSearchBoxQuery(userQuery, searchField, queryLanguage == "--" ? null : queryLanguage))
		{
		}

		protected PRFSearchBoxQuery(IRFSearchBoxQuery peer) : base(peer)
		{
		}

		private IRFSearchBoxQuery Box { get { return (IRFSearchBoxQuery)_peer; } }

		public virtual void SetParseMode(int parseMode) { Box.SetParseMode(parseMode); }
		public virtual int GetParseMode() { return Box.GetParseMode(); }
		public virtual void ClearSearchableFields() { Box.ClearSearchableFields(); }
		public virtual String[] GetSearchableFields() { return Box.GetSearchableFields(); }
		public virtual void SetFieldAliases(String field, String[] aliases) { Box.SetFieldAliases(field, aliases); }
		public virtual String[] GetFieldAliases(String field) { return Box.GetFieldAliases(field); }
		public virtual void SetExactMatchAliases(String[] aliases) { Box.SetExactMatchAliases(aliases); }
		public virtual String[] GetExactMatchAliases() { return Box.GetExactMatchAliases(); }
		public virtual void SetDefaultNearSpacing(int defaultNearSpacing) { Box.SetDefaultNearSpacing(defaultNearSpacing); }
	}
}
