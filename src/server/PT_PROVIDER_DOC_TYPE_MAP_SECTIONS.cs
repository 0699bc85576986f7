/*
 * Numbers the sections of a document-type map from 0 to 4, with 5 as the INVALID value just past
 * the last section.
 */
namespace com.dalrilia.server
{
    public sealed class PT_PROVIDER_DOC_TYPE_MAP_SECTIONS
    {
        public const int PT_DSPDTMS_ACC_PROPBAG_FORMATID = 1;
        public const int PT_DSPDTMS_FIXED_DOC_IDENT_LIST = 4;
        public const int PT_DSPDTMS_INVALID = 5;
        public const int PT_DSPDTMS_SECTIONDESC = 3;
        public const int PT_DSPDTMS_SECTIONID = 0;
        public const int PT_DSPDTMS_SECTIONNAME = 2;
    }
}
