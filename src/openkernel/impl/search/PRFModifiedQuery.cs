/*
 * Wraps another query in a modifying query of one of three kinds, building the peer from the
 * child's peer and the kind's number. It keeps the child until Free.
 */
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFModifiedQuery = com.dalrilia.openkernel.IRFModifiedQuery;
	
	public class PRFModifiedQuery : PRFBaseQuery, ISearchQuery
	{
		private ISearchQuery _child;

		public PRFModifiedQuery(ISearchQuery q, ModifiedQueryType type) : base(new IRFModifiedQuery(Call(() => Peer(q)), (uint)type))
		{
			_child = q;
		}
		
		/* (non-Javadoc)
		* @see com.dalrilia.openkernel.search.PRFObject#free()
		*/
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		override public void  Free()
		{
			base.Free();
			_child = null;
		}
		
		public enum ModifiedQueryType : uint
		{
			/// <summary>
			/// These values are cast to uint for the peer constructor, so changing a number changes
			/// which modification the peer gets.
			/// </summary>
			THESAURUS = 2, NORM = 1, SPELLCORRECT = 0
		}
	}
}
