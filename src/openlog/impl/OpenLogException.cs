/*
 * Base exception type for errors raised by the OpenLog implementation.
 */
using System;

namespace com.dalrilia.openlog.impl
{
    public class OpenLogException : Exception
    {
        public OpenLogException(System.String strException) : base(strException)
        {
        }
    }
}
