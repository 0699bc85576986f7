using System;
namespace com.dalrilia.openkernel.config
{
	/// <summary> The provider interface describing the actual persistence mechanism.
	/// @design_note Incubated -  This interface will likely change to
	/// add 'list' operations for contexts and components.
	/// </summary>
	public interface IOKConfigProviderInfo
	{
		/// <summary> Gets set of Context URNs that have been deleted</summary>
		System.String[] getContextDeletionRecord();
		
		/// <summary> Reports whether a Context URN has been deleted</summary>
		/// <returns>the answer
		/// </returns>
		bool contextIsDeleted(System.String sContextURN);
		
		/// <summary> Gets set of Component URNs that have been deleted</summary>
		System.String[] getComponentDeletionRecord();
		
		/// <summary> Reports whether a Component URN has been deleted</summary>
		/// <returns>the answer
		/// </returns>
		bool componentIsDeleted(System.String sComponentURN);
	}
}
