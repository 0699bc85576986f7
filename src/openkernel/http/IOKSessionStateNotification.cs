using System;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// Told when a session stores a cookie.
	/// </summary>
	public interface IOKSessionStateNotification
	{
		void OnSetCookie(String strSegment, IOKHttpCookie cookie);
	}
}
