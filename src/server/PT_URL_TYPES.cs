/*
 * Defines two URL type codes: 0 for simple field mapping and 1 for a URL generated by the data
 * source.
 */
namespace com.dalrilia.server
{
	public sealed class PT_URL_TYPES
	{
		public const int PT_URL_TYPE_SIMPLE_FIELD_MAPPING = 0;
		public const int PT_URL_TYPE_DATASOURCE_GENERATED = 1;
	}
}
