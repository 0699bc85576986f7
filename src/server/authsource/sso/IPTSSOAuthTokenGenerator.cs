/*
 * Declares a single method that returns a token as a string.
 */
namespace com.dalrilia.server.authsource.sso
{
    public interface IPTSSOAuthTokenGenerator
    {
        string GetSecureToken();
    }
}
