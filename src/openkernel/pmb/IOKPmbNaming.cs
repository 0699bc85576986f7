namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// The naming service: announces and revokes names on the cluster and lists the names seen.
	/// </summary>
	public interface IOKPmbNaming
	{
		System.String[] GetVisibleNames(System.String strFilter);
		bool PublishName(System.String s);
		bool RecallName(System.String s);
	}
}
