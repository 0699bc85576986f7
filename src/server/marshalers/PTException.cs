/*
 * Exception that carries an integer error code beside its message and optional inner exception;
 * the code is -1 until a constructor sets it, and it is prefixed to the message text.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.marshalers
{
	
	public class PTException:XPException
	{
		private int m_Code = - 1;
		
		public PTException(System.String message, int code):this(null, message, code)
		{
		}
		
		public PTException(System.Exception e, System.String message, int code):base(message, e)
		{
			m_Code = code;
		}
		
		public virtual int GetErrorCode()
		{
			return m_Code;
		}
		
		public virtual System.Exception GetNestedException()
		{
			return this.GetInnerException();
		}
		
		public override System.String GetMessage()
		{
			// For code 42 and base message "x", this returns "42 - x".
			return "" + GetErrorCode() + " - " + base.GetMessage();
		}
	}
}
