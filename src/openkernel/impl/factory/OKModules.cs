/*
 * Module name constants; OPENSHAREDCACHE and OPENTEMPFILE match the assembly names that
 * OKSharedCacheFactory and OKTempFileFactory load their implementations from.
 */
namespace com.dalrilia.openkernel.impl.factory
{
	public class OKModules
	{
		public const System.String OPENCACHE = "opencache";
		public const System.String OPENCONFIG = "openconfig";
		public const System.String OPENCOUNTERS = "opencounters";
		public const System.String OPENDB = "opendb";
		public const System.String OPENHTTP = "openhttp";
		/// <summary>
		/// Unlike the others, this value carries a -framework suffix beyond the constant's name.
		/// </summary>
		public const System.String OPENLOG = "openlog-framework";
		public const System.String OPENPROCMAN = "openprocman";
		public const System.String OPENSHAREDCACHE = "opensharedcache";
		public const System.String OPENSSLCHANNEL = "opensslchannel";
		public const System.String OPENTEMPFILE = "opentempfile";
		public const System.String PMB = "pmb";
	}
}
