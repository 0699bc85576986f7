/*
 * User-profile event built on ManagedEventDelegate. The constructor types it with the namespaced
 * EVENT_USERPROFILE name and records the user id in the user dimension. Each setUserProperty
 * overload writes one upper-cased entry into the AS_DIMENSION_USERPROPERTY table.
 * getDimensionParameter creates that table on first use and returns it on later calls, so
 * properties accumulate in one table.
 */
using com.dalrilia.openfoundation.util;
using System;
namespace com.dalrilia.analytics.openusage
{
	public class UserProfileEventDelegate : ManagedEventDelegate, IUserProfileEvent, IManagedEvent, IASEvent
	{
		/// <summary>
		/// The name is already namespaced, so the null namespace keeps ManagedEventDelegate from
		/// wrapping it a second time.
		/// </summary>
		public UserProfileEventDelegate(String userId) : base(ASEventConstants.EVENT_USERPROFILE, null)
		{
			setUser(userId);
		}
		public virtual void setUserProperty(String name, String value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
		public virtual void setUserProperty(String name, int value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
		public virtual void setUserProperty(String name, long value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
		public virtual void setUserProperty(String name, float value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
		public virtual void setUserProperty(String name, double value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
		public virtual void setUserProperty(String name, XPDateTime value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
		public virtual void setUserProperty(String name, bool value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
		/// <summary>
		/// Takes an XPDateTime, not a long, and stores it as given, by the same path as the
		/// XPDateTime overload of setUserProperty.
		/// </summary>
		public virtual void setLongAsDateUserProperty(String name, XPDateTime value)
		{
			getDimensionParameter("AS_DIMENSION_USERPROPERTY").setDimensionProperty(name, value);
		}
	}
}
