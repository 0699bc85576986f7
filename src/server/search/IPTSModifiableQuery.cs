/*
 * A query that can switch on spell correction, the thesaurus and best bets for a trigger.
 */
namespace com.dalrilia.server.search
{
    public interface IPTSModifiableQuery : IPTSQuery
    {
        void useSpellCorrection();
        void useThesaurus();
        void useBestBets(string trigger);
    }
}
