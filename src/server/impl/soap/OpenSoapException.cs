/*
 * Exception for SOAP processing errors; each constructor forwards its message, inner exception or
 * both to the matching XPException constructor.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.soap
{

public class OpenSoapException : XPException
{
  public OpenSoapException()
  {
  }

  public OpenSoapException(String errorMsg, Exception ex) : base(errorMsg, ex)
  {
  }

  public OpenSoapException(String error) : base(error)
  {
  }

  public OpenSoapException(Exception ex) : base(ex)
  {
  }
}

}
