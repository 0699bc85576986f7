/*
 * Exposes the names of the standard log levels and looks levels up by name. The lookup table is
 * built once, in the static constructor, from OKLogLevels.GetLevels and is keyed by each level's
 * upper-cased name.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openlog.impl.levels
{
	
	public class StandardLevelUtils
	{
		public static readonly System.String DEBUG_NAME = OKLogLevels.DEBUG.GetName();
		public static readonly System.String INFO_NAME = OKLogLevels.INFO.GetName();
		public static readonly System.String WARN_NAME = OKLogLevels.WARN.GetName();
		public static readonly System.String ERROR_NAME = OKLogLevels.ERROR.GetName();
		public static readonly System.String FATAL_NAME = OKLogLevels.FATAL.GetName();
		public static readonly System.String ACTION_NAME = OKLogLevels.ACTION.GetName();
		public static readonly System.String FUNCTION_NAME = OKLogLevels.FUNCTION.GetName();
		public static readonly System.String PERFORMANCE_NAME = OKLogLevels.PERFORMANCE.GetName();
		
		//construct a table of standard names for the static api
		private static readonly XPHashtable STANDARD_LEVEL_MAP;
		
		static StandardLevelUtils()
		{
			STANDARD_LEVEL_MAP = new XPHashtable(20);
			IOKLogLevel[] stdLevels = OKLogLevels.GetLevels();
			for (int i = 0; i < stdLevels.Length; i++)
			{
				IOKLogLevel level = stdLevels[i];
				// Keys are stored upper-cased, so each lookup key is compared against the
				// upper-case form of a level's name.
				System.String name = XPStringUtility.ToUpperCase(level.GetName());
				STANDARD_LEVEL_MAP.PutElement(name, level);
			}
		}
		
		/// <summary>
		/// The name is used as given, without upper-casing. A lower-case or mixed-case name will
		/// not match any key unless the caller upper-cases it first.
		/// </summary>
		public static IOKLogLevel getStandardLevelByName(System.String levelName)
		{
			return (IOKLogLevel) STANDARD_LEVEL_MAP.GetElement(levelName);
		}
	}
}
