using com.dalrilia.openfoundation.io;

namespace com.dalrilia.openkernel.resource
{
	/// <summary>
	/// A temporary file that is deleted once its expiration time has passed.
	/// </summary>
	public interface IOKTempFile
	{
		void Delete();
		bool SetExpirationTime(long expirationTime);
		long GetExpirationTime();
		XPFile GetFile();
		string GetFileName();
		string GetFileExtension();
		long GetSize();
		bool Rename(string fileName, string fileExtension);
	}
}
