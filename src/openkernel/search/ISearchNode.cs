/*
 * One entry from GetNodeInfo: address, port, partition, state string and two transaction IDs.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchNode
{
   string GetName();

   string GetAddress();

   int GetPort();

   int GetPartition();

   string GetState();

   ISearchTransactionID GetLexiconTID();

   ISearchTransactionID GetDocsetTID();
}             
}
