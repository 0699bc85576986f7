/*
 * Declares named admin gadget settings that can be added, removed and looked up, with values of
 * several types.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAdminSettings
	{
		/// <summary>
		/// AddAdminGadgetSetting has overloads for string, int, double, XPDateTime and object
		/// values. C# overload resolution picks the most specific one at compile time, so a value
		/// whose static type is object goes to the object overload even when it holds an int.
		/// </summary>
		void  AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, System.String vValue);
		
		void  AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, int vValue);
		
		void  AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, double vValue);
		
		void  AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, com.dalrilia.openfoundation.util.XPDateTime vValue);
		
		void  AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, System.Object vValue);
		
		void  RemoveAdminGadgetSetting(System.String bstrAdminGadgetSetting);
		
		/// <summary>
		/// A lookup takes one setting name, a string array or an object, and each form returns a
		/// jagged object array.
		/// </summary>
		System.Object[][] LookupAdminGadgetSettings(System.String vsaSettings);
		
		System.Object[][] LookupAdminGadgetSettings(System.String[] vsaSettings);
		
		System.Object[][] LookupAdminGadgetSettings(System.Object vsaSettings);
	}
}
