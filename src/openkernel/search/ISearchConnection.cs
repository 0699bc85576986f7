namespace com.dalrilia.openkernel.search
{
/** 
 *  Authoritative interface to a connection from the client to the OpenSearch server.  Provides
 *  methods free a connection and query a connection's attributes.
 */
public interface ISearchConnection
{
   void Free();

   /** 
   *  Return the host to which this connection referes
   */
   string GetHostName();

   /**
   *   Return the port to which this connection referes
   */
   int GetPort();

   /// <summary>
   /// Socket timeout for this connection only; the factory's setting applies to connections it
   /// creates later.
   /// </summary>
   void SetSoTimeout(int timeout);

   int GetSoTimeout();
   
   /** Close the socket and release all threads' references.
   */
   void Close();
}       
}
