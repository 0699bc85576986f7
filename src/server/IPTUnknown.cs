using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// Base interface that gives access to extended interfaces by name.
	/// </summary>
	public interface IPTUnknown
	{
		// PURPOSE: looks for an extended interface and return its object
		// RETURN: the interface object
		// REMARKS: In our implementation in *Native .cpp, all interface objects
		// are derived from this class, hence all interface objects support GetInterfaces()
		// in C++ client, typically this method is invoked as follows:
		//
		//    spIPTUnknownForGetInterface->GetInterfaces(_T("IPTDataSourceMgr"))->QueryInterface(IID_PPV_ARGS(&spIPTDataSourceMgr));
		//
		Object GetInterfaces(String bstrInterface);
	}
}
