/*
 * Contract for free-form events whose values are named at run time: parameters, facts, dimension
 * tables and a user id. In ManagedEventDelegate, parameters and facts share one value store. A
 * name used both as a parameter and as a fact therefore refers to a single value.
 */
using com.dalrilia.openfoundation.util;
using System;
namespace com.dalrilia.analytics.openusage
{
	public interface IManagedEvent : IASEvent
    {
        void setParameter(String parameterName, String value);
        
		void setParameter(String parameterName, int value);
        
		void setParameter(String parameterName, long value);
        
		void setParameter(String parameterName, float value);
        
		void setParameter(String parameterName, double value);
        
		void setParameter(String parameterName, bool value);
        
		void setParameter(String parameterName, XPDateTime value);
        
		void setUser(String userId);
        
		String getUser();
        
		/// <summary>
		/// Returns a wrapper around the table stored under the name, creating and storing an empty
		/// table if none is there.
		/// </summary>
		ManagedDimension getDimensionParameter(String parameterName);
        
		void setLongAsDateParameter(String parameterName, long value);
        
		Object getParameter(String parameterName);
        
		void setFact(String factName, String value);
        
		void setFact(String factName, int value);
        
		void setFact(String factName, long value);
        
		void setFact(String factName, float value);
        
		void setFact(String factName, double value);
        
		void setFact(String factName, XPDateTime value);
        
		void setLongAsDateFact(String factName, long value);
        
		Object getFact(String factName);
        
		int getUserId();
        
		void setUserId(int userId);
    }
}
