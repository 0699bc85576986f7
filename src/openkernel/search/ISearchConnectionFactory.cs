namespace com.dalrilia.openkernel.search
{
/** Provides a way to get connections to one or more Clusters
*/
public interface ISearchConnectionFactory
{
   ISearchConnection GetConnection();

   void SetSoTimeout(int timeout);
} 
}
