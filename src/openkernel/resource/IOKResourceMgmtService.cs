/*
 * Sets out how temporary files are started, created with an expiration time, looked up by name and
 * extension, imported, and listed.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.resource
{
	/// <summary>
	/// Creates, finds and expires temporary files.
	/// </summary>
	public interface IOKResourceMgmtService
	{
		void Startup();
		void Shutdown();
		IOKTempFile CreateTempFile();
		/// <summary>
		/// The overloads differ in whether a name, an extension or an expiration time is given.
		/// </summary>
		IOKTempFile CreateTempFile(long expirationTime);
		IOKTempFile CreateTempFile(string tempFileName, string tempFileExtension, long expirationTime);
		IOKTempFile GetTempFile(string tempFileName, string tempFileExtension);
		/// <summary>
		/// Brings an existing file in under a new temporary name and extension.
		/// </summary>
		IOKTempFile ImportTempFile(string importFileName, string tempFileName, string tempFileExtension, long expirationTime);
		IXPEnumerator GetTempFiles();
		int GetNumberOfTempFiles();
	}
}
