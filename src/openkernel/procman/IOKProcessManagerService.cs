namespace com.dalrilia.openkernel.procman
{
	/// <summary>
	/// The process manager service that OKProcessManagerFactory hands out.
	/// </summary>
	public interface IOKProcessManagerService
	{
	}
}
