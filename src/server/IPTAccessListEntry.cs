/*
 * Declares one access-list entry, with a settable name and access level and read-only class ID,
 * object ID and read-only flag.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAccessListEntry : IPTUnknown
	{
		System.String GetName();
		
		void  SetName(System.String Value);
		
		int GetClassID();
		
		int GetObjectID();
		
		int GetAccessLevel();
		
		void  SetAccessLevel(int Value);
		
		bool GetReadOnly();
	}
}
