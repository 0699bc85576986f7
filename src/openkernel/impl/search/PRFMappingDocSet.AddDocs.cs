using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Mapping documents keyed by kind, input and namespace; adding one with the same key replaces the old one.
	/// </summary>
	public partial class PRFMappingDocSet
	{
		public const string ALIAS = "alias", RELATED = "related", BESTBET = "bestbet", PARAMETER = "parameter";

		public PRFMappingDocSet() : base(new IRFMappingDocSet())
		{
		}

		public PRFMappingDocSet(IRFMappingDocSet peer) : base(peer)
		{
		}

		private PRFMappingDoc AddMapping(String mapping, String input, String nameSpace, String language)
		{
			FreeChild(mapping, input, nameSpace);
			IRFMappingDoc d = ((IRFMappingDocSet)_peer).AddMapping(mapping, input, nameSpace, language == "--" ? null : language);
			return (PRFMappingDoc)Wrap(d);
		}

		public virtual ISearchAliasDoc AddAliasDoc(String input, String nameSpace, String language)
		{
			return AddMapping(ALIAS, input, nameSpace, language);
		}

		public virtual ISearchRelatedDoc AddRelatedDoc(String input, String nameSpace, String language)
		{
			return AddMapping(RELATED, input, nameSpace, language);
		}

		public virtual ISearchBestBetDoc AddBestBetDoc(String input, String nameSpace, String language)
		{
			return AddMapping(BESTBET, input, nameSpace, language);
		}

		/// <summary>Reads the server parameter named by input, with its current value and limits.</summary>
		public virtual ISearchParameterDoc AddParameterDoc(String input, ISearchConnection con)
		{
			IRFMappingDoc d = Call(() => IRFMappingIndexRequest.GetParameter(PRFConnection.Peer(con), input));
			FreeChild(PARAMETER, input, d.NameSpace);
			return (PRFMappingDoc)Wrap(((IRFMappingDocSet)_peer).Add(d));
		}
	}
}
