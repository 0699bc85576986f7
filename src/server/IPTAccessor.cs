/*
 * Declares a component that is attached to a document through a property-bag location and an
 * IPTSession by AttachToDocument. It then reports the document's fields, names, image and URL
 * strings and capabilities, and can write an indexing file to a path the caller gives. Field data
 * comes back as jagged object arrays.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAccessor
	{
		void  AttachToDocument(com.dalrilia.openfoundation.util.IXPPropertyBag pBagDocumentLocation, IPTSession pSession);
		
		System.Object[][] GetFields();
		
		System.String GetDocumentImageUUID();
		
		System.String GetURLInfo();
		
		System.String GetFileExtension();
		
		void  WriteIndexingFile(System.String sFullFilePath);
		
		System.String DocumentSummary();
		
		System.String GetSuggestedCardName();
		
		System.String GetName();
		
		System.String GetDescription();
		
		System.String GetAccessorCLSID();
		
		int QueryCapability(int QueryCapability);
		
		System.Object[][] GetCommonFields();
		
		System.String GetImageUUID();
		
		int GetDocumentLocationFormatID();
		
		System.Object[][] GetSuggestedDocumentTypeMapEntries();
	}
}
