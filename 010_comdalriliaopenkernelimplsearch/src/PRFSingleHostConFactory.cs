using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFConnectionFactory = com.dalrilia.openkernel.IRFConnectionFactory;
	
	/// <summary>
	/// Factory whose connections go to one fixed host, backed by a native factory.
	/// </summary>
	public class PRFSingleHostConFactory : ISearchConnectionFactory
	{
		unsafe private IRFConnectionFactory * _peer;
	}
}
