/*
 * Declares user administration: a paged query of locked accounts, accepting an invitation code
 * with a proposed name and password to get a session, and admin folder shortcuts.
 */
namespace com.dalrilia.server
{
    public interface IPTUserManager
    {
        IPTQueryResult GetLockedAccounts(string bstrDescription, int nSkipRows, int nMaxRows);
        IPTSession AcceptInvitation(string sInvitationCode, string sProposedUserName, string sProposedPassword);
        void AddAdminFolderShortcut(int lNewFolderIDShortcut);
        void RemoveAdminFolderShortcut(int lFolderIDShortcut);
        IPTQueryResult QueryAdminFolderShortcuts();
    }
}
