// Stand-in for the foundation library, written from its callers: result codes and flag values.
namespace com.dalrilia.openfoundation.util
{
	/// <summary>HRESULT-style result codes.</summary>
	public sealed class FoundationHResults
	{
		public const int S_OK = 0;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_ACCESSDENIED = unchecked((int)0x80070005);
		public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
	}

	public sealed class XPErrorCodes
	{
		public const int E_FAIL = FoundationHResults.E_FAIL;
		public const int E_INVALIDARG = FoundationHResults.E_INVALIDARG;
		public const int E_NOTIMPL = FoundationHResults.E_NOTIMPL;
	}

	public sealed class XPExceptionConst
	{
		public const int PT_E_FAIL = FoundationHResults.E_FAIL;
		public const int PT_E_INVALIDARG = FoundationHResults.E_INVALIDARG;
		public const int PT_E_NOTIMPL = FoundationHResults.E_NOTIMPL;
	}

	public sealed class XPExceptionHelper
	{
		public const int E_FAIL = FoundationHResults.E_FAIL;
		public const int E_INVALIDARG = FoundationHResults.E_INVALIDARG;
		public const int E_NOTIMPL = FoundationHResults.E_NOTIMPL;
	}

	/// <summary>Foundation error codes (facility-specific HRESULTs).</summary>
	public enum XPErrorConstants
	{
		XPE_INTERNAL_ERROR = unchecked((int)0x80041001),
		XPE_CLASS_NOT_INITIALIZED = unchecked((int)0x80041002),
		XPE_INVALID_OBJECT_ID = unchecked((int)0x80041003),
		XPE_NOT_IMPLEMENTED = FoundationHResults.E_NOTIMPL
	}

	public sealed class XPBOOL
	{
		public const int XPB_FALSE = 0;
		public const int XPB_TRUE = 1;
	}

	/// <summary>Flags of stored request state.</summary>
	public sealed class XPStateFlags
	{
		public const int XPSTATEFLAG_NONE = 0;
	}
}
