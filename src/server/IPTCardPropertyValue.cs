/*
 * Declares one card property, identified by GetPropertyID, that holds three parallel families of
 * typed accessors: Value, Field value and Override value. Each family offers int, string,
 * XPDateTime, float and double forms, and field and override values also take an object.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTCardPropertyValue : IPTUnknown
	{
		int GetPropertyID();
		
		/// <summary>
		/// GetValueAs* has no setter here; only field and override values are written through this
		/// interface.
		/// </summary>
		int GetValueAsInt();
		
		System.String GetValueAsString();
		
		com.dalrilia.openfoundation.util.XPDateTime GetValueAsXPDateTime();
		
		float GetValueAsFloat();
		
		double GetValueAsDouble();
		
		int GetFieldValueAsInt();
		
		System.String GetFieldValueAsString();
		
		com.dalrilia.openfoundation.util.XPDateTime GetFieldValueAsXPDateTime();
		
		float GetFieldValueAsFloat();
		
		double GetFieldValueAsDouble();
		
		void  SetFieldValue(int Value);
		
		void  SetFieldValue(System.String Value);
		
		void  SetFieldValue(com.dalrilia.openfoundation.util.XPDateTime Value);
		
		void  SetFieldValue(float Value);
		
		void  SetFieldValue(double Value);
		
		void  SetFieldValue(System.Object value);
		
		/// <summary>
		/// The override family adds GetOverrideValueAsObject, which the field family does not have.
		/// GetOverrideEnabled reports a separate bool alongside it.
		/// </summary>
		int GetOverrideValueAsInt();
		
		System.String GetOverrideValueAsString();
		
		com.dalrilia.openfoundation.util.XPDateTime GetOverrideValueAsXPDateTime();
		
		float GetOverrideValueAsFloat();
		
		double GetOverrideValueAsDouble();
		
		System.Object GetOverrideValueAsObject();
		
		void  SetOverrideValue(int Value);
		
		void  SetOverrideValue(System.String Value);
		
		void  SetOverrideValue(com.dalrilia.openfoundation.util.XPDateTime Value);
		
		void  SetOverrideValue(float Value);
		
		void  SetOverrideValue(double Value);
		
		void  SetOverrideValue(System.Object Value);
		
		bool GetOverrideEnabled();
		
		int GetPropertyType();
	}
}
