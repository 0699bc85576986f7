using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating a null nominal value was passed to 
	/// Config's set.  The Config needs the default value
	/// to reset the setting to it's nominal state.</summary>
	public class  OKConfigUninitializedSettingException :
				OKConfigException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKConfigUninitializedSettingException() 
		  : base()
		{}
		 
		///<summary>Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKConfigUninitializedSettingException(string error) 
		  : base(error)
		{}

		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKConfigUninitializedSettingException(Exception ex) 
		  : base(ex)
		{}
	} 
} 
