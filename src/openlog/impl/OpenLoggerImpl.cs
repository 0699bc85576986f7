/*
 * Implements a logger bound to one component and one location string, which turns level-specific
 * calls into log messages. Each public logging call first asks isEnabled whether the component, or
 * any registered synchronous receiver, accepts the level. Only if so does it format the text and
 * pass it to Trace. Trace builds one message, attaches metadata from the owning application's
 * callbacks and sends it on. The message goes to the send manager when the component enables the
 * level, to LogLogger in every case, and to each synchronous receiver that enables the level. The
 * receiver list is the only mutable state; add, remove and clear lock on the instance, while the
 * read paths index into the list without taking that lock.
 */
namespace com.dalrilia.openlog.impl
{
	using System;
	using com.dalrilia.openlog.impl.messages;
	using com.dalrilia.openlog.impl.metadata;
	using com.dalrilia.openlog.impl.sender;
	using com.dalrilia.openlog.impl.util;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openkernel.log;
	using com.dalrilia.openkernel.log.metadata;
	using com.dalrilia.openkernel.log.synchronous;
	
	public class OpenLoggerImpl : OLObject, OpenLogger, IOKLogger
	{
		/// <summary>
		/// Single access point for the component; isEnabled, Trace, ToString and getApplicationName
		/// all go through it, so an override here changes which component gates and tags every
		/// message.
		/// </summary>
		protected virtual OLComponent getComponent()
		{
			return m_component;
		}

		/// <summary>
		/// Prefix joined to the function name by FunctionBegin, so a call with "Load" produces the
		/// text "Entering Function Load".
		/// </summary>
		private const System.String FUNCTION_BEGIN = "Entering Function ";
		/// <summary>
		/// Prefix joined to the function name by FunctionEnd, so a call with "Load" produces the
		/// text "Leaving Function Load".
		/// </summary>
		private const System.String FUNCTION_END = "Leaving Function ";
		
		/// <summary>
		/// Set only in the constructor and never checked there for null. A null here makes
		/// isEnabled return false and makes Trace fail inside its outer catch, so nothing is
		/// logged.
		/// </summary>
		private OLComponent m_component;

		/// <summary>
		/// Copied into every message Trace builds and shown in ToString; it is never read for any
		/// other decision.
		/// </summary>
		private System.String m_strLocation;
		/// <summary>
		/// Holds IOKLogSynchReceiver instances, cast back on every read. Its size is what lets a
		/// level count as enabled even when the component itself disables it.
		/// </summary>
		private XPArrayList m_synchronousReceiverList;

		/// <summary>
		/// Neither argument is validated; a null component only shows up later, when logging or
		/// ToString is used.
		/// </summary>
		public OpenLoggerImpl(OLComponent component, System.String strLocation)
		{
			m_component = component;
			m_strLocation = strLocation;
			// The 100 is only the starting capacity handed to XPArrayList; this class does not cap
			// how many receivers can be added.
			m_synchronousReceiverList = new XPArrayList(100);
			// Names the instance after the construction time in milliseconds, so two loggers built
			// within the same millisecond get the same name.
			m_objectName = "" + XPSystem.GetCurrentTimeMilliSec();
		}
		
		/// <summary>
		/// Registers a receiver that is handed every message of a level it enables, in addition to
		/// the normal send path. A null argument returns before the lock is taken.
		/// </summary>
		public virtual void  AddSynchronousReceiver(IOKLogSynchReceiver receiver)
		{
			if (null == receiver)
			{
				return ;
			}
			
			// The lock on the instance is shared with RemoveSynchronousReceiver and
			// RemoveAllSynchronousReceivers, so those three calls change the list one at a time.
			lock (this)
			{
				if (null != m_synchronousReceiverList)
				{
					m_synchronousReceiverList.Add(receiver);
				}
			}
			
			// Runs outside the lock. It builds an exception only to pass it to
			// LogLogger.printStackTrace, which records where the receiver was registered. This
			// calls ToString, which throws if the component is null.
			if (LogLogger.isDebugEnabled())
			{
				System.Exception e = new System.Exception("Adding synchronous receiver " + receiver + " to " + ToString());
				LogLogger.printStackTrace(4, e);
			}
		}
		
		/// <summary>
		/// Empties the receiver list under the same lock as add and remove. Afterwards a level
		/// counts as enabled only if the component enables it.
		/// </summary>
		public virtual void  RemoveAllSynchronousReceivers()
		{
			lock (this)
			{
				if (null != m_synchronousReceiverList)
				{
					m_synchronousReceiverList.Clear();
				}
			}
		}
		
		/// <summary>
		/// A null argument is ignored. Otherwise the receiver is removed under the lock, and the
		/// caller is not told whether it was in the list.
		/// </summary>
		public virtual void  RemoveSynchronousReceiver(IOKLogSynchReceiver receiver)
		{
			if (null == receiver)
			{
				return ;
			}
			
			lock (this)
			{
				if (null != m_synchronousReceiverList)
				{
					m_synchronousReceiverList.Remove(receiver);
				}
			}
		}

        #region -- Checking for validity of level --
        /// <summary>
        /// All eight Is*Enabled methods below delegate to isEnabled with the matching OKLogLevels
        /// constant. They therefore return true when either the component or any synchronous
        /// receiver accepts that level.
        /// </summary>
        public virtual bool IsActionEnabled()
		{
			return isEnabled(OKLogLevels.ACTION);
		}
		
		public virtual bool IsDebugEnabled()
		{
			return isEnabled(OKLogLevels.DEBUG);
		}
		
		public virtual bool IsErrorEnabled()
		{
			return isEnabled(OKLogLevels.ERROR);
		}
		
		public virtual bool IsFatalEnabled()
		{
			return isEnabled(OKLogLevels.FATAL);
		}
		
		public virtual bool IsFunctionEnabled()
		{
			return isEnabled(OKLogLevels.FUNCTION);
		}
		
		public virtual bool IsInfoEnabled()
		{
			return isEnabled(OKLogLevels.INFO);
		}
		
		public virtual bool IsPerformanceEnabled()
		{
			return isEnabled(OKLogLevels.PERFORMANCE);
		}
		
		public virtual bool IsWarnEnabled()
		{
			return isEnabled(OKLogLevels.WARN);
		}
		
		/// <summary>
		/// Decides whether a level is worth formatting. It returns true when the component enables
		/// the level, or failing that when the first receiver in list order does. For example, with
		/// the component disabling DEBUG and two receivers where only the second enables it, the
		/// loop checks both and returns true on the second.
		/// </summary>
		private bool isEnabled(IOKLogLevel level)
		{
			// A null level prints a stack trace at severity 2 and reports the level as disabled
			// rather than throwing.
			if (null == level)
			{
				System.Exception e = new System.Exception("Invalid parameter: level is NULL");
				LogLogger.printStackTrace(2, e);
				return false;
			}
			
			// Read through the virtual getter, so an overriding subclass decides which component
			// is consulted.
			OLComponent component = getComponent();
			if (null == component)
			{
				System.Exception e = new System.Exception("Invalid parameter: component is NULL");
				LogLogger.printStackTrace(2, e);
				return false;
			}
			
			// The component is asked first, so receivers are only checked when the component says
			// no.
			bool nIsEnabled = component.IsEnabled(level);
			if (nIsEnabled)
			{
				return true;
			}
			
			// The size is taken once before the loop. If the list changes while the loop runs,
			// GetElement may fail, and the catch below then turns that into a false result.
			int nCount = (m_synchronousReceiverList == null)?0:m_synchronousReceiverList.GetSize();
			// Any exception from a receiver's IsEnabled or from the cast is printed and treated as
			// not enabled, so one failing receiver stops the remaining ones from being asked.
			try
			{
				for (int i = 0; i < nCount; i++)
				{
					IOKLogSynchReceiver receiver = (IOKLogSynchReceiver) m_synchronousReceiverList.GetElement(i);
					bool nReceiverEnabled = receiver.IsEnabled(level);
					if (nReceiverEnabled)
					{
						return true;
					}
				}
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			
			return false;
		}
		
		/// <summary>
		/// Used by every logging method. It adds a catch around isEnabled so that an exception in
		/// the level check never reaches the caller and simply suppresses the message.
		/// </summary>
		private bool shouldLog(IOKLogLevel level)
		{
			try
			{
				return isEnabled(level);
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
				return false;
			}
		}
        #endregion

        #region -- debug --
        /// <summary>
        /// Every Debug overload follows the same pattern. It checks the DEBUG level first, so the
        /// arguments are only formatted when someone will receive the result. It then passes the
        /// formatted text to Trace.
        /// </summary>
        public virtual void  Debug(System.String strMessageFormat, bool one, System.Object two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				// StringUtils.FormatMessage gets the format string and the arguments in their
				// original order. Argument one and argument two fill the first and second
				// placeholders.
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, bool one)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, double one, System.Object two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, double one)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, long one, double two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, long one, long two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, long one, System.Object two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, long one)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four, System.Object five)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		/// <summary>
		/// This overload has no arguments, so the text is traced as given and is not passed through
		/// the formatter at all.
		/// </summary>
		public virtual void  Debug(System.String strMessage)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		/// <summary>
		/// The overloads that take an exception format the text first. They then use the
		/// three-argument Trace, which joins the exception to the text before the normal Trace
		/// runs.
		/// </summary>
		public virtual void  Debug(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.DEBUG, strMessage, e);
			}
		}
		
		public virtual void  Debug(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage, e);
			}
		}
		
		public virtual void  Debug(System.Exception e, System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.DEBUG, strMessage, e);
			}
		}
		
		public virtual void  Debug(System.Exception e, System.String strMessage)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				Trace(OKLogLevels.DEBUG, strMessage, e);
			}
		}
		
		/// <summary>
		/// Among the typed overloads, this one and the Object, long, long form accept an object
		/// first and numbers after. Calls that mix an object with long values therefore bind here
		/// rather than to the all-object forms.
		/// </summary>
		public virtual void  Debug(System.String strMessageFormat, System.Object one, long two)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		/// <summary>
		/// This is the largest typed form, taking five long values. Together with the Object
		/// overloads it covers calls of up to five arguments; longer argument lists have no
		/// overload.
		/// </summary>
		public virtual void  Debug(System.String strMessageFormat, long one, long two, long three, long four, long five)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, long one, long two, long three, long four)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, long one, long two, long three)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
		
		public virtual void  Debug(System.String strMessageFormat, System.Object one, long two, long three)
		{
			if (shouldLog(OKLogLevels.DEBUG))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.DEBUG, strMessage);
			}
		}
        #endregion

        #region -- info --
        /// <summary>
        /// The Info overloads have the same shapes as the Debug ones. The only difference is that
        /// they check and trace at the INFO level.
        /// </summary>
        public virtual void  Info(System.String strMessageFormat, bool one, System.Object two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, bool one)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, double one, System.Object two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, double one)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, long one, double two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, long one, long two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, long one, System.Object two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, long one)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four, System.Object five)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		/// <summary>
		/// Like the plain Debug overload, it traces the text unchanged without formatting.
		/// </summary>
		public virtual void  Info(System.String strMessage)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		/// <summary>
		/// The exception reaches Trace only when INFO is enabled, so a disabled level also skips
		/// the exception formatting.
		/// </summary>
		public virtual void  Info(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.INFO, strMessage, e);
			}
		}
		
		public virtual void  Info(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage, e);
			}
		}
		
		public virtual void  Info(System.Exception e, System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.INFO, strMessage, e);
			}
		}
		
		public virtual void  Info(System.Exception e, System.String strMessage)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				Trace(OKLogLevels.INFO, strMessage, e);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, System.Object one, long two)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, long one, long two, long three, long four, long five)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, long one, long two, long three, long four)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, long one, long two, long three)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
		
		public virtual void  Info(System.String strMessageFormat, System.Object one, long two, long three)
		{
			if (shouldLog(OKLogLevels.INFO))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.INFO, strMessage);
			}
		}
        #endregion

        #region -- warn --
        /// <summary>
        /// The Warn overloads repeat the same overload set with the WARN level used both for the
        /// check and for the traced message.
        /// </summary>
        public virtual void  Warn(System.String strMessageFormat, bool one, System.Object two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, bool one)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, double one, System.Object two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, double one)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, long one, double two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, long one, long two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, long one, System.Object two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, long one)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four, System.Object five)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		/// <summary>
		/// The text is passed to Trace unchanged with no placeholder substitution.
		/// </summary>
		public virtual void  Warn(System.String strMessage)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		/// <summary>
		/// Formats the three arguments, then joins the exception to the result through the
		/// three-argument Trace.
		/// </summary>
		public virtual void  Warn(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.WARN, strMessage, e);
			}
		}
		
		public virtual void  Warn(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage, e);
			}
		}
		
		public virtual void  Warn(System.Exception e, System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.WARN, strMessage, e);
			}
		}
		
		public virtual void  Warn(System.Exception e, System.String strMessage)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				Trace(OKLogLevels.WARN, strMessage, e);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, System.Object one, long two)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, long one, long two, long three, long four, long five)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, long one, long two, long three, long four)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, long one, long two, long three)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
		
		public virtual void  Warn(System.String strMessageFormat, System.Object one, long two, long three)
		{
			if (shouldLog(OKLogLevels.WARN))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.WARN, strMessage);
			}
		}
        #endregion

        #region -- error --
        /// <summary>
        /// The Error overloads repeat the same overload set, checking and tracing at the ERROR
        /// level.
        /// </summary>
        public virtual void  Error(System.String strMessageFormat, bool one, System.Object two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, bool one)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, double one, System.Object two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, double one)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, long one, double two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, long one, long two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, long one, System.Object two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, long one)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four, System.Object five)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		/// <summary>
		/// The text is passed to Trace unchanged with no placeholder substitution.
		/// </summary>
		public virtual void  Error(System.String strMessage)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		/// <summary>
		/// Formats the three arguments, then joins the exception to the result through the
		/// three-argument Trace.
		/// </summary>
		public virtual void  Error(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.ERROR, strMessage, e);
			}
		}
		
		public virtual void  Error(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage, e);
			}
		}
		
		public virtual void  Error(System.Exception e, System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.ERROR, strMessage, e);
			}
		}
		
		public virtual void  Error(System.Exception e, System.String strMessage)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				Trace(OKLogLevels.ERROR, strMessage, e);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, System.Object one, long two)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, long one, long two, long three, long four, long five)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, long one, long two, long three, long four)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, long one, long two, long three)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
		
		public virtual void  Error(System.String strMessageFormat, System.Object one, long two, long three)
		{
			if (shouldLog(OKLogLevels.ERROR))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.ERROR, strMessage);
			}
		}
        #endregion

        #region -- fatal --
        /// <summary>
        /// The Fatal overloads repeat the same overload set at the FATAL level. Logging here only
        /// records the message and does not stop the program.
        /// </summary>
        public virtual void  Fatal(System.String strMessageFormat, bool one, System.Object two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, bool one)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, double one, System.Object two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, double one)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, long one, double two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, long one, long two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, long one, System.Object two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, long one)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four, System.Object five)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, System.Object one, System.Object two, System.Object three, System.Object four)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		/// <summary>
		/// The text is passed to Trace unchanged with no placeholder substitution.
		/// </summary>
		public virtual void  Fatal(System.String strMessage)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		/// <summary>
		/// Formats the three arguments, then joins the exception to the result through the
		/// three-argument Trace.
		/// </summary>
		public virtual void  Fatal(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two, System.Object three)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.FATAL, strMessage, e);
			}
		}
		
		public virtual void  Fatal(System.Exception e, System.String strMessageFormat, System.Object one, System.Object two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage, e);
			}
		}
		
		public virtual void  Fatal(System.Exception e, System.String strMessageFormat, System.Object one)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one);
				Trace(OKLogLevels.FATAL, strMessage, e);
			}
		}
		
		public virtual void  Fatal(System.Exception e, System.String strMessage)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				Trace(OKLogLevels.FATAL, strMessage, e);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, System.Object one, long two)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, long one, long two, long three, long four, long five)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four, five);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, long one, long two, long three, long four)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three, four);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, long one, long two, long three)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
		
		public virtual void  Fatal(System.String strMessageFormat, System.Object one, long two, long three)
		{
			if (shouldLog(OKLogLevels.FATAL))
			{
				System.String strMessage = StringUtils.FormatMessage(strMessageFormat, one, two, three);
				Trace(OKLogLevels.FATAL, strMessage);
			}
		}
        #endregion

        #region -- action --
        /// <summary>
        /// ACTION has only this one overload taking a plain string, with no formatting and no
        /// exception form.
        /// </summary>
        public virtual void  Action(System.String strMessage)
		{
			if (shouldLog(OKLogLevels.ACTION))
			{
				Trace(OKLogLevels.ACTION, strMessage);
			}
		}
        #endregion
		
		#region -- function --
		/// <summary>
		/// Records entry into a named function at the FUNCTION level. It is meant to be paired with
		/// FunctionEnd using the same name so the two lines can be matched in the log.
		/// </summary>
		public virtual void  FunctionBegin(System.String strFunctionName)
		{
			if (shouldLog(OKLogLevels.FUNCTION))
			{
				Trace(OKLogLevels.FUNCTION, FUNCTION_BEGIN + strFunctionName);
			}
		}
		
		/// <summary>
		/// This is the closing half of the FunctionBegin pair. The name is joined with no separator
		/// beyond the trailing space in the prefix.
		/// </summary>
		public virtual void  FunctionEnd(System.String strFunctionName)
		{
			if (shouldLog(OKLogLevels.FUNCTION))
			{
				Trace(OKLogLevels.FUNCTION, FUNCTION_END + strFunctionName);
			}
		}
        #endregion

        #region -- performance --
        /// <summary>
        /// Returns the start time that PerformanceEnd expects. It does not check any level, so the
        /// call always costs one clock read.
        /// </summary>
        public virtual long PerformanceBegin()
		{
			return XPSystem.GetCurrentTimeMilliSec();
		}
		
		/// <summary>
		/// Reports how long has passed since the value returned by PerformanceBegin. The clock is
		/// read only if PERFORMANCE is enabled, so a disabled level skips both the read and the
		/// formatting.
		/// </summary>
		public virtual void  PerformanceEnd(System.String strMessage, long lPerformanceBeginTime)
		{
			if (shouldLog(OKLogLevels.PERFORMANCE))
			{
				long lPerformanceEndTime = XPSystem.GetCurrentTimeMilliSec();
				// The difference is in milliseconds. For example, a begin value of 1000 and an end
				// value of 1250 give a cost of 250. A begin value passed from somewhere other than
				// PerformanceBegin gives a meaningless or negative figure.
				long lCost = lPerformanceEndTime - lPerformanceBeginTime;
				System.String strMsgFormat = "{0} took {1} ms.";
				
				// Fills the fixed format with the caller's text and the cost, so "Save" with a
				// cost of 250 becomes "Save took 250 ms.".
				System.String strTraceMessage = StringUtils.FormatMessage(strMsgFormat, strMessage, lCost);
				
				Trace(OKLogLevels.PERFORMANCE, strTraceMessage);
			}
		}
		#endregion
		
		#region -- trace --
		/// <summary>
		/// This is the single delivery path for every level. It builds one message, enriches it
		/// with application metadata, and hands it to the send manager, LogLogger and the
		/// receivers. Anything thrown in here is printed and swallowed, so logging never throws to
		/// the caller.
		/// </summary>
		protected virtual void  Trace(IOKLogLevel level, System.String strMessage)
		{
			try
			{
				OLComponent component = getComponent();
				// A single message object is shared by all three destinations, so metadata added
				// below is visible to each of them.
				OpenLogMessageImpl nextMessage = new OpenLogMessageImpl(level, component, m_strLocation, strMessage);
				
				// A null component throws on this call. The outer catch then prints it, and no
				// destination gets the message.
				SenderApplication app = component.getOwningApplication();
				
				XPArrayList mdCallbacks = null;
				int nCallbackCount = 0;
				// A failure while fetching the callback list is caught on its own, leaving the
				// count at zero. The message is still delivered, just without metadata.
				try
				{
					mdCallbacks = app.getMetadataCallbacks();
					nCallbackCount = (mdCallbacks == null)?0:mdCallbacks.GetSize();
				}
				catch (System.Exception e)
				{
					LogLogger.printStackTrace(2, e);
				}
				
				// Each callback has its own try, so one callback that throws or returns a
				// non-OLMetadata object skips only its own metadata while the rest are still
				// added.
				if (nCallbackCount > 0)
				{
					for (int i = 0; i < nCallbackCount; ++i)
					{
						try
						{
							IOKLogMetadataCallback callback = (IOKLogMetadataCallback) mdCallbacks.GetElement(i);
							OLMetadata otherMetadata = (OLMetadata) callback.GetMetadata();
							nextMessage.addMetadata(otherMetadata);
						}
						catch (System.Exception e)
						{
							LogLogger.printStackTrace(2, e);
						}
					}
				}
				
				// This is checked again here, because isEnabled may have passed only on a
				// receiver's say-so. In that case the message must skip the send manager and reach
				// only the receivers that want it.
				bool nIsLevelEnabled = component.IsEnabled(level);
				if (nIsLevelEnabled)
				{
					// This is the only place a message goes to the send manager, and only for
					// levels the component itself enables.
					OLSendManager.sendLogMessage(app, nextMessage);
				}
				
				// Runs for every traced message whether or not the component enables the level. A
				// message let through only by a receiver is therefore still passed to LogLogger.
				LogLogger.logMessage(3, nextMessage);
				
				// The count is read here without the lock used by add and remove, in the same way
				// as isEnabled reads it.
				int nReceiverCount = (m_synchronousReceiverList == null)?0:m_synchronousReceiverList.GetSize();
				
				// Receivers run in the order they were added. An exception from one goes to the
				// outer catch and ends the loop, so the receivers after it do not get this
				// message.
				for (int i = 0; i < nReceiverCount; i++)
				{
					IOKLogSynchReceiver receiver = (IOKLogSynchReceiver) m_synchronousReceiverList.GetElement(i);
					// Each receiver is filtered on its own setting, independent of the component.
					// A receiver that disables the level is skipped even when the component sends
					// the message.
					if (receiver.IsEnabled(level))
					{
						receiver.ReceiveMessage(nextMessage);
					}
				}
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
		}
		#endregion

		#region -- accessing utilities --
		/// <summary>
		/// Returns the current list size without the lock. A value read while another thread adds
		/// or removes may already be out of date.
		/// </summary>
		public virtual int getNumSynchronousReceivers()
		{
			int nCount = (m_synchronousReceiverList == null)?0:m_synchronousReceiverList.GetSize();
			return nCount;
		}
		
		/// <summary>
		/// Follows component to owning application to name without null checks, so it throws if
		/// either link is missing.
		/// </summary>
		public virtual System.String getApplicationName()
		{
			return getComponent().getOwningApplication().GetApplicationName();
		}
		#endregion

		#region -- misc --
		/// <summary>
		/// Folds the exception into the text through FormatMessageWithException and then uses the
		/// normal Trace. The exception is therefore carried as part of the message string, not as a
		/// separate field.
		/// </summary>
		protected virtual void  Trace(IOKLogLevel level, System.String strMessage, System.Exception e)
		{
			System.String strMsg = StringUtils.FormatMessageWithException(e, strMessage);
			Trace(level, strMsg);
		}
		
		/// <summary>
		/// Builds the base text, then adds the component name and the location. The debug path in
		/// AddSynchronousReceiver uses this to identify the logger.
		/// </summary>
		public override System.String ToString()
		{
			System.String strResult = base.ToString();
			// Throws if the component is null, because GetName is called on it directly.
			strResult = strResult + " component=" + getComponent().GetName();
			strResult = strResult + " location=" + m_strLocation;
			return strResult;
		}
        #endregion
	}
}
