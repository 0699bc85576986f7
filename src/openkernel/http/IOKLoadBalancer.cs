namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// Picks one of several entities.
	/// </summary>
	public interface IOKLoadBalancer
	{
		object loadBalance(object[] entities);
	}
}
