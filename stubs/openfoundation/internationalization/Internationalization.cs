// Stand-in for the foundation library, written from its callers: locales, time zones and message
// formatting.
using System;
using System.Collections.Generic;
using System.Globalization;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openfoundation.internationalization
{
	/// <summary>A locale (language and country) over CultureInfo.</summary>
	[Serializable]
	public class XPLocale
	{
		private readonly CultureInfo m_culture;

		/// <summary>Locale by name ("en", "en-US", "en_us"); an unknown name gives the invariant culture.</summary>
		public XPLocale(string name)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			if (name != null)
			{
				try { c = CultureInfo.GetCultureInfo(name.Replace('_', '-')); }
				catch (ArgumentException) { }
			}
			m_culture = c;
		}

		public XPLocale(CultureInfo culture)
		{
			m_culture = culture;
		}

		public static XPLocale GetDefault() { return new XPLocale(CultureInfo.CurrentCulture); }

		public virtual string GetLanguage() { return m_culture.TwoLetterISOLanguageName == "iv" ? "" : m_culture.TwoLetterISOLanguageName; }

		public virtual CultureInfo GetCultureInfo() { return m_culture; }

		public override string ToString() { return m_culture.Name.Replace('-', '_'); }
	}

	/// <summary>A time zone over TimeZoneInfo. The default constructor gives the local zone.</summary>
	[Serializable]
	public class XPTimeZone
	{
		private readonly TimeZoneInfo m_tz;

		public XPTimeZone() : this(TimeZoneInfo.Local) { }

		public XPTimeZone(TimeZoneInfo tz)
		{
			m_tz = tz ?? TimeZoneInfo.Local;
		}

		public static XPTimeZone GetCurrentTimeZone() { return new XPTimeZone(); }

		/// <summary>Zone by id; "GMT"/"UTC" give UTC; an unknown id gives GMT.</summary>
		public static XPTimeZone GetTimeZone(string id)
		{
			if (id == null || id == "GMT" || id == "UTC" || id == "Z") return new XPTimeZone(TimeZoneInfo.Utc);
			try
			{
				return new XPTimeZone(TimeZoneInfo.FindSystemTimeZoneById(id));
			}
			catch (Exception)
			{
				return new XPTimeZone(TimeZoneInfo.Utc);
			}
		}

		/// <summary>Ids of the zones whose standard offset from UTC is the given number of milliseconds.</summary>
		public static string[] GetAvailableTimeZoneNames(long offsetMillis)
		{
			List<string> ids = new List<string>();
			foreach (TimeZoneInfo tz in TimeZoneInfo.GetSystemTimeZones())
				if ((long)tz.BaseUtcOffset.TotalMilliseconds == offsetMillis) ids.Add(tz.Id);
			ids.Sort(StringComparer.Ordinal);
			return ids.ToArray();
		}

		/// <summary>Offset from UTC in milliseconds at the given instant (daylight saving included).</summary>
		public virtual long GetUtcOffset(XPDateTime when)
		{
			return (long)m_tz.GetUtcOffset(when.GetUtcDateTime()).TotalMilliseconds;
		}

		public virtual TimeZoneInfo GetTimeZoneInfo() { return m_tz; }

		/// <summary>The wall-clock time in this zone of an instant.</summary>
		public virtual DateTime ToZone(XPDateTime when)
		{
			return TimeZoneInfo.ConvertTimeFromUtc(when.GetUtcDateTime(), m_tz);
		}

		/// <summary>The instant of a wall-clock time in this zone.</summary>
		public virtual XPDateTime FromZone(DateTime wall)
		{
			DateTime w = DateTime.SpecifyKind(wall, DateTimeKind.Unspecified);
			if (m_tz.IsInvalidTime(w)) w = w.AddHours(1);
			return new XPDateTime(TimeZoneInfo.ConvertTimeToUtc(w, m_tz));
		}
	}

	public sealed class XPResourceManager
	{
		/// <summary>Fills the "{0}" markers of the message.</summary>
		public static string FormatMessage(string message, params object[] args)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, message, args ?? new object[] { null });
		}
	}

}
