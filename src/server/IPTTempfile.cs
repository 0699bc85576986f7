/*
 * A temporary file with a settable directory, name and extension, created and deleted explicitly.
 * It carries a delete-when-done flag and reports its full path and size.
 */
using System ;
using com.dalrilia.openfoundation.io ;
using com.dalrilia.openfoundation.util; 

namespace com.dalrilia.server
{
	public interface IPTTempfile : IPTUnknown
	{
		void Create();
		void Delete(bool bIgnoreDeleteErrors);
		String GetFullPath();
		
		String GetFileExtension();
		void SetFileExtension(String Value);

		String GetFileName();
		void SetFileName(String Value);

		String GetTempDirectory();
		void SetTempDirectory(String Value);

		bool GetDeleteWhenDone();
		void SetDeleteWhenDone(bool Value);

		int GetFileSize();
	}
}
