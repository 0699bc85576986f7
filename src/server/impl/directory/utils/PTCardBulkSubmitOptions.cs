/*
 * Card submit option flags; each is a distinct power of two, so several can be combined with
 * bitwise OR and tested with AND.
 */
namespace com.dalrilia.server.impl.directory.utils
{
	public class PTCardBulkSubmitOptions
	{
	    public const int ITEM_NEW_CARD = 1;
	    public const int ITEM_UNCLASSIFIED_CARD = 2;
	    public const int ITEM_REIMPORTED_CARD = 4;
	    public const int ITEM_RETAXONONIMIZED_CARD = 8;
	    public const int ITEM_NEWMIRRORED_CARD = 16;
	    public const int ITEM_PROPERTYUPDATE_CARD = 32;
	    public const int ITEM_PRETAXONOMIZED_CARD = 64;

	    public PTCardBulkSubmitOptions()
		{
		}
	}
}
