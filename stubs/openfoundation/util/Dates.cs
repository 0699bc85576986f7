// Stand-in for the foundation library, written from its callers: instants (XPDateTime over DateTime,
// milliseconds since 1970 UTC), calendar fields, time zones, locales and date formats.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using com.dalrilia.openfoundation.internationalization;

namespace com.dalrilia.openfoundation.util
{
	/// <summary>An instant in time. Milliseconds count from 1970-01-01 UTC; the underlying
	/// DateTime is local time.</summary>
	[Serializable]
	public class XPDateTime : IComparable
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private readonly long m_millis;

		/// <summary>Now.</summary>
		public XPDateTime() : this(DateTime.UtcNow) { }

		public XPDateTime(long millis)
		{
			m_millis = millis;
		}

		public XPDateTime(DateTime dt)
		{
			DateTime utc = dt.Kind == DateTimeKind.Utc ? dt : (dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : DateTime.SpecifyKind(dt, DateTimeKind.Local).ToUniversalTime());
			m_millis = (utc.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond;
		}

		/// <summary>Local date and time from its parts (month 1-12).</summary>
		public XPDateTime(int year, int month, int day, int hour, int minute, int second)
			: this(new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local)) { }

		public XPDateTime(int year, int month, int day) : this(year, month, day, 0, 0, 0) { }

		public virtual long GetTimeInMilliSeconds()
		{
			return m_millis;
		}

		public virtual DateTime GetUtcDateTime()
		{
			return new DateTime(Epoch.Ticks + m_millis * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
		}

		/// <summary>The instant as a local DateTime.</summary>
		public virtual DateTime GetUnderlyingObject()
		{
			return GetUtcDateTime().ToLocalTime();
		}

		public virtual bool After(XPDateTime other) { return m_millis > other.m_millis; }
		public virtual bool Before(XPDateTime other) { return m_millis < other.m_millis; }

		public virtual int CompareTo(object o)
		{
			if (o == null) return 1;
			XPDateTime other = o as XPDateTime;
			long m = other != null ? other.m_millis : new XPDateTime(Convert.ToDateTime(o)).m_millis;
			return m_millis.CompareTo(m);
		}

		public override bool Equals(object o)
		{
			XPDateTime other = o as XPDateTime;
			return other != null && other.m_millis == m_millis;
		}

		public override int GetHashCode()
		{
			return m_millis.GetHashCode();
		}

		public override string ToString()
		{
			return GetUnderlyingObject().ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
		}

		public static implicit operator DateTime(XPDateTime d)
		{
			return d.GetUnderlyingObject();
		}

		public static explicit operator XPDateTime(DateTime d)
		{
			return new XPDateTime(d);
		}
	}

	/// <summary>Calendar fields of an instant in a time zone (months 1-12, SUNDAY=1 … SATURDAY=7).
	/// Setting the zone keeps the fields, so they are then read in the new zone.</summary>
	public class XPCalendar
	{
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int WEEK_OF_YEAR = 3;
		public const int DAY_OF_MONTH = 5;
		public const int DATE = 5;
		public const int DAY_OF_YEAR = 6;
		public const int DAY_OF_WEEK = 7;
		public const int HOUR = 10;
		public const int HOUR_OF_DAY = 11;
		public const int MINUTE = 12;
		public const int SECOND = 13;
		public const int MILLISECOND = 14;

		public const int SUNDAY = 1;
		public const int SATURDAY = 7;

		private XPTimeZone m_zone;
		private DateTime m_wall;

		protected XPCalendar(XPTimeZone zone, DateTime wall)
		{
			m_zone = zone;
			m_wall = wall;
		}

		/// <summary>Now, in the local zone.</summary>
		public static XPCalendar GetInstance()
		{
			XPTimeZone zone = new XPTimeZone();
			return new XPCalendar(zone, zone.ToZone(new XPDateTime()));
		}

		public static XPCalendar GetInstance(int year, int month, int day)
		{
			return GetInstance(year, month, day, 0, 0, 0);
		}

		/// <summary>Local calendar at the given fields; fields out of range throw XPIllegalArgumentException.</summary>
		public static XPCalendar GetInstance(int year, int month, int day, int hour, int minute, int second)
		{
			return new XPCalendar(new XPTimeZone(), MakeWall(year, month, day, hour, minute, second));
		}

		private static DateTime MakeWall(int year, int month, int day, int hour, int minute, int second)
		{
			try
			{
				return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Unspecified);
			}
			catch (ArgumentOutOfRangeException e)
			{
				throw new XPIllegalArgumentException("Invalid calendar fields: " + year + "-" + month + "-" + day + " " + hour + ":" + minute + ":" + second, e);
			}
		}

		public virtual int Get(int field)
		{
			switch (field)
			{
				case YEAR: return m_wall.Year;
				case MONTH: return m_wall.Month;
				case WEEK_OF_YEAR: return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(m_wall, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
				case DAY_OF_MONTH: return m_wall.Day;
				case DAY_OF_YEAR: return m_wall.DayOfYear;
				case DAY_OF_WEEK: return (int)m_wall.DayOfWeek + 1;
				case HOUR: return m_wall.Hour % 12;
				case HOUR_OF_DAY: return m_wall.Hour;
				case MINUTE: return m_wall.Minute;
				case SECOND: return m_wall.Second;
				case MILLISECOND: return m_wall.Millisecond;
				default: throw new XPIllegalArgumentException("Unknown calendar field " + field);
			}
		}

		public virtual void Set(int field, int value)
		{
			DateTime w = m_wall;
			switch (field)
			{
				case YEAR: m_wall = MakeWall(value, w.Month, Math.Min(w.Day, DateTime.DaysInMonth(value, w.Month)), w.Hour, w.Minute, w.Second).AddMilliseconds(w.Millisecond); break;
				case MONTH: m_wall = w.AddMonths(value - w.Month); break;
				case DAY_OF_MONTH: m_wall = w.AddDays(value - w.Day); break;
				case DAY_OF_YEAR: m_wall = w.AddDays(value - w.DayOfYear); break;
				case DAY_OF_WEEK: m_wall = w.AddDays(value - ((int)w.DayOfWeek + 1)); break;
				case HOUR: m_wall = w.AddHours(value - w.Hour % 12); break;
				case HOUR_OF_DAY: m_wall = w.AddHours(value - w.Hour); break;
				case MINUTE: m_wall = w.AddMinutes(value - w.Minute); break;
				case SECOND: m_wall = w.AddSeconds(value - w.Second); break;
				case MILLISECOND: m_wall = w.AddMilliseconds(value - w.Millisecond); break;
				default: throw new XPIllegalArgumentException("Unknown calendar field " + field);
			}
		}

		public virtual void Set(int year, int month, int day, int hour, int minute)
		{
			m_wall = MakeWall(year, month, day, hour, minute, m_wall.Second);
		}

		public virtual void Set(int year, int month, int day, int hour, int minute, int second)
		{
			m_wall = MakeWall(year, month, day, hour, minute, second);
		}

		/// <summary>Adds amount (may be negative) to the field, carrying into the larger fields.</summary>
		public virtual void Add(int field, int amount)
		{
			switch (field)
			{
				case YEAR: m_wall = m_wall.AddYears(amount); break;
				case MONTH: m_wall = m_wall.AddMonths(amount); break;
				case WEEK_OF_YEAR: m_wall = m_wall.AddDays(7.0 * amount); break;
				case DAY_OF_MONTH:
				case DAY_OF_YEAR:
				case DAY_OF_WEEK: m_wall = m_wall.AddDays(amount); break;
				case HOUR:
				case HOUR_OF_DAY: m_wall = m_wall.AddHours(amount); break;
				case MINUTE: m_wall = m_wall.AddMinutes(amount); break;
				case SECOND: m_wall = m_wall.AddSeconds(amount); break;
				case MILLISECOND: m_wall = m_wall.AddMilliseconds(amount); break;
				default: throw new XPIllegalArgumentException("Unknown calendar field " + field);
			}
		}

		public virtual XPDateTime GetTime()
		{
			return m_zone.FromZone(m_wall);
		}

		public virtual void SetTime(XPDateTime time)
		{
			m_wall = m_zone.ToZone(time);
		}

		public virtual void SetTimeZone(XPTimeZone zone)
		{
			m_zone = zone ?? new XPTimeZone();
		}
	}

	/// <summary>Formats and parses dates in a locale and time zone, by style (FULL, LONG, MEDIUM,
	/// SHORT) or by a pattern in the letters d, M, y, H, h, m, s, S, a, E, z.</summary>
	public class XPDateFormat
	{
		public const int FULL = 0;
		public const int LONG = 1;
		public const int MEDIUM = 2;
		public const int SHORT = 3;
		public const int DATETIME_SHORT = SHORT;
		public const int DEFAULT = MEDIUM;

		private string m_pattern;
		private CultureInfo m_culture;
		private XPTimeZone m_zone;

		private XPDateFormat(string netPattern, CultureInfo culture, XPTimeZone zone, bool dummy)
		{
			m_pattern = netPattern;
			m_culture = culture;
			m_zone = zone ?? new XPTimeZone();
		}

		private static CultureInfo Culture(XPLocale locale)
		{
			return locale != null ? locale.GetCultureInfo() : CultureInfo.CurrentCulture;
		}

		private static string DatePattern(int style, CultureInfo c)
		{
			DateTimeFormatInfo f = c.DateTimeFormat;
			switch (style)
			{
				case FULL: return f.LongDatePattern;
				case LONG: return f.LongDatePattern.Replace("dddd, ", "").Replace("dddd ", "");
				case MEDIUM: return "MMM d, yyyy".Equals(f.LongDatePattern) ? f.LongDatePattern : f.ShortDatePattern.Replace("MM", "M").Replace("dd", "d");
				default: return f.ShortDatePattern;
			}
		}

		private static string TimePattern(int style, CultureInfo c)
		{
			DateTimeFormatInfo f = c.DateTimeFormat;
			switch (style)
			{
				case FULL:
				case LONG: return f.LongTimePattern + " zzz";
				case MEDIUM: return f.LongTimePattern;
				default: return f.ShortTimePattern;
			}
		}

		public static XPDateFormat GetDateInstance(int style) { return GetDateInstance(style, null, null); }
		public static XPDateFormat GetDateInstance(int style, XPLocale locale) { return GetDateInstance(style, locale, null); }
		public static XPDateFormat GetDateInstance(int style, XPLocale locale, XPTimeZone zone)
		{
			CultureInfo c = Culture(locale);
			return new XPDateFormat(DatePattern(style, c), c, zone, true);
		}

		public static XPDateFormat GetTimeInstance(int style) { return GetTimeInstance(style, null, null); }
		public static XPDateFormat GetTimeInstance(int style, XPLocale locale, XPTimeZone zone)
		{
			CultureInfo c = Culture(locale);
			return new XPDateFormat(TimePattern(style, c), c, zone, true);
		}

		public static XPDateFormat GetDateTimeInstance(int dateStyle, int timeStyle) { return GetDateTimeInstance(dateStyle, timeStyle, null, null); }
		public static XPDateFormat GetDateTimeInstance(int dateStyle, int timeStyle, XPLocale locale, XPTimeZone zone)
		{
			CultureInfo c = Culture(locale);
			return new XPDateFormat(DatePattern(dateStyle, c) + " " + TimePattern(timeStyle, c), c, zone, true);
		}

		/// <summary>Uses a pattern written in the letters of the class summary.</summary>
		public virtual void ApplyPattern(string javaPattern)
		{
			m_pattern = ToNetPattern(javaPattern);
		}

		public virtual string Format(XPDateTime date)
		{
			DateTime wall = m_zone.ToZone(date);
			string pattern = m_pattern;
			if (pattern.IndexOf("zzz", StringComparison.Ordinal) >= 0 || pattern.IndexOf('K') >= 0)
			{
				TimeSpan off = m_zone.GetTimeZoneInfo().GetUtcOffset(date.GetUtcDateTime());
				string z = off == TimeSpan.Zero && m_zone.GetTimeZoneInfo() == TimeZoneInfo.Utc ? "GMT" : (off < TimeSpan.Zero ? "-" : "+") + off.ToString("hh\\:mm");
				pattern = pattern.Replace("zzz", "'" + z + "'").Replace("K", "'" + z + "'");
			}
			return wall.ToString(pattern, m_culture);
		}

		/// <summary>Parses text written in this format; throws XPFormatException when it does not fit.</summary>
		public virtual XPDateTime Parse(string text)
		{
			if (text == null) throw new XPFormatException("Unparseable date: null");
			string t = text.Trim();
			string pattern = m_pattern.Replace(" zzz", "").Replace("zzz", "");
			List<string> patterns = new List<string>();
			patterns.Add(pattern);
			if (pattern.Contains("yyyy")) patterns.Add(pattern.Replace("yyyy", "yy"));
			else if (pattern.Contains("yy")) patterns.Add(pattern.Replace("yy", "yyyy"));
			if (pattern.Contains("tt")) patterns.Add(pattern.Replace("tt", "").Trim());
			DateTime wall;
			if (DateTime.TryParseExact(t, patterns.ToArray(), m_culture, DateTimeStyles.AllowWhiteSpaces, out wall))
				return m_zone.FromZone(wall);
			// lenient: any date/time text of the locale, or of the invariant culture (XPDateTime.ToString)
			if (DateTime.TryParse(t, m_culture, DateTimeStyles.AllowWhiteSpaces, out wall)
				|| DateTime.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out wall))
				return m_zone.FromZone(wall);
			throw new XPFormatException("Unparseable date: \"" + text + "\"");
		}

		/// <summary>Turns a pattern in the letters of the class summary into a .NET format string.</summary>
		internal static string ToNetPattern(string p)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < p.Length)
			{
				char c = p[i];
				if (c == '\'')
				{
					int j = p.IndexOf('\'', i + 1);
					if (j < 0) j = p.Length;
					string lit = p.Substring(i + 1, j - i - 1);
					sb.Append(lit.Length == 0 ? "\\'" : "'" + lit + "'");
					i = j + 1;
					continue;
				}
				int n = 1;
				while (i + n < p.Length && p[i + n] == c) n++;
				switch (c)
				{
					case 'y': sb.Append(n == 2 ? "yy" : "yyyy"); break;
					case 'M': sb.Append(n >= 4 ? "MMMM" : new string('M', n)); break;
					case 'd': sb.Append(n >= 2 ? "dd" : "%d"); break;
					case 'H': sb.Append(n >= 2 ? "HH" : "%H"); break;
					case 'h': sb.Append(n >= 2 ? "hh" : "%h"); break;
					case 'm': sb.Append(n >= 2 ? "mm" : "%m"); break;
					case 's': sb.Append(n >= 2 ? "ss" : "%s"); break;
					case 'S': sb.Append(new string('f', Math.Min(n, 7))); break;
					case 'a': sb.Append("tt"); break;
					case 'E': sb.Append(n >= 4 ? "dddd" : "ddd"); break;
					case 'z':
					case 'Z': sb.Append("zzz"); break;
					default:
						if (char.IsLetter(c)) sb.Append('\'').Append(c, n).Append('\'');
						else if (c == '/' || c == ':' || c == '\\' || c == '%' || c == '"') sb.Append('\\').Append(c, 1).Append(n > 1 ? new string(c, n - 1) : "");
						else sb.Append(c, n);
						break;
				}
				i += n;
			}
			string s = sb.ToString();
			// a lone "%x" is only needed when the whole pattern is that one letter
			if (s.Length > 2) s = s.Replace("%", "");
			return s;
		}
	}
}
