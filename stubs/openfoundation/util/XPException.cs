// Stand-in for the foundation library, written from its callers: the base exception and its family.
using System;
using System.Reflection;

namespace com.dalrilia.openfoundation.util
{
	/// <summary>Base exception of the foundation library (Java-style accessors over System.Exception).</summary>
	[Serializable]
	public class XPException : Exception
	{
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_ACCESSDENIED = unchecked((int)0x80070005);
		public const int OK_ERROR = E_FAIL;
		public const int OK_INVALID_ARG = E_INVALIDARG;
		public const int OK_PERMISSION_DENIED = E_ACCESSDENIED;
		public const int OK_OBJECT_LOCKED = -2147205113;
		public const int OK_REMOTE_GROUP_MODIFY = -2147199478;
		public const int INFONET_CIRCULAR_GROUP_HIERARCHY = -2147205083;

		// Set by GetInstance(message, e) on a copy of an existing foundation exception.
		private string m_message;
		private Exception m_inner;
		private bool m_overridden;

		public XPException() : base() { }
		public XPException(string message) : base(message) { }
		public XPException(Exception e) : base(e == null ? null : e.Message, e) { }
		public XPException(string message, Exception e) : base(message, e) { }

		public override string Message
		{
			get { return m_overridden ? m_message : base.Message; }
		}

		/// <summary>The message of this exception (subclasses may decorate it).</summary>
		public virtual string GetMessage()
		{
			return Message;
		}

		public virtual Exception GetInnerException()
		{
			return m_overridden ? m_inner : InnerException;
		}

		public virtual string GetStackTrace()
		{
			return ExceptionToString(this);
		}

		public virtual void PrintStackTrace()
		{
			Console.Error.WriteLine(ExceptionToString(this));
		}

		public virtual void PrintStackTrace(System.IO.TextWriter writer)
		{
			writer.WriteLine(ExceptionToString(this));
		}

		public override string ToString()
		{
			string msg = GetMessage();
			string s = GetType().FullName + (msg != null && msg.Length > 0 ? ": " + msg : "");
			if (StackTrace != null) s += Environment.NewLine + StackTrace;
			Exception inner = GetInnerException();
			if (inner != null) s += Environment.NewLine + " ---> " + inner.ToString();
			return s;
		}

		/// <summary>The exception as a foundation exception: itself if it is one, else wrapped.</summary>
		public static XPException GetInstance(Exception e)
		{
			XPException xe = e as XPException;
			if (xe != null) return xe;
			return new XPException(e);
		}

		/// <summary>A foundation exception with the given message around e. When e is already a
		/// foundation exception its type and its fields (a result code, for example) are kept: the
		/// result is a copy of e carrying the new message, with e as its inner exception.</summary>
		public static XPException GetInstance(string message, Exception e)
		{
			XPException xe = e as XPException;
			if (xe != null)
			{
				XPException copy = (XPException)xe.MemberwiseClone();
				copy.m_message = message;
				copy.m_inner = e;
				copy.m_overridden = true;
				return copy;
			}
			return new XPException(message, e);
		}

		public static XPException GetInstance(string message)
		{
			return new XPException(message);
		}

		/// <summary>Type, message and stack trace of an exception and of its inner exceptions.</summary>
		public static string ExceptionToString(Exception e)
		{
			if (e == null) return "";
			return e.ToString();
		}
	}

	[Serializable] public class XPRuntimeException : XPException
	{
		public XPRuntimeException() { }
		public XPRuntimeException(string message) : base(message) { }
		public XPRuntimeException(Exception e) : base(e) { }
		public XPRuntimeException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPIllegalArgumentException : XPException
	{
		public XPIllegalArgumentException() { }
		public XPIllegalArgumentException(string message) : base(message) { }
		public XPIllegalArgumentException(Exception e) : base(e) { }
		public XPIllegalArgumentException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPIllegalStateException : XPException
	{
		public XPIllegalStateException() { }
		public XPIllegalStateException(string message) : base(message) { }
		public XPIllegalStateException(Exception e) : base(e) { }
		public XPIllegalStateException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPNullPointerException : XPException
	{
		public XPNullPointerException() { }
		public XPNullPointerException(string message) : base(message) { }
		public XPNullPointerException(Exception e) : base(e) { }
		public XPNullPointerException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPNotImplementedException : XPException
	{
		public XPNotImplementedException() { }
		public XPNotImplementedException(string message) : base(message) { }
		public XPNotImplementedException(Exception e) : base(e) { }
		public XPNotImplementedException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPIOException : XPException
	{
		public XPIOException() { }
		public XPIOException(string message) : base(message) { }
		public XPIOException(Exception e) : base(e) { }
		public XPIOException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPFormatException : XPException
	{
		public XPFormatException() { }
		public XPFormatException(string message) : base(message) { }
		public XPFormatException(Exception e) : base(e) { }
		public XPFormatException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPNumberFormatException : XPFormatException
	{
		public XPNumberFormatException() { }
		public XPNumberFormatException(string message) : base(message) { }
		public XPNumberFormatException(Exception e) : base(e) { }
		public XPNumberFormatException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPUnsupportedEncodingException : XPIOException
	{
		public XPUnsupportedEncodingException() { }
		public XPUnsupportedEncodingException(string message) : base(message) { }
		public XPUnsupportedEncodingException(Exception e) : base(e) { }
		public XPUnsupportedEncodingException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPThreadInterruptedException : XPException
	{
		public XPThreadInterruptedException() { }
		public XPThreadInterruptedException(string message) : base(message) { }
		public XPThreadInterruptedException(Exception e) : base(e) { }
		public XPThreadInterruptedException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPEvalException : XPException
	{
		public XPEvalException() { }
		public XPEvalException(string message) : base(message) { }
		public XPEvalException(Exception e) : base(e) { }
		public XPEvalException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPXMLParseException : XPException
	{
		public XPXMLParseException() { }
		public XPXMLParseException(string message) : base(message) { }
		public XPXMLParseException(Exception e) : base(e) { }
		public XPXMLParseException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPXMLLexException : XPXMLParseException
	{
		public XPXMLLexException() { }
		public XPXMLLexException(string message) : base(message) { }
		public XPXMLLexException(Exception e) : base(e) { }
		public XPXMLLexException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPXMLSchemaDefException : XPXMLParseException
	{
		public XPXMLSchemaDefException() { }
		public XPXMLSchemaDefException(string message) : base(message) { }
		public XPXMLSchemaDefException(Exception e) : base(e) { }
		public XPXMLSchemaDefException(string message, Exception e) : base(message, e) { }
	}
	[Serializable] public class XPXMLSchemaComplianceException : XPXMLParseException
	{
		public XPXMLSchemaComplianceException() { }
		public XPXMLSchemaComplianceException(string message) : base(message) { }
		public XPXMLSchemaComplianceException(Exception e) : base(e) { }
		public XPXMLSchemaComplianceException(string message, Exception e) : base(message, e) { }
	}
}
