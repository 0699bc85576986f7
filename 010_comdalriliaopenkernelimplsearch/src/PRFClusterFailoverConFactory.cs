using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFConnectionFactory = com.dalrilia.openkernel.IRFConnectionFactory;
	
	/// <summary>
	/// Factory whose connections fail over between cluster hosts, backed by a native factory.
	/// </summary>
	public class PRFClusterFailoverConFactory : ISearchPooledConnectionFactory
	{
		unsafe private IRFConnectionFactory * _peer;
	}
}
