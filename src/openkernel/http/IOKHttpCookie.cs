using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// An HTTP cookie: name, value, domain, path, expiry and secure flag, and the rules for which
	/// URLs it applies to.
	/// </summary>
	public interface IOKHttpCookie
	{
		String TOString();
		String Name();
		void Name(String name);
		void Value(String value);
		String Value();
		bool Secure();
		void Secure(bool bSecure);
		XPDateTime DateExpire();
		void DateExpire(XPDateTime expireDate);
		String Path();
		void Path(String path);
		void Domain(String strDomain);
		String Domain();
		bool Expired();
		bool MoreSpecificThan(IOKHttpCookie that);
		bool DoesApplyTo(IOKUrl url);
		bool IsAcceptableFrom(IOKUrl url);
	}
}
