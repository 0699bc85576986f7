/*
 * Turns each synchronous log message into one delimited text line and writes it to the supplied
 * writer, or to standard output when the writer is null. Columns go date, time, level and
 * component, then server, thread and location only in full mode, then the message text. IsEnabled
 * decides which levels pass, based on the debugging mode.
 */
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log.synchronous;

namespace com.dalrilia.openlog.impl.sender
{
	/**
	 * This is a special synchronous receiver that logs to the provided stream writer
	 * the components are string based so the writer must be a utf-8 character writer.
	 * it is extremely simple and should not be used for message passing
	 *
	 */
	public class DebugSynchronousReceiver : IOKLogSynchReceiver
	{
		/// <summary>
		/// Appended after the message text only in full mode, so each full line ends with this
		/// fixed marker.
		/// </summary>
		private const string MESSAGE_END_TOKEN               = " <ptLogMsgEnd>";

		internal XPOutputStreamWriter m_writer;
		private string m_delimitter                          = "\t";
		private int m_debuggingMode;
		/// <summary>
		/// Starts true; setFull(false) drops the server, thread and location columns and the end
		/// token.
		/// </summary>
		private bool m_full                                  = true;

		public DebugSynchronousReceiver(XPOutputStreamWriter writer, int debuggingMode)
		{
			m_writer                                        = writer;
			m_debuggingMode                                 = debuggingMode;
		}

		public virtual int getDebuggingMode()
		{
			return m_debuggingMode;
		}

		public virtual void setDebuggingMode(int debuggingMode)
		{
			m_debuggingMode                                 = debuggingMode;
		}

		/// <summary>
		/// With the default tab delimiter and full mode off, a message gives the line
		/// "date&lt;TAB&gt;time&lt;TAB&gt;level&lt;TAB&gt;component&lt;TAB&gt;text".
		/// </summary>
		public virtual void ReceiveMessage(IOKLogSynchMessage message)
		{
			string component                                = message.GetComponent();
			string date                                     = message.GetDate();
			string level                                    = message.GetLevel();
			string location                                 = message.GetLocation();
			string thread                                   = message.GetThreadName();
			string def                                      = message.GetMessage();
			string time                                     = message.GetTime();
			string server                                   = message.GetServer();

			XPStringBuilder builder                         = new XPStringBuilder(512);
			builder.Append(date);
			builder.Append(m_delimitter);
			builder.Append(time);
			builder.Append(m_delimitter);
			builder.Append(level);
			builder.Append(m_delimitter);
			builder.Append(component);
			builder.Append(m_delimitter);
			if(m_full)
			{
				builder.Append(server);
				builder.Append(m_delimitter);
				builder.Append(thread);
				builder.Append(m_delimitter);
				builder.Append(location);
				builder.Append(m_delimitter);
			}
		  builder.Append(def);
			if(m_full)
			{
				builder.Append(MESSAGE_END_TOKEN);
			}

			string strLine                                  = builder.ToString();

			// Locking on the writer keeps lines whole when several callers share one writer; the
			// standard-output fallback takes no lock.
			if(null != m_writer)
			{
				lock (m_writer)
				{
					m_writer.WriteLine(strLine);
				}
			}
			else
			{
				XPSystem.Out.WriteLine(strLine);
			}
		}

		public virtual void setDelimitter(string delimitter)
		{
			m_delimitter                                    = delimitter;
		}


		public virtual void setFull(bool b)
		{
			m_full                                          = b;
		}

		/**
		 * This method implements the standard interface method.
		 */
		public virtual bool IsEnabled(com.dalrilia.openkernel.log.IOKLogLevel level)
		{
		  // Levels are compared by reference, so only the shared OKLogLevels instances match here;
		  // FATAL, ERROR and WARN are enabled in every mode.
		  if((object)(com.dalrilia.openkernel.log.OKLogLevels.FATAL) == (object)level)
		  {
			return true;
		  }
		  else if((object)(com.dalrilia.openkernel.log.OKLogLevels.ERROR) == (object)level)
		  {
			return true;
		  }
		  else if((object)(com.dalrilia.openkernel.log.OKLogLevels.WARN) == (object)level)
		  {
			return true;
		  }
		  else if((object)(com.dalrilia.openkernel.log.OKLogLevels.DEBUG) == (object)level)
		  {
			// DEBUG needs mode 3 or higher, while any other level needs mode 2 or higher. So mode
			// 2 enables INFO but not DEBUG, and mode 1 leaves only FATAL, ERROR and WARN.
			return (m_debuggingMode > 2);
		  }

		  return (m_debuggingMode > 1);
		}
	}
}
