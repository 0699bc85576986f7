//---- CONSTANT TABLES used by the property objects of the server

namespace com.dalrilia.server
{
   /// <summary>
   /// Starting values of a new property's characteristics: off, except that it is visible.
   /// </summary>
   public sealed class API
   {
      public const int HREF_NONE = 0;
      public const int SEARCHABLE_NONE = 0;
      public const int READONLYVALUE_NONE = 0;
      public const int REFCLASS_NONE = 0;
      public const int MULTIVALUED_NONE = 0;
      public const int VISIBLE_VISIBLE = 1;
      public const int MANDATORY_NONE = 0;
      public const int CARDPROP_NONE = 0;
   } // API

   /// <summary>
   /// Count argument of IPTTreeIterator.Children that asks for all remaining children.
   /// </summary>
   public sealed class OpenBizConstants
   {
      public const int API_DECISION_ALL = -1;
   } // OpenBizConstants
} // namespace
