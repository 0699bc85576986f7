/*
 * Builds a field-exists query in the client library and hands it to PRFBaseQuery as its peer.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>Matches documents that have the field.</summary>
	public class PRFFieldNameQuery : PRFBaseQuery, ISearchQuery
	{
		public PRFFieldNameQuery(String fieldName) : base(IRFQuery.CreateFieldExistsQuery(fieldName))
		{
		}
	}
}
