/*
 * Declares registration of IPTAccessor objects and their removal by accessor CLSID string. Lookups
 * for one accessor or for the whole registry return an IPTQueryResult.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAccessorRegistry
	{
		void  Register(IPTAccessor pAccessor);
		
		void  UnRegister(System.String sAccessorCLSID);
		
		IPTQueryResult GetCommonFields(System.String sAccessorCLSID);
		
		IPTQueryResult GetAccessorInfo(System.String sAccessorCLSID);
		
		IPTQueryResult GetRegisteredAccessors();
	}
}
