/*
 * Defines the autojstransform tag name, its form qualified with "standard.", and its attribute
 * names as string constants. Because they are const, each referencing assembly compiles in the
 * values, so changing one requires rebuilding those assemblies.
 */
namespace com.dalrilia.server.impl.portlet.providers
{
    public class AutoJSTransformTagConstants
    {
        public const string TAG_NAME = "autojstransform";
        public const string TAG_FULL_NAME = "standard.autojstransform";
        public const string ATTR_OBJECT_ID = "objectid";
        public const string ATTR_PORTLET_UUID = "portletuuid";
        public const string ATTR_PORTLET_NAME = "portletname";
        public const string ATTR_PORTLET_CONTAINER = "portletcontainer";
        public const string ATTR_SERVER_SOURCE_URL = "serversourceurl";
        public const string ATTR_SOURCE_URL = "sourceurl";
        public const string ATTR_GATEWAY_URI = "gatewayuri";
        public const string ATTR_SECURE_GATEWAY_URI = "securegatewayuri";
        public const string ATTR_COLLAPSED = "collapsed";
        public const string ATTR_REFRESH_URL = "refreshurl";
        public const string ATTR_MAIN_PAGE = "mainpage";
    }
}
