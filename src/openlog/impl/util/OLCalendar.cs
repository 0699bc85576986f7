/*
 * Holds one point in time as year, month, day, hour, minute, second and millisecond fields, fixed
 * at construction and read back through getters, with no validation or normalisation of any field.
 */
namespace com.dalrilia.openlog.impl.util {
    // MIRROR OF JAVA.UTIL.CALENDAR
	public class OLCalendar {
		private int m_year;
		/// <summary>
		/// Read as zero-based: StringUtils.buildDateString adds 1 before printing, so a stored 0
		/// prints as month 1.
		/// </summary>
		private int m_month;
		private int m_day; // 1 through 31
		private int m_hour; // 0 through 23
		private int m_minute;
		private int m_second;
		private int m_millis;

		public OLCalendar(
			int year,
			int month,
			int day,
			int hour,
			int minute,
			int second,
			int millis) {
            m_year = year;
            m_month = month;
            m_day = day;
            m_hour = hour;
            m_minute = minute;
            m_second = second;
            m_millis = millis;
		}
		public virtual int getYear() {
			return m_year;
		}
		public virtual int getMonth() {
			return m_month;
		}
		public virtual int getDay() {
			return m_day;
		}
		public virtual int getHour() {
			return m_hour;
		}
		public virtual int getMinute() {
			return m_minute;
		}
		public virtual int getSecond() {
			return m_second;
		}
		public virtual int getMillis() {
			return m_millis;
		}
	}

}
