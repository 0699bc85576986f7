/*
 * A connection factory whose server list grows and shrinks by host and port.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchPooledConnectionFactory : ISearchConnectionFactory
{
   void AddServer(string hostname, int port);
   void RemoveServer(string hostname, int port);
} 
}
