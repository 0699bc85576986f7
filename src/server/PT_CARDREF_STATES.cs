//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Two approval states for a card reference, numbered from 1.
    /// </summary>
    public sealed class PT_CARDREF_STATES
    {
   public const int PT_PENDING_APPROVAL = 1;
   public const int PT_APPROVED = 2;
} // PT_CARDREF_STATES

}
