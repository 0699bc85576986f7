/*
 * Negates another query by building the peer from the child's peer. It keeps the child until Free,
 * which runs the base Free first and then drops the child.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFNotQuery = com.dalrilia.openkernel.IRFNotQuery;
	
	public class PRFNotQuery : PRFBaseQuery, ISearchQuery
	{
		private ISearchQuery _child;

		public PRFNotQuery(ISearchQuery q) : base(new IRFNotQuery(Call(() => Peer(q))))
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
	}
}
