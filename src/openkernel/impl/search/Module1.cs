/*
 * Connects managed code to a native search library. It declares native entry points for building
 * queries, requests, analyses and log calls, and implements in managed code the memory-level
 * operations on the native containers those calls use. These containers are strings with an inline
 * buffer, three-pointer vectors of fixed-size records, linked tree nodes and one-word owning
 * holders. The helpers read and write 32-bit words at fixed byte offsets, and pointers are stored
 * as ints, so the offsets and record sizes (4, 8, 12, 16, 64, 68 and 124 bytes) must match the
 * native objects and a 32-bit address space. Vectors keep first, last and end-of-storage words at
 * offsets 4, 8 and 12: counts are derived from them, Allocate sets them, and Tidy and Destroy free
 * the block and zero them. The last part handles module load and unload: a GCHandle slot holds the
 * stage message reported on failure, the counter uo tracks users, and OnAppDomainUnload runs its
 * work at most once until ExitGuard is reset.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using b;
using com.dalrilia.openkernel.impl.search;
using icu_2_6;
using PTSearchUtil;
using std;
using String = PTSearchUtil.String;
using Timer = PTSearchUtil.Timer;

internal partial class Module1
{
	/// <summary>
	/// Guard taken with Interlocked.Exchange in OnAppDomainUnload. Only the call that swaps it from
	/// 0 to 1 runs the unload work, so later unload events do nothing until ResetExitGuard writes 0
	/// again. FixedAddressValueType keeps each of these statics at one fixed address.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitGuard;

	[FixedAddressValueType]
	internal static Progress.State ExitProgress;

	[FixedAddressValueType]
	internal static bool IsInitialized;

	[FixedAddressValueType]
	internal static Progress.State LoadProgress;

	/// <summary>
	/// Must be non-zero for OnAppDomainUnload to act. ResetExitHandlerFlag sets it to 0, which
	/// turns later unload events into no-ops.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitHandlerRegistered;

	[FixedAddressValueType]
	internal static Progress.State ShutdownProgress;

	[FixedAddressValueType]
	internal static Progress.State UnloadProgress;

	/// <summary>
	/// Number of entries the app-domain exit list can hold. _initatexit_app_domain sets it to 32
	/// for a 128-byte block of four-byte entries.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	[FixedAddressValueType]
	internal static ObjectHandle ObjectHolder;

	/// <summary>
	/// Start of the app-domain exit list, stored as the result of _encode_pointer. Readers must
	/// decode it before using it as an address.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End of the used part of the exit list. It starts equal to the begin pointer, which means the
	/// list is empty.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe p* ConstructStdString(p* p0, p* p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void DestroyStdString(p* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe sbyte* GetStdStringChars(p* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe ae* CopyStdObject(ae* p0, ae* p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe p* ConstructStdString(p* p0, sbyte* p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* @new(uint p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe uint ConvertToWideChars(ushort* p0, String* p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	/// <summary>
	/// Native free used by the containers below: Tidy, Destroy, Deallocate and DeleteScalar pass
	/// their element blocks or objects here.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void delete(void* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// Releases a string's out-of-line character buffer. The string teardown helpers call it only
	/// when the capacity word exceeds the length word and the character pointer is not the inline
	/// area at offset 12.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void FreeStringBuffer(void* p0);

	/// <summary>
	/// Called by SetStringLength when the capacity is too small. The size passed is either the
	/// needed length plus one or double the old capacity, whichever is larger.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void GrowString(String* p0, uint p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe exception* ConstructException(exception* p0, exception* p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe exception* ConstructException(exception* p0, sbyte** p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe exception* ConstructException(exception* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void DestroyException(exception* p0);

	/// <summary>
	/// CRT copy that takes a destination size. The copy helpers pass the same byte count for the
	/// destination size and the copy length, and memmove semantics allow the two ranges to overlap.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe uint GetWideLength(String* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe uint ConvertFromWideChars(String* p0, ushort* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateQueryFromStrings(bo* p0, String* p1, String* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe PTNode* CopyPTNode(PTNode* p0, PTNode* p1);

	/// <summary>
	/// The bool parameters in these declarations are marshaled as one byte (U1), to match a
	/// one-byte native bool.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe Timer* ConstructTimer(Timer* p0, uint p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void DestroyTimer(Timer* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateBlankQuery(bo* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateBaseQuery(bo* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe eb* CreateCheckpointRequest(eb* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ek* CreateClusterAnalysis(ek* p0, x* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void SetClusterThreshold(CRFClusterAnalysis* p0, float p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void SetClusterWeight(CRFClusterAnalysis* p0, float p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe IRFConnectionFactory* GetDefaultConnectionFactory();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ep* CreateClusterStatusRequest(ep* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern unsafe bool IsValidName(String* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ex* CreateDocSet(ex* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateFieldQuery(bo* p0, String* p1, String* p2, String* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateFieldMatchQuery(bo* p0, String* p1, String* p2, String* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateFieldExistsQuery(bo* p0, String* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateGreaterThanQuery(bo* p0, String* p1, float p2, [MarshalAs(UnmanagedType.U1)] bool p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateLessThanQuery(bo* p0, String* p1, float p2, [MarshalAs(UnmanagedType.U1)] bool p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateRangeQuery(bo* p0, String* p1, float p2, [MarshalAs(UnmanagedType.U1)] bool p3, float p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ft* CreateIndexRequest(ft* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateGreaterThanQuery(bo* p0, String* p1, int p2, [MarshalAs(UnmanagedType.U1)] bool p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateLessThanQuery(bo* p0, String* p1, int p2, [MarshalAs(UnmanagedType.U1)] bool p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateRangeQuery(bo* p0, String* p1, int p2, [MarshalAs(UnmanagedType.U1)] bool p3, int p4, [MarshalAs(UnmanagedType.U1)] bool p5);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe IndexRecordID* ConstructIndexRecordId(IndexRecordID* p0, uint p1, uint p2, uint p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void DestroyBaseQuery(CRFBaseQuery* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe CRFBaseQuery* ConstructBaseQuery(CRFBaseQuery* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateKeywordQuery(bo* p0, String* p1, String* p2, String* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ge* CreateLogAnalysisRequest(ge* p0, IRFConnection* p1, Date p2, Date p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe gn* CreateMappingDocSet(gn* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe gp* CreateMappingIndexRequest(gp* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe gr* CreateMappingQueryRequest(gr* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe CRFModifiedQuery* ConstructModifiedQuery(CRFModifiedQuery* p0, bo* p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe String* NumberToString(String* p0, uint p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe String* NumberToString(String* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int GetNodeType(PTNode* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe IndexRecordID* GetFirstRecordId(PTNode* p0, IndexRecordID* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe IndexRecordID* GetLastRecordId(PTNode* p0, IndexRecordID* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe CRFNotQuery* ConstructNotQuery(CRFNotQuery* p0, bo* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ek* CreateNumericAnalysis(ek* p0, x* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ek* CreateNumericAnalysis(ek* p0, String* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe gw* CreatePingRequest(gw* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe gx* CreateProfileQuery(gx* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int GetUnicodeLength(UnicodeString* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe ushort* GetUnicodeBuffer(UnicodeString* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe hc* ExtractProperties(hc* p0, String* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe hg* CreatePurgeRequest(hg* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe hj* CreateQueryRequest(hj* p0, IRFConnection* p1, IRFQuery* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ek* CreateRangeAnalysis(ek* p0, x* p1, x* p2, [MarshalAs(UnmanagedType.U1)] bool p3, int p4, [MarshalAs(UnmanagedType.U1)] bool p5, [MarshalAs(UnmanagedType.U1)] bool p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ek* CreateRangeAnalysis(ek* p0, String* p1, x* p2, [MarshalAs(UnmanagedType.U1)] bool p3, int p4, [MarshalAs(UnmanagedType.U1)] bool p5, [MarshalAs(UnmanagedType.U1)] bool p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe CRFRfxSender* ConstructRfxSender(CRFRfxSender* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void DestroyRfxSender(CRFRfxSender* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int RfxSend(CRFRfxSender* p0, String* p1, String* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int RfxSendName(CRFRfxSender* p0, String* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int RfxSendAlternate(CRFRfxSender* p0, String* p1, String* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int RfxSendOther(CRFRfxSender* p0, String* p1, String* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ek* CreateSortedAnalysis(ek* p0, x* p1, int p2, [MarshalAs(UnmanagedType.U1)] bool p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5, String* p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ek* CreateSortedAnalysis(ek* p0, String* p1, int p2, [MarshalAs(UnmanagedType.U1)] bool p3, [MarshalAs(UnmanagedType.U1)] bool p4, [MarshalAs(UnmanagedType.U1)] bool p5, String* p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateScopedQuery(bo* p0, String* p1, String* p2, String* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void DestroySearchBoxQuery(CRFSearchBoxQuery* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bm* GetFieldMap(CRFSearchBoxQuery* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void SetFieldMapEntry(CRFSearchBoxQuery* p0, String* p1, bm* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bm* GetFieldMapEntry(CRFSearchBoxQuery* p0, String* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void SetDefaultFieldMap(CRFSearchBoxQuery* p0, bm* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bm* GetDefaultFieldMap(CRFSearchBoxQuery* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ic* CreateSetNodeStatusRequest(ic* p0, IRFConnection* p1, String* p2, String* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe IRFConnectionFactory* CreateConnectionFactory(String* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ih* CreateSoftResetRequest(ih* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe il* CreateStatusRequest(il* p0, IRFConnection* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ip* CreateTaggedOrQuery(ip* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe bo* CreateTextQuery(bo* p0, String* p1, String* p2, String* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe String* RecordIdToString(IndexRecordID* p0, String* p1);

	/// <summary>
	/// Logging entry used by WriteTrace. Its arguments are the component id, the trace level, the
	/// message characters, the source file name and the line number.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void ExLog(int p0, int p1, sbyte* p2, sbyte* p3, int p4);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int ExDefineComponent(sbyte* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int DefineLogComponent(String* p0);

	/// <summary>
	/// Queried by IsTraceEnabled. A non-zero result means the given level is on for the component.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern int ExGetFlag(int p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int InitializeLogging(sbyte* p0, sbyte* p1, String* p2);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void ExInit(sbyte* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void* _getFiberPtrId();

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _amsg_exit(int p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern void __security_init_cookie();

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// Raises the load failure in InitializeModule. It receives the stage message read from the
	/// handle slot and the caught exception, or null for a non-Exception throw.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowModuleLoadException(string p0, Exception p1);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowModuleLoadException(string p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ReportModuleLoadFailure();

	/// <summary>
	/// Used by CleanupOnLoadFailure when the cleanup itself throws. It carries both the original
	/// load failure and the cleanup exception.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowNestedModuleLoadException(Exception p0, Exception p1);

	/// <summary>
	/// Receives OnAppDomainUnload in RegisterUnloadEvents.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void RegisterModuleUninitializer(EventHandler p0);

	/// <summary>
	/// Called from OnNativeExit only while uw is set. Native startup state is then set back to
	/// uninitialized.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _cexit();

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void terminate();

	/// <summary>
	/// Encodes the exit-list addresses in both at-exit setup methods. _decode_pointer is the
	/// reverse operation.
	/// </summary>
	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* _encode_pointer(void* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* _decode_pointer(void* p0);

	[DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encoded_null();

	/// <summary>
	/// Placement form of new: returns the given address unchanged and allocates nothing, so the
	/// caller constructs into memory it already owns. The size argument is ignored.
	/// </summary>
	internal static unsafe void* @new(uint size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Returns the characters of the native string stored 12 bytes into the exception object, using
	/// GetStdStringChars. The pointer stays owned by the exception object.
	/// </summary>
	internal static unsafe sbyte* GetExceptionMessage(logic_error* self)
	{
		return GetStdStringChars((p*)((nint)self + 12));
	}

	/// <summary>
	/// Puts a string into its empty state: length word 0, capacity word 52, character pointer aimed
	/// at the inline area at offset 12, and a zero byte written there. Nothing is freed first, so
	/// call it only on raw memory or on a string that holds no heap buffer.
	/// </summary>
	internal static unsafe void InitEmptyString(String* self)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 52;
		// The string helpers in this file share one layout: word 0 is the character pointer,
		// offset 4 the length, offset 8 the capacity, and inline characters start at offset 12.
		String* buffer = (String*)((nint)self + 12);
		*(int*)self = (int)buffer;
		*(sbyte*)buffer = 0;
	}

	/// <summary>
	/// Same empty initialization as InitEmptyString, but returns self so it can be used as a
	/// constructor.
	/// </summary>
	internal static unsafe String* ConstructString(String* self)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 52;
		String* buffer = (String*)((nint)self + 12);
		*(int*)self = (int)buffer;
		*(sbyte*)buffer = 0;
		return self;
	}

	[SpecialName]
	internal static unsafe String* ConstructString(String* self, String* @string)
	{
		String* buffer;
		// The branch depends on whether the source's capacity word exceeds its length. If it does,
		// self starts empty and vx copies the characters. If it does not and the length is
		// positive, self takes the source's character pointer and length, and stores length plus
		// the source capacity word as its capacity. For example, length 5 with capacity word 5
		// gives capacity 10. A zero length gives an empty string.
		uint length = (uint)(*(int*)((nint)@string + 4));
		if ((uint)(*(int*)((nint)@string + 8)) > length)
		{
			*(int*)((nint)self + 4) = 0;
			*(int*)((nint)self + 8) = 52;
			buffer = (String*)((nint)self + 12);
			*(int*)self = (int)buffer;
			*(sbyte*)buffer = 0;
			// Copies length characters from the source's character pointer into the fresh inline
			// buffer of self.
			vx(self, (sbyte*)(*(int*)@string), length);
		}
		else if (length > 0)
		{
			*(int*)self = *(int*)@string;
			*(int*)((nint)self + 4) = *(int*)((nint)@string + 4);
			*(int*)((nint)self + 8) = *(int*)((nint)@string + 4) + *(int*)((nint)@string + 8);
		}
		else
		{
			*(int*)((nint)self + 4) = 0;
			*(int*)((nint)self + 8) = 52;
			// Reached when the source has zero length and its capacity word is not above its
			// length. Self ends up empty, using the inline buffer.
			buffer = (String*)((nint)self + 12);
			*(int*)self = (int)buffer;
			*(sbyte*)buffer = 0;
		}
		return self;
	}

	/// <summary>
	/// Frees the character buffer only when the capacity word exceeds the length word and the
	/// pointer is not the inline area at offset 12. An inline string needs nothing released. The
	/// string object's own memory belongs to the caller.
	/// </summary>
	internal static unsafe void DestroyString(String* self)
	{
		if ((uint)(*(int*)((nint)self + 8)) > (uint)(*(int*)((nint)self + 4)))
		{
			uint buffer = (uint)(*(int*)self);
			if ((nint)buffer != (nint)self + 12)
			{
				FreeStringBuffer((void*)buffer);
			}
		}
	}

	/// <summary>
	/// Sets the length word, growing the buffer first when needed. Only the length word is updated
	/// and no terminator is written here, so callers must set the character at newLength
	/// themselves.
	/// </summary>
	internal static unsafe void SetStringLength(String* self, uint newLength)
	{
		// Room for a terminator: a length of n needs a capacity of n + 1.
		uint required = newLength + 1;
		uint doubled;
		uint capacity = (uint)(*(int*)((nint)self + 8));
		if (capacity < required)
		{
			// Growth is at least doubling. With capacity 52 and newLength 60, required is 61 and
			// doubled is 104, so GrowString gets 104. With newLength 200, required 201 exceeds
			// 104, so GrowString gets 201.
			doubled = capacity * 2;
			if (doubled < required)
			{
				GrowString(self, required);
			}
			else
			{
				GrowString(self, doubled);
			}
		}
		*(int*)((nint)self + 4) = (int)newLength;
	}

	/// <summary>
	/// Appends every character of the source, taking its pointer from word 0 and its length from
	/// offset 4, through vx. The result is whatever vx returns.
	/// </summary>
	internal static unsafe String* AppendString(String* self, String* @string)
	{
		return vx(self, (sbyte*)(*(int*)@string), (uint)(*(int*)((nint)@string + 4)));
	}

	/// <summary>
	/// Copies the three 32-bit words at offsets 4, 8 and 12 and leaves word 0 of the target as it
	/// is. IndexRecordIdEquals compares exactly these three words.
	/// </summary>
	internal static unsafe void CopyIndexRecordId(IndexRecordID* self, IndexRecordID* tid)
	{
		*(int*)((nint)self + 4) = *(int*)((nint)tid + 4);
		*(int*)((nint)self + 8) = *(int*)((nint)tid + 8);
		*(int*)((nint)self + 12) = *(int*)((nint)tid + 12);
	}

	/// <summary>
	/// Returns the character pointer stored at offset 12 of the exception object, without copying.
	/// </summary>
	internal static unsafe sbyte* GetApiExceptionMessage(ERFAPIException* self)
	{
		return (sbyte*)(*(int*)((nint)self + 12));
	}

	/// <summary>
	/// Empty vector: the first, last and end-of-storage words at offsets 4, 8 and 12 are all zero.
	/// Every count helper here treats a zero first pointer as zero elements.
	/// </summary>
	internal static unsafe r* ConstructVector(r* self)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		return self;
	}

	/// <summary>
	/// Frees the element block if there is one and zeroes all three pointers, so a second call
	/// finds nothing to free and the vector reads as empty. The elements are 4-byte values, so
	/// nothing is released per element.
	/// </summary>
	internal static unsafe void Destroy(r* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// Replaces the contents of self with a copy of _Right's 4-byte elements. It reuses the current
	/// elements, then the spare capacity, and allocates a new block only when the source is larger
	/// than the capacity. Returns self.
	/// </summary>
	internal static unsafe r* Assign(r* self, r* _Right)
	{
		// Assigning a vector to itself leaves it untouched.
		if (self != _Right)
		{
			uint sourceFirst = (uint)(*(int*)((nint)_Right + 4));
			int sourceLast = 0;
			int sourceCount = 0;
			if (sourceFirst != 0)
			{
				sourceLast = *(int*)((nint)_Right + 8);
				// Element count from the byte distance: 12 bytes between first and last give 12 >>
				// 2 = 3 elements.
				sourceCount = sourceLast - (int)sourceFirst >> 2;
			}
			// An empty source calls xb on self, and nothing is copied.
			if (sourceCount == 0)
			{
				xb(self);
			}
			else
			{
				uint first = (uint)(*(int*)((nint)self + 4));
				int count;
				if (first == 0)
				{
					count = 0;
				}
				else
				{
					count = *(int*)((nint)self + 8) - (int)first >> 2;
				}
				// First case, the source fits in the current elements: they are overwritten and
				// last moves to first + 4 × source count. The old tail beyond last stays allocated
				// but unused.
				if ((uint)sourceCount <= (uint)count)
				{
					CopyElements((uint*)sourceFirst, (uint*)sourceLast, (uint*)first);
					uint rightFirst = (uint)(*(int*)((nint)_Right + 4));
					int rightCount;
					if (rightFirst == 0)
					{
						rightCount = 0;
					}
					else
					{
						rightCount = *(int*)((nint)_Right + 8) - (int)rightFirst >> 2;
					}
					*(int*)((nint)self + 8) = rightCount * 4 + *(int*)((nint)self + 4);
				}
				else
				{
					int capacity;
					if (first == 0)
					{
						capacity = 0;
					}
					else
					{
						capacity = *(int*)((nint)self + 12) - (int)first >> 2;
					}
					// Second case, the source fits in the capacity: the part covering the current
					// count is overwritten in place, and the rest is appended after the old last.
					// With 2 current elements, capacity 4 and a 3-element source, middle is the
					// source first + 8. Two elements are overwritten, one is written at first + 8,
					// and last becomes first + 12.
					if ((uint)sourceCount <= (uint)capacity)
					{
						uint* middle = (uint*)(GetCount(self) * 4u + sourceFirst);
						CopyElements((uint*)sourceFirst, middle, (uint*)first);
						*(int*)((nint)self + 8) = (int)UncheckedCopy(self, middle, (uint*)(*(int*)((nint)_Right + 8)), (uint*)(*(int*)((nint)self + 8)));
					}
					else
					{
						// Third case, the source exceeds the capacity: the old block is freed,
						// then Allocate zeroes the pointers and gets a block sized to the source
						// count. All elements are copied into it and last is set after them.
						if (first != 0)
						{
							delete((void*)first);
						}
						// Allocate returns false only for a zero count, and the empty-source case
						// was already handled above.
						if (Allocate(self, GetCount(_Right)))
						{
							*(int*)((nint)self + 8) = (int)UncheckedCopy(self, (uint*)(*(int*)((nint)_Right + 4)), (uint*)(*(int*)((nint)_Right + 8)), (uint*)(*(int*)((nint)self + 4)));
						}
					}
				}
			}
		}
		return self;
	}

	/// <summary>
	/// One-word owning holder: word 0 is the held pointer. Release gives it back and zeroes the
	/// word.
	/// </summary>
	internal static unsafe u* ConstructHolder(u* self, IRFIndexResponse* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	[SpecialName]
	internal static unsafe u* ConstructHolder(u* self, u* _Right)
	{
		// Takes ownership from _Right: reads its pointer, zeroes _Right, then stores the pointer
		// in self, so afterwards only self holds it.
		IRFIndexResponse* held = (IRFIndexResponse*)(*(int*)_Right);
		*(int*)_Right = 0;
		*(int*)self = (int)held;
		return self;
	}

	/// <summary>
	/// Computed from the end-of-storage word at offset 12, not the last word at offset 8, so the
	/// result is the number of 4-byte slots allocated. For example, 16 bytes between first and end
	/// give 4.
	/// </summary>
	internal static unsafe uint GetSize(r* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int size;
		if (first == 0)
		{
			size = 0;
		}
		else
		{
			size = *(int*)((nint)self + 12) - (int)first >> 2;
		}
		return (uint)size;
	}

	/// <summary>
	/// Iterators are single words holding an element address. Begin copies first (offset 4) and end
	/// copies last (offset 8).
	/// </summary>
	internal static unsafe j* GetBegin(r* self, j* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe j* GetEnd(r* self, j* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// Elements in use: (last − first) &gt;&gt; 2, or 0 when no block is allocated.
	/// </summary>
	internal static unsafe uint GetCount(r* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 2;
		}
		return (uint)count;
	}

	/// <summary>
	/// Resets all three pointers before anything else, so it does not free a block the vector
	/// already holds; the caller must release it first, as Assign does. A zero capacity returns
	/// false and leaves the vector empty.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(r* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		// The cap 1073741823 keeps the byte size within 32 bits: 1073741823 × 4 = 4294967292. A
		// larger request calls xm before any allocation.
		if (1073741823 < _Capacity)
		{
			xm();
		}
		// The block comes from xn for the requested count. First and last both point at its start,
		// so the vector is still empty, and end points capacity × 4 bytes further on.
		uint* buffer = xn((z*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	/// <summary>
	/// The elements are plain 4-byte values, so there is no per-element teardown.
	/// </summary>
	internal static unsafe void DestroyRange(r* self, uint* _First, uint* _Last)
	{
	}

	/// <summary>
	/// Same steps as Destroy: free the block if present, then zero first, last and end.
	/// </summary>
	internal static unsafe void Tidy(r* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// These allocator types hold no state, so their constructors and copy constructors just return
	/// self.
	/// </summary>
	internal static unsafe ac* ConstructAllocator(ac* self, z* _Al)
	{
		return self;
	}

	internal static unsafe z* ConstructAllocator(z* self)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe z* ConstructAllocator(z* self, z* other)
	{
		return self;
	}

	/// <summary>
	/// Frees the block with delete. The count is not needed for that.
	/// </summary>
	internal static unsafe void Deallocate(z* self, uint* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Returns the held pointer and zeroes the holder, so the caller now owns the object and the
	/// holder is left empty.
	/// </summary>
	internal static unsafe IRFIndexResponse* Release(u* self)
	{
		IRFIndexResponse* held = (IRFIndexResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe k* GetBegin(r* self, k* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe k* GetEnd(r* self, k* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// Same limit that Allocate checks for 4-byte elements.
	/// </summary>
	internal static unsafe uint GetMaxSize(r* self)
	{
		return 1073741823u;
	}

	internal static unsafe j* ConstructIterator(j* self, uint* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(z* self)
	{
		return 1073741823u;
	}

	/// <summary>
	/// Compares only the stored addresses. Two iterators are equal only when they point at the same
	/// element.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(j* self, j* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe k* ConstructIterator(k* self, uint* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(j* self, j* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Copies the 4-byte elements in [first, last) to dest with one memmove_s call and returns dest
	/// advanced past the copied bytes. Three elements move 12 bytes and return dest + 12. An empty
	/// range copies nothing and returns dest.
	/// </summary>
	internal static unsafe uint* CopyElements(uint* _First, uint* _Last, uint* _Dest)
	{
		int count = (int)((nint)_Last - (nint)_First >> 2);
		int byteCount = count * 4;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (uint*)end;
	}

	/// <summary>
	/// Same copy as CopyElements; self is not read. Assign stores the returned end address as the
	/// new last pointer.
	/// </summary>
	internal static unsafe uint* UncheckedCopy(r* self, uint* _First, uint* _Last, uint* _Ptr)
	{
		uint count = (uint)(int)((nint)_Last - (nint)_First >> 2);
		int byteCount = (int)count * 4;
		nint end = byteCount + (nint)_Ptr;
		if (count > 0)
		{
			memmove_s((void*)_Ptr, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (uint*)end;
	}

	internal static unsafe void DestroyElements(uint* _First, uint* _Last, z* _Al)
	{
	}

	/// <summary>
	/// The tag helpers below only return a default tag or self. They select overloads and do no
	/// work.
	/// </summary>
	internal static unsafe random_access_iterator_tag* GetIteratorCategory(random_access_iterator_tag* self, uint** first, uint** last)
	{
		return self;
	}

	internal static unsafe _Scalar_ptr_iterator_tag GetScalarCategory(uint** first, uint** last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Tag-taking overload that does the same memmove_s copy as the three-argument form.
	/// </summary>
	internal static unsafe uint* CopyElements(uint* _First, uint* _Last, uint* _Dest, random_access_iterator_tag iteratorCategory, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCategory)
	{
		int count = (int)((nint)_Last - (nint)_First >> 2);
		int byteCount = count * 4;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (uint*)end;
	}

	/// <summary>
	/// Copies into raw storage. The elements are plain 4-byte values, so moving their bytes with
	/// memmove_s takes the place of constructing each one.
	/// </summary>
	internal static unsafe uint* UninitializedCopy(uint* _First, uint* _Last, uint* _Dest, z* _Al)
	{
		uint count = (uint)(int)((nint)_Last - (nint)_First >> 2);
		int byteCount = (int)count * 4;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (uint*)end;
	}

	internal static unsafe void DestroyElements(uint* _First, uint* _Last, z* _Al, _Scalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(j* iterator, uint** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe uint* UninitializedCopy(uint* _First, uint* _Last, uint* _Dest, z* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCategory)
	{
		uint count = (uint)(int)((nint)_Last - (nint)_First >> 2);
		int byteCount = (int)count * 4;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (uint*)end;
	}

	/// <summary>
	/// Writes the 4-byte value at _Val into _Ptr. A null target is skipped without error.
	/// </summary>
	internal static unsafe void ConstructElement(z* self, uint* _Ptr, uint* _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(z* self, uint* _Ptr)
	{
	}

	internal static unsafe uint* Dereference(j* self)
	{
		return (uint*)(*(int*)self);
	}

	/// <summary>
	/// Advances by one 4-byte element.
	/// </summary>
	internal static unsafe j* Increment(j* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	internal static unsafe void ConstructElement(uint* _Ptr, uint* _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(uint* _Ptr)
	{
	}

	/// <summary>
	/// Gives up the held query pointer: it is returned and word 0 is zeroed.
	/// </summary>
	internal static unsafe IRFQuery* Release(bo* self)
	{
		IRFQuery* held = (IRFQuery*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe void delete(void* pointer, void* place)
	{
	}

	/// <summary>
	/// Copies the 8-byte-element vector at offset 4 with Assign, which reuses or reallocates the
	/// target's block, then copies the byte at offset 20. Word 0 is not copied.
	/// </summary>
	internal static unsafe void CopyTimer(Timer* self, Timer* timer)
	{
		Assign((bz*)((nint)self + 4), (bz*)((nint)timer + 4));
		*(byte*)((nint)self + 20) = *(byte*)((nint)timer + 20);
	}

	/// <summary>
	/// Passes the same address to DestroyTimer. CopyCountdownTimer's offsets show the countdown
	/// object starts with the timer's fields.
	/// </summary>
	internal static unsafe void DestroyCountdownTimer(CountdownTimer* self)
	{
		DestroyTimer((Timer*)self);
	}

	/// <summary>
	/// Copies the timer part as CopyTimer does, plus the double at offset 24.
	/// </summary>
	internal static unsafe void CopyCountdownTimer(CountdownTimer* self, CountdownTimer* timer)
	{
		Assign((bz*)((nint)self + 4), (bz*)((nint)timer + 4));
		*(byte*)((nint)self + 20) = *(byte*)((nint)timer + 20);
		*(double*)((nint)self + 24) = *(double*)((nint)timer + 24);
	}

	/// <summary>
	/// Same three-pointer empty state as the 4-byte vector. Here the elements are 8-byte doubles.
	/// </summary>
	internal static unsafe bz* ConstructVector(bz* self)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		return self;
	}

	internal static unsafe void Destroy(bz* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// Same three-case assignment as the 4-byte Assign, with counts from &gt;&gt; 3 and 8-byte
	/// steps. For example, 24 bytes between first and last mean 3 doubles.
	/// </summary>
	internal static unsafe bz* Assign(bz* self, bz* _Right)
	{
		if (self != _Right)
		{
			uint sourceFirst = (uint)(*(int*)((nint)_Right + 4));
			int sourceLast = 0;
			int sourceCount = 0;
			if (sourceFirst != 0)
			{
				sourceLast = *(int*)((nint)_Right + 8);
				sourceCount = sourceLast - (int)sourceFirst >> 3;
			}
			if (sourceCount == 0)
			{
				// An empty source calls zm on self, and nothing is copied.
				zm(self);
			}
			else
			{
				uint first = (uint)(*(int*)((nint)self + 4));
				int count;
				if (first == 0)
				{
					count = 0;
				}
				else
				{
					count = *(int*)((nint)self + 8) - (int)first >> 3;
				}
				if ((uint)sourceCount <= (uint)count)
				{
					CopyElements((double*)sourceFirst, (double*)sourceLast, (double*)first);
					uint rightFirst = (uint)(*(int*)((nint)_Right + 4));
					int rightCount;
					if (rightFirst == 0)
					{
						rightCount = 0;
					}
					else
					{
						rightCount = *(int*)((nint)_Right + 8) - (int)rightFirst >> 3;
					}
					*(int*)((nint)self + 8) = rightCount * 8 + *(int*)((nint)self + 4);
				}
				else
				{
					int capacity;
					if (first == 0)
					{
						capacity = 0;
					}
					else
					{
						capacity = *(int*)((nint)self + 12) - (int)first >> 3;
					}
					if ((uint)sourceCount <= (uint)capacity)
					{
						// middle is the source first + 8 × current count. With one current
						// element, the first double is overwritten and the remaining ones are
						// appended after last.
						double* middle = (double*)(GetCount(self) * 8u + sourceFirst);
						CopyElements((double*)sourceFirst, middle, (double*)first);
						*(int*)((nint)self + 8) = (int)UncheckedCopy(self, middle, (double*)(*(int*)((nint)_Right + 8)), (double*)(*(int*)((nint)self + 8)));
					}
					else
					{
						if (first != 0)
						{
							delete((void*)first);
						}
						if (Allocate(self, GetCount(_Right)))
						{
							*(int*)((nint)self + 8) = (int)UncheckedCopy(self, (double*)(*(int*)((nint)_Right + 4)), (double*)(*(int*)((nint)_Right + 8)), (double*)(*(int*)((nint)self + 4)));
						}
					}
				}
			}
		}
		return self;
	}

	/// <summary>
	/// These begin and end helpers copy the first and last words into a one-word iterator.
	/// </summary>
	internal static unsafe bu* GetBegin(bx* self, bu* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe bu* GetEnd(bx* self, bu* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// Elements are 16 bytes: 48 bytes between first and last give 48 &gt;&gt; 4 = 3.
	/// </summary>
	internal static unsafe uint GetCount(bx* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 4;
		}
		return (uint)count;
	}

	/// <summary>
	/// The cap 268435455 × 16 = 4294967280 bytes stays within 32 bits. A larger request calls zv.
	/// Storage comes from zx.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(bx* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (268435455 < _Capacity)
		{
			zv();
		}
		cg* buffer = zx((ca*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 16 + (nint)buffer);
		return true;
	}

	/// <summary>
	/// Unlike the plain-value vectors, each 16-byte element is passed to abj, walking from first to
	/// last, before the block is freed. An empty vector skips both steps and is just zeroed.
	/// </summary>
	internal static unsafe void Tidy(bx* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			cg* last = (cg*)(*(int*)((nint)self + 8));
			cg* current = (cg*)first;
			while (current != last)
			{
				abj(current);
				current = (cg*)((nint)current + 16);
			}
			delete((void*)(*(int*)((nint)self + 4)));
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe ce* ConstructAllocator(ce* self, ca* _Al)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe ca* ConstructAllocator(ca* self, ca* other)
	{
		return self;
	}

	/// <summary>
	/// Capacity from end-of-storage in 8-byte slots: 32 bytes give 4 doubles.
	/// </summary>
	internal static unsafe uint GetCapacity(bz* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int capacity;
		if (first == 0)
		{
			capacity = 0;
		}
		else
		{
			capacity = *(int*)((nint)self + 12) - (int)first >> 3;
		}
		return (uint)capacity;
	}

	internal static unsafe uint GetCount(bz* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 3;
		}
		return (uint)count;
	}

	/// <summary>
	/// The cap 536870911 × 8 = 4294967288 bytes stays within 32 bits. A larger request calls aac.
	/// Storage comes from aad.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(bz* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (536870911 < _Capacity)
		{
			aac();
		}
		double* buffer = aad((cc*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 8 + (nint)buffer);
		return true;
	}

	internal static unsafe void DestroyRange(bz* self, double* _First, double* _Last)
	{
	}

	internal static unsafe void Tidy(bz* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe cf* ConstructAllocator(cf* self, cc* _Al)
	{
		return self;
	}

	internal static unsafe cc* ConstructAllocator(cc* self)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe cc* ConstructAllocator(cc* self, cc* other)
	{
		return self;
	}

	internal static unsafe void Deallocate(cc* self, double* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe uint GetMaxSize(bx* self)
	{
		return 268435455u;
	}

	/// <summary>
	/// Runs abj on each 16-byte element in [first, last) but frees no storage.
	/// </summary>
	internal static unsafe void DestroyRange(bx* self, cg* _First, cg* _Last)
	{
		cg* current = _First;
		while (current != _Last)
		{
			abj(current);
			current = (cg*)((nint)current + 16);
		}
	}

	internal static unsafe void Deallocate(ca* self, cg* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe bv* GetBegin(bz* self, bv* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe bv* GetEnd(bz* self, bv* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	internal static unsafe uint GetMaxSize(bz* self)
	{
		return 536870911u;
	}

	internal static unsafe bu* ConstructIterator(bu* self, cg* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(ca* self)
	{
		return 268435455u;
	}

	internal static unsafe uint GetMaxSize(cc* self)
	{
		return 536870911u;
	}

	internal static unsafe bv* ConstructIterator(bv* self, double* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(ch* self, ch* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe ch* ConstructIterator(ch* self, double* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(ch* self, ch* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// 8-byte version of the element copy: two doubles move 16 bytes and return dest + 16.
	/// </summary>
	internal static unsafe double* CopyElements(double* _First, double* _Last, double* _Dest)
	{
		int count = (int)((nint)_Last - (nint)_First >> 3);
		int byteCount = count * 8;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (double*)end;
	}

	internal static unsafe double* UncheckedCopy(bz* self, double* _First, double* _Last, double* _Ptr)
	{
		uint count = (uint)(int)((nint)_Last - (nint)_First >> 3);
		int byteCount = (int)count * 8;
		nint end = byteCount + (nint)_Ptr;
		if (count > 0)
		{
			memmove_s((void*)_Ptr, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (double*)end;
	}

	internal static unsafe void DestroyElements(double* _First, double* _Last, cc* _Al)
	{
	}

	/// <summary>
	/// Same per-element abj loop as DestroyRange. The allocator argument is not used.
	/// </summary>
	internal static unsafe void DestroyElements(cg* _First, cg* _Last, ca* _Al)
	{
		cg* current = _First;
		while (current != _Last)
		{
			abj(current);
			current = (cg*)((nint)current + 16);
		}
	}

	internal static unsafe random_access_iterator_tag* GetIteratorCategory(random_access_iterator_tag* self, double** first, double** last)
	{
		return self;
	}

	internal static unsafe _Scalar_ptr_iterator_tag GetScalarCategory(double** first, double** last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	internal static unsafe double* CopyElements(double* _First, double* _Last, double* _Dest, random_access_iterator_tag iteratorCategory, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCategory)
	{
		int count = (int)((nint)_Last - (nint)_First >> 3);
		int byteCount = count * 8;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (double*)end;
	}

	internal static unsafe double* UninitializedCopy(double* _First, double* _Last, double* _Dest, cc* _Al)
	{
		uint count = (uint)(int)((nint)_Last - (nint)_First >> 3);
		int byteCount = (int)count * 8;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (double*)end;
	}

	internal static unsafe void DestroyElements(double* _First, double* _Last, cc* _Al, _Scalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(cg** first, cg** last)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(cg* _First, cg* _Last, ca* _Al, _Nonscalar_ptr_iterator_tag pointerCategory)
	{
		while (_First != _Last)
		{
			abj(_First);
			_First = (cg*)((nint)_First + 16);
		}
	}

	internal static unsafe void DestroyElement(ca* self, cg* _Ptr)
	{
		abj(_Ptr);
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(bu* iterator, cg** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe double* UninitializedCopy(double* _First, double* _Last, double* _Dest, cc* allocator, _Scalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag rangeCategory)
	{
		uint count = (uint)(int)((nint)_Last - (nint)_First >> 3);
		int byteCount = (int)count * 8;
		nint end = byteCount + (nint)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (double*)end;
	}

	internal static unsafe void DestroyElement(cg* _Ptr)
	{
		abj(_Ptr);
	}

	/// <summary>
	/// Destructor with an optional free: abj always runs on the object, and bit 0 of flags also
	/// frees its memory with delete. Returns self either way; after a free that address must not be
	/// used.
	/// </summary>
	internal static unsafe void* DeleteScalar(cg* self, uint flags)
	{
		abj(self);
		if ((flags & 1) != 0)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	internal static unsafe void Destruct(cg* self)
	{
		abj(self);
	}

	/// <summary>
	/// Copy-constructs _Val into _Ptr with abp. If abp throws, constructed stays false and the
	/// finally block calls the placement delete, which frees nothing, before the exception
	/// continues. A null _Ptr is skipped and counts as constructed.
	/// </summary>
	internal static unsafe void ConstructElement(ca* self, cg* _Ptr, cg* _Val)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				abp(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns the element address held by the iterator.
	/// </summary>
	internal static unsafe cg* Dereference(bu* self)
	{
		return (cg*)(*(int*)self);
	}

	/// <summary>
	/// Advances by one 16-byte element.
	/// </summary>
	internal static unsafe bu* Increment(bu* self)
	{
		*(int*)self = *(int*)self + 16;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(bu* self, bu* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(bu* self, bu* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	internal static unsafe void Deallocate(ci* self, PTNode* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe void ConstructElement(cg* _Ptr, cg* _Val)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				abp(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	/// <summary>
	/// The 16-byte element holds its own three-pointer range at offsets 4, 8 and 12, walked here as
	/// 124-byte PTNode records.
	/// </summary>
	internal static unsafe bw* GetBegin(cg* self, bw* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe bw* GetEnd(cg* self, bw* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// Uses division instead of a shift because 124 is not a power of two: 372 bytes give 3 nodes.
	/// </summary>
	internal static unsafe uint GetCount(cg* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = (*(int*)((nint)self + 8) - (int)first) / 124;
		}
		return (uint)count;
	}

	/// <summary>
	/// The cap 34636833 × 124 = 4294967292 bytes stays within 32 bits. A larger request calls abx.
	/// Storage comes from aby.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(cg* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (34636833 < _Capacity)
		{
			abx();
		}
		PTNode* buffer = aby((ci*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 124 + (nint)buffer);
		return true;
	}

	internal static unsafe ck* ConstructAllocator(ck* self, ci* _Al)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe ci* ConstructAllocator(ci* self, ci* other)
	{
		return self;
	}

	internal static unsafe uint GetMaxSize(cg* self)
	{
		return 34636833u;
	}

	internal static unsafe bw* ConstructIterator(bw* self, PTNode* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(ci* self)
	{
		return 34636833u;
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(PTNode** first, PTNode** last)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(bw* iterator, PTNode** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Copies a node with the native CopyPTNode. If that throws, the placement delete runs and
	/// frees nothing.
	/// </summary>
	internal static unsafe void ConstructElement(ci* self, PTNode* _Ptr, PTNode* _Val)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				CopyPTNode(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	internal static unsafe PTNode* Dereference(bw* self)
	{
		return (PTNode*)(*(int*)self);
	}

	/// <summary>
	/// Advances by one 124-byte node.
	/// </summary>
	internal static unsafe bw* Increment(bw* self)
	{
		*(int*)self = *(int*)self + 124;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(bw* self, bw* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(bw* self, bw* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	internal static unsafe void ConstructElement(PTNode* _Ptr, PTNode* _Val)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				CopyPTNode(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Holder release: the same take-and-zero step as the other Release overloads.
	/// </summary>
	internal static unsafe IRFCheckpointRequest* Release(eb* self)
	{
		IRFCheckpointRequest* held = (IRFCheckpointRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFCheckpointResponse* Release(ec* self)
	{
		IRFCheckpointResponse* held = (IRFCheckpointResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// String vector: DestroyRange first releases each 64-byte element's string buffer, then the
	/// block is freed and the pointers are zeroed.
	/// </summary>
	internal static unsafe void Destroy(x* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			DestroyRange(self, (String*)first, (String*)(*(int*)((nint)self + 8)));
			delete((void*)(*(int*)((nint)self + 4)));
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// Elements are 64 bytes: 128 bytes between first and last give 2.
	/// </summary>
	internal static unsafe uint GetCount(x* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 6;
		}
		return (uint)count;
	}

	/// <summary>
	/// Address of element _Pos, computed as first + 64 × _Pos. There is no range check, so _Pos
	/// must stay below GetCount.
	/// </summary>
	internal static unsafe String* GetAt(x* self, uint _Pos)
	{
		return (String*)((int)(_Pos * 64) + *(int*)((nint)self + 4));
	}

	internal static unsafe void Tidy(x* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			DestroyRange(self, (String*)first, (String*)(*(int*)((nint)self + 8)));
			delete((void*)(*(int*)((nint)self + 4)));
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe void Deallocate(ed* self, String* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// For each 64-byte element, frees the character buffer under the same condition as
	/// DestroyString. Only the string fields at the start of each element are read. No storage is
	/// freed.
	/// </summary>
	internal static unsafe void DestroyRange(x* self, String* _First, String* _Last)
	{
		String* current = _First;
		while (current != _Last)
		{
			if ((uint)(*(int*)((nint)current + 8)) > (uint)(*(int*)((nint)current + 4)))
			{
				uint buffer = (uint)(*(int*)current);
				if ((nint)buffer != (nint)current + 12)
				{
					FreeStringBuffer((void*)buffer);
				}
			}
			current = (String*)((nint)current + 64);
		}
	}

	internal static unsafe void DestroyElements(String* _First, String* _Last, ed* _Al)
	{
		String* current = _First;
		while (current != _Last)
		{
			if ((uint)(*(int*)((nint)current + 8)) > (uint)(*(int*)((nint)current + 4)))
			{
				uint buffer = (uint)(*(int*)current);
				if ((nint)buffer != (nint)current + 12)
				{
					FreeStringBuffer((void*)buffer);
				}
			}
			current = (String*)((nint)current + 64);
		}
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(String** first, String** last)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(String* _First, String* _Last, ed* _Al, _Nonscalar_ptr_iterator_tag pointerCategory)
	{
		while (_First != _Last)
		{
			if ((uint)(*(int*)((nint)_First + 8)) > (uint)(*(int*)((nint)_First + 4)))
			{
				uint buffer = (uint)(*(int*)_First);
				if ((nint)buffer != (nint)_First + 12)
				{
					FreeStringBuffer((void*)buffer);
				}
			}
			_First = (String*)((nint)_First + 64);
		}
	}

	/// <summary>
	/// Returns early when the capacity word is not above the length word. Otherwise it frees a
	/// buffer that is not the inline area.
	/// </summary>
	internal static unsafe void DestroyElement(ed* self, String* _Ptr)
	{
		if ((uint)(*(int*)((nint)_Ptr + 8)) <= (uint)(*(int*)((nint)_Ptr + 4)))
		{
			return;
		}
		uint buffer = (uint)(*(int*)_Ptr);
		if ((nint)buffer != (nint)_Ptr + 12)
		{
			FreeStringBuffer((void*)buffer);
		}
	}

	internal static unsafe void DestroyElement(String* _Ptr)
	{
		if ((uint)(*(int*)((nint)_Ptr + 8)) <= (uint)(*(int*)((nint)_Ptr + 4)))
		{
			return;
		}
		uint buffer = (uint)(*(int*)_Ptr);
		if ((nint)buffer != (nint)_Ptr + 12)
		{
			FreeStringBuffer((void*)buffer);
		}
	}

	/// <summary>
	/// Releases the string buffer as DestroyString does, then frees the object itself when bit 0 of
	/// flags is set.
	/// </summary>
	internal static unsafe void* DeleteScalar(String* self, uint flags)
	{
		if ((uint)(*(int*)((nint)self + 8)) > (uint)(*(int*)((nint)self + 4)))
		{
			uint buffer = (uint)(*(int*)self);
			if ((nint)buffer != (nint)self + 12)
			{
				FreeStringBuffer((void*)buffer);
			}
		}
		if ((flags & 1) != 0)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	internal static unsafe x* ConstructVector(x* self)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		return self;
	}

	internal static unsafe IRFGroupingAnalysis* Release(ek* self)
	{
		IRFGroupingAnalysis* held = (IRFGroupingAnalysis*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe ed* ConstructAllocator(ed* self)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe ed* ConstructAllocator(ed* self, ed* other)
	{
		return self;
	}

	/// <summary>
	/// Capacity in 64-byte slots, taken from the end-of-storage word.
	/// </summary>
	internal static unsafe uint GetCapacity(x* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int capacity;
		if (first == 0)
		{
			capacity = 0;
		}
		else
		{
			capacity = *(int*)((nint)self + 12) - (int)first >> 6;
		}
		return (uint)capacity;
	}

	internal static unsafe ei* GetBegin(x* self, ei* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe ej* GetEnd(x* self, ej* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	internal static unsafe ei* GetEnd(x* self, ei* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// The cap 67108863 × 64 = 4294967232 bytes stays within 32 bits. A larger request calls ady.
	/// Storage comes from adv.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(x* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (67108863 < _Capacity)
		{
			ady();
		}
		String* buffer = adv((ed*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 64 + (nint)buffer);
		return true;
	}

	internal static unsafe el* ConstructAllocator(el* self, ed* _Al)
	{
		return self;
	}

	internal static unsafe ej* GetBegin(x* self, ej* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe uint GetMaxSize(x* self)
	{
		return 67108863u;
	}

	internal static unsafe ei* ConstructIterator(ei* self, String* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe ej* ConstructIterator(ej* self, String* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	/// <summary>
	/// Distance in elements: addresses 192 bytes apart give 192 &gt;&gt; 6 = 3. The arithmetic
	/// shift keeps the sign, so −64 bytes give −1.
	/// </summary>
	internal static unsafe int Difference(ej* self, ei* _Right)
	{
		return *(int*)self - *(int*)_Right >> 6;
	}

	internal static unsafe uint GetMaxSize(ed* self)
	{
		return 67108863u;
	}

	internal static unsafe int Difference(ei* self, ei* _Right)
	{
		return *(int*)self - *(int*)_Right >> 6;
	}

	/// <summary>
	/// Moves by _Off elements of 64 bytes; a negative offset moves backward. No bounds are checked.
	/// </summary>
	internal static unsafe ej* Advance(ej* self, int _Off)
	{
		*(int*)self = *(int*)self + _Off * 64;
		return self;
	}

	internal static unsafe ei* Advance(ei* self, int _Off)
	{
		*(int*)self = *(int*)self + _Off * 64;
		return self;
	}

	/// <summary>
	/// Delegates to aeq with the same range and value.
	/// </summary>
	internal static unsafe void Fill(String* _First, String* _Last, String* _Val)
	{
		aeq(_First, _Last, _Val);
	}

	internal static unsafe random_access_iterator_tag* GetIteratorCategory(random_access_iterator_tag* self, String** first, String** last)
	{
		return self;
	}

	internal static unsafe _Undefined_move_tag GetMoveCategory(String** pointer)
	{
		return default(_Undefined_move_tag);
	}

	/// <summary>
	/// Builds a string in place with ConstructString(self, source), so that overload's branch rules
	/// decide between copying and sharing. The placement delete runs if it throws.
	/// </summary>
	internal static unsafe void ConstructElement(ed* self, String* _Ptr, String* _Val)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				ConstructString(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(ei* iterator, String** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe void ConstructElement(String* _Ptr, String* _Val)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				ConstructString(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns the 64-byte element address held by the iterator; Increment moves it by one element.
	/// </summary>
	internal static unsafe String* Dereference(ei* self)
	{
		return (String*)(*(int*)self);
	}

	internal static unsafe ei* Increment(ei* self)
	{
		*(int*)self = *(int*)self + 64;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(ei* self, ei* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(ei* self, ei* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Gives up the held connection pointer and empties the holder.
	/// </summary>
	internal static unsafe IRFConnection* Release(em* self)
	{
		IRFConnection* held = (IRFConnection*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFClusterStatusRequest* Release(ep* self)
	{
		IRFClusterStatusRequest* held = (IRFClusterStatusRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFClusterStatusResponse* Release(eq* self)
	{
		IRFClusterStatusResponse* held = (IRFClusterStatusResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// Returns the character pointer at word 0. It points either at the inline area or at a heap
	/// buffer.
	/// </summary>
	internal static unsafe sbyte* GetStringChars(String* self)
	{
		return (sbyte*)(*(int*)self);
	}

	/// <summary>
	/// Int vector: frees the block and zeroes the pointers. The elements need no teardown.
	/// </summary>
	internal static unsafe void Destroy(er* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe void Tidy(er* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe void DestroyRange(er* self, int* _First, int* _Last)
	{
	}

	internal static unsafe void Deallocate(es* self, int* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Builds a managed PRFNode array with one entry per 124-byte record in the range bounded by
	/// the words at offsets 4 and 8. Each PRFNode is constructed from the record's address.
	/// </summary>
	internal static unsafe PRFNode[] ToNodeArray(cg* vec)
	{
		uint first = (uint)(*(int*)((nint)vec + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			// A range of 248 bytes gives 2 records.
			count = (*(int*)((nint)vec + 8) - (int)first) / 124;
		}
		PRFNode[] nodes = new PRFNode[count];
		uint index = 0u;
		// An empty range returns an empty array. Otherwise the records at first, first + 124, and
		// so on are wrapped in order.
		if (0u < (uint)count)
		{
			int offset = 0;
			do
			{
				// The first pointer is read again on each pass, and 124 × index bytes past it
				// address the current record.
				PTNode* node = (PTNode*)(offset + *(int*)((nint)vec + 4));
				nodes[(int)index] = new PRFNode(node);
				index++;
				offset += 124;
			}
			while (index < (uint)count);
		}
		return nodes;
	}

	internal static unsafe void DestroyElements(int* _First, int* _Last, es* _Al)
	{
	}

	/// <summary>
	/// Record _Pos at first + 124 × _Pos. _Pos must stay below GetCount.
	/// </summary>
	internal static unsafe PTNode* GetAt(cg* self, uint _Pos)
	{
		return (PTNode*)((int)(_Pos * 124) + *(int*)((nint)self + 4));
	}

	internal static unsafe uint GetCount(er* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 2;
		}
		return (uint)count;
	}

	/// <summary>
	/// Int slot _Pos at first + 4 × _Pos, with no range check.
	/// </summary>
	internal static unsafe int* GetAt(er* self, uint _Pos)
	{
		return (int*)((int)(_Pos * 4) + *(int*)((nint)self + 4));
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(int** first, int** last)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(int* _First, int* _Last, es* _Al, _Nonscalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe void DestroyElement(es* self, int* _Ptr)
	{
	}

	internal static unsafe void DestroyElement(int* _Ptr)
	{
	}

	internal static unsafe uint* Dereference(k* self)
	{
		return (uint*)(*(int*)self);
	}

	internal static unsafe k* Increment(k* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	/// <summary>
	/// The end iterator of the tree is the head node, whose address is the word at offset 4 of the
	/// tree object.
	/// </summary>
	internal static unsafe w.const_iterator* GetEnd(w* self, w.const_iterator* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// The element count is stored directly at offset 8, not derived from pointers.
	/// </summary>
	internal static unsafe uint GetCount(w* self)
	{
		return (uint)(*(int*)((nint)self + 8));
	}

	/// <summary>
	/// The stored value is the string starting 12 bytes into the node, after the three link words.
	/// </summary>
	internal static unsafe String* GetValue(w.const_iterator* self)
	{
		return (String*)(*(int*)self + 12);
	}

	/// <summary>
	/// agt moves the iterator to the next node in place.
	/// </summary>
	internal static unsafe w.const_iterator* Increment(w.const_iterator* self)
	{
		agt(self);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(w.const_iterator* self, w.const_iterator* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe String* GetNodeValue(ad._Node* _Pnode)
	{
		return (String*)((nint)_Pnode + 12);
	}

	/// <summary>
	/// Returns the head node's word-0 slot as a node-pointer slot. GetRoot and GetRightmost return
	/// the head's slots at offsets 4 and 8.
	/// </summary>
	internal static unsafe ad._Node** GetLeftmost(w* self)
	{
		return (ad._Node**)(*(int*)((nint)self + 4));
	}

	internal static unsafe w.const_iterator* ConstructIterator(w.const_iterator* self, ad._Node* _Pnode)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(w.const_iterator* self, w.const_iterator* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Flag byte at offset 77. EraseSubtree stops at a node whose flag byte is non-zero.
	/// </summary>
	internal static unsafe sbyte* GetIsNil(ad._Node* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 77);
	}

	/// <summary>
	/// Node links: left at 0, parent at 4, right at 8. These helpers return slot addresses, so
	/// callers can rewrite the links.
	/// </summary>
	internal static unsafe ad._Node** GetLeft(ad._Node* _Pnode)
	{
		return (ad._Node**)_Pnode;
	}

	internal static unsafe ad._Node** GetParent(ad._Node* _Pnode)
	{
		return (ad._Node**)((nint)_Pnode + 4);
	}

	internal static unsafe ad._Node** GetRight(ad._Node* _Pnode)
	{
		return (ad._Node**)((nint)_Pnode + 8);
	}

	/// <summary>
	/// Starts as an empty inline string, then vy fills it from content.
	/// </summary>
	internal static unsafe String* ConstructString(String* self, sbyte* content)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 52;
		String* buffer = (String*)((nint)self + 12);
		*(int*)self = (int)buffer;
		*(sbyte*)buffer = 0;
		vy(self, content);
		return self;
	}

	/// <summary>
	/// When the buffer is on the heap and the capacity word exceeds the length word, the capacity
	/// word is reduced by the length: 100 and 30 leave 70. Inline strings, and strings whose
	/// capacity word is not above the length, are returned unchanged.
	/// </summary>
	internal static unsafe String* AdjustCapacity(String* self)
	{
		uint capacity = (uint)(*(int*)((nint)self + 8));
		uint length = (uint)(*(int*)((nint)self + 4));
		if (capacity > length && *(int*)self != (nint)self + 12)
		{
			*(int*)((nint)self + 8) = (int)(capacity - length);
		}
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DocKeyEquals(CRFDocKey* self, CRFDocKey* key)
	{
		// Compares the three strings at offsets 0, 64 and 128 with aha, in order. The comparison
		// stops at the first unequal pair.
		return aha((String*)self, (String*)key) && aha((String*)((nint)self + 64), (String*)((nint)key + 64)) && aha((String*)((nint)self + 128), (String*)((nint)key + 128));
	}

	/// <summary>
	/// Runs agi on the key, then frees its memory when bit 0 of flags is set. Returns self either
	/// way.
	/// </summary>
	internal static unsafe void* DeleteScalar(CRFDocKey* self, uint flags)
	{
		agi(self);
		if ((flags & 1) != 0)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	internal static unsafe IRFDocSet* Release(ex* self)
	{
		IRFDocSet* held = (IRFDocSet*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFDocSetIterator* Release(ey* self)
	{
		IRFDocSetIterator* held = (IRFDocSetIterator*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// Fallback settings live at fixed offsets: the strategy at 348, then the phrase, near and AND
	/// weights as floats at 352, 356 and 360.
	/// </summary>
	internal static unsafe void SetFallbackStrategy(CRFFallbackQuery* self, int fallbackStrategy)
	{
		*(int*)((nint)self + 348) = fallbackStrategy;
	}

	internal static unsafe int GetFallbackStrategy(CRFFallbackQuery* self)
	{
		return *(int*)((nint)self + 348);
	}

	internal static unsafe void SetPhraseWeight(CRFFallbackQuery* self, float phraseWeight)
	{
		*(float*)((nint)self + 352) = phraseWeight;
	}

	internal static unsafe void SetNearWeight(CRFFallbackQuery* self, float nearWeight)
	{
		*(float*)((nint)self + 356) = nearWeight;
	}

	internal static unsafe void SetAndWeight(CRFFallbackQuery* self, float andWeight)
	{
		*(float*)((nint)self + 360) = andWeight;
	}

	internal static unsafe IRFIndexRequest* Release(ft* self)
	{
		IRFIndexRequest* held = (IRFIndexRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFProfileResponse* Release(fu* self)
	{
		IRFProfileResponse* held = (IRFProfileResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe void AssignQuery(IRFQuery* self, IRFQuery* q)
	{
	}

	/// <summary>
	/// Bit flags at offset 96: a true value ORs in 1 &lt;&lt; flag, and false clears that bit. Flag
	/// 3 gives mask 8. C# uses only the low five bits of a uint shift count, so flag 35 also
	/// targets bit 3.
	/// </summary>
	internal static unsafe void SetQueryFlag(CRFBaseQuery* self, int flag, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		uint mask = 1u << flag;
		if (value)
		{
			*(int*)((nint)self + 96) = *(int*)((nint)self + 96) | (int)mask;
		}
		else
		{
			*(int*)((nint)self + 96) = *(int*)((nint)self + 96) & ~(int)mask;
		}
	}

	/// <summary>
	/// Clears the byte at offset 100.
	/// </summary>
	internal static unsafe void ResetQueryState(CRFBaseQuery* self)
	{
		*(sbyte*)((nint)self + 100) = 0;
	}

	/// <summary>
	/// Frees the pointer array but not the objects the pointers refer to, and zeroes the three
	/// pointers. When bit 0 of flags is set, it also frees the list object itself.
	/// </summary>
	internal static unsafe void* DeleteScalar(NativeKwicList* self, uint flags)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if ((flags & 1) != 0)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	internal static unsafe void Destroy(NativeKwicList* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	/// <summary>
	/// Pointer slots are 4 bytes: 20 bytes give 5 KWIC entries.
	/// </summary>
	internal static unsafe uint GetCount(NativeKwicList* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 2;
		}
		return (uint)count;
	}

	/// <summary>
	/// Address of the slot holding the KWIC pointer at _Pos. There is no range check.
	/// </summary>
	internal static unsafe IRFKWIC** GetAt(NativeKwicList* self, uint _Pos)
	{
		return (IRFKWIC**)((int)(_Pos * 4) + *(int*)((nint)self + 4));
	}

	internal static unsafe void Tidy(NativeKwicList* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe void DestroyRange(NativeKwicList* self, IRFKWIC** _First, IRFKWIC** _Last)
	{
	}

	internal static unsafe void Deallocate(NativeAssignmentHelper* self, IRFKWIC** _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe void DestroyElements(IRFKWIC** _First, IRFKWIC** _Last, NativeAssignmentHelper* _Al)
	{
	}

	internal static unsafe _Scalar_ptr_iterator_tag GetScalarCategory(IRFKWIC*** first, IRFKWIC*** last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(IRFKWIC** _First, IRFKWIC** _Last, NativeAssignmentHelper* _Al, _Scalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe gb* GetBegin(NativeKwicList* self, gb* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe gb* GetEnd(NativeKwicList* self, gb* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// Same cap as the 4-byte vector, 1073741823; a larger request calls aja. Storage comes from
	/// ajb.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(NativeKwicList* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (1073741823 < _Capacity)
		{
			aja();
		}
		IRFKWIC** buffer = ajb((NativeAssignmentHelper*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	internal static unsafe gc* ConstructAllocator(gc* self, NativeAssignmentHelper* _Al)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe NativeAssignmentHelper* ConstructAllocator(NativeAssignmentHelper* self, NativeAssignmentHelper* other)
	{
		return self;
	}

	internal static unsafe w.iterator* GetEnd(w* self, w.iterator* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	/// <summary>
	/// Frees only the node's memory. Its value string is released separately by DestroyElement(ff*,
	/// ...).
	/// </summary>
	internal static unsafe void Deallocate(ff* self, ad._Node* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe void DestroyElement(fg* self, ad._Node** _Ptr)
	{
	}

	internal static unsafe uint GetMaxSize(NativeKwicList* self)
	{
		return 1073741823u;
	}

	internal static unsafe gb* ConstructIterator(gb* self, IRFKWIC** _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(NativeAssignmentHelper* self)
	{
		return 1073741823u;
	}

	internal static unsafe w.iterator* ConstructIterator(w.iterator* self, ad._Node* _Pnode)
	{
		*(int*)self = (int)_Pnode;
		return self;
	}

	/// <summary>
	/// Color byte at offset 76, next to the nil flag byte at 77.
	/// </summary>
	internal static unsafe sbyte* GetColor(ad._Node* _Pnode)
	{
		return (sbyte*)((nint)_Pnode + 76);
	}

	/// <summary>
	/// Frees every node below _Rootnode. Recursion handles each right child while the loop walks
	/// down the left children, so stack depth follows only the depth of right links. For each node,
	/// the value string's heap buffer is released and then the node is freed. The walk ends at a
	/// node whose flag byte at offset 77 is set, and that node is not freed.
	/// </summary>
	internal static unsafe void EraseSubtree(w* self, ad._Node* _Rootnode)
	{
		ad._Node* node = _Rootnode;
		while (*(sbyte*)((nint)node + 77) == 0)
		{
			EraseSubtree(self, (ad._Node*)(*(int*)((nint)node + 8)));
			// The left link is saved before the node is freed, because it cannot be read
			// afterwards.
			ad._Node* left = (ad._Node*)(*(int*)node);
			String* value = (String*)((nint)node + 12);
			if ((uint)(*(int*)((nint)value + 8)) > (uint)(*(int*)((nint)value + 4)))
			{
				uint buffer = (uint)(*(int*)value);
				if ((nint)buffer != (nint)value + 12)
				{
					FreeStringBuffer((void*)buffer);
				}
			}
			delete((void*)node);
			node = left;
		}
	}

	internal static unsafe ad._Node** GetRightmost(w* self)
	{
		return (ad._Node**)(*(int*)((nint)self + 4) + 8);
	}

	internal static unsafe ad._Node** GetRoot(w* self)
	{
		return (ad._Node**)(*(int*)((nint)self + 4) + 4);
	}

	/// <summary>
	/// Releases only the heap buffer of the value string; the node's memory stays.
	/// </summary>
	internal static unsafe void DestroyElement(ff* self, ad._Node* _Ptr)
	{
		String* value = (String*)((nint)_Ptr + 12);
		if ((uint)(*(int*)((nint)value + 8)) <= (uint)(*(int*)((nint)value + 4)))
		{
			return;
		}
		uint buffer = (uint)(*(int*)value);
		if ((nint)buffer != (nint)value + 12)
		{
			FreeStringBuffer((void*)buffer);
		}
	}

	internal static unsafe ad._Node* GetNode(w.const_iterator* self)
	{
		return (ad._Node*)(*(int*)self);
	}

	/// <summary>
	/// Same step as the const iterator, done by agt through a cast.
	/// </summary>
	internal static unsafe w.iterator* Increment(w.iterator* self)
	{
		agt((w.const_iterator*)self);
		return self;
	}

	internal static unsafe void DestroyElement(ad._Node** _Ptr)
	{
	}

	/// <summary>
	/// Swaps the two bytes through a temporary.
	/// </summary>
	internal static unsafe void SwapBytes(sbyte* _Left, sbyte* _Right)
	{
		sbyte temporary = *_Left;
		*_Left = *_Right;
		*_Right = temporary;
	}

	internal static unsafe void DestroyElement(ad._Node* _Ptr)
	{
		String* value = (String*)((nint)_Ptr + 12);
		if ((uint)(*(int*)((nint)value + 8)) > (uint)(*(int*)((nint)value + 4)))
		{
			uint buffer = (uint)(*(int*)value);
			if ((nint)buffer != (nint)value + 12)
			{
				FreeStringBuffer((void*)buffer);
			}
		}
	}

	/// <summary>
	/// Releases the value string's heap buffer, then frees the node when bit 0 of flags is set.
	/// </summary>
	internal static unsafe void* DeleteScalar(ad._Node* self, uint flags)
	{
		String* value = (String*)((nint)self + 12);
		if ((uint)(*(int*)((nint)value + 8)) > (uint)(*(int*)((nint)value + 4)))
		{
			uint buffer = (uint)(*(int*)value);
			if ((nint)buffer != (nint)value + 12)
			{
				FreeStringBuffer((void*)buffer);
			}
		}
		if ((flags & 1) != 0)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	internal static unsafe void Destruct(ad._Node* self)
	{
		String* value = (String*)((nint)self + 12);
		if ((uint)(*(int*)((nint)value + 8)) <= (uint)(*(int*)((nint)value + 4)))
		{
			return;
		}
		uint buffer = (uint)(*(int*)value);
		if ((nint)buffer != (nint)value + 12)
		{
			FreeStringBuffer((void*)buffer);
		}
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(gb* iterator, IRFKWIC*** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Copies only the pointer value; the KWIC object is shared, not duplicated.
	/// </summary>
	internal static unsafe void ConstructElement(NativeAssignmentHelper* self, IRFKWIC** _Ptr, IRFKWIC** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(NativeAssignmentHelper* self, IRFKWIC** _Ptr)
	{
	}

	internal static unsafe IRFKWIC** Dereference(gb* self)
	{
		return (IRFKWIC**)(*(int*)self);
	}

	internal static unsafe gb* Increment(gb* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(gb* self, gb* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(gb* self, gb* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	internal static unsafe void ConstructElement(IRFKWIC** _Ptr, IRFKWIC** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(IRFKWIC** _Ptr)
	{
	}

	internal static unsafe IRFLogAnalysisRequest* Release(ge* self)
	{
		IRFLogAnalysisRequest* held = (IRFLogAnalysisRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFLogAnalysisResponse* Release(gf* self)
	{
		IRFLogAnalysisResponse* held = (IRFLogAnalysisResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// RankedQuery vector: each 68-byte element's leading string buffer is released before the
	/// block is freed and the pointers are zeroed.
	/// </summary>
	internal static unsafe void Destroy(gh* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			DestroyElements((RankedQuery*)first, (RankedQuery*)(*(int*)((nint)self + 8)), (NativeSwapHelper*)self, default(_Nonscalar_ptr_iterator_tag));
			delete((void*)(*(int*)((nint)self + 4)));
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe gi* GetBegin(gh* self, gi* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe gi* GetEnd(gh* self, gi* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// Elements are 68 bytes: 136 bytes between first and last give 2.
	/// </summary>
	internal static unsafe uint GetCount(gh* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = (*(int*)((nint)self + 8) - (int)first) / 68;
		}
		return (uint)count;
	}

	internal static unsafe RankedQuery* Dereference(gg* self)
	{
		return (RankedQuery*)(*(int*)self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(gg* self, gg* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe gg* GetBegin(gh* self, gg* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe gg* GetEnd(gh* self, gg* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// The cap 63161283 × 68 = 4294967244 bytes stays within 32 bits. A larger request calls ald.
	/// Storage comes from alf.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(gh* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (63161283 < _Capacity)
		{
			ald();
		}
		RankedQuery* buffer = alf((NativeSwapHelper*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 68 + (nint)buffer);
		return true;
	}

	internal static unsafe void Tidy(gh* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			DestroyElements((RankedQuery*)first, (RankedQuery*)(*(int*)((nint)self + 8)), (NativeSwapHelper*)self, default(_Nonscalar_ptr_iterator_tag));
			delete((void*)(*(int*)((nint)self + 4)));
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe gl* ConstructAllocator(gl* self, NativeSwapHelper* _Al)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe NativeSwapHelper* ConstructAllocator(NativeSwapHelper* self, NativeSwapHelper* other)
	{
		return self;
	}

	/// <summary>
	/// Returns the same address as Dereference, for callers that write through it.
	/// </summary>
	internal static unsafe RankedQuery* DereferenceMutable(gg* self)
	{
		return (RankedQuery*)(*(int*)self);
	}

	/// <summary>
	/// Advances by one 68-byte element.
	/// </summary>
	internal static unsafe gg* Increment(gg* self)
	{
		*(int*)self = *(int*)self + 68;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(gg* self, gg* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	internal static unsafe gi* ConstructIterator(gi* self, RankedQuery* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(gh* self)
	{
		return 63161283u;
	}

	internal static unsafe void DestroyRange(gh* self, RankedQuery* _First, RankedQuery* _Last)
	{
		DestroyElements(_First, _Last, (NativeSwapHelper*)self, default(_Nonscalar_ptr_iterator_tag));
	}

	internal static unsafe void Deallocate(NativeSwapHelper* self, RankedQuery* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe gg* ConstructIterator(gg* self, RankedQuery* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(NativeSwapHelper* self)
	{
		return 63161283u;
	}

	internal static unsafe void DestroyElements(RankedQuery* _First, RankedQuery* _Last, NativeSwapHelper* _Al)
	{
		DestroyElements(_First, _Last, _Al, default(_Nonscalar_ptr_iterator_tag));
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(RankedQuery** first, RankedQuery** last)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Walks in 68-byte steps and reads only the string fields at the start of each element, with
	/// the same free condition as DestroyString.
	/// </summary>
	internal static unsafe void DestroyElements(RankedQuery* _First, RankedQuery* _Last, NativeSwapHelper* _Al, _Nonscalar_ptr_iterator_tag pointerCategory)
	{
		while (_First != _Last)
		{
			if ((uint)(*(int*)((nint)_First + 8)) > (uint)(*(int*)((nint)_First + 4)))
			{
				uint buffer = (uint)(*(int*)_First);
				if ((nint)buffer != (nint)_First + 12)
				{
					FreeStringBuffer((void*)buffer);
				}
			}
			_First = (RankedQuery*)((nint)_First + 68);
		}
	}

	internal static unsafe void DestroyElement(NativeSwapHelper* self, RankedQuery* _Ptr)
	{
		if ((uint)(*(int*)((nint)_Ptr + 8)) <= (uint)(*(int*)((nint)_Ptr + 4)))
		{
			return;
		}
		uint buffer = (uint)(*(int*)_Ptr);
		if ((nint)buffer != (nint)_Ptr + 12)
		{
			FreeStringBuffer((void*)buffer);
		}
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(gg* iterator, RankedQuery** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElement(RankedQuery* _Ptr)
	{
		if ((uint)(*(int*)((nint)_Ptr + 8)) <= (uint)(*(int*)((nint)_Ptr + 4)))
		{
			return;
		}
		uint buffer = (uint)(*(int*)_Ptr);
		if ((nint)buffer != (nint)_Ptr + 12)
		{
			FreeStringBuffer((void*)buffer);
		}
	}

	/// <summary>
	/// Releases the leading string buffer, then frees the element itself when bit 0 of flags is
	/// set.
	/// </summary>
	internal static unsafe void* DeleteScalar(RankedQuery* self, uint flags)
	{
		if ((uint)(*(int*)((nint)self + 8)) > (uint)(*(int*)((nint)self + 4)))
		{
			uint buffer = (uint)(*(int*)self);
			if ((nint)buffer != (nint)self + 12)
			{
				FreeStringBuffer((void*)buffer);
			}
		}
		if ((flags & 1) != 0)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	internal static unsafe void Destruct(RankedQuery* self)
	{
		if ((uint)(*(int*)((nint)self + 8)) <= (uint)(*(int*)((nint)self + 4)))
		{
			return;
		}
		uint buffer = (uint)(*(int*)self);
		if ((nint)buffer != (nint)self + 12)
		{
			FreeStringBuffer((void*)buffer);
		}
	}

	internal static unsafe IRFMappingDocSet* Release(gn* self)
	{
		IRFMappingDocSet* held = (IRFMappingDocSet*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFMappingIndexRequest* Release(gp* self)
	{
		IRFMappingIndexRequest* held = (IRFMappingIndexRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFMappingQueryRequest* Release(gr* self)
	{
		IRFMappingQueryRequest* held = (IRFMappingQueryRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFQueryResponse* Release(gs* self)
	{
		IRFQueryResponse* held = (IRFQueryResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// Stores the query pointer in word 0; Release(bo*) takes it back out and zeroes the word.
	/// </summary>
	internal static unsafe bo* ConstructHolder(bo* self, IRFQuery* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	[SpecialName]
	internal static unsafe bo* ConstructHolder(bo* self, bo* _Right)
	{
		// Moves ownership: _Right is zeroed before self stores the pointer, so only self holds it
		// afterwards.
		IRFQuery* held = (IRFQuery*)(*(int*)_Right);
		*(int*)_Right = 0;
		*(int*)self = (int)held;
		return self;
	}

	/// <summary>
	/// PTNode field accessors: the term string starts at offset 4, with a 32-bit position at 68, a
	/// 16-bit length at 72 and a flag byte at 74. All lie inside the 124-byte records walked above.
	/// </summary>
	internal static unsafe String* GetNodeTerm(PTNode* self)
	{
		return (String*)((nint)self + 4);
	}

	internal static unsafe ushort GetNodeLength(PTNode* self)
	{
		return *(ushort*)((nint)self + 72);
	}

	internal static unsafe uint GetNodePosition(PTNode* self)
	{
		return (uint)(*(int*)((nint)self + 68));
	}

	internal static unsafe byte GetNodeFlag(PTNode* self)
	{
		return *(byte*)((nint)self + 74);
	}

	internal static unsafe IRFPingRequest* Release(gw* self)
	{
		IRFPingRequest* held = (IRFPingRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFProfileQuery* Release(gx* self)
	{
		IRFProfileQuery* held = (IRFProfileQuery*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// Returns the response pointer at offset 4 without taking ownership.
	/// </summary>
	internal static unsafe IRFQueryResponse* GetProfileResponseData(CRFProfileResponse* self)
	{
		return (IRFQueryResponse*)(*(int*)((nint)self + 4));
	}

	/// <summary>
	/// Sets the byte at offset 12 to 1.
	/// </summary>
	internal static unsafe void MarkProfileComplete(CRFProfileResponse* self)
	{
		*(sbyte*)((nint)self + 12) = 1;
	}

	/// <summary>
	/// Property records are 12 bytes: 36 bytes give 3.
	/// </summary>
	internal static unsafe uint GetPropertyCount(CRFPropertyExtractor.PropertyVector* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = (*(int*)((nint)self + 8) - (int)first) / 12;
		}
		return (uint)count;
	}

	/// <summary>
	/// Record i at first + 12 × i, with no range check.
	/// </summary>
	internal static unsafe CRFPropertyExtractor.CRFDocProperty* GetPropertyAt(CRFPropertyExtractor.PropertyVector* self, uint i)
	{
		return (CRFPropertyExtractor.CRFDocProperty*)((int)(i * 12) + *(int*)((nint)self + 4));
	}

	internal static unsafe void Destroy(hb* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe uint GetDocPropertyCount(hb* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = (*(int*)((nint)self + 8) - (int)first) / 12;
		}
		return (uint)count;
	}

	internal static unsafe CRFPropertyExtractor.CRFDocProperty* GetDocPropertyAt(hb* self, uint _Pos)
	{
		return (CRFPropertyExtractor.CRFDocProperty*)((int)(_Pos * 12) + *(int*)((nint)self + 4));
	}

	/// <summary>
	/// Holder of a property-vector pointer: when it is non-null, amq runs on the vector and then
	/// its memory is freed. The slot is not zeroed, so the holder must not be used afterwards.
	/// </summary>
	internal static unsafe void Destroy(hc* self)
	{
		CRFPropertyExtractor.PropertyVector* vector = (CRFPropertyExtractor.PropertyVector*)(*(int*)self);
		if (vector != null)
		{
			amq(vector);
			delete((void*)vector);
		}
	}

	/// <summary>
	/// Both this and AccessPropertyVector return the held pointer without giving up ownership.
	/// </summary>
	internal static unsafe CRFPropertyExtractor.PropertyVector* GetPropertyVector(hc* self)
	{
		return (CRFPropertyExtractor.PropertyVector*)(*(int*)self);
	}

	internal static unsafe CRFPropertyExtractor.PropertyVector* AccessPropertyVector(hc* self)
	{
		return (CRFPropertyExtractor.PropertyVector*)(*(int*)self);
	}

	/// <summary>
	/// Runs amq on the vector, then frees it when bit 0 of flags is set.
	/// </summary>
	internal static unsafe void* DeleteScalar(CRFPropertyExtractor.PropertyVector* self, uint flags)
	{
		amq(self);
		if ((flags & 1) != 0)
		{
			delete((void*)self);
		}
		return (void*)self;
	}

	internal static unsafe void Tidy(hb* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe void DestroyRange(hb* self, CRFPropertyExtractor.CRFDocProperty* _First, CRFPropertyExtractor.CRFDocProperty* _Last)
	{
	}

	internal static unsafe void Deallocate(hd* self, CRFPropertyExtractor.CRFDocProperty* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe void DestroyElements(CRFPropertyExtractor.CRFDocProperty* _First, CRFPropertyExtractor.CRFDocProperty* _Last, hd* _Al)
	{
	}

	internal static unsafe gz* ConstructHolder(gz* self, void* _Right)
	{
		*(int*)self = (int)_Right;
		return self;
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(CRFPropertyExtractor.CRFDocProperty** first, CRFPropertyExtractor.CRFDocProperty** last)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(CRFPropertyExtractor.CRFDocProperty* _First, CRFPropertyExtractor.CRFDocProperty* _Last, hd* _Al, _Nonscalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe void DestroyElement(hd* self, CRFPropertyExtractor.CRFDocProperty* _Ptr)
	{
	}

	internal static unsafe void DestroyElement(CRFPropertyExtractor.CRFDocProperty* _Ptr)
	{
	}

	internal static unsafe IRFPurgeRequest* Release(hg* self)
	{
		IRFPurgeRequest* held = (IRFPurgeRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFPurgeResponse* Release(hh* self)
	{
		IRFPurgeResponse* held = (IRFPurgeResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFQueryRequest* Release(hj* self)
	{
		IRFQueryRequest* held = (IRFQueryRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// Vectors of analysis-group and spelling-correction pointers use 4-byte slots and are freed as
	/// one block. The objects they point to are not released here.
	/// </summary>
	internal static unsafe void Destroy(hm* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe uint GetCount(hm* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 2;
		}
		return (uint)count;
	}

	/// <summary>
	/// Slot _Pos at first + 4 × _Pos, with no range check.
	/// </summary>
	internal static unsafe IRFAnalysisGroup** GetAt(hm* self, uint _Pos)
	{
		return (IRFAnalysisGroup**)((int)(_Pos * 4) + *(int*)((nint)self + 4));
	}

	internal static unsafe void Destroy(hn* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe uint GetCount(hn* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 2;
		}
		return (uint)count;
	}

	internal static unsafe IRFSpellingCorrection** GetAt(hn* self, uint _Pos)
	{
		return (IRFSpellingCorrection**)((int)(_Pos * 4) + *(int*)((nint)self + 4));
	}

	internal static unsafe hk* GetBegin(hm* self, hk* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe hk* GetEnd(hm* self, hk* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// The cap 1073741823 matches the 4-byte element size. A larger request calls aon. Storage
	/// comes from aop.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(hm* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (1073741823 < _Capacity)
		{
			aon();
		}
		IRFAnalysisGroup** buffer = aop((NativeMoveHelper*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	internal static unsafe void Tidy(hm* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe hs* ConstructAllocator(hs* self, NativeMoveHelper* _Al)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe NativeMoveHelper* ConstructAllocator(NativeMoveHelper* self, NativeMoveHelper* other)
	{
		return self;
	}

	internal static unsafe hl* GetBegin(hn* self, hl* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe hl* GetEnd(hn* self, hl* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	/// <summary>
	/// Same cap for the spelling-correction pointers. A larger request calls aos. Storage comes
	/// from aou.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(hn* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (1073741823 < _Capacity)
		{
			aos();
		}
		IRFSpellingCorrection** buffer = aou((NativeCopyHelper*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	internal static unsafe void Tidy(hn* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe ht* ConstructAllocator(ht* self, NativeCopyHelper* _Al)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe NativeCopyHelper* ConstructAllocator(NativeCopyHelper* self, NativeCopyHelper* other)
	{
		return self;
	}

	internal static unsafe uint GetMaxSize(hm* self)
	{
		return 1073741823u;
	}

	internal static unsafe void DestroyRange(hm* self, IRFAnalysisGroup** _First, IRFAnalysisGroup** _Last)
	{
	}

	internal static unsafe void Deallocate(NativeMoveHelper* self, IRFAnalysisGroup** _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe uint GetMaxSize(hn* self)
	{
		return 1073741823u;
	}

	internal static unsafe void DestroyRange(hn* self, IRFSpellingCorrection** _First, IRFSpellingCorrection** _Last)
	{
	}

	internal static unsafe void Deallocate(NativeCopyHelper* self, IRFSpellingCorrection** _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe hk* ConstructIterator(hk* self, IRFAnalysisGroup** _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe hl* ConstructIterator(hl* self, IRFSpellingCorrection** _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(NativeMoveHelper* self)
	{
		return 1073741823u;
	}

	internal static unsafe uint GetMaxSize(NativeCopyHelper* self)
	{
		return 1073741823u;
	}

	internal static unsafe void DestroyElements(IRFAnalysisGroup** _First, IRFAnalysisGroup** _Last, NativeMoveHelper* _Al)
	{
	}

	internal static unsafe void DestroyElements(IRFSpellingCorrection** _First, IRFSpellingCorrection** _Last, NativeCopyHelper* _Al)
	{
	}

	internal static unsafe _Scalar_ptr_iterator_tag GetScalarCategory(IRFAnalysisGroup*** first, IRFAnalysisGroup*** last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(IRFAnalysisGroup** _First, IRFAnalysisGroup** _Last, NativeMoveHelper* _Al, _Scalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe _Scalar_ptr_iterator_tag GetScalarCategory(IRFSpellingCorrection*** first, IRFSpellingCorrection*** last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(IRFSpellingCorrection** _First, IRFSpellingCorrection** _Last, NativeCopyHelper* _Al, _Scalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(hk* iterator, IRFAnalysisGroup*** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(hl* iterator, IRFSpellingCorrection*** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Copies only the pointer value into the slot and skips a null slot.
	/// </summary>
	internal static unsafe void ConstructElement(NativeMoveHelper* self, IRFAnalysisGroup** _Ptr, IRFAnalysisGroup** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(NativeMoveHelper* self, IRFAnalysisGroup** _Ptr)
	{
	}

	internal static unsafe void ConstructElement(NativeCopyHelper* self, IRFSpellingCorrection** _Ptr, IRFSpellingCorrection** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(NativeCopyHelper* self, IRFSpellingCorrection** _Ptr)
	{
	}

	internal static unsafe IRFAnalysisGroup** Dereference(hk* self)
	{
		return (IRFAnalysisGroup**)(*(int*)self);
	}

	internal static unsafe hk* Increment(hk* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(hk* self, hk* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe IRFSpellingCorrection** Dereference(hl* self)
	{
		return (IRFSpellingCorrection**)(*(int*)self);
	}

	internal static unsafe hl* Increment(hl* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(hl* self, hl* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(hk* self, hk* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(hl* self, hl* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	internal static unsafe void ConstructElement(IRFAnalysisGroup** _Ptr, IRFAnalysisGroup** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(IRFAnalysisGroup** _Ptr)
	{
	}

	internal static unsafe void ConstructElement(IRFSpellingCorrection** _Ptr, IRFSpellingCorrection** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe void DestroyElement(IRFSpellingCorrection** _Ptr)
	{
	}

	/// <summary>
	/// Search-box settings live at fixed offsets: the parse mode at 256 and the default near
	/// spacing at 264.
	/// </summary>
	internal static unsafe void SetParseMode(CRFSearchBoxQuery* self, int parseMode)
	{
		*(int*)((nint)self + 256) = parseMode;
	}

	internal static unsafe int GetParseMode(CRFSearchBoxQuery* self)
	{
		return *(int*)((nint)self + 256);
	}

	internal static unsafe void SetDefaultNearSpacing(CRFSearchBoxQuery* self, uint defaultNearSpacing)
	{
		*(int*)((nint)self + 264) = (int)defaultNearSpacing;
	}

	/// <summary>
	/// Copies the other map's contents into self through aqi, treating both as the tree type w.
	/// Returns self so calls can be chained.
	/// </summary>
	[SpecialName]
	internal static unsafe bm* AssignFieldMap(bm* self, bm* other)
	{
		aqi((w*)self, (w*)other);
		return self;
	}

	/// <summary>
	/// The key is the node's value string at offset 12. GetKey returning its argument shows that
	/// key and value are the same object.
	/// </summary>
	internal static unsafe String* GetNodeKey(ad._Node* _Pnode)
	{
		return (String*)((nint)_Pnode + 12);
	}

	/// <summary>
	/// Returns the result buffer untouched; these helper types carry no state.
	/// </summary>
	internal static unsafe ed* GetAllocator(w* self, ed* result)
	{
		return result;
	}

	internal static unsafe hw* GetComparer(w* self, hw* result)
	{
		return result;
	}

	internal static unsafe hy* ConstructTreeBase(hy* self, hw* _Parg, ed* _Al)
	{
		return self;
	}

	internal static unsafe String* GetKey(String* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Key ordering is done entirely by aqd.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CompareKeys(hw* self, String* _Left, String* _Right)
	{
		return aqd(_Left, _Right);
	}

	/// <summary>
	/// arc moves the iterator back one node in place.
	/// </summary>
	internal static unsafe w.iterator* Decrement(w.iterator* self)
	{
		arc((w.const_iterator*)self);
		return self;
	}

	/// <summary>
	/// Maximum element count of the tree, 67108863.
	/// </summary>
	internal static unsafe uint GetMaxSize(w* self)
	{
		return 67108863u;
	}

	internal static unsafe ia* ConstructTreeBase(ia* self, hw* _Parg, ed* _Al)
	{
		return self;
	}

	internal static unsafe w.const_iterator* Decrement(w.const_iterator* self)
	{
		arc(self);
		return self;
	}

	internal static unsafe ad* ConstructTreeBase(ad* self, hw* _Parg, ed* _Al)
	{
		return self;
	}

	/// <summary>
	/// Copies a node pointer into the slot and skips a null slot.
	/// </summary>
	internal static unsafe void ConstructElement(fg* self, ad._Node** _Ptr, ad._Node** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe hz* ConstructTreeBase(hz* self, hw _Parg)
	{
		return self;
	}

	internal static unsafe fg* ConstructAllocator(fg* self, ed* other)
	{
		return self;
	}

	internal static unsafe ff* ConstructAllocator(ff* self, ed* other)
	{
		return self;
	}

	internal static unsafe void ConstructElement(ad._Node** _Ptr, ad._Node** _Val)
	{
		if (_Ptr != null)
		{
			*(int*)_Ptr = *(int*)_Val;
		}
	}

	internal static unsafe IRFSetNodeStatusRequest* Release(ic* self)
	{
		IRFSetNodeStatusRequest* held = (IRFSetNodeStatusRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFSetNodeStatusResponse* Release(ie* self)
	{
		IRFSetNodeStatusResponse* held = (IRFSetNodeStatusResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFSoftResetRequest* Release(ih* self)
	{
		IRFSoftResetRequest* held = (IRFSoftResetRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFSoftResetResponse* Release(ii* self)
	{
		IRFSoftResetResponse* held = (IRFSoftResetResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// Int vector: frees the block and zeroes first, last and end.
	/// </summary>
	internal static unsafe void Destroy(y* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe ij* GetBegin(y* self, ij* result)
	{
		*(int*)result = *(int*)((nint)self + 4);
		return result;
	}

	internal static unsafe ij* GetEnd(y* self, ij* result)
	{
		*(int*)result = *(int*)((nint)self + 8);
		return result;
	}

	internal static unsafe uint GetCount(y* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		int count;
		if (first == 0)
		{
			count = 0;
		}
		else
		{
			count = *(int*)((nint)self + 8) - (int)first >> 2;
		}
		return (uint)count;
	}

	/// <summary>
	/// The cap 1073741823 × 4 stays within 32 bits. A larger request calls asd. Storage comes from
	/// asf.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool Allocate(y* self, uint _Capacity)
	{
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
		if (_Capacity == 0)
		{
			return false;
		}
		if (1073741823 < _Capacity)
		{
			asd();
		}
		int* buffer = asf((ag*)self, _Capacity);
		*(int*)((nint)self + 4) = (int)buffer;
		*(int*)((nint)self + 8) = (int)buffer;
		*(int*)((nint)self + 12) = (int)((int)_Capacity * 4 + (nint)buffer);
		return true;
	}

	internal static unsafe void Tidy(y* self)
	{
		uint first = (uint)(*(int*)((nint)self + 4));
		if (first != 0)
		{
			delete((void*)first);
		}
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		*(int*)((nint)self + 12) = 0;
	}

	internal static unsafe ik* ConstructAllocator(ik* self, ag* _Al)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe ag* ConstructAllocator(ag* self, ag* other)
	{
		return self;
	}

	internal static unsafe uint GetMaxSize(y* self)
	{
		return 1073741823u;
	}

	internal static unsafe void DestroyRange(y* self, int* _First, int* _Last)
	{
	}

	internal static unsafe void Deallocate(ag* self, int* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	internal static unsafe ij* ConstructIterator(ij* self, int* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe uint GetMaxSize(ag* self)
	{
		return 1073741823u;
	}

	internal static unsafe void DestroyElements(int* _First, int* _Last, ag* _Al)
	{
	}

	/// <summary>
	/// Int slot _Pos at first + 4 × _Pos, with no range check.
	/// </summary>
	internal static unsafe int* GetAt(y* self, uint _Pos)
	{
		return (int*)((int)(_Pos * 4) + *(int*)((nint)self + 4));
	}

	internal static unsafe _Scalar_ptr_iterator_tag GetScalarCategory(int** first, int** last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	internal static unsafe void DestroyElements(int* _First, int* _Last, ag* _Al, _Scalar_ptr_iterator_tag pointerCategory)
	{
	}

	internal static unsafe _Nonscalar_ptr_iterator_tag GetNonscalarCategory(ij* iterator, int** pointer)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Copies the int value and skips a null target.
	/// </summary>
	internal static unsafe void ConstructElement(ag* self, int* _Ptr, int* _Val)
	{
		if (_Ptr != null)
		{
			*_Ptr = *_Val;
		}
	}

	internal static unsafe void DestroyElement(ag* self, int* _Ptr)
	{
	}

	internal static unsafe int* Dereference(ij* self)
	{
		return (int*)(*(int*)self);
	}

	internal static unsafe ij* Increment(ij* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(ij* self, ij* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(ij* self, ij* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	internal static unsafe void ConstructElement(int* _Ptr, int* _Val)
	{
		if (_Ptr != null)
		{
			*_Ptr = *_Val;
		}
	}

	internal static unsafe void DestroyIntElement(int* _Ptr)
	{
	}

	internal static unsafe IRFStatusRequest* Release(il* self)
	{
		IRFStatusRequest* held = (IRFStatusRequest*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	internal static unsafe IRFStatusResponse* Release(im* self)
	{
		IRFStatusResponse* held = (IRFStatusResponse*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// Returns the concrete tagged-OR query pointer and empties the holder.
	/// </summary>
	internal static unsafe CRFTaggedOrQuery* Release(ip* self)
	{
		CRFTaggedOrQuery* held = (CRFTaggedOrQuery*)(*(int*)self);
		*(int*)self = 0;
		return held;
	}

	/// <summary>
	/// All three words at offsets 4, 8 and 12 must match; word 0 is not compared.
	/// IndexRecordIdNotEquals is its exact negation.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IndexRecordIdEquals(IndexRecordID* self, IndexRecordID* other)
	{
		return *(int*)((nint)self + 4) == *(int*)((nint)other + 4) && *(int*)((nint)self + 8) == *(int*)((nint)other + 8) && *(int*)((nint)self + 12) == *(int*)((nint)other + 12);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IndexRecordIdNotEquals(IndexRecordID* self, IndexRecordID* other)
	{
		return !(*(int*)((nint)self + 4) == *(int*)((nint)other + 4) && *(int*)((nint)self + 8) == *(int*)((nint)other + 8) && *(int*)((nint)self + 12) == *(int*)((nint)other + 12));
	}

	/// <summary>
	/// The three record-id words are read in order from offsets 4, 8 and 12.
	/// </summary>
	internal static unsafe uint GetRecordIdFirst(IndexRecordID* self)
	{
		return (uint)(*(int*)((nint)self + 4));
	}

	internal static unsafe uint GetRecordIdSecond(IndexRecordID* self)
	{
		return (uint)(*(int*)((nint)self + 8));
	}

	internal static unsafe uint GetRecordIdThird(IndexRecordID* self)
	{
		return (uint)(*(int*)((nint)self + 12));
	}

	/// <summary>
	/// Global settings block: the external field byte limit is at offset 0 and the searchable
	/// timeout in seconds at offset 4.
	/// </summary>
	internal static unsafe uint GetMaxExternalFieldBytes(APIGlobals* self)
	{
		return (uint)(*(int*)self);
	}

	internal static unsafe void SetMaxExternalFieldBytes(APIGlobals* self, uint maxExternalFieldBytes)
	{
		*(int*)self = (int)maxExternalFieldBytes;
	}

	internal static unsafe int GetSearchableTimeoutSecs(APIGlobals* self)
	{
		return *(int*)((nint)self + 4);
	}

	internal static unsafe void SetSearchableTimeoutSecs(APIGlobals* self, int searchableTimeoutSecs)
	{
		*(int*)((nint)self + 4) = searchableTimeoutSecs;
	}

	/// <summary>
	/// Passes the string's character pointer (word 0) to ExLog under the search log component. The
	/// message string keeps ownership of its characters.
	/// </summary>
	internal static unsafe void WriteTrace(int traceLevel, String* message, sbyte* fileName, int lineNumber)
	{
		ExLog(_openLogSearchComponent, traceLevel, (sbyte*)(*(int*)message), fileName, lineNumber);
	}

	/// <summary>
	/// True when ExGetFlag reports the level as on for the search log component.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsTraceEnabled(int traceLevel)
	{
		return ExGetFlag(_openLogSearchComponent, traceLevel) != 0;
	}

	/// <summary>
	/// uint.MaxValue marks an unset reason in these checks.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDllMainReasonSet()
	{
		return __native_dllmain_reason != uint.MaxValue;
	}

	/// <summary>
	/// 1 and 0 are the DllMain process-attach and process-detach reason codes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttach()
	{
		return __native_dllmain_reason == 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessDetach()
	{
		return __native_dllmain_reason == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsVcclritReasonSet()
	{
		return __native_vcclrit_reason != uint.MaxValue;
	}

	/// <summary>
	/// An unset DllMain reason gives true, and so does a set vcclrit reason. Otherwise the result
	/// is true only when the DllMain reason is neither attach (1) nor detach (0), so reason 1 with
	/// an unset vcclrit reason gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLoaderLockFree()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1 && __native_dllmain_reason != 0;
	}

	internal static unsafe int KeepAliveOnExit(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when atz holds and ul is clear, or when aua holds, un is clear and native startup is
	/// back to uninitialized.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldRunShutdown()
	{
		return (atz() && !ul) || (aua() && !un && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetUnmanagedFlag()
	{
		return um;
	}

	internal static void ResetExitHandlerFlag()
	{
		ExitHandlerRegistered = 0;
	}

	internal static void ResetExitGuard()
	{
		ExitGuard = 0;
	}

	internal static void ClearInitFlag()
	{
		IsInitialized = false;
	}

	internal static void ResetLoadProgress()
	{
		ShutdownProgress = Progress.State.NotStarted;
	}

	internal static void ResetShutdownProgress()
	{
		LoadProgress = Progress.State.NotStarted;
	}

	internal static void ResetUnloadProgress()
	{
		UnloadProgress = Progress.State.NotStarted;
	}

	internal static void ResetExitProgress()
	{
		ExitProgress = Progress.State.NotStarted;
	}

	/// <summary>
	/// Stores its stage message in the handle slot before calling aud, so a handler that reads the
	/// slot reports this stage.
	/// </summary>
	internal static unsafe void InitializeDefaultDomain(LanguageSupport* self)
	{
		SetHandleTarget((HandleSlot*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		aud();
	}

	/// <summary>
	/// Stores its stage message, then registers OnAppDomainUnload as the module uninitializer.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(LanguageSupport* self)
	{
		SetHandleTarget((HandleSlot*)self, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(OnAppDomainUnload));
	}

	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears ul. Only when uw is set does it run _cexit, set native
	/// startup back to uninitialized and clear uw. It then clears un and returns 0.
	/// </summary>
	internal static unsafe int OnNativeExit(void* cookie)
	{
		_exit_callback();
		ul = false;
		if (uw)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			uw = false;
		}
		un = false;
		return 0;
	}

	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnAppDomainUnload(object source, EventArgs arguments)
	{
		// Runs only when an exit handler is registered and this call is the first to swap
		// ExitGuard from 0 to 1. Concurrent or repeated unload events see 1 and return without
		// doing anything.
		if (ExitHandlerRegistered != 0 && Interlocked.Exchange(ref ExitGuard, 1) == 0)
		{
			// The decrement happens before the callback, and the call that brings uo to 0 also
			// runs auu after the callback. With two users, this leaves uo at 1 and skips auu.
			bool lastUser = Interlocked.Decrement(ref uo) == 0;
			_app_exit_callback();
			if (lastUser)
			{
				auu();
			}
		}
	}

	/// <summary>
	/// Undoes InitializeModule's increment of uo, runs the app exit callback, and calls auu if this
	/// was the last user. An exception thrown by that cleanup is rethrown as a nested load
	/// exception carrying the original failure; a non-Exception throw passes null as the second
	/// exception.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void CleanupOnLoadFailure(LanguageSupport* self, Exception innerException)
	{
		try
		{
			bool lastUser = Interlocked.Decrement(ref uo) == 0;
			RunAppExitCallback();
			if (lastUser)
			{
				auu();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedModuleLoadException(innerException, ex);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Loads the module: records a stage message, registers this user by incrementing uo, then
	/// calls aur. On any failure it undoes the registration if it happened and raises a load
	/// exception.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void InitializeModule(LanguageSupport* self)
	{
		bool registered = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleTarget((HandleSlot*)self, "The C++ module failed to load.\n");
			// The increment sits in the finally of an empty try inside a constrained region, so
			// the runtime runs it to completion, together with setting registered. The handlers
			// check registered to decide whether to undo it.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref uo);
				registered = true;
			}
			// aur does the rest of the load. If it throws, the handlers below run the cleanup and
			// raise the load exception.
			aur(self);
		}
		catch (Exception ex)
		{
			if (registered)
			{
				CleanupOnLoadFailure(self, ex);
			}
			// The reported message is whichever stage text is in the handle slot at the moment of
			// failure.
			ThrowModuleLoadException(GetHandleTarget((HandleSlot*)self), ex);
		}
		catch
		{
			if (registered)
			{
				CleanupOnLoadFailure(self, null);
			}
			ThrowModuleLoadException(GetHandleTarget((HandleSlot*)self), (Exception)null);
		}
	}

	/// <summary>
	/// Allocates the GCHandle slot at word 0; DestroyLanguageSupport frees it.
	/// </summary>
	internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* self)
	{
		AllocateHandleSlot((HandleSlot*)self);
		return self;
	}

	internal static unsafe void DestroyLanguageSupport(LanguageSupport* self)
	{
		FreeHandleSlot((HandleSlot*)self);
	}

	[DebuggerStepThrough]
	internal static unsafe HandleSlot* AllocateHandleSlot(HandleSlot* self)
	{
		// Allocates a normal GCHandle with a null target and stores its value as a 32-bit int in
		// word 0.
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)self = (int)handle.ToPointer();
		return self;
	}

	[DebuggerStepThrough]
	internal static unsafe void FreeHandleSlot(HandleSlot* self)
	{
		// Rebuilds the GCHandle from word 0, frees it, and zeroes the word.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		handle.Free();
		*(int*)self = 0;
	}

	[DebuggerStepThrough]
	internal static unsafe HandleSlot* SetHandleTarget(HandleSlot* self, string t)
	{
		// Replaces the handle's target with the new string, so the previous stage message is no
		// longer referenced.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		handle.Target = t;
		return self;
	}

	internal static unsafe string GetHandleTarget(HandleSlot* self)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		return (string)handle.Target;
	}

	/// <summary>
	/// Registers avk with the app-domain at-exit list.
	/// </summary>
	internal static unsafe void RegisterAtExitCallback()
	{
		_atexit_m_appdomain(&avk);
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureAtExitInitialized()
	{
		// Calls avf only when avg reports false, then asks avg again, so a true result means the
		// condition now holds.
		if (!avg())
		{
			avf();
		}
		return avg();
	}

	/// <summary>
	/// Once EnsureAtExitInitialized reports true, allocates 128 bytes of unmanaged memory for 32
	/// four-byte entries. It stores the encoded address as both the begin (vd) and end (ve)
	/// pointer, so the list starts empty, sets the capacity vc to 32 and returns 1. Otherwise it
	/// returns 0 and changes nothing.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		bool expected = true;
		int result = 0;
		if (EnsureAtExitInitialized() == expected)
		{
			IntPtr buffer = Marshal.AllocHGlobal(128);
			vd = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
			ve = vd;
			vc = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same setup into the __onexit*_app_domain fields, but returns 1 whether or not the setup ran.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		bool expected = true;
		if (EnsureAtExitInitialized() == expected)
		{
			IntPtr buffer = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Zeroes the slot before avs stores the handle for value.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void SetObjectHandle(ObjectHandle* self, object value)
	{
		*(int*)self = 0;
		avs(self, value);
	}

	/// <summary>
	/// A zero slot gives null. Otherwise the stored value is turned back into a GCHandle, which is
	/// returned boxed as a ValueType.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe ValueType GetObjectHandle(ObjectHandle* self)
	{
		uint handle = (uint)(*(int*)self);
		if (handle != 0)
		{
			IntPtr pointer = new IntPtr(handle);
			return (ValueType)GCHandle.FromIntPtr(pointer);
		}
		return null;
	}

	/// <summary>
	/// Module of the ThisModule type, used by ResolveMethodPointer to resolve tokens.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the incoming pointer value as a metadata method token, resolves it in this module and
	/// returns the method's native entry address. The cast to int keeps only the low 32 bits of the
	/// pointer value.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
