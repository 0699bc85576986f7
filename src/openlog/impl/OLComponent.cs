using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog.impl.messages;
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openlog.receiver;

namespace com.dalrilia.openlog.impl
{
	// This represents an actual OpenLog component.

	public class OLComponent : OLCGObject, OpenLogServerComponent
	{
		// General component fields.

		private bool m_runningOnReceiver;
		/// <summary>
		/// Both arrays are indexed by level ID. IDs below their length are standard levels. Any
		/// other ID is a custom flag, kept in m_customFlags under the boxed ID, with its last set
		/// time in milliseconds as the value. A time of 0 means the flag is off.
		/// </summary>
		private long[] m_standardFlagLastSetTimes = new long[OKLogLevels.GetLevels().Length];
		private bool[] m_standardFlagValues = new bool[OKLogLevels.GetLevels().Length];
		private XPHashtable m_customFlags = new XPHashtable(10);
		private Object m_flagsLock = new Object();

		public OLComponent(int objectID, System.String componentName, IApplicationHandle owningApplicationHandle)
		{
			bool forDataDir = false;
			StringUtils.validateOpenLogName(componentName, forDataDir);

			m_objectName = componentName;
			m_owningApplication = owningApplicationHandle.getApplication();
			m_objectID = objectID;
			m_runningOnReceiver = m_owningApplication.isRunningOnReceiver();
		}

		public override bool isComponent()
		{
			return true;
		}

		public override bool isGroup()
		{
			return false;
		}

		// Needed to implement OpenLogServerComponent.

		public virtual OpenLogServer GetServer()
		{
			return getOwningApplication();
		}

		// Following methods for checking and setting the corresponding flags

		public virtual bool IsDebugEnabled()
		{
			return IsEnabled(OKLogLevels.DEBUG);
		}
		public virtual bool IsInfoEnabled()
		{
			return IsEnabled(OKLogLevels.INFO);
		}
		public virtual bool IsWarnEnabled()
		{
			return IsEnabled(OKLogLevels.WARN);
		}
		public virtual bool IsErrorEnabled()
		{
			return IsEnabled(OKLogLevels.ERROR);
		}
		public virtual bool IsFatalEnabled()
		{
			return IsEnabled(OKLogLevels.FATAL);
		}
		public virtual bool IsActionEnabled()
		{
			return IsEnabled(OKLogLevels.ACTION);
		}
		public virtual bool IsFunctionEnabled()
		{
			return IsEnabled(OKLogLevels.FUNCTION);
		}
		public virtual bool IsPerformanceEnabled()
		{
			return IsEnabled(OKLogLevels.PERFORMANCE);
		}

		public virtual bool IsEnabled(IOKLogLevel level)
		{
			int levelID = level.GetID();
			return isFlagSet(levelID);
		}

		public virtual bool IsEnabled(System.String levelName)
		{
			// defineFlag is used here, so querying an unknown level name defines it.
			IOKLogLevel level = m_owningApplication.defineFlag(levelName);
			int levelID = level.GetID();
			return isFlagSet(levelID);
		}

		public virtual void EnableDebug(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.DEBUG, bEnable, sendMessage);
		}
		public virtual void EnableInfo(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.INFO, bEnable, sendMessage);
		}
		public virtual void EnableWarn(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.WARN, bEnable, sendMessage);
		}
		public virtual void EnableError(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.ERROR, bEnable, sendMessage);
		}
		public virtual void EnableFatal(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.FATAL, bEnable, sendMessage);
		}
		public virtual void EnableAction(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.ACTION, bEnable, sendMessage);
		}
		public virtual void EnableFunction(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.FUNCTION, bEnable, sendMessage);
		}
		public virtual void EnablePerformance(bool bEnable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(OKLogLevels.PERFORMANCE, bEnable, sendMessage);
		}
		public virtual void EnableAllLevels(bool bEnable)
		{
			// This sets all standard flags at once. It sends no message to the sender and leaves
			// custom flags unchanged.
			setAllStandardFlags(bEnable);
		}

		// This function enables or disables the specified cutsom logging level, either creating it, or getting the 
		// existing level object.

		public virtual void Enable(System.String strLevel, bool bEnable)
		{
			IOKLogLevel level = m_owningApplication.defineFlag(strLevel);
			bool sendMessage = m_runningOnReceiver;
			setFlag(level, bEnable, sendMessage);
		}

		// This function enables or disables a logging level.

		public virtual void Enable(IOKLogLevel level, bool enable)
		{
			bool sendMessage = m_runningOnReceiver;
			setFlag(level, enable, sendMessage);
		}

		// This function enables a given logging level.  We set the logging flags, but don't send a message
		// to the receiver.  Any message we get FROM the receiver uses this function.

		public override void enableLoggingLevel(IOKLogLevel level, bool enable)
		{
			// Flags set because of a message from the receiver never send a message back.
			bool sendMessage = false;
			setFlag(level, enable, sendMessage);
		}

		// This function clears all flags that haven't been updated in the specified amount of time.
		// returns the number of flags cleared.

		internal virtual int clearExpiredFlags(int expiredSeconds)
		{
			long currentMilli = XPSystem.GetCurrentTimeMilliSec();
			// For example, 60 seconds at a current time of 1,000,000 ms gives an expiry time of
			// 940,000 ms.
			long expiredTime = currentMilli - 1000L*expiredSeconds;
			return clearFlags(expiredTime);
		}

		// This function clears all flags that were set before a given time.

		private int clearFlags(long expiredTime)
		{
			int rc = 0;
			int nLength = m_standardFlagValues.Length;

			lock(m_flagsLock)
			{
				for (int i = 0; i < nLength; i++)
				{
					long lastSetTime = m_standardFlagLastSetTimes[i];

					// A time of 0 marks a flag that is already off, so it is not counted again.
					// Standard flags set exactly at expiredTime are cleared.
					if ((lastSetTime > 0) && (lastSetTime <= expiredTime))
					{
						m_standardFlagLastSetTimes[i] = 0;
						m_standardFlagValues[i] = false;
						rc++;
					}
				}
			}

			lock(m_flagsLock)
			{
				IXPDictionaryEnumerator iterator = m_customFlags.GetEnumerator();

				// There is a concurrent modification exception when modifying a hashtable that is 
				// currently being enumerated.  Therefore, we first get a list of the keys that will
				// have their flags cleared.

				XPArrayList list = new XPArrayList(m_customFlags.GetSize());

				while (iterator.MoveNext())
				{
					IXPDictionaryEntry entry = (IXPDictionaryEntry) iterator.GetCurrentDictionaryEntry();

					Object key = entry.GetKey();
					Object value = entry.GetValue();
					long lastSetTime = value == null ? 0 : XPConvert.ToLong(value);

					// Custom flags are removed only when set strictly before expiredTime.
					if ((lastSetTime > 0) && (lastSetTime < expiredTime))
					{
						list.Add(key);
					}
				}

				int listLength = (null == list) ? 0 : list.GetSize();
				for (int i = 0; i < listLength; i++)
				{
					object o = list.GetElement(i);
					m_customFlags.RemoveElement(o);
					rc++;
				}
			}

			return rc;
		}


		// This function returns the current value of the specified logging flag (either standard or custom).  If
		// the flag is not explicitly set, the default is false.

		private bool isFlagSet(int flagID)
		{
			// IDs below the array length read the standard flag array without taking the lock.
			if (flagID < m_standardFlagValues.Length)
			{
				bool rc = m_standardFlagValues[flagID];

				if (LogLogger.isFullyEnabled())
				{
					String s = "application: '" + m_owningApplication.GetApplicationName() +
						"' component: '" + m_objectName +
						"' flagID: " + flagID +
						" flagValue: " + XPConvert.ToString(rc);
					LogLogger.logMessage(TraceLevels.TRACE, s);
				}

				return rc;
			}

			long lastSetTime = 0;

			lock(m_flagsLock)
			{
				// This is the custom logging flag case

				Object flagID2 = flagID;
				Object o = m_customFlags.GetElement(flagID2);

				if (null != o)
					lastSetTime = XPConvert.ToLong(o);
			}

			// A custom flag is on only while its stored time is above 0. Disabling stores 0 and
			// keeps the key.
			bool rc2 = (lastSetTime > 0);
			return rc2;
		}

		// This function sets the value of the specified logging flag (standard or custom) and (optionally) sends
		// a message to the sender when running on the receiver.

		private void setFlag(IOKLogLevel traceLevel, bool set, bool sendMessage)
		{
			int levelID = traceLevel.GetID();
			// The set time doubles as the on/off state: 0 means off.
			long newFlagSetTime = set ? XPSystem.GetCurrentTimeMilliSec() : 0;
			long oldLastSetTime = 0;

			if (levelID < m_standardFlagValues.Length)
			{
				lock(m_flagsLock)
				{
					oldLastSetTime = m_standardFlagLastSetTimes[levelID];
					m_standardFlagLastSetTimes[levelID] = newFlagSetTime;
					m_standardFlagValues[levelID] = set;
				}
			}
			else
			{
				// This is the custom logging flag case

				long lastTime = newFlagSetTime;
				int id = levelID;
				Object flagID = id;
				Object oldTime;
				lock(m_flagsLock)
				{
					oldTime = m_customFlags.GetElement(flagID);
					m_customFlags.PutElement(flagID, lastTime);
				}

				if (null != oldTime)
					oldLastSetTime = XPConvert.ToLong(oldTime);
			}

			// If we are running on the receiver, we need to notify the sender if the flag transitions from off to on.
			// If we are running on the sender, we don't need to notify the receiver

			if (m_runningOnReceiver && set && (0 == oldLastSetTime) && sendMessage)
			{
				if (LogLogger.isDebugEnabled())
				{
					System.String s = "Sending SET COMPONENT message. App=" + m_owningApplication.GetApplicationName();
					s += " comp=" + GetName();
					s += " flag=" + traceLevel.GetName();
					LogLogger.logMessage(TraceLevels.DEBUG, s);
				}
				
				FilterMessageUtilities.sendFlagSetMessageToSender(this, traceLevel);
			}
		}

		// This function turns all standard logging flags on or off.

		private void setAllStandardFlags(bool set)
		{
			long newFlagSetTime = set ? XPSystem.GetCurrentTimeMilliSec() : 0;
			lock(m_flagsLock)
			{
				for (int i = 0; i < m_standardFlagValues.Length; i++)
				{
					m_standardFlagLastSetTimes[i] = newFlagSetTime;
					m_standardFlagValues[i] = set;
				}
			}
		}
	}
}
