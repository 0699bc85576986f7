//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Sole federated search mode, SIMPLE, numbered 1; 0 names no mode.
    /// </summary>
    public sealed class PT_FEDERATEDSEARCHMODES
    {
   public const int PT_FEDERATEDSEARCHMODE_SIMPLE = 1;
} // PT_FEDERATEDSEARCHMODES

}
