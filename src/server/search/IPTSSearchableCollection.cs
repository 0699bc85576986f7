/*
 * A base collection exposing the rank, best-bet and default text-query fields.
 */
namespace com.dalrilia.server.search
{
    public interface IPTSSearchableCollection
    {
        IPTSField Rank();
        IPTSField IsBestBet();
        IPTSField TextQueryDefault();
    }
}
