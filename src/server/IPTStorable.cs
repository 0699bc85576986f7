/*
 * Single-method contract for objects whose state is saved by calling Store.
 */
using com.dalrilia.openfoundation.util ;

namespace com.dalrilia.server
{
	public interface IPTStorable
	{
		void Store();		
	}
}
