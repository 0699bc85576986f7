/*
 * Wraps a keyword-in-context set peer next to a collection of children that starts empty. Free is
 * synchronized on the instance: it drops the peer reference first and then calls FreeChildren.
 */
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFKWICSet = com.dalrilia.openkernel.IRFKWICSet;
	
	public partial class PRFKWICSet : PRFProxy, ISearchKWICSet
	{
		
		protected IRFKWICSet _peer;
		protected IXPCollection _children;
		
		public PRFKWICSet(IRFKWICSet peer)
		{
			_peer = peer;
			_children = new XPArrayList();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		override public void  Free()
		{
			unsafe
			{
				_peer = null;
			}
			FreeChildren();
		}
	}
}
