/*
 * Stores string name-value pairs in a hashtable and turns them into one string, with each name and
 * value URL-encoded as UTF-8 and joined by a newline, and the pairs separated by carriage returns.
 * The string constructor parses that same form back into the map. The serialized string is cached,
 * and each method that changes the map clears the cache so that the next toURLEncodedString call
 * rebuilds it.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log.metadata;
using com.dalrilia.openfoundation.web;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openlog.impl.metadata
{
	/// <summary>
	/// OLMetadata was created for the log agent (binary logging).
	/// as a way to transmit name-value pairs.   The data structure
	/// can be turned into a URL encoded string and sent.
	/// 
	/// Not intended for public consumption or use.
	/// </summary>
	public class OLMetadata : IOKLogMetadata
	{
		public OLMetadata(int initialCapacity)
		{
			// Requested capacities below 20 are raised to 20.
			if (initialCapacity < 20) initialCapacity = 20;
			m_map = new XPHashtable(initialCapacity);
			invalidatedCachedString();
		}

		public OLMetadata(string urlEncodedPropertyString)
		{
			// The given string becomes the cache, so toURLEncodedString returns it exactly as
			// passed until the map is changed.
			m_cachedStringValue = urlEncodedPropertyString;

			string[] props = StringUtils.split(urlEncodedPropertyString, PROPERTY_SEPERATOR, 0);
			int length = (null == props ? 0 : props.Length);
			m_map = new XPHashtable(length);
			for (int i=0; i<length; i++)
			{
				string aProp = props[i];
				string[] props2 = StringUtils.split(aProp, NAME_VALUE_SEPERATOR, 2);
				// props2[1] is read without a length check, so each property is expected to
				// contain the name-value separator.
				string name = props2[0];
				string val = props2[1];
				// Decoding happens only after splitting, because URL encoding escapes the carriage
				// return and newline inside names and values, so those never break the separators.
				string realName = XPHttpUtility.UrlDecode(name, "UTF-8");
				string realValue = XPHttpUtility.UrlDecode(val, "UTF-8");
				m_map.PutElement(realName, realValue);
			}
		}

		// Methods implemented from IOKLogMetadata
		public virtual string GetProperty(string name)
		{
			if (null == name) return null;
			return (string) m_map.GetElement(name);
		}

		public virtual int GetIntProperty(string name, int defaultValue)
		{
			string prop = GetProperty(name);
			int intVal = defaultValue;
			try
			{
				// If the conversion throws, the exception is swallowed and defaultValue is
				// returned.
				intVal = XPConvert.ToInteger(prop);
			}
			catch (Exception)
			{
			}
			return intVal;
		}

		// Methods unique to OLMetadata
		public virtual string SetProperty(string name, string value)
		{
			// Validate inputs
			if (null == name) return null;
			// A null name or value stores nothing and leaves the cache intact.
			if (null == value) return null;
			invalidatedCachedString();
			return (string) m_map.PutElement(name, value);
		}
		public virtual string SetIntProperty(string name, int value)
		{
			return SetProperty(name, "" + value);
		}

		public virtual string RemoveProperty(string name)
		{
			// Validate inputs
			if (null == name) return null;
			invalidatedCachedString();
			return (string) m_map.RemoveElement(name);
		}

		public virtual void RemoveAllProperties()
		{
			m_map.Clear();
			invalidatedCachedString();
		}

		public virtual int GetNumProperties()
		{
			return m_map.GetSize();
		}

		public virtual string toURLEncodedString()
		{
			if (null == m_cachedStringValue)
			{
				IXPDictionaryEnumerator mapEnum = m_map.GetEnumerator();
				int mapSize = m_map.GetSize();
				// The capacity is only an estimate of 50 characters per pair plus one spare; for
				// example, 3 pairs give (3+1)*50 = 200.
				int maxCapacity = (mapSize+1)*50;

				XPStringBuilder sb = new XPStringBuilder(maxCapacity);
				Boolean firstElement = true;
				while (mapEnum.MoveNext())
				{
					// Insert Property Seperator between each name=value pair.
					if (!firstElement)
					{
						sb.Append(PROPERTY_SEPERATOR);
					}
					firstElement = false;
					IXPDictionaryEntry entry = mapEnum.GetCurrentDictionaryEntry();
					string name = (string) entry.GetKey();
					string val = (string) entry.GetValue();
					string urlEncodedName = XPHttpUtility.UrlEncode(name, "UTF-8");
					string urlEncodedVal = XPHttpUtility.UrlEncode(val, "UTF-8");
					// Property is urlEncodedName=urlEncodedVal
					sb.Append(urlEncodedName);
					sb.Append(NAME_VALUE_SEPERATOR);
					sb.Append(urlEncodedVal);
				}
				// The result is reused until the next SetProperty, RemoveProperty,
				// RemoveAllProperties or Merge call.
				m_cachedStringValue = sb.ToString();
			}
			return m_cachedStringValue;
		}

		private void invalidatedCachedString()
		{
			m_cachedStringValue = null;
		}

		public virtual void Merge(OLMetadata md)
		{
			if (null == md)
			{
				return;
			}
			XPHashtable map1 = md.getHashtable();
			if (null == map1)
			{
				return;
			}

			int size = map1.GetSize();
			if (0 == size)
			{
				return;
			}

			IXPDictionaryEnumerator mapEnum = map1.GetEnumerator();
			while (mapEnum.MoveNext())
			{
				IXPDictionaryEntry entry = mapEnum.GetCurrentDictionaryEntry();
				string name = (string) entry.GetKey();
				string val = (string) entry.GetValue();
				// An entry already present in this map is overwritten by md's value for the same
				// name.
				m_map.PutElement(name, val);
			}

			invalidatedCachedString();
		}

		private XPHashtable getHashtable()
		{
			return m_map;
		}

		// Instance Variables
		XPHashtable m_map;
		string m_cachedStringValue;
		public const string NAME_VALUE_SEPERATOR = "\n";
		public const string PROPERTY_SEPERATOR = "\r";
	}
}
