/*
 * Declares a contract for string-to-string mappings grouped by an integer mapping type: listing
 * and querying them, adding or removing one pair, clearing a type, and building an IPTAccessList
 * from a jagged object array. Initialize takes an IPTSession, and the data source ID has a
 * matching setter and getter.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTACLSyncMap : IPTUnknown
	{
		IPTQueryResult QueryMappedItems(int lACLItemType);
		
		IPTQueryResult QueryMappingsForItem(int lACLItemType, System.String bstrString);
		
		void  AddMapping(int lACLMappingType, System.String bstrFromString, System.String bstrToString);
		
		void  RemoveMapping(int lACLMappingType, System.String bstrFromString, System.String bstrToString);
		
		IPTAccessList GetACL(System.Object[][] vsaACL);
		
		void  Initialize(IPTSession pSession);
		
		void  SetDataSourceID(int Value);
		
		int GetDataSourceID();
		
		IPTQueryResult QueryUnmappedExternalDomains(System.Object[][] vQueryFilter);
		
		void  ClearMappings(int lACLMappingType);
	}
}
