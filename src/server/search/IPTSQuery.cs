namespace com.dalrilia.server.search
{
    /// <summary>
    /// A search query, as built by the search factory and the collections.
    /// </summary>
    public interface IPTSQuery
    {
    }
}
