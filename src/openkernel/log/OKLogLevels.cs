/*
 * Eight fixed log levels, IDs 0 to 7, as singletons of a private class, so no others exist.
 */
namespace com.dalrilia.openkernel.log
{
	public class OKLogLevels
	{


		public static readonly IOKLogLevel DEBUG = new LogLevel(0, "Debug");
		public static readonly IOKLogLevel INFO  = new LogLevel(1, "Info");
		public static readonly IOKLogLevel WARN  = new LogLevel(2, "Warning");
		public static readonly IOKLogLevel ERROR = new LogLevel(3, "Error");
		public static readonly IOKLogLevel FATAL = new LogLevel(4, "Fatal");
		public static readonly IOKLogLevel ACTION = new LogLevel(5, "Action");
		public static readonly IOKLogLevel FUNCTION = new LogLevel(6, "Function");
		public static readonly IOKLogLevel PERFORMANCE = new LogLevel(7, "Performance");

		/// <summary>
		/// Must follow the level fields: static initializers run in text order, so placed earlier
		/// it would hold nulls. Each level's index here equals its ID.
		/// </summary>
		private static readonly IOKLogLevel[] m_levels = new IOKLogLevel[]{DEBUG, INFO, WARN, ERROR, FATAL, ACTION, FUNCTION, PERFORMANCE};

		private class LogLevel : IOKLogLevel
		{
			protected int m_id;
			protected System.String m_name;

			internal LogLevel(int id, System.String name)
			{
				m_id = id;
				m_name = name;
			}

			public virtual System.String GetName()
			{
				return m_name;
			}

			public virtual int GetID()
			{
				return m_id;
			}
		}

		public static IOKLogLevel[] GetLevels()
		{
			// Returns the shared array itself, so a caller writing into it changes what every
			// later caller sees.
			return m_levels;
		}
	}
}
