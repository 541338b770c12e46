/*
 * Connects a native object layer to managed domain objects within one module. Native structs hold
 * managed objects through a GCHandle value kept in their first eight bytes, and each such wrapper
 * goes through Construct, then Get or Assign, then a single Free. Around these sit
 * overflow-checked arithmetic that returns status codes, two-way enum translations between native
 * and managed types, deleting destructors that free a fixed byte size when bit 0 of flags is set,
 * and node allocators for native containers. The last part handles module load and unload: a
 * reference-counted lock, encoded exit-function lists and exception wrapping when initialisation
 * fails.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1 {
    /// <summary>
    /// Current end of the app-domain exit list. _initatexit_app_domain sets it equal to the begin
    /// pointer, so begin equal to end means the list is empty. FixedAddressValueType keeps each of
    /// these statics at one stable address that native code may hold.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw value of the GCHandle for the lock object. GetLockHandle turns a non-null value back
    /// into a GCHandle, and SetLock sets it to null before passing the new lock object to hhy.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void* lockHandlePointer;
    /// <summary>
    /// Number of InitializeLock calls not yet matched by ReleaseLock. AddLockReference resets it to
    /// zero when it creates a fresh lock object, and ReleaseLockReference calls hia when the count
    /// falls back to zero.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockReferenceCount;
    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries. AllocHGlobal provides 256 bytes
    /// and each function pointer takes 8, which gives the 32 stored here.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Encoded start of the app-domain exit list. It went through EncodePointer, so any reader must
    /// pass it through DecodePointer before dereferencing it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// Set to 1 by the first DomainUnload call that wins Interlocked.Exchange. This makes the
    /// unload work run once even if the event fires again. ResetUninitialized returns it to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int uninitialized;
    /// <summary>
    /// In the shown code only ResetNativeProgress writes this field, and it writes zero.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress nativeInitProgress;
    /// <summary>
    /// In the shown code only ResetAppDomainProgress writes this field, and it writes zero.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress appDomainInitProgress;
    /// <summary>
    /// DomainUnload does nothing while this is 0. In the shown code it is read there and zeroed by
    /// ResetInitialized.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int initialized;
    /// <summary>
    /// Cleared by ResetIsDefaultDomain. No other shown member reads or writes it.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool isDefaultDomain;
    /// <summary>
    /// In the shown code only ResetVtablesProgress writes this field, and it writes zero.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress vtablesInitProgress;
    /// <summary>
    /// In the shown code only ResetPerProcessProgress writes this field, and it writes zero.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress perProcessInitProgress;
    /// <summary>
    /// Reverses EncodePointer. The exit-list pointers set up by the two _initatexit methods are
    /// stored encoded, so they need this call before use.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);
    /// <summary>
    /// Both exit-list initialisers pass the newly allocated list memory through this before storing
    /// it, so the static fields never hold the raw address.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);
    /// <summary>
    /// CriticalSectionInit calls this with spin count and flags both 0 and treats a zero return as
    /// failure.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.CAtlComModule* AtlComModuleConstruct(ATL.CAtlComModule* module);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AtlComModuleTerm(ATL.CAtlComModule* module);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AtlComModuleDestruct(ATL.CAtlComModule* module);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringConstruct(ATL.en* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GetProcessHeap();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* memory);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int HeapDestroy(void* heap);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* HeapAlloc(void* heap, uint flags, ulong bytes);
    /// <summary>
    /// ThrowHResult, AfxCrtErrorCheck, CheckedMemcpy and CheckedMemmove use this for their
    /// out-of-memory cases.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowMemoryException();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* HeapReAlloc(void* heap, uint flags, void* memory, ulong bytes);
    /// <summary>
    /// BstrCopy uses the byte length from this, not a character count, so it carries over the exact
    /// byte size of the source BSTR.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SysStringByteLen(ushort* bstr);
    /// <summary>
    /// ThrowHResult sends every status that gets past its memory check to this call.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowOleException(int hr);
    /// <summary>
    /// Gets the source bytes and the byte count from BstrCopy. The length comes from
    /// SysStringByteLen, so the new string has the same byte size as the original.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ushort* SysAllocStringByteLen(sbyte* text, uint length);
    /// <summary>
    /// CriticalSectionInit reads this right after the failed initialisation call, so no other call
    /// in between can overwrite the error value.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int VariantCopy(tagVARIANT* destination, tagVARIANT* source);
    /// <summary>
    /// Sized delete. Each deleting destructor below passes the byte size of its own type here, for
    /// example 504 for the details-only session and 296 for the session.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* memory, ulong size);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong HeapSize(void* heap, uint flags, void* memory);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int UnregisterClassA(sbyte* className, HINSTANCE__* instance);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int HeapFree(void* heap, uint flags, void* memory);
    /// <summary>
    /// Sized array delete, paired with the unsized form declared further down.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray(void* memory, ulong size);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* NativeStringDeletingDestructor(ATL.en* str, uint flags);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringMid(ATL.en* str, ATL.en* result, int first, int count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringMid(ATL.en* str, ATL.en* result, int first);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringMakeUpper(ATL.en* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringFind(ATL.en* str, sbyte* sub, int start);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringFind(ATL.en* str, sbyte ch, int start);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringDelete(ATL.en* str, int index, int count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringAssign(ATL.en* str, ATL.en* source);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StringDestruct(ATL.en* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringConstruct(ATL.en* str, ushort* source);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringConstruct(ATL.en* str, sbyte* source);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringConstruct(ATL.en* str, ATL.en* source);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringGetLength(ATL.hd* str);
    /// <summary>
    /// Turns a string object into a pointer to its characters. Callers first cast the string from
    /// the ATL.en view to the ATL.hd view before calling this.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StringGetPointer(ATL.hd* str);
    /// <summary>
    /// Callers treat a zero result as equal and a negative result as less, as StringEquals,
    /// StringNotEquals, KeyLess and StringLess below show.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringCompare(ATL.en* str, sbyte* other);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.IAtlStringMgr* StringGetManager(ATL.en* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringConstruct(ATL.en* str, ATL.IAtlStringMgr* manager);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StringConcatenate(ATL.hd* result, sbyte* first, int firstLength, sbyte* second, int secondLength);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringLengthOf(sbyte* text);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ArchiveWriteString(CArchive* archive, ATL.en* str, long length);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CByteArray* ByteArrayConstruct(CByteArray* array);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ByteArrayDestruct(CByteArray* array);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateMemory(ulong size);
    /// <summary>
    /// ArchiveEnsureRead calls this with cause 3 and a null archive name whenever a read comes back
    /// short.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AfxThrowArchiveException(int cause, sbyte* archiveName);
    /// <summary>
    /// Returns a pointer to the calling thread's error slot. MemmoveSafe writes 22 or 34 through it
    /// before it returns the same code.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int* _errno();
    /// <summary>
    /// Used by AfxCrtErrorCheck and the checked copy helpers for any error code other than 0, 80 or
    /// 12, and by the element comparers when they get null arguments.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void AfxThrowInvalidArgException();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ER_LogMessage(sbyte* message, uint code, int level, long time, uint flags);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* exceptionPtr);
    /// <summary>
    /// Unsized delete. ObjectDelete forwards to this overload.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* memory);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ER_ReportMessage(uint code, sbyte* title, sbyte* message, sbyte* details, uint level, uint flags, long time, uint options);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* source, __std_exception_data* destination);
    /// <summary>
    /// Returns how many bytes it actually read. ArchiveEnsureRead compares that number with the
    /// count it asked for.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint ArchiveRead(CArchive* archive, void* buffer, uint count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ArchiveWrite(CArchive* archive, void* buffer, uint count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong ArchiveReadCount(CArchive* archive);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ArchiveWriteCount(CArchive* archive, ulong count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* destination, void* source);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* section);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InitializeCriticalSectionAndSpinCount(_RTL_CRITICAL_SECTION* section, uint spinCount);
    /// <summary>
    /// Plain allocator. The Allocate overloads use it for requests under 4096 bytes, and the
    /// session factories use it for their 504-byte blocks.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong size);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringFromGUID2(_GUID* guid, ushort* buffer, int length);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CSyncObject* SyncObjectConstruct(CSyncObject* syncObject, sbyte* name);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SyncObjectDestruct(CSyncObject* syncObject);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CPlex* PlexCreate(CPlex** head, ulong max, ulong elementSize);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void PlexFreeDataChain(CPlex* plex);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* section);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray(void* memory);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* data);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint HashKey(sbyte* key);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringLeft(ATL.en* str, ATL.en* result, int count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringRight(ATL.en* str, ATL.en* result, int count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringAssign(ATL.en* str, sbyte* source);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringAssign(ATL.en* str, ushort* source);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SimpleStringDestruct(ATL.hd* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.hd* SimpleStringConstruct(ATL.hd* str, ATL.IAtlStringMgr* manager);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CStringArray* StringArrayConstruct(CStringArray* array);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StringArraySetAtGrow(CStringArray* array, long index, sbyte* value);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StringArrayDestruct(CStringArray* array);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.IAtlStringMgr* AfxGetStringManager();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int QueryPerformanceCounter(_LARGE_INTEGER* count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int QueryPerformanceFrequency(_LARGE_INTEGER* frequency);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);
    /// <summary>
    /// CeilingLog2 calls this with value - 1 and adds one to the result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern uint FloorLog2(ulong value);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringAppend(ATL.en* str, sbyte* suffix);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringAppend(ATL.en* str, ATL.hd* suffix);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern unsafe bool StringIsEmpty(ATL.hd* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StringGetString(ATL.hd* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ByteArraySetAtGrow(CByteArray* array, long index, byte value);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CMutex* MutexConstruct(CMutex* mutex, int initiallyOwn, sbyte* name, _SECURITY_ATTRIBUTES* attributes);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void MutexDestruct(CMutex* mutex);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* __RTDynamicCast(void* source, int offset, void* sourceType, void* targetType, int isReference);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern float ceilf(float value);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long _mktime64(tm* time);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CSingleLock* SingleLockConstruct(CSingleLock* singleLock, CSyncObject* syncObject, int initialLock);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SingleLockLock(CSingleLock* singleLock, uint timeout);
    /// <summary>
    /// SingleLockDestruct calls this and ignores the result.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SingleLockUnlock(CSingleLock* singleLock);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ThrowLengthError(sbyte* message);
    /// <summary>
    /// MemmoveSafe calls this only after checking sizes and pointers. Because it is memmove, the
    /// source and destination ranges may overlap.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* destination, void* source, ulong count);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StringCompareNoCase(ATL.en* str, sbyte* other);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringMakeLower(ATL.en* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ATL.en* StringTrim(ATL.en* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SimpleStringEmpty(ATL.hd* str);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StringArraySetAtGrow(CStringArray* array, long index, ATL.en* value);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _localtime64_s(tm* result, long* time);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* pointers);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait_v2();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint milliseconds);
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void abort();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// Builds a status code from a Win32 error. A value that is zero or negative when read as an
    /// int is returned unchanged, so success (0) and values already in status form keep their bits.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x) {
        if ((int)x <= 0) {
            return (int)x;
        }
        // A positive code keeps only its low 16 bits under the fixed 0x8007 prefix. For example, x
        // = 5 gives 0x80070005, which is -2147024891 as an int, and x = 0x12345 keeps only 0x2345.
        return (int)(x & 0x0000FFFFu | 0x80070000u);
    }
    /// <summary>
    /// Multiplies two uint values and writes the product only when it fits. On overflow it returns
    /// a negative status and leaves *result as it was.
    /// </summary>
    internal static unsafe int UIntMultiply(uint* result, uint left, uint right) {
        // Both operands are widened before multiplying, so the product cannot wrap before the
        // range check.
        ulong product = (ulong)left * right;
        // For example, 70000 * 70000 = 4,900,000,000, which is above 4,294,967,295, so the error
        // code is returned and *result is not written.
        if (product > uint.MaxValue) {
            return -2147024362;
        }
        *result = (uint)product;
        // 0 means success. Callers must check it before they trust *result.
        return 0;
    }
    /// <summary>
    /// Each TraceCategoryConstruct overload ignores name and returns self unchanged, so the storage
    /// keeps whatever bytes it already held.
    /// </summary>
    internal static unsafe ATL.ci* TraceCategoryConstruct(ATL.ci* self, sbyte* name) { return self; }
    internal static unsafe ATL.ck* TraceCategoryConstruct(ATL.ck* self, sbyte* name) { return self; }
    internal static unsafe ATL.cm* TraceCategoryConstruct(ATL.cm* self, sbyte* name) { return self; }
    internal static unsafe ATL.co* TraceCategoryConstruct(ATL.co* self, sbyte* name) { return self; }
    internal static unsafe ATL.cr* TraceCategoryConstruct(ATL.cr* self, sbyte* name) { return self; }
    internal static unsafe ATL.ct* TraceCategoryConstruct(ATL.ct* self, sbyte* name) { return self; }
    internal static unsafe ATL.cv* TraceCategoryConstruct(ATL.cv* self, sbyte* name) { return self; }
    internal static unsafe ATL.cx* TraceCategoryConstruct(ATL.cx* self, sbyte* name) { return self; }
    internal static unsafe ATL.cz* TraceCategoryConstruct(ATL.cz* self, sbyte* name) { return self; }
    internal static unsafe ATL.db* TraceCategoryConstruct(ATL.db* self, sbyte* name) { return self; }
    internal static unsafe ATL.de* TraceCategoryConstruct(ATL.de* self, sbyte* name) { return self; }
    internal static unsafe ATL.dg* TraceCategoryConstruct(ATL.dg* self, sbyte* name) { return self; }
    internal static unsafe ATL.di* TraceCategoryConstruct(ATL.di* self, sbyte* name) { return self; }
    internal static unsafe ATL.dk* TraceCategoryConstruct(ATL.dk* self, sbyte* name) { return self; }
    internal static unsafe ATL.dm* TraceCategoryConstruct(ATL.dm* self, sbyte* name) { return self; }
    internal static unsafe ATL.dp* TraceCategoryConstruct(ATL.dp* self, sbyte* name) { return self; }
    internal static unsafe ATL.dr* TraceCategoryConstruct(ATL.dr* self, sbyte* name) { return self; }
    internal static unsafe ATL.dt* TraceCategoryConstruct(ATL.dt* self, sbyte* name) { return self; }
    internal static unsafe ATL.dv* TraceCategoryConstruct(ATL.dv* self, sbyte* name) { return self; }
    internal static unsafe ATL.dx* TraceCategoryConstruct(ATL.dx* self, sbyte* name) { return self; }
    internal static unsafe ATL.dz* TraceCategoryConstruct(ATL.dz* self, sbyte* name) { return self; }
    internal static unsafe ATL.eb* TraceCategoryConstruct(ATL.eb* self, sbyte* name) { return self; }
    internal static unsafe ATL.ed* TraceCategoryConstruct(ATL.ed* self, sbyte* name) { return self; }
    /// <summary>
    /// Turns a failing status into an exception through the two external throw helpers.
    /// </summary>
    internal static void ThrowHResult(int hr) {
        // Only this one value is sent to AfxThrowMemoryException. AfxThrowOleException below is
        // called for any hr that gets past this test.
        if (hr == -2147024882) {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }
    /// <summary>
    /// Does nothing to the section. Releasing it is the job of CriticalSectionTerm, which calls
    /// DeleteCriticalSection.
    /// </summary>
    internal static unsafe void CriticalSectionDestruct(ATL.CComCriticalSection* self) {
    }
    /// <summary>
    /// The wrapper pointer is cast straight to the Win32 section type, so the section must sit at
    /// offset 0 of the wrapper. Returns 0 on success.
    /// </summary>
    internal static unsafe int CriticalSectionInit(ATL.CComCriticalSection* self) {
        int hr = 0;
        // A zero return means failure. The last error is then turned into a 0x8007xxxx status by
        // HRESULT_FROM_WIN32, so a positive code such as 8 comes back as a negative status.
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0) {
            hr = HRESULT_FROM_WIN32(GetLastError());
        }
        return hr;
    }
    /// <summary>
    /// Always reports 0. It must run only once for each successful CriticalSectionInit, because it
    /// hands the same section to DeleteCriticalSection every time.
    /// </summary>
    internal static unsafe int CriticalSectionTerm(ATL.CComCriticalSection* self) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }
    /// <summary>
    /// Returns a newly allocated copy of the BSTR held at offset 0 of the wrapper. The caller owns
    /// the result.
    /// </summary>
    internal static unsafe ushort* BstrCopy(ATL.CComBSTR* self) {
        ushort* bstr = *(ushort**)self;
        // A wrapper holding no string gives null and allocates nothing.
        if (bstr == null) {
            return null;
        }
        // The copy is made from the byte length, not from a zero terminator, so zero characters
        // inside the string do not shorten it.
        return SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
    }
    /// <summary>
    /// Tests only whether the stored pointer is null. A non-null BSTR of length zero counts as not
    /// empty.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BstrIsEmpty(ATL.CComBSTR* self) {
        return *(ushort**)self == null;
    }
    /// <summary>
    /// The wrapper's tagVARIANT sits at offset 0. VariantCopy's status is returned unchanged and is
    /// not turned into an exception.
    /// </summary>
    internal static unsafe int VariantCopyFrom(ATL.CComVariant* self, tagVARIANT* source) {
        return VariantCopy((tagVARIANT*)self, source);
    }
    /// <summary>
    /// Writes the manager pointer into the first pointer-sized field of the nil string data,
    /// replacing what was there.
    /// </summary>
    internal static unsafe void NilStringDataSetManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* manager) {
        *(ATL.IAtlStringMgr**)self = manager;
    }
    /// <summary>
    /// Copies the single 64-bit span value. Returning self lets callers chain assignments.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CFileTimeSpan* FileTimeSpanAssign(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span) {
        *(long*)self = *(long*)span;
        return self;
    }
    /// <summary>
    /// Reports 0 and does nothing else.
    /// </summary>
    internal static int _AfxInitManaged() {
        return 0;
    }
    /// <summary>
    /// Returns self and copies nothing from source.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CDumpContext* DumpContextAssign(CDumpContext* self, CDumpContext* source) {
        return self;
    }
    /// <summary>
    /// Moves ownership of a handle from source to self. The source field is cleared, so afterwards
    /// exactly one wrapper holds the handle.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CHandle* HandleAssign(ATL.CHandle* self, ATL.CHandle* source) {
        // The handle is read into a local before source is cleared, so assigning a wrapper to
        // itself keeps its handle instead of losing it.
        void* handle = *(void**)source;
        *(void**)source = null;
        *(void**)self = handle;
        return self;
    }
    /// <summary>
    /// Stores the handle directly and overwrites the previous field value. Whoever held the
    /// previous handle stays responsible for it.
    /// </summary>
    internal static unsafe void HandleAttach(ATL.CHandle* self, void* handle) {
        *(void**)self = handle;
    }
    /// <summary>
    /// Gives the handle back to the caller and leaves null behind. A second call therefore returns
    /// null.
    /// </summary>
    internal static unsafe void* HandleDetach(ATL.CHandle* self) {
        void* handle = *(void**)self;
        *(void**)self = null;
        return handle;
    }
    /// <summary>
    /// Returns self with no other work.
    /// </summary>
    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ReleaseManagedClassFactoriesConstruct(ATL.CAtlReleaseManagedClassFactories* self) {
        return self;
    }
    /// <summary>
    /// Registers ehz with _atexit_m so it runs at exit. Each Register...Cleanup method below
    /// follows the same pattern with its own target.
    /// </summary>
    internal static unsafe void RegisterAtlModuleCleanup() {
        _atexit_m((delegate*<void>)(&ehz));
    }
    /// <summary>
    /// The interface sits at offset 0 of the manager, so the cast needs no pointer adjustment.
    /// </summary>
    internal static unsafe ATL.IAtlStringMgr* StringMgrGetInterface(ATL.CAtlStringMgr* self) {
        return (ATL.IAtlStringMgr*)self;
    }
    /// <summary>
    /// Runs eih before returning self, so building this initializer performs the same step as
    /// InitializeAtlStringManager.
    /// </summary>
    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* StringMgrStaticInitializerConstruct(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self) {
        eih();
        return self;
    }
    /// <summary>
    /// Returns the initializer's own address as an untyped pointer.
    /// </summary>
    internal static unsafe void* StringMgrStaticInitializerAddress(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self) {
        return self;
    }
    /// <summary>
    /// Same single eih call as the static initializer. Each Initialize...StringManager method below
    /// repeats it.
    /// </summary>
    internal static unsafe void InitializeAtlStringManager() {
        eih();
    }
    /// <summary>
    /// Reads the handle stored at offset 0 and returns its target. A root built with a null target
    /// gives null.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe object ObjectRootGet(fv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return handle.Target;
    }
    /// <summary>
    /// Frees the GCHandle and writes zero back. A later Get or Free on this wrapper then fails
    /// inside GCHandle.FromIntPtr instead of reaching a released handle.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void ObjectRootFree(fv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a normal handle, which keeps target reachable until ObjectRootFree runs. Each call
    /// therefore needs exactly one matching Free.
    /// </summary>
    internal static unsafe fv* ObjectRootConstruct(fv* self, object target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Adds two ulong values without wrapping. On overflow it returns a negative status and leaves
    /// *result unchanged.
    /// </summary>
    internal static unsafe int ULongAdd(ulong* result, ulong left, ulong right) {
        // The test is written as MaxValue - left < right so the test itself cannot overflow. For
        // example, left = MaxValue - 2 fails with right = 3 but succeeds with right = 2, giving
        // exactly MaxValue.
        if (ulong.MaxValue - left < right) {
            return -2147024362;
        }
        *result = left + right;
        return 0;
    }
    /// <summary>
    /// Multiplies two ulong values without wrapping, and writes the result only when it fits.
    /// </summary>
    internal static unsafe int ULongMultiply(ulong* result, ulong left, ulong right) {
        // A zero left is handled first because the overflow test below divides by left.
        if (left == 0ul) {
            *result = 0ul;
            return 0;
        }
        // MaxValue / left is the largest right that still fits. For left = 8 that is
        // 2305843009213693951, so right = 2305843009213693952 is rejected.
        if (ulong.MaxValue / left < right) {
            return -2147024362;
        }
        *result = left * right;
        return 0;
    }
    internal static unsafe int IntAdd(int* result, int left, int right) {
        // The sum is taken in 64 bits so that overflow past either end of int is detected. On
        // failure the output is left as it was.
        long sum = (long)left + right;
        // For example, int.MaxValue + 1 gives the 64-bit sum 2147483648, which is above
        // int.MaxValue, so the error code is returned.
        if (sum > int.MaxValue || sum < int.MinValue) {
            return -2147024362;
        }
        *result = (int)sum;
        return 0;
    }
    /// <summary>
    /// Forwards to ejd with the same pointer.
    /// </summary>
    internal static unsafe void ReleaseStringData(ATL.hc* self) {
        ejd(self);
    }
    /// <summary>
    /// Rounds n up to the next multiple of alignment. The mask only works when alignment is a power
    /// of two. For n = 13 and alignment = 8, (13 + 7) &amp; ~7 = 16, and n = 16 stays 16. Addition
    /// binds tighter than &amp;, so the sum is formed before masking.
    /// </summary>
    internal static int AlignUp(int n, uint alignment) {
        return n + (int)alignment - 1 & ~((int)alignment - 1);
    }
    /// <summary>
    /// uint counterpart of ULongAdd, with the same rearranged overflow test and the same untouched
    /// *result on failure.
    /// </summary>
    internal static unsafe int UIntAdd(uint* result, uint left, uint right) {
        // For example, left = 4,000,000,000 and right = 300,000,000: MaxValue - left is
        // 294,967,295, which is less than right, so the add is refused.
        if (uint.MaxValue - left < right) {
            return -2147024362;
        }
        *result = left + right;
        return 0;
    }
    /// <summary>
    /// Placement form of new. It returns where unchanged and ignores size, so construction happens
    /// in memory the caller already owns. The matching delete below does nothing for the same
    /// reason. Each tag type repeats this pair of overloads.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where, ab.__clr_placement_new_t tag) {
        return where;
    }
    /// <summary>
    /// Does nothing. Under the placement form, the storage belongs to the caller.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* where, ab.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Placement form without a tag, with the same behaviour: where comes back unchanged.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where) {
        return where;
    }
    /// <summary>
    /// Converts IsEqualGUID's integer result to a bool, with any nonzero value meaning equal.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool GuidEquals(_GUID* guidOne, _GUID* guidOther) {
        return IsEqualGUID(guidOne, guidOther) != 0;
    }
    /// <summary>
    /// Turns a runtime error code into an exception. 0 and 80 pass quietly, 12 raises the memory
    /// exception, and any other code raises the invalid-argument exception. The code is returned to
    /// callers who get past those calls.
    /// </summary>
    internal static int AfxCrtErrorCheck(int error) {
        switch (error) {
        case 0:
        case 80:
            break;
        case 12:
            AfxThrowMemoryException();
            break;
        default:
            AfxThrowInvalidArgException();
            break;
        }
        return error;
    }
    /// <summary>
    /// Runs eju and applies the same mapping as AfxCrtErrorCheck to its result, but returns
    /// nothing.
    /// </summary>
    internal static unsafe void CheckedMemcpy(void* destination, ulong destinationSize, void* source, ulong count) {
        int error = eju(destination, destinationSize, source, count);
        switch (error) {
        case 0:
        case 80:
            break;
        case 12:
            AfxThrowMemoryException();
            break;
        default:
            AfxThrowInvalidArgException();
            break;
        }
    }
    /// <summary>
    /// Default construction sets the stored 64-bit time value to zero.
    /// </summary>
    internal static unsafe ATL.CTime* TimeConstruct(ATL.CTime* self) {
        *(long*)self = 0L;
        return self;
    }
    /// <summary>
    /// The base-object hooks below (construct, destruct, serialize, assert and dump) do nothing
    /// here. Only ObjectDelete has an effect.
    /// </summary>
    internal static unsafe CObject* ObjectConstruct(CObject* self) {
        return self;
    }
    internal static unsafe void ObjectDestruct(CObject* self) {
    }
    internal static unsafe void ObjectSerialize(CObject* self, CArchive* archive) {
    }
    /// <summary>
    /// Frees through the unsized delete. No destructor is run here.
    /// </summary>
    internal static unsafe void ObjectDelete(void* pointer) {
        delete(pointer);
    }
    internal static unsafe void ObjectAssertValid(CObject* self) {
    }
    internal static unsafe void ObjectDump(CObject* self, CDumpContext* context) {
    }
    /// <summary>
    /// Reads exactly count bytes or fails. A short read, including one at end of data, raises an
    /// archive exception with cause 3 and no archive name, so callers never see a partly filled
    /// buffer as success.
    /// </summary>
    internal static unsafe void ArchiveEnsureRead(CArchive* self, void* buffer, uint count) {
        if (ArchiveRead(self, buffer, count) != count) {
            AfxThrowArchiveException(3, null);
        }
    }
    /// <summary>
    /// Same registration pattern as RegisterAtlModuleCleanup, with elr as the exit function.
    /// </summary>
    internal static unsafe void RegisterObjectCleanup() {
        _atexit_m((delegate*<void>)(&elr));
    }
    internal static unsafe void InitializeObjectStringManager() {
        eih();
    }
    /// <summary>
    /// Has no body. It is a placeholder initializer with no effect.
    /// </summary>
    internal static void EmptyStaticInitializer() {
    }
    /// <summary>
    /// The Application's first member is a string, which is destroyed in place. The object's own
    /// memory is not released here; ApplicationDeletingDestructor does both.
    /// </summary>
    internal static unsafe void ApplicationDestruct(FenteTra.Application* self) {
        StringDestruct((ATL.en*)self);
    }
    /// <summary>
    /// Deleting destructor: it runs emm, then frees 32 bytes only when bit 0 of flags is set. With
    /// flags 0 only destruction happens. self is returned in both cases and must not be used after
    /// a call that freed it.
    /// </summary>
    internal static unsafe void* ConversionDeletingDestructor(FenteTra.Conversion* self, uint flags) {
        emm(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 32ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with emr, freeing 64 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* TextConversionDeletingDestructor(FenteTra.TextConversion* self, uint flags) {
        emr(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 64ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with eng, freeing 64 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* TableConversionDeletingDestructor(FenteTra.TableConversion* self, uint flags) {
        eng(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 64ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with fqw, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ParameterDataAccessDeletingDestructor(FenteTra.ParameterDataAccess* self, uint flags) {
        fqw(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Always reports success (1) and never writes previousCount, so callers must not read that
    /// value after this call.
    /// </summary>
    internal static unsafe int SyncObjectUnlock(CSyncObject* self, int count, int* previousCount) {
        return 1;
    }
    /// <summary>
    /// Returns self and copies nothing from other.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.qa* TupleAssign(std.qa* self, std.qa* other) {
        return self;
    }
    /// <summary>
    /// Passes the exception_ptr storage itself to the destroy routine.
    /// </summary>
    internal static unsafe void ExceptionPtrDestruct(std.exception_ptr* self) {
        __ExceptionPtrDestroy(self);
    }
    /// <summary>
    /// Copies only the first 8 bytes, the single pointer field of the iterator base.
    /// </summary>
    internal static unsafe std._Iterator_base12* IteratorBaseAssign(std._Iterator_base12* self, std._Iterator_base12* right) {
        *(long*)self = *(long*)right;
        return self;
    }
    /// <summary>
    /// A plain session reports false. DetailsOnlySessionIsDetailsOnly returns true, and that
    /// difference is how the two kinds are told apart.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SessionIsDetailsOnly(FenteTra.Session* self) {
        return false;
    }
    /// <summary>
    /// Both summaries are read as their leading connection detail, so equality is decided by eps on
    /// that part alone. Other fields of the summary play no role here.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SessionSummaryEquals(FenteTra.SessionSummary* self, FenteTra.SessionSummary* right) {
        return eps((FenteTra.SessionConnectionDetail*)self, (FenteTra.SessionConnectionDetail*)right);
    }
    /// <summary>
    /// The connection detail sits at offset 0 of the summary, so the summary's own address is
    /// returned.
    /// </summary>
    internal static unsafe FenteTra.SessionConnectionDetail* SessionSummaryGetConnectionDetail(FenteTra.SessionSummary* self) {
        return (FenteTra.SessionConnectionDetail*)self;
    }
    /// <summary>
    /// Same deleting-destructor pattern with gzk, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* SessionManagerDeletingDestructor(FenteTra.SessionManager* self, uint flags) {
        gzk(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Always true, the counterpart of SessionIsDetailsOnly.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DetailsOnlySessionIsDetailsOnly(FenteTra.DetailsOnlySession* self) {
        return true;
    }
    /// <summary>
    /// Same pattern with erx, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* BinaryDataStoreManagerDeletingDestructor(FenteTra.BinaryDataStoreManager* self, uint flags) {
        erx(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with fcd, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ConfigurationSetDeletingDestructor(FenteTra.ConfigurationSet* self, uint flags) {
        fcd(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with fge, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ConfigurationSetManagerDeletingDestructor(FenteTra.ConfigurationSetManager* self, uint flags) {
        fge(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// The wrapper's only member is its handle root, so destroying it means freeing that handle.
    /// </summary>
    internal static unsafe void ManagedBinaryDataStoreManagerDestruct(FenteTra.managed_BinaryDataStoreManager* self) {
        BinaryDataStoreManagerRootFree((qv*)self);
    }
    /// <summary>
    /// Frees the handle, then the 8 bytes of the wrapper itself when bit 0 is set. Eight bytes is
    /// exactly one stored handle value.
    /// </summary>
    internal static unsafe void* ManagedBinaryDataStoreManagerDeletingDestructor(FenteTra.managed_BinaryDataStoreManager* self, uint flags) {
        BinaryDataStoreManagerRootFree((qv*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 8ul);
        }
        return self;
    }
    /// <summary>
    /// Casts the handle target. A target of another type throws InvalidCastException, and a root
    /// constructed with null gives null.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.BinaryDataStoreManager BinaryDataStoreManagerRootGet(qv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.BinaryDataStoreManager)handle.Target;
    }
    /// <summary>
    /// Points the existing handle at a new target without allocating a new handle, so self must
    /// already have been constructed.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe qv* BinaryDataStoreManagerRootAssign(qv* self, PRIDETIX.SqlRace.Domain.BinaryDataStoreManager target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Same free-then-zero sequence as ObjectRootFree.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void BinaryDataStoreManagerRootFree(qv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a handle with no target, so a later Assign can fill it in place.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe qv* BinaryDataStoreManagerRootConstruct(qv* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Compares the first string with the characters of the second. A zero result from
    /// StringCompare means equal.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool StringEquals(ATL.en* first, ATL.en* second) {
        return StringCompare(first, StringGetPointer((ATL.hd*)second)) == 0;
    }
    /// <summary>
    /// Destroys the string, then frees its 8 bytes when bit 0 is set. The string object is a single
    /// pointer.
    /// </summary>
    internal static unsafe void* StringDeletingDestructor(ATL.en* self, uint flags) {
        StringDestruct(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 8ul);
        }
        return self;
    }
    /// <summary>
    /// Placement pair for another tag type, with the same pass-through behaviour as the one above.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where, ah.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, ah.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers ewh with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterClientSessionCleanup() {
        _atexit_m((delegate*<void>)(&ewh));
    }
    /// <summary>
    /// Same single eih call as the other initializers.
    /// </summary>
    internal static unsafe void InitializeClientSessionStringManager() {
        eih();
    }
    /// <summary>
    /// Reads the managed session pointer stored at offset 0. Ownership stays with the client
    /// session.
    /// </summary>
    internal static unsafe FenteTra.managed_Session* ManagedClientSessionGetSession(FenteTra.managed_ClientSession* self) {
        return *(FenteTra.managed_Session**)self;
    }
    /// <summary>
    /// Same deleting-destructor pattern with ewn, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ManagedClientSessionDeletingDestructor(FenteTra.managed_ClientSession* self, uint flags) {
        ewn(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Reads the session pointer stored at offset 0 of the native client session.
    /// </summary>
    internal static unsafe FenteTra.Session* ClientSessionGetSession(FenteTra.ClientSession* self) {
        return *(FenteTra.Session**)self;
    }
    /// <summary>
    /// Returns the handle's target cast to the client-session interface.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.IClientSession ClientSessionRootGet(sw* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.IClientSession)handle.Target;
    }
    /// <summary>
    /// Same body as ClientSessionRootGet, so either name gives the same object.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.IClientSession ClientSessionRootToObject(sw* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.IClientSession)handle.Target;
    }
    /// <summary>
    /// Same free-then-zero sequence as the other roots.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ClientSessionRootFree(sw* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a normal handle for target. It must be matched by ClientSessionRootFree.
    /// </summary>
    internal static unsafe sw* ClientSessionRootConstruct(sw* self, PRIDETIX.SqlRace.Domain.IClientSession target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Placement pair for tag type k, with the same pass-through behaviour.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where, k.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, k.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers eyj with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterConfigCleanup() {
        _atexit_m((delegate*<void>)(&eyj));
    }
    internal static unsafe void InitializeConfigStringManager() {
        eih();
    }
    /// <summary>
    /// Ignores both arguments, so no link to the session is stored.
    /// </summary>
    internal static unsafe void ManagedConfigAttachSession(FenteTra.managed_Config* self, FenteTra.managed_Session* session) {
    }
    /// <summary>
    /// The key string sits at offset 0 of each association node, so destroying the node's key is a
    /// string destroy on the node address.
    /// </summary>
    internal static unsafe void AssocDestruct(sx.CAssoc* self) {
        StringDestruct((ATL.en*)self);
    }
    /// <summary>
    /// Same key-at-offset-0 layout for the pair type.
    /// </summary>
    internal static unsafe void PairDestruct(sx.CPair* self) {
        StringDestruct((ATL.en*)self);
    }
    /// <summary>
    /// eze returns the value slot for key, and the new pointer is written there. Any pointer
    /// already in the slot is simply overwritten, so its owner must release it separately.
    /// </summary>
    internal static unsafe void MapSetAt(sx* self, sbyte* key, sk* newValue) {
        *(sk**)eze(self, key) = newValue;
    }
    /// <summary>
    /// Builds the key string in place from null-terminated text at the start of the node.
    /// </summary>
    internal static unsafe sx.CAssoc* AssocConstruct(sx.CAssoc* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    /// <summary>
    /// Same in-place key construction for the pair node.
    /// </summary>
    internal static unsafe sx.CPair* PairConstruct(sx.CPair* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    /// <summary>
    /// Returns a match flag, not an ordering: 1 when the strings are equal, 0 otherwise.
    /// </summary>
    internal static unsafe int CompareStringElements(ATL.en* element1, sbyte** element2) {
        // Either argument being null raises the invalid-argument exception before anything is
        // dereferenced.
        if (element1 == null || element2 == null) {
            AfxThrowInvalidArgException();
        }
        sbyte* text = *element2;
        // For example, "abc" against "abc" gives 1, and "abc" against "abd" gives 0, even though
        // StringCompare itself returned a nonzero value there.
        return StringCompare(element1, text) == 0 ? 1 : 0;
    }
    /// <summary>
    /// Overload that takes raw null-terminated text as the second operand, so no pointer needs
    /// extracting from a second string.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool StringEquals(ATL.en* first, sbyte* second) {
        return StringCompare(first, second) == 0;
    }
    /// <summary>
    /// Placement pair for tag type l.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where, l.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, l.__clr_placement_new_t tag) {
    }
    internal static unsafe void* NewBlock(ulong size) {
        return @new(size);
    }
    /// <summary>
    /// Registers fba with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterConfigurationSetCleanup() {
        _atexit_m((delegate*<void>)(&fba));
    }
    internal static unsafe void InitializeConfigurationSetStringManager() {
        eih();
    }
    /// <summary>
    /// The managed configuration set is reached through the handle root stored at offset 0 of the
    /// wrapper.
    /// </summary>
    internal static unsafe PRIDETIX.SqlRace.Domain.ConfigurationSet ManagedConfigurationSetGetConfigurationSet(FenteTra.managed_ConfigurationSet* self) {
        return ConfigurationSetRootToObject((vu*)self);
    }
    /// <summary>
    /// Same pattern with eyn, freeing 56 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ManagedConfigDeletingDestructor(FenteTra.managed_Config* self, uint flags) {
        eyn(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 56ul);
        }
        return self;
    }
    /// <summary>
    /// Translates a native data type to the managed one.
    /// </summary>
    internal static PRIDETIX.SqlRace.Enumerators.DataType ToManagedDataType(FenteTra.DataType dataType) {
        switch (dataType) {
        case (FenteTra.DataType)0:
            return (PRIDETIX.SqlRace.Enumerators.DataType)0;
        case (FenteTra.DataType)1:
            return (PRIDETIX.SqlRace.Enumerators.DataType)1;
        case (FenteTra.DataType)2:
            return (PRIDETIX.SqlRace.Enumerators.DataType)2;
        case (FenteTra.DataType)3:
            return (PRIDETIX.SqlRace.Enumerators.DataType)3;
        case (FenteTra.DataType)4:
            return (PRIDETIX.SqlRace.Enumerators.DataType)4;
        case (FenteTra.DataType)5:
            return (PRIDETIX.SqlRace.Enumerators.DataType)5;
        case (FenteTra.DataType)6:
            return (PRIDETIX.SqlRace.Enumerators.DataType)6;
        // Native 10 is the only value whose number changes, becoming managed 8.
        case (FenteTra.DataType)10:
            return (PRIDETIX.SqlRace.Enumerators.DataType)8;
        }
        // Any other native value, such as 7, 8 or 9, falls back to managed 5. ToNativeDataType is
        // therefore not an exact inverse: native 7 maps to managed 5, and that maps back to native
        // 5.
        return (PRIDETIX.SqlRace.Enumerators.DataType)5;
    }
    /// <summary>
    /// Translates a native data source to the managed one.
    /// </summary>
    internal static PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType ToManagedDataSource(FenteTra.DataSource dataSource) {
        switch (dataSource) {
        case (FenteTra.DataSource)0:
            return (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)0;
        case (FenteTra.DataSource)1:
            return (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)1;
        case (FenteTra.DataSource)2:
            return (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)2;
        // Native 4 becomes managed 5, the only renumbered case.
        case (FenteTra.DataSource)4:
            return (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)5;
        }
        // Native 3 and any unlisted value become managed 1. Since ToNativeDataSource sends managed
        // 5 to native 5, native 4 comes back as native 5 after a round trip.
        return (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)1;
    }
    /// <summary>
    /// Values 0 to 3 keep their number in both directions.
    /// </summary>
    internal static PRIDETIX.SqlRace.Enumerators.EventPriorityType ToManagedEventPriority(ushort priority) {
        switch (priority) {
        case 0:
            return (PRIDETIX.SqlRace.Enumerators.EventPriorityType)0;
        case 1:
            return (PRIDETIX.SqlRace.Enumerators.EventPriorityType)1;
        case 2:
            return (PRIDETIX.SqlRace.Enumerators.EventPriorityType)2;
        case 3:
            return (PRIDETIX.SqlRace.Enumerators.EventPriorityType)3;
        }
        // Out-of-range priorities become 1, the same fallback ToNativeEventPriority uses.
        return (PRIDETIX.SqlRace.Enumerators.EventPriorityType)1;
    }
    /// <summary>
    /// Pushes a new identifier into the managed configuration set before commit.
    /// </summary>
    internal static unsafe void ManagedConfigurationSetUpdateIdentifier(FenteTra.managed_ConfigurationSet* self, ATL.en* identifier) {
        // Builds a managed string from the identifier's null-terminated buffer. The native string
        // is not changed.
        string text = new string(StringGetPointer((ATL.hd*)identifier));
        // The configuration set behind self's handle root must exist. A null target makes this
        // call throw NullReferenceException.
        ConfigurationSetRootGet((vu*)self).UpdateIdentifierBeforeCommit(text);
    }
    /// <summary>
    /// Same pattern with fbf, freeing 112 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ManagedConfigurationSetDeletingDestructor(FenteTra.managed_ConfigurationSet* self, uint flags) {
        fbf(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 112ul);
        }
        return self;
    }
    /// <summary>
    /// Casts the handle target to the managed configuration set.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.ConfigurationSet ConfigurationSetRootGet(vu* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.ConfigurationSet)handle.Target;
    }
    /// <summary>
    /// Same body as ConfigurationSetRootGet. ManagedConfigurationSetGetConfigurationSet uses this
    /// name.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.ConfigurationSet ConfigurationSetRootToObject(vu* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.ConfigurationSet)handle.Target;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ConfigurationSetRootFree(vu* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a normal handle that keeps target reachable until ConfigurationSetRootFree.
    /// </summary>
    internal static unsafe vu* ConfigurationSetRootConstruct(vu* self, PRIDETIX.SqlRace.Domain.ConfigurationSet target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Simple pass-through to the external string-manager accessor.
    /// </summary>
    internal static unsafe ATL.IAtlStringMgr* GetStringManager() {
        return AfxGetStringManager();
    }
    /// <summary>
    /// fdz returns the value slot for key, and newValue overwrites whatever pointer the slot held.
    /// </summary>
    internal static unsafe void MapSetAt(vv* self, sbyte* key, vt* newValue) {
        *(vt**)fdz(self, key) = newValue;
    }
    /// <summary>
    /// Match flag for uint keys: 1 when both values are equal, 0 otherwise. Null pointers raise the
    /// invalid-argument exception first.
    /// </summary>
    internal static unsafe int CompareUIntElements(uint* element1, uint* element2) {
        if (element1 == null || element2 == null) {
            AfxThrowInvalidArgException();
        }
        return *element1 == *element2 ? 1 : 0;
    }
    /// <summary>
    /// Key string at offset 0, destroyed in place.
    /// </summary>
    internal static unsafe void AssocDestruct(vv.CAssoc* self) {
        StringDestruct((ATL.en*)self);
    }
    internal static unsafe void PairDestruct(vv.CPair* self) {
        StringDestruct((ATL.en*)self);
    }
    /// <summary>
    /// Key string built in place from null-terminated text at offset 0.
    /// </summary>
    internal static unsafe vv.CAssoc* AssocConstruct(vv.CAssoc* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    internal static unsafe vv.CPair* PairConstruct(vv.CPair* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    internal static unsafe void* @new(ulong size, void* where, u.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, u.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers ffq with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterConfigurationSetManagerCleanup() {
        _atexit_m((delegate*<void>)(&ffq));
    }
    internal static unsafe void InitializeConfigurationSetManagerStringManager() {
        eih();
    }
    /// <summary>
    /// The wrapper holds only the handle root, so destruction frees that handle.
    /// </summary>
    internal static unsafe void ManagedConfigurationSetManagerDestruct(FenteTra.managed_ConfigurationSetManager* self) {
        ConfigurationSetManagerRootFree((xf*)self);
    }
    /// <summary>
    /// Frees the handle, then 8 bytes when bit 0 is set, the size of a single stored handle value.
    /// </summary>
    internal static unsafe void* ManagedConfigurationSetManagerDeletingDestructor(FenteTra.managed_ConfigurationSetManager* self, uint flags) {
        ConfigurationSetManagerRootFree((xf*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 8ul);
        }
        return self;
    }
    /// <summary>
    /// Casts the handle target to the managed configuration set manager.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.ConfigurationSetManager ConfigurationSetManagerRootGet(xf* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.ConfigurationSetManager)handle.Target;
    }
    /// <summary>
    /// Points the existing handle at target in place, so a prior Construct is required.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe xf* ConfigurationSetManagerRootAssign(xf* self, PRIDETIX.SqlRace.Domain.ConfigurationSetManager target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void ConfigurationSetManagerRootFree(xf* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Creates an empty handle for a later Assign.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe xf* ConfigurationSetManagerRootConstruct(xf* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    internal static unsafe void* @new(ulong size, void* where, ae.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, ae.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers fic with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterConstantCleanup() {
        _atexit_m((delegate*<void>)(&fic));
    }
    internal static unsafe void InitializeConstantStringManager() {
        eih();
    }
    /// <summary>
    /// Stores the managed accessor pointer as the first field. GetValue and GetText read it back
    /// and forward to fig and fih, so the accessor must stay alive as long as this object is used.
    /// </summary>
    internal static unsafe FenteTra.ConstantDataAccess* ConstantDataAccessConstruct(FenteTra.ConstantDataAccess* self, FenteTra.managed_ConstantDataAccess* access) {
        *(FenteTra.managed_ConstantDataAccess**)self = access;
        return self;
    }
    /// <summary>
    /// The value comes straight from fig on the stored accessor.
    /// </summary>
    internal static unsafe double ConstantDataAccessGetValue(FenteTra.ConstantDataAccess* self) {
        return fig(*(FenteTra.managed_ConstantDataAccess**)self);
    }
    /// <summary>
    /// fih fills the caller's text object from the stored accessor.
    /// </summary>
    internal static unsafe void ConstantDataAccessGetText(FenteTra.ConstantDataAccess* self, ATL.en* text) {
        fih(*(FenteTra.managed_ConstantDataAccess**)self, text);
    }
    /// <summary>
    /// Casts the handle target to the managed constant.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.Constant ConstantRootGet(yh* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.Constant)handle.Target;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void ConstantRootFree(yh* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a normal handle for target, to be matched by ConstantRootFree.
    /// </summary>
    internal static unsafe yh* ConstantRootConstruct(yh* self, PRIDETIX.SqlRace.Domain.Constant target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    internal static unsafe void* @new(ulong size, void* where, ai.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, ai.__clr_placement_new_t tag) {
    }
    internal static unsafe void RegisterCoreCleanup() {
        _atexit_m((delegate*<void>)(&fke));
    }
    internal static unsafe void InitializeCoreStringManager() {
        eih();
    }
    /// <summary>
    /// Starts the managed core once.
    /// </summary>
    internal static void InitializeCore() {
        // The IsInitialized check lets repeated calls after a successful start skip Initialize.
        if (!PRIDETIX.SqlRace.Domain.Core.IsInitialized) {
            PRIDETIX.SqlRace.Domain.Core.Initialize();
        }
    }
    /// <summary>
    /// Configures the managed server endpoint from a native address string and port.
    /// </summary>
    internal static unsafe void ConfigureServer([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bStartServer, ATL.en* strServerEndPointIPAddress, int nServerEndPointPort) {
        // IPAddress.Parse throws FormatException when the text is not a valid address, so bad
        // input fails before any server call.
        System.Net.IPAddress address = System.Net.IPAddress.Parse(new string(StringGetPointer((ATL.hd*)strServerEndPointIPAddress)));
        // IPEndPoint throws ArgumentOutOfRangeException for ports outside 0 to 65535, so the port
        // is checked here as well.
        PRIDETIX.SqlRace.Domain.Core.ConfigureServer(bStartServer, new System.Net.IPEndPoint(address, nServerEndPointPort));
    }
    /// <summary>
    /// Converts both native strings to managed strings and stores the pair as a setting.
    /// </summary>
    internal static unsafe void CreateOrUpdateSetting(ATL.en* strKey, ATL.en* strValue) {
        string key = new string(StringGetPointer((ATL.hd*)strKey));
        string value = new string(StringGetPointer((ATL.hd*)strValue));
        // The settings type is fixed at 0 for every call from this bridge.
        PRIDETIX.SqlRace.Domain.Core.CreateOrUpdateRDASetting(key, value, (PRIDETIX.SqlRace.Common.ConfigurationStore.SettingsType)0);
    }
    internal static unsafe void* @new(ulong size, void* where, aj.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, aj.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers flv with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterDetailsOnlySessionCleanup() {
        _atexit_m((delegate*<void>)(&flv));
    }
    internal static unsafe void InitializeDetailsOnlySessionStringManager() {
        eih();
    }
    /// <summary>
    /// Runs erc, then frees 504 bytes when bit 0 is set. That is the same size the session
    /// factories below allocate.
    /// </summary>
    internal static unsafe void* DetailsOnlySessionDeletingDestructor(FenteTra.DetailsOnlySession* self, uint flags) {
        erc(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 504ul);
        }
        return self;
    }
    /// <summary>
    /// Ignores its argument and changes nothing.
    /// </summary>
    internal static unsafe void DetailsOnlySessionUpdate(FenteTra.DetailsOnlySession* self) {
    }
    /// <summary>
    /// Ignores both name and value, so nothing is stored.
    /// </summary>
    internal static unsafe void DetailsOnlySessionSetDetail(FenteTra.DetailsOnlySession* self, sbyte* szName, sbyte* szValue) {
    }
    /// <summary>
    /// Calls euh with 0 and -1 as its two range arguments.
    /// </summary>
    internal static unsafe void ArrayRemoveAll(qt* self) {
        euh(self, 0L, -1L);
    }
    /// <summary>
    /// Same call shape through eui.
    /// </summary>
    internal static unsafe void ArrayRemoveAll(qs* self) {
        eui(self, 0L, -1L);
    }
    /// <summary>
    /// Registers foe with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterDataCleanup() {
        _atexit_m((delegate*<void>)(&foe));
    }
    internal static unsafe void InitializeDataStringManager() {
        eih();
    }
    internal static unsafe void* @new(ulong size, void* where, j.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, j.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers fpt with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterParameterDataAccessCleanup() {
        _atexit_m((delegate*<void>)(&fpt));
    }
    internal static unsafe void InitializeParameterDataAccessStringManager() {
        eih();
    }
    /// <summary>
    /// Translates a native subsampling mode into a managed sample mode. Several native modes share
    /// a managed mode: 1 and 4 both give 2, 2 and 5 both give 8, 3 gives 4, and 0 gives 1.
    /// </summary>
    internal static PRIDETIX.SqlRace.Enumerators.SampleModeType ToSampleMode(ESubSamplingMode sampleMode) {
        switch (sampleMode) {
        case (ESubSamplingMode)0:
            return (PRIDETIX.SqlRace.Enumerators.SampleModeType)1;
        case (ESubSamplingMode)1:
            return (PRIDETIX.SqlRace.Enumerators.SampleModeType)2;
        case (ESubSamplingMode)2:
            return (PRIDETIX.SqlRace.Enumerators.SampleModeType)8;
        case (ESubSamplingMode)3:
            return (PRIDETIX.SqlRace.Enumerators.SampleModeType)4;
        // Mode 4 repeats the mapping of mode 1, so the managed value cannot tell them apart again.
        case (ESubSamplingMode)4:
            return (PRIDETIX.SqlRace.Enumerators.SampleModeType)2;
        case (ESubSamplingMode)5:
            return (PRIDETIX.SqlRace.Enumerators.SampleModeType)8;
        default:
            return (PRIDETIX.SqlRace.Enumerators.SampleModeType)1;
        }
    }
    /// <summary>
    /// Converts managed data-status flags into a native status word.
    /// </summary>
    internal static ushort ToNativeDataStatus(SELNEVO.Core.DataStatusType status) {
        // The cast keeps only the low 16 bits of the status.
        ushort flags = (ushort)status;
        // A status with no bits set is reported as 32.
        if (flags == 0) {
            return 32;
        }
        ushort result = 0;
        // Bit 8 or bit 4 returns 32 at once, before the bit-32 test below. So 40 (bits 32 and 8)
        // gives 32, not 0.
        if ((flags & 8) != 0) {
            return 32;
        }
        if ((flags & 4) != 0) {
            return 32;
        }
        // Bit 2 starts the result at 2.
        if ((flags & 2) != 0) {
            result = 2;
        }
        // Bit 16 adds 128 to whatever bit 2 set.
        if ((flags & 16) != 0) {
            result = (ushort)(result | 128);
        }
        // Bit 32 throws away the earlier bits and returns 0. For example, 34 (bits 32 and 2) gives
        // 0.
        if ((flags & 32) != 0) {
            return 0;
        }
        // Bit 1 adds 1 last, and only when bit 32 was absent.
        if ((flags & 1) != 0) {
            result = (ushort)(result | 1);
        }
        // Worked results: 3 gives 3, 18 gives 130, 17 gives 129, and 64 alone gives 0 because none
        // of the tested bits is set.
        return result;
    }
    /// <summary>
    /// Copies nSamples timestamps from native memory into the managed array, starting at index 0.
    /// The array must hold at least nSamples or Marshal.Copy throws, and the native side must have
    /// that many readable values.
    /// </summary>
    internal static unsafe void CopyTimestampsToManaged(long* nativeTimestamps, long[] managedTimestamps, int nSamples) {
        Marshal.Copy(new System.IntPtr(nativeTimestamps), managedTimestamps, 0, nSamples);
    }
    /// <summary>
    /// Reads the timestamps through the base values type. The native buffer must have room for
    /// nSamples 64-bit values.
    /// </summary>
    internal static unsafe void CopyTimestampsToNative(SELNEVO.Core.ParameterValues result, long* nativeTimestamps, int nSamples) {
        Marshal.Copy(((SELNEVO.Core.TimestampValuesBase)result).Timestamp, 0, new System.IntPtr(nativeTimestamps), nSamples);
    }
    /// <summary>
    /// Copies the first nSamples doubles into native memory.
    /// </summary>
    internal static unsafe void CopyDataToNative(double[] managedData, double* nativeData, int nSamples) {
        Marshal.Copy(managedData, 0, new System.IntPtr(nativeData), nSamples);
    }
    /// <summary>
    /// Picks which series of the result to copy from the sample mode.
    /// </summary>
    internal static unsafe void CopyDataToNative(SELNEVO.Core.ParameterValues result, PRIDETIX.SqlRace.Enumerators.SampleModeType mode, double* nativeData, int nSamples) {
        double[] values;
        // The modes checked here are the managed values that ToSampleMode produces: 1, 2 and 8
        // each select a dedicated series.
        switch (mode) {
        case (PRIDETIX.SqlRace.Enumerators.SampleModeType)1:
            values = result.DataFirst;
            break;
        case (PRIDETIX.SqlRace.Enumerators.SampleModeType)2:
            values = result.DataMin;
            break;
        case (PRIDETIX.SqlRace.Enumerators.SampleModeType)8:
            values = result.DataMax;
            break;
        // Mode 4, which ToSampleMode gives for native mode 3, and any other value copy the plain
        // Data series.
        default:
            values = ((SELNEVO.Core.ParameterValuesBase)result).Data;
            break;
        }
        // The chosen array must hold at least nSamples values or Marshal.Copy throws.
        Marshal.Copy(values, 0, new System.IntPtr(nativeData), nSamples);
    }
    /// <summary>
    /// Casts the handle target to the managed session.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.Session SessionRootGet(sv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.Session)handle.Target;
    }
    /// <summary>
    /// The three roots that follow hold a timestamp array, a status array and a data array. All
    /// three use the same Construct-with-null, Assign, Get, Free cycle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe long[] TimestampsRootGet(adk* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (long[])handle.Target;
    }
    /// <summary>
    /// Replaces the array target of the existing handle. The previous array is no longer kept alive
    /// by this root.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe adk* TimestampsRootAssign(adk* self, long[] target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void TimestampsRootFree(adk* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Creates an empty handle so Assign can later attach an array.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe adk* TimestampsRootConstruct(adk* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Casts the handle target to the status array.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe SELNEVO.Core.DataStatusType[] StatusesRootGet(adl* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (SELNEVO.Core.DataStatusType[])handle.Target;
    }
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe adl* StatusesRootAssign(adl* self, SELNEVO.Core.DataStatusType[] target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void StatusesRootFree(adl* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    [DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe adl* StatusesRootConstruct(adl* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Casts the handle target to the double array.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe double[] DataRootGet(adm* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (double[])handle.Target;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe adm* DataRootAssign(adm* self, double[] target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void DataRootFree(adm* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe adm* DataRootConstruct(adm* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Casts the handle target to the managed parameter data access.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.ParameterDataAccessBase ParameterDataAccessRootGet(acs* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.ParameterDataAccessBase)handle.Target;
    }
    /// <summary>
    /// Same body as ParameterDataAccessRootGet.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.ParameterDataAccessBase ParameterDataAccessRootToObject(acs* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.ParameterDataAccessBase)handle.Target;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void ParameterDataAccessRootFree(acs* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Copy construction allocates a second handle to the same target instead of sharing the stored
    /// value. Each copy must then be freed on its own, and freeing one leaves the other valid.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe acs* ParameterDataAccessRootConstruct(acs* self, acs* other) {
        GCHandle source = GCHandle.FromIntPtr(*(System.IntPtr*)other);
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
        return self;
    }
    /// <summary>
    /// Allocates a normal handle for target.
    /// </summary>
    internal static unsafe acs* ParameterDataAccessRootConstruct(acs* self, PRIDETIX.SqlRace.Domain.ParameterDataAccessBase target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Frees the parameter handle and zeroes the stored value.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void ParameterRootFree(adn* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a normal handle for the managed parameter.
    /// </summary>
    internal static unsafe adn* ParameterRootConstruct(adn* self, PRIDETIX.SqlRace.Domain.ParameterBase target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    internal static unsafe void* @new(ulong size, void* where, i.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, i.__clr_placement_new_t tag) {
    }
    internal static unsafe void RegisterRecordersConfigurationCleanup() {
        _atexit_m((delegate*<void>)(&ftp));
    }
    internal static unsafe void InitializeRecordersConfigurationStringManager() {
        eih();
    }
    /// <summary>
    /// Same pattern with fuc, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* RecordersConfigurationDeletingDestructor(FenteTra.RecordersConfiguration* self, uint flags) {
        fuc(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Frees the handle root, then 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ManagedRecordersConfigurationDeletingDestructor(FenteTra.managed_RecordersConfiguration* self, uint flags) {
        RecordersConfigurationRootFree((aes*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Destruction here consists only of freeing the handle root.
    /// </summary>
    internal static unsafe void ManagedRecordersConfigurationDestruct(FenteTra.managed_RecordersConfiguration* self) {
        RecordersConfigurationRootFree((aes*)self);
    }
    /// <summary>
    /// Casts the handle target to the managed recorders configuration.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.RecordersConfiguration RecordersConfigurationRootGet(aes* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.RecordersConfiguration)handle.Target;
    }
    /// <summary>
    /// Points the existing handle at target in place.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe aes* RecordersConfigurationRootAssign(aes* self, PRIDETIX.SqlRace.Domain.RecordersConfiguration target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void RecordersConfigurationRootFree(aes* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Creates an empty handle for a later Assign.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe aes* RecordersConfigurationRootConstruct(aes* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    internal static unsafe void* @new(ulong size, void* where, ac.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, ac.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Bounds-checked move that reports errors by code instead of by exception.
    /// </summary>
    internal static unsafe int MemmoveSafe(void* destination, ulong destinationSize, void* source, ulong sourceSize) {
        // An empty move succeeds before either pointer is checked, so null pointers are accepted
        // when sourceSize is 0.
        if (sourceSize == 0ul) {
            return 0;
        }
        // A null destination sets error 22 in the thread's error slot, calls the invalid-parameter
        // handler, and returns 22.
        if (destination == null) {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        // A null source is handled the same way as a null destination.
        if (source == null) {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        // A destination smaller than the requested size returns 34. For example, destinationSize 8
        // with sourceSize 16 fails and moves nothing.
        if (destinationSize < sourceSize) {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }
        // Runs only after every check has passed, so a partial move never happens.
        memmove(destination, source, sourceSize);
        return 0;
    }
    /// <summary>
    /// Turns MemmoveSafe's codes into exceptions.
    /// </summary>
    internal static unsafe void CheckedMemmove(void* destination, ulong destinationSize, void* source, ulong count) {
        int error = MemmoveSafe(destination, destinationSize, source, count);
        switch (error) {
        case 0:
        case 80:
            break;
        case 12:
            AfxThrowMemoryException();
            break;
        // MemmoveSafe's 22 and 34 both land here, so null pointers and a too-small destination
        // raise the invalid-argument exception.
        default:
            AfxThrowInvalidArgException();
            break;
        }
    }
    /// <summary>
    /// Stores the given 64-bit time value directly.
    /// </summary>
    internal static unsafe ATL.CTime* TimeConstruct(ATL.CTime* self, long time) {
        *(long*)self = time;
        return self;
    }
    /// <summary>
    /// Registers fwi with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterSessionCleanup() {
        _atexit_m((delegate*<void>)(&fwi));
    }
    internal static unsafe void InitializeSessionStringManager() {
        eih();
    }
    /// <summary>
    /// The base parameter sits at offset 0, so constructing it through env on the same address
    /// builds the function parameter's base part.
    /// </summary>
    internal static unsafe FenteTra.FunctionParameter* FunctionParameterConstruct(FenteTra.FunctionParameter* self) {
        env((FenteTra.BaseParameter*)self);
        return self;
    }
    /// <summary>
    /// Destroying the lock object releases the lock. The unlock result is ignored.
    /// </summary>
    internal static unsafe void SingleLockDestruct(CSingleLock* self) {
        SingleLockUnlock(self);
    }
    internal static unsafe void* NewBytes(ulong bytes) {
        return @new(bytes);
    }
    /// <summary>
    /// The container and iterator bookkeeping hooks that follow do nothing here.
    /// </summary>
    internal static unsafe void ContainerOrphanAll(std._Container_base0* self) {
    }
    internal static unsafe void ContainerSwapProxy(std._Container_base0* self, std._Container_base0* other) {
    }
    internal static unsafe void ContainerAllocProxy(std._Container_base0* self, std._Fake_allocator* allocator) {
    }
    internal static unsafe void IteratorAdopt(std._Iterator_base0* self, void* parent) {
    }
    /// <summary>
    /// Returns self without recording allocator or container.
    /// </summary>
    internal static unsafe std._Fake_proxy_ptr_impl* FakeProxyConstruct(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container) {
        return self;
    }
    internal static unsafe void FakeProxyRelease(std._Fake_proxy_ptr_impl* self) {
    }
    /// <summary>
    /// Same pattern with gav, freeing 296 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* SessionDeletingDestructor(FenteTra.Session* self, uint flags) {
        gav(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 296ul);
        }
        return self;
    }
    /// <summary>
    /// Exponent of the smallest power of two at or above value. For example, 8 gives FloorLog2(7) +
    /// 1 = 3, and 9 gives FloorLog2(8) + 1 = 4. Use it with value of at least 2, since value - 1 is
    /// 0 for 1 and wraps around for 0.
    /// </summary>
    internal static uint CeilingLog2(ulong value) {
        return FloorLog2(value - 1ul) + 1u;
    }
    /// <summary>
    /// Rents an array with size and keeps it through a handle at offset 0. That layout matches the
    /// fw root, so ByteArrayPoolGetArray can read the array back.
    /// </summary>
    internal static unsafe FenteTra.ByteArrayPool* ByteArrayPoolConstruct(FenteTra.ByteArrayPool* self, int size) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(FenteTra.managed_ArrayPool<byte>.Shared.Rent(size)));
        return self;
    }
    /// <summary>
    /// Reads the rented array back through the fw root view of the same memory.
    /// </summary>
    internal static unsafe byte[] ByteArrayPoolGetArray(FenteTra.ByteArrayPool* self) {
        return ByteArrayRootGet((fw*)self);
    }
    /// <summary>
    /// Same as ByteArrayPoolConstruct, but for a rented list of uint held through the abv root
    /// layout.
    /// </summary>
    internal static unsafe FenteTra.UInt32ListPool* UInt32ListPoolConstruct(FenteTra.UInt32ListPool* self, int size) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(FenteTra.managed_ListPool<uint>.Shared.Rent(size)));
        return self;
    }
    /// <summary>
    /// Reads the rented list through the abv root view.
    /// </summary>
    internal static unsafe System.Collections.Generic.List<uint> UInt32ListPoolGetList(FenteTra.UInt32ListPool* self) {
        return UInt32ListRootGet((abv*)self);
    }
    /// <summary>
    /// Managed priorities 0 to 3 keep their number.
    /// </summary>
    internal static ushort ToNativeEventPriority(PRIDETIX.SqlRace.Enumerators.EventPriorityType priority) {
        switch (priority) {
        case (PRIDETIX.SqlRace.Enumerators.EventPriorityType)0:
            return 0;
        case (PRIDETIX.SqlRace.Enumerators.EventPriorityType)1:
            return 1;
        case (PRIDETIX.SqlRace.Enumerators.EventPriorityType)2:
            return 2;
        case (PRIDETIX.SqlRace.Enumerators.EventPriorityType)3:
            return 3;
        }
        // Any other managed priority becomes 1.
        return 1;
    }
    /// <summary>
    /// Translates a managed data type to the native one.
    /// </summary>
    internal static FenteTra.DataType ToNativeDataType(PRIDETIX.SqlRace.Enumerators.DataType dataType) {
        switch (dataType) {
        case (PRIDETIX.SqlRace.Enumerators.DataType)0:
            return (FenteTra.DataType)0;
        case (PRIDETIX.SqlRace.Enumerators.DataType)1:
            return (FenteTra.DataType)1;
        case (PRIDETIX.SqlRace.Enumerators.DataType)2:
            return (FenteTra.DataType)2;
        case (PRIDETIX.SqlRace.Enumerators.DataType)3:
            return (FenteTra.DataType)3;
        case (PRIDETIX.SqlRace.Enumerators.DataType)4:
            return (FenteTra.DataType)4;
        case (PRIDETIX.SqlRace.Enumerators.DataType)5:
            return (FenteTra.DataType)5;
        case (PRIDETIX.SqlRace.Enumerators.DataType)6:
            return (FenteTra.DataType)6;
        // Managed 8 becomes native 10, the reverse of ToManagedDataType's only renumbering.
        case (PRIDETIX.SqlRace.Enumerators.DataType)8:
            return (FenteTra.DataType)10;
        }
        // Every managed value not listed, including 7, becomes native 7.
        return (FenteTra.DataType)7;
    }
    /// <summary>
    /// Translates a managed data source to the native one.
    /// </summary>
    internal static FenteTra.DataSource ToNativeDataSource(PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType dataSource) {
        switch (dataSource) {
        case (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)0:
            return (FenteTra.DataSource)0;
        case (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)1:
            return (FenteTra.DataSource)1;
        case (PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType)2:
            return (FenteTra.DataSource)2;
        }
        // Every managed source other than 0 to 2 becomes native 5.
        return (FenteTra.DataSource)5;
    }
    /// <summary>
    /// Translates a managed session state to the native one.
    /// </summary>
    internal static FenteTra.SessionState ToNativeSessionState(PRIDETIX.SqlRace.Domain.SessionState sessionState) {
        switch (sessionState) {
        case (PRIDETIX.SqlRace.Domain.SessionState)0:
            return (FenteTra.SessionState)0;
        case (PRIDETIX.SqlRace.Domain.SessionState)1:
            // Managed 1 and every unlisted state become native 2, so native 1 is never produced
            // here.
            return (FenteTra.SessionState)2;
        }
        return (FenteTra.SessionState)2;
    }
    /// <summary>
    /// Returns whichever type has the larger numeric value.
    /// </summary>
    internal static FenteTra.DataType WiderDataType(FenteTra.DataType first, FenteTra.DataType second) {
        // A tie returns second. For example, (3, 5) gives 5 and (6, 2) gives 6.
        if ((int)first <= (int)second) {
            return second;
        }
        return first;
    }
    /// <summary>
    /// Destroys through the ahu view of the same address.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.ahk* self) {
        ContainerDestruct((std.ahu*)self);
    }
    internal static unsafe void ContainerDestruct(std.abk* self) {
        ContainerDestruct((std.ahq*)self);
    }
    /// <summary>
    /// Decodes a packed shift: the low six bits are the amount and bit 64 is the sign.
    /// </summary>
    internal static short ToShiftBits(uint bitOperation) {
        // Only bits 0 to 5 count, so any amount is between 0 and 63 and higher bits other than 64
        // are ignored.
        short shift = (short)((short)bitOperation & 63);
        // Bit 64 set means a positive shift. For example, 69 (64 + 5) gives 5.
        if ((bitOperation & 64u) != 0u) {
            return shift;
        }
        // Without bit 64 the amount is negated, so plain 5 gives -5 and 0 gives 0.
        return (short)(-shift);
    }
    /// <summary>
    /// Inverse of ToShiftBits. self is not used.
    /// </summary>
    internal static unsafe uint ToBitOperation(FenteTra.managed_Session* self, short shiftBits) {
        // A negative shift stores only its magnitude: -5 gives 5, and ToShiftBits(5) gives -5
        // again.
        if (shiftBits < 0) {
            return (uint)(-shiftBits & 63);
        }
        // A positive shift sets bit 64: 5 gives 69. Zero also gets bit 64, giving 64, which
        // ToShiftBits turns back into 0. Magnitudes above 63 lose their high bits, so 70 comes
        // back as 6.
        return (uint)(shiftBits & 63 | 64);
    }
    /// <summary>
    /// Copy construction allocates a second handle to the same rented array, so both pool objects
    /// refer to one array.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe FenteTra.ByteArrayPool* ByteArrayPoolConstruct(FenteTra.ByteArrayPool* self, FenteTra.ByteArrayPool* other) {
        ByteArrayRootConstruct((fw*)self, (fw*)other);
        return self;
    }
    /// <summary>
    /// Copy construction allocates a second handle to the same rented list.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe FenteTra.UInt32ListPool* UInt32ListPoolConstruct(FenteTra.UInt32ListPool* self, FenteTra.UInt32ListPool* other) {
        UInt32ListRootConstruct((abv*)self, (abv*)other);
        return self;
    }
    /// <summary>
    /// Same pattern with fxr, freeing 376 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ManagedSessionDeletingDestructor(FenteTra.managed_Session* self, uint flags) {
        fxr(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 376ul);
        }
        return self;
    }
    /// <summary>
    /// Ignores the array argument, so no associate sessions are recorded.
    /// </summary>
    internal static unsafe void SessionSetAssociateSessions(FenteTra.Session* self, qu* paAssociateSessions) {
    }
    /// <summary>
    /// Iterators are compared by their first 8 bytes, the node pointer.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEquals(std.aho* self, std.aho* right) {
        return *(long*)self != *(long*)right;
    }
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEquals(std.ahp* self, std.ahp* right) {
        return *(long*)self != *(long*)right;
    }
    /// <summary>
    /// Assigns through the ahq view with gfv and returns self for chaining.
    /// </summary>
    internal static unsafe std.abk* ContainerAssign(std.abk* self, std.abk* right) {
        gfv((std.ahq*)self, (std.ahq*)right);
        return self;
    }
    /// <summary>
    /// The same address is passed as both the storage view and the allocator view expected by gjn.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.ahq* self) {
        gjn((std.aia*)self, (std.aib*)self);
    }
    /// <summary>
    /// Casts the handle target to a list of uint.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Collections.Generic.List<uint> UInt32ListRootGet(abv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (System.Collections.Generic.List<uint>)handle.Target;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void UInt32ListRootFree(abv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a new handle to the same list, so each copy frees its own handle.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe abv* UInt32ListRootConstruct(abv* self, abv* other) {
        GCHandle source = GCHandle.FromIntPtr(*(System.IntPtr*)other);
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
        return self;
    }
    /// <summary>
    /// Allocates a normal handle for the list.
    /// </summary>
    internal static unsafe abv* UInt32ListRootConstruct(abv* self, System.Collections.Generic.List<uint> target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Casts the handle target to a byte array.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe byte[] ByteArrayRootGet(fw* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (byte[])handle.Target;
    }
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ByteArrayRootFree(fw* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a new handle to the same array, as in the pool copy constructor.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe fw* ByteArrayRootConstruct(fw* self, fw* other) {
        GCHandle source = GCHandle.FromIntPtr(*(System.IntPtr*)other);
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
        return self;
    }
    internal static unsafe fw* ByteArrayRootConstruct(fw* self, byte[] target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Destroys through gfw.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.ahr* self) {
        gfw(self);
    }
    /// <summary>
    /// Forwards to gji, which gives the bucket for key.
    /// </summary>
    internal static unsafe ulong HashBucket(std.ahm* self, ushort* key) {
        return gji(self, key);
    }
    /// <summary>
    /// gjo fills result, and the same result pointer is returned for chaining.
    /// </summary>
    internal static unsafe std.ahs* HashInsert(std.ahm* self, std.ahs* result, ushort* value) {
        gjo(self, result, value);
        return result;
    }
    /// <summary>
    /// Freeing the head node is all this list destruction does at this level.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.aht* self) {
        ListFreeHeadNode(self);
    }
    /// <summary>
    /// Stores the node pointer from gjq as the iterator value in result.
    /// </summary>
    internal static unsafe std.ahv* TreeFind(std.ahu* self, std.ahv* result, ushort* key) {
        *(std.ahx**)result = gjq(self, key);
        return result;
    }
    /// <summary>
    /// The end iterator is the head node pointer found at offset 0 of the container.
    /// </summary>
    internal static unsafe std.ahv* TreeEnd(std.ahu* self, std.ahv* result) {
        *(long*)result = *(long*)self;
        return result;
    }
    /// <summary>
    /// The same address serves as both the storage view and the allocator view.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.ahu* self) {
        gjr((std.ahy*)self, (std.aig*)self);
    }
    /// <summary>
    /// Same body as SessionRootGet.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.Session SessionRootToObject(sv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.Session)handle.Target;
    }
    /// <summary>
    /// Retargets self's own handle at other's session. Afterwards two handles reference one
    /// session, and each wrapper still frees only its own handle.
    /// </summary>
    internal static unsafe sv* SessionRootAssign(sv* self, sv* other) {
        // The source target is read before self changes, so assigning a root to itself leaves it
        // as it was.
        PRIDETIX.SqlRace.Domain.Session session = SessionRootGet(other);
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = session;
        return self;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void SessionRootFree(sv* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a normal handle for the session.
    /// </summary>
    internal static unsafe sv* SessionRootConstruct(sv* self, PRIDETIX.SqlRace.Domain.Session target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Casts the handle target to the session event handler.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe FenteTra.SessionEventHandler SessionEventHandlerRootGet(ahw* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (FenteTra.SessionEventHandler)handle.Target;
    }
    /// <summary>
    /// Copies other's target into self's existing handle, reading it first so self-assignment is
    /// harmless.
    /// </summary>
    internal static unsafe ahw* SessionEventHandlerRootAssign(ahw* self, ahw* other) {
        FenteTra.SessionEventHandler handler = SessionEventHandlerRootGet(other);
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = handler;
        return self;
    }
    /// <summary>
    /// Points the existing handle at target in place.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ahw* SessionEventHandlerRootAssign(ahw* self, FenteTra.SessionEventHandler target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void SessionEventHandlerRootFree(ahw* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Allocates a normal handle for the handler.
    /// </summary>
    internal static unsafe ahw* SessionEventHandlerRootConstruct(ahw* self, FenteTra.SessionEventHandler target) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(target));
        return self;
    }
    /// <summary>
    /// Creates an empty handle for a later Assign.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe ahw* SessionEventHandlerRootConstruct(ahw* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Negation of StringEquals: any nonzero StringCompare result counts as different.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool StringNotEquals(ATL.en* first, ATL.en* second) {
        return StringCompare(first, StringGetPointer((ATL.hd*)second)) != 0;
    }
    /// <summary>
    /// Stores only the node pointer. The list argument is not used.
    /// </summary>
    internal static unsafe std.ahv* IteratorConstruct(std.ahv* self, std.ahx* node, std.ahy* list) {
        *(std.ahx**)self = node;
        return self;
    }
    internal static unsafe std.ahp* IteratorConstruct(std.ahp* self, std.ahx* node, std.ahy* list) {
        *(std.ahx**)self = node;
        return self;
    }
    /// <summary>
    /// Equality of the node pointers in the first 8 bytes.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEquals(std.aho* self, std.aho* right) {
        return *(long*)self == *(long*)right;
    }
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEquals(std.ahp* self, std.ahp* right) {
        return *(long*)self == *(long*)right;
    }
    internal static unsafe std.ahz* IteratorConstruct(std.ahz* self, std.ahx* node, std.ahy* list) {
        *(std.ahx**)self = node;
        return self;
    }
    /// <summary>
    /// Storage and allocator views share the container's own address. ContainerDestruct relies on
    /// this when it passes both.
    /// </summary>
    internal static unsafe std.aia* GetStorage(std.ahq* self) {
        return (std.aia*)self;
    }
    /// <summary>
    /// Same address, seen as the allocator.
    /// </summary>
    internal static unsafe std.aib* GetAllocator(std.ahq* self) {
        return (std.aib*)self;
    }
    /// <summary>
    /// Releases the list's head node.
    /// </summary>
    internal static unsafe void ListFreeHeadNode(std.aht* self) {
        // gjy gets the allocator view and the head node first.
        gjy((std.ain*)self, *(std.aii**)self);
        // The 24-byte head is freed only after gjy has run. Swapping the two steps would give gjy
        // a released node.
        delete(*(void**)self, 24ul);
    }
    /// <summary>
    /// The end iterator is the head node pointer.
    /// </summary>
    internal static unsafe std.aif* ListEnd(std.aht* self, std.aif* result) {
        *(long*)result = *(long*)self;
        return result;
    }
    internal static unsafe std.aie* AllocatorConstruct(std.aie* self) {
        return self;
    }
    /// <summary>
    /// Sets the first float to 0. GetMaxLoadFactor later reads that same offset.
    /// </summary>
    internal static unsafe std.aid* HashTraitsConstruct(std.aid* self) {
        *(float*)self = 0f;
        return self;
    }
    internal static unsafe std.ahy* GetStorage(std.ahu* self) {
        return (std.ahy*)self;
    }
    internal static unsafe std.aig* GetAllocator(std.ahu* self) {
        return (std.aig*)self;
    }
    internal static unsafe std.aif* IteratorConstruct(std.aif* self, std.aii* node, std.aij* list) {
        *(std.aii**)self = node;
        return self;
    }
    internal static unsafe std.aho* IteratorConstruct(std.aho* self, std.aii* node, std.aij* list) {
        *(std.aii**)self = node;
        return self;
    }
    internal static unsafe std.agy* IteratorConstruct(std.agy* self, std.aii* node, std.aij* list) {
        *(std.aii**)self = node;
        return self;
    }
    internal static unsafe std.aib* GetAllocator(std.aik* self) {
        return (std.aib*)self;
    }
    /// <summary>
    /// Stores the head node produced by gke at offset 0.
    /// </summary>
    internal static unsafe void AllocateHeadNode(std.ahq* self) {
        *(void**)self = gke((std.aib*)self);
    }
    /// <summary>
    /// Returns result untouched. Nothing is written into it.
    /// </summary>
    internal static unsafe std.aic* GetComparator(std.ahq* self, std.aic* result) {
        return result;
    }
    internal static unsafe std.aim* GetAllocator(std.ail* self) {
        return (std.aim*)self;
    }
    /// <summary>
    /// Returns left when the values are equal.
    /// </summary>
    internal static unsafe ulong* MaxOf(ulong* left, ulong* right) {
        if (*left >= *right) {
            return left;
        }
        return right;
    }
    /// <summary>
    /// The maximum load factor is the first float of the table.
    /// </summary>
    internal static unsafe float* GetMaxLoadFactor(std.ahm* self) {
        return (float*)self;
    }
    internal static unsafe std.ain* GetAllocator(std.aht* self) {
        return (std.ain*)self;
    }
    internal static unsafe std.aio* ListEnd(std.aht* self, std.aio* result) {
        *(long*)result = *(long*)self;
        return result;
    }
    internal static unsafe std.aig* GetAllocator(std.aiq* self) {
        return (std.aig*)self;
    }
    internal static unsafe void AllocateHeadNode(std.ahu* self) {
        *(void**)self = gkm((std.aig*)self);
    }
    internal static unsafe std.aio* IteratorConstruct(std.aio* self, std.aii* node, std.aij* list) {
        *(std.aii**)self = node;
        return self;
    }
    internal static unsafe std.aic* GetComparator(std.ahq* self) {
        return (std.aic*)self;
    }
    /// <summary>
    /// Allocates storage for count pointer-sized entries.
    /// </summary>
    internal static unsafe std.agy* Allocate(std.aim* self, ulong count) {
        // 2305843009213693951 is ulong.MaxValue / 8, the largest count whose byte size fits. Any
        // larger count goes to fwm.
        if (count > 2305843009213693951ul) {
            fwm();
        }
        // For example, 3 entries need 24 bytes and 512 entries need 4096.
        ulong bytes = count * 8ul;
        void* memory;
        // Zero bytes give null without calling an allocator.
        if (bytes == 0ul) {
            memory = null;
        } else if (bytes >= 4096ul) {
            // Requests of 4096 bytes or more go through gqo, and smaller ones through @new. So 24
            // bytes comes from @new and 4096 from gqo.
            memory = gqo(bytes);
        } else {
            memory = @new(bytes);
        }
        return (std.agy*)memory;
    }
    internal static unsafe std.ain* GetAllocator(std.air* self) {
        return (std.ain*)self;
    }
    internal static unsafe float* GetMaxLoadFactor(std.aid* self) {
        return (float*)self;
    }
    internal static unsafe std.aic* GetComparator(std.ais* self) {
        return (std.aic*)self;
    }
    /// <summary>
    /// Allocates count list nodes of 24 bytes each.
    /// </summary>
    internal static unsafe std.aii* Allocate(std.ain* self, ulong count) {
        // 768614336404564650 is ulong.MaxValue / 24 rounded down. Above it, the byte count would
        // wrap.
        if (count > 768614336404564650ul) {
            fwm();
        }
        ulong bytes = count * 24ul;
        void* memory;
        if (bytes == 0ul) {
            memory = null;
        } else if (bytes >= 4096ul) {
            memory = gqo(bytes);
        } else {
            memory = @new(bytes);
        }
        return (std.aii*)memory;
    }
    /// <summary>
    /// Calls ghw with 0 and -1 as its two range arguments.
    /// </summary>
    internal static unsafe void ArrayRemoveAll(abd* self) {
        ghw(self, 0L, -1L);
    }
    internal static unsafe void ArrayRemoveAll(rb* self) {
        goi(self, 0L, -1L);
    }
    /// <summary>
    /// goo returns the string slot for key, and StringAssign writes the new text into that existing
    /// string.
    /// </summary>
    internal static unsafe void MapSetAt(sz* self, sbyte* key, sbyte* newValue) {
        StringAssign(goo(self, key), newValue);
    }
    /// <summary>
    /// The Forward, Move and AddressOf overloads in this part return their argument unchanged.
    /// </summary>
    internal static unsafe ATL.en* Forward(ATL.en* argument) {
        return argument;
    }
    internal static unsafe std.abk* Forward(std.abk* argument) {
        return argument;
    }
    internal static unsafe std.aia* Move(std.aia* value) {
        return value;
    }
    internal static unsafe std.aib* Forward(std.aib* argument) {
        return argument;
    }
    /// <summary>
    /// Does nothing for this element type.
    /// </summary>
    internal static unsafe void DestroyRange(std.agy* first, std.agy* last) {
    }
    /// <summary>
    /// Frees a 24-byte list node.
    /// </summary>
    internal static unsafe void Deallocate(std.ain* allocator, std.aii* pointer) {
        delete((void*)pointer, 24ul);
    }
    internal static unsafe std.aij* Move(std.aij* value) {
        return value;
    }
    /// <summary>
    /// Copies the float value into the first field.
    /// </summary>
    internal static unsafe std.aiv* CompressedPairConstruct(std.aiv* self, std._Zero_then_variadic_args_t tag, std._Zero_then_variadic_args_t* innerTag, float* value) {
        *(float*)self = *value;
        return self;
    }
    internal static unsafe std.ahy* Move(std.ahy* value) {
        return value;
    }
    /// <summary>
    /// Three-step swap through a temporary, so the two pointers trade values.
    /// </summary>
    internal static unsafe void Swap(std.aix** left, std.aix** right) {
        std.aix* temporary = *left;
        *left = *right;
        *right = temporary;
    }
    /// <summary>
    /// Same temporary-based swap for ulong values.
    /// </summary>
    internal static unsafe void Swap(ulong* left, ulong* right) {
        ulong temporary = *left;
        *left = *right;
        *right = temporary;
    }
    /// <summary>
    /// Reads the pointer stored at the iterator address.
    /// </summary>
    internal static unsafe std.agy* Dereference(std.agy** iterator) {
        return *iterator;
    }
    /// <summary>
    /// Same limit as the pointer allocator. For example, 10 entries give 80 bytes.
    /// </summary>
    internal static ulong ByteCountOfPointers(ulong count) {
        if (count > 2305843009213693951ul) {
            fwm();
        }
        return count * 8ul;
    }
    /// <summary>
    /// Same three-way split as the Allocate overloads, just without a typed result.
    /// </summary>
    internal static unsafe void* AllocateBytes(ulong bytes) {
        if (bytes == 0ul) {
            return null;
        }
        // 4095 bytes still goes through @new, while 4096 is the first size sent to gqo.
        if (bytes >= 4096ul) {
            return gqo(bytes);
        }
        return @new(bytes);
    }
    /// <summary>
    /// Copies the pointer value into target.
    /// </summary>
    internal static unsafe void ConstructInPlace(std.aii** target, std.aii** source) {
        *target = *source;
    }
    /// <summary>
    /// Byte size for count 24-byte list nodes. For example, 3 nodes give 72.
    /// </summary>
    internal static ulong ByteCountOfListNodes(ulong count) {
        if (count > 768614336404564650ul) {
            fwm();
        }
        return count * 24ul;
    }
    /// <summary>
    /// Destroys the base part through enz, then frees 160 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* FunctionParameterDeletingDestructor(FenteTra.FunctionParameter* self, uint flags) {
        enz((FenteTra.BaseParameter*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 160ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with gle, freeing 232 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ParameterDeletingDestructor(FenteTra.Parameter* self, uint flags) {
        gle(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 232ul);
        }
        return self;
    }
    /// <summary>
    /// Destroys the string at offset 0, then frees 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ApplicationDeletingDestructor(FenteTra.Application* self, uint flags) {
        StringDestruct((ATL.en*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with emg, freeing 56 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* EventDefinitionDeletingDestructor(FenteTra.EventDefinition* self, uint flags) {
        emg(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 56ul);
        }
        return self;
    }
    /// <summary>
    /// Same pattern with emd, freeing 48 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ErrorBitDefinitionDeletingDestructor(FenteTra.ErrorBitDefinition* self, uint flags) {
        emd(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 48ul);
        }
        return self;
    }
    /// <summary>
    /// Destroys only the base part. Nothing is freed.
    /// </summary>
    internal static unsafe void FunctionParameterDestruct(FenteTra.FunctionParameter* self) {
        enz((FenteTra.BaseParameter*)self);
    }
    /// <summary>
    /// Does nothing for this container type.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.aiy* self) {
    }
    internal static unsafe void ContainerDestruct(std.ajb* self) {
        gmi((std.ajc*)self);
    }
    internal static unsafe ushort* Move(ushort* value) {
        return value;
    }
    /// <summary>
    /// Allocates count nodes of 48 bytes.
    /// </summary>
    internal static unsafe std.aix* Allocate(std.aib* self, ulong count) {
        // 384307168202282325 is ulong.MaxValue / 48 rounded down. For example, 85 nodes take 4080
        // bytes from @new, while 86 take 4128 bytes from gqo.
        if (count > 384307168202282325ul) {
            fwm();
        }
        ulong bytes = count * 48ul;
        void* memory;
        if (bytes == 0ul) {
            memory = null;
        } else if (bytes >= 4096ul) {
            memory = gqo(bytes);
        } else {
            memory = @new(bytes);
        }
        return (std.aix*)memory;
    }
    /// <summary>
    /// Builds an iterator at node where by storing its pointer.
    /// </summary>
    internal static unsafe std.aif* ListMakeIterator(std.aht* self, std.aif* result, std.aii* where) {
        *(std.aii**)result = where;
        return result;
    }
    internal static unsafe ushort* AddressOf(ushort* value) {
        return value;
    }
    internal static unsafe std.ahy* GetStorageConst(std.ahu* self) {
        return (std.ahy*)self;
    }
    /// <summary>
    /// Same 48-byte node allocator, for this node type.
    /// </summary>
    internal static unsafe std.ahx* Allocate(std.aig* self, ulong count) {
        if (count > 384307168202282325ul) {
            fwm();
        }
        ulong bytes = count * 48ul;
        void* memory;
        if (bytes == 0ul) {
            memory = null;
        } else if (bytes >= 4096ul) {
            memory = gqo(bytes);
        } else {
            memory = @new(bytes);
        }
        return (std.ahx*)memory;
    }
    /// <summary>
    /// Destroys through gmh on the aja view.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.ajh* self) {
        gmh((std.aja*)self);
    }
    internal static unsafe void ContainerDestruct(std.aji* self) {
        gmj((std.ajf*)self);
    }
    /// <summary>
    /// Returns the same 48-byte node limit that guards the allocators.
    /// </summary>
    internal static unsafe ulong MaxSize(std.ahq* self) {
        return 384307168202282325ul;
    }
    /// <summary>
    /// Reads the float stored at offset 0.
    /// </summary>
    internal static unsafe float MaxLoadFactor(std.ahm* self) {
        return *(float*)self;
    }
    /// <summary>
    /// Does nothing here.
    /// </summary>
    internal static unsafe void ReleaseNode(std.aij* self, std.aii* pointer) {
    }
    /// <summary>
    /// Matches the 24-byte list-node limit.
    /// </summary>
    internal static unsafe ulong MaxSize(std.aht* self) {
        return 768614336404564650ul;
    }
    internal static unsafe ulong MaxSize(std.ahu* self) {
        return 384307168202282325ul;
    }
    /// <summary>
    /// Runs gnq on the table only if the guard still holds it. Setting the stored pointer to null
    /// beforehand skips that call.
    /// </summary>
    internal static unsafe void ClearGuardDestruct(std.ahm._Clear_guard* self) {
        std.ahm* target = *(std.ahm**)self;
        // A null pointer here means the guarded work was dismissed.
        if (target != null) {
            gnq(target);
        }
    }
    /// <summary>
    /// Arms the guard by storing the table pointer.
    /// </summary>
    internal static unsafe std.ahm._Clear_guard* ClearGuardConstruct(std.ahm._Clear_guard* self, std.ahm* target) {
        *(std.ahm**)self = target;
        return self;
    }
    /// <summary>
    /// Compares the node pointers in the first 8 bytes.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEquals(std.agy* self, std.agy* right) {
        return *(long*)self != *(long*)right;
    }
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEquals(std.agy* self, std.agy* right) {
        return *(long*)self == *(long*)right;
    }
    /// <summary>
    /// The value starts 16 bytes into the node that the iterator points at.
    /// </summary>
    internal static unsafe ushort* NodeValue(std.agy* self) {
        return (ushort*)(*(byte**)self + 16);
    }
    internal static unsafe std.aib* GetAllocatorConst(std.ahq* self) {
        return (std.aib*)self;
    }
    internal static unsafe ulong MaxSize(std.aib* allocator) {
        return 384307168202282325ul;
    }
    /// <summary>
    /// Matches the pointer-array limit, ulong.MaxValue / 8.
    /// </summary>
    internal static unsafe ulong MaxSize(std.ahr* self) {
        return 2305843009213693951ul;
    }
    internal static unsafe float* GetMaxLoadFactorConst(std.ahm* self) {
        return (float*)self;
    }
    internal static unsafe std.ain* GetAllocatorConst(std.aht* self) {
        return (std.ain*)self;
    }
    internal static unsafe ulong MaxSize(std.ain* allocator) {
        return 768614336404564650ul;
    }
    internal static unsafe std.aig* GetAllocatorConst(std.ahu* self) {
        return (std.aig*)self;
    }
    internal static unsafe ulong MaxSize(std.aig* allocator) {
        return 384307168202282325ul;
    }
    internal static unsafe std.aib* GetAllocatorConst(std.aik* self) {
        return (std.aib*)self;
    }
    internal static unsafe std.aim* GetAllocatorConst(std.ail* self) {
        return (std.aim*)self;
    }
    /// <summary>
    /// Matches the pointer-array limit.
    /// </summary>
    internal static unsafe ulong MaxSize(std.aim* allocator) {
        return 2305843009213693951ul;
    }
    internal static unsafe std.ain* GetAllocatorConst(std.air* self) {
        return (std.ain*)self;
    }
    internal static unsafe float* GetMaxLoadFactorConst(std.aid* self) {
        return (float*)self;
    }
    internal static unsafe std.aig* GetAllocatorConst(std.aiq* self) {
        return (std.aig*)self;
    }
    /// <summary>
    /// Does nothing here.
    /// </summary>
    internal static unsafe void OrphanAll(std.aij* self) {
    }
    /// <summary>
    /// Hashes the key through gtv.
    /// </summary>
    internal static unsafe ulong HashValue(std.aid* self, ushort* key) {
        return gtv(key);
    }
    /// <summary>
    /// Compares the single 16-bit value at each key pointer. KeysEqual further down is its
    /// complement.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeysDiffer(std.aid* self, ushort* key1, ushort* key2) {
        return *key1 != *key2;
    }
    internal static unsafe std.ajm* CompressedPairConstruct(std.ajm* self, std._Zero_then_variadic_args_t tag, float* value) {
        *(float*)self = *value;
        return self;
    }
    /// <summary>
    /// Returns self. The other allocator is not read.
    /// </summary>
    internal static unsafe std.ain* AllocatorConstruct(std.ain* self, std.aie* other) {
        return self;
    }
    internal static unsafe ATL.en* Move(ATL.en* argument) {
        return argument;
    }
    internal static unsafe std.ajp* TupleConstruct(std.ajp* self, ATL.en* value) {
        *(ATL.en**)self = value;
        return self;
    }
    internal static unsafe std.qa* TupleConstruct(std.qa* self) {
        return self;
    }
    /// <summary>
    /// Frees a 48-byte node.
    /// </summary>
    internal static unsafe void Deallocate(std.aib* allocator, std.aix* pointer) {
        delete((void*)pointer, 48ul);
    }
    internal static unsafe ushort* Forward(ushort* argument) {
        return argument;
    }
    internal static unsafe std.ajr* TupleConstruct(std.ajr* self, ushort* value) {
        *(ushort**)self = value;
        return self;
    }
    /// <summary>
    /// Frees a 48-byte tree node.
    /// </summary>
    internal static unsafe void Deallocate(std.aig* allocator, std.ahx* pointer) {
        delete((void*)pointer, 48ul);
    }
    internal static unsafe std.aic* Forward(std.aic* argument) {
        return argument;
    }
    internal static unsafe std._One_then_variadic_args_t* Forward(std._One_then_variadic_args_t* argument) {
        return argument;
    }
    internal static unsafe std.aib* Move(std.aib* argument) {
        return argument;
    }
    internal static unsafe std.aic* Move(std.aic* argument) {
        return argument;
    }
    internal static unsafe std._Zero_then_variadic_args_t* Forward(std._Zero_then_variadic_args_t* argument) {
        return argument;
    }
    internal static unsafe std.aie* Forward(std.aie* argument) {
        return argument;
    }
    /// <summary>
    /// Frees a 24-byte list node.
    /// </summary>
    internal static unsafe void DeallocateNode(std.ain* allocator, std.aii* pointer) {
        delete((void*)pointer, 24ul);
    }
    /// <summary>
    /// Does nothing for plain node pointers.
    /// </summary>
    internal static unsafe void DestroyInPlace(std.aii** target) {
    }
    internal static unsafe float* Forward(float* argument) {
        return argument;
    }
    internal static unsafe std.aih* Forward(std.aih* argument) {
        return argument;
    }
    /// <summary>
    /// Copies the pointer value.
    /// </summary>
    internal static unsafe void ConstructInPlace(std.aix** target, std.aix** source) {
        *target = *source;
    }
    internal static unsafe std.aix** Forward(std.aix** argument) {
        return argument;
    }
    internal static unsafe ulong* Forward(ulong* argument) {
        return argument;
    }
    internal static unsafe void DestroyRange(std.agy** first, std.agy** last) {
    }
    internal static unsafe void ConstructInPlace(std.ahx** target, std.ahx** source) {
        *target = *source;
    }
    internal static unsafe std.aii** AddressOf(std.aii** value) {
        return value;
    }
    internal static unsafe std.aii** Forward(std.aii** argument) {
        return argument;
    }
    internal static unsafe void DestroyInPlace(std.ahx** target) {
    }
    internal static unsafe std.ajs* AddressOf(std.ajs* value) {
        return value;
    }
    /// <summary>
    /// Returns the previous pointer and stores the new one, which is read through an untyped
    /// pointer.
    /// </summary>
    internal static unsafe std.ahx* Exchange(std.ahx** value, void** newValue) {
        std.ahx* old = *value;
        *value = (std.ahx*)*newValue;
        return old;
    }
    internal static unsafe ushort* Unfancy(ushort* value) {
        return value;
    }
    /// <summary>
    /// Does nothing for 16-bit keys.
    /// </summary>
    internal static unsafe void DestroyElement(std.ain* allocator, ushort* pointer) {
    }
    internal static unsafe std.aii* Exchange(std.aii** value, void** newValue) {
        std.aii* old = *value;
        *value = (std.aii*)*newValue;
        return old;
    }
    internal static unsafe void DestroyInPlace(std.aix** target) {
    }
    internal static unsafe std.ajt* AddressOf(std.ajt* value) {
        return value;
    }
    /// <summary>
    /// Destroys the string at offset 0 of the element. The element's memory stays allocated.
    /// </summary>
    internal static unsafe void DestroyElement(std.aib* allocator, std.ajt* pointer) {
        StringDestruct((ATL.en*)pointer);
    }
    internal static unsafe std.aix* Exchange(std.aix** value, void** newValue) {
        std.aix* old = *value;
        *value = (std.aix*)*newValue;
        return old;
    }
    /// <summary>
    /// Byte size for count 48-byte tree nodes, guarded like the node allocators.
    /// </summary>
    internal static ulong ByteCountOfTreeNodes(ulong count) {
        if (count > 384307168202282325ul) {
            fwm();
        }
        return count * 48ul;
    }
    internal static unsafe void CopyInPlace(std.aii** target, std.aii** source) {
        *target = *source;
    }
    internal static unsafe std.aij* AddressOf(std.aij* value) {
        return value;
    }
    internal static unsafe std.ahy* AddressOf(std.ahy* value) {
        return value;
    }
    /// <summary>
    /// Returns the largest long value.
    /// </summary>
    internal static long MaxDifference() {
        return long.MaxValue;
    }
    /// <summary>
    /// Returns left when the values are equal.
    /// </summary>
    internal static unsafe ulong* MinOf(ulong* left, ulong* right) {
        // For example, (4, 4) gives left, and (5, 3) gives right.
        if (*right >= *left) {
            return left;
        }
        return right;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.aib* AllocatorConstruct(std.aib* self, std.aib* other) {
        return self;
    }
    /// <summary>
    /// Destroys the held string, then frees 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* StringHolderDeletingDestructor(std.ajt* self, uint flags) {
        StringDestruct((ATL.en*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    internal static unsafe void StringHolderDestruct(std.ajt* self) {
        StringDestruct((ATL.en*)self);
    }
    internal static unsafe std.aia* GetStorageConst(std.ahq* self) {
        return (std.aia*)self;
    }
    internal static unsafe std.aib* AllocatorConstruct(std.aib* self) {
        return self;
    }
    /// <summary>
    /// Strict ordering: equal strings are not less, so using this as a tree comparer keeps keys
    /// unique.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeyLess(std.aic* self, ATL.en* left, ATL.en* right) {
        return StringCompare(left, StringGetPointer((ATL.hd*)right)) < 0;
    }
    internal static unsafe std.ajv* GetComparator(std.aiv* self) {
        return (std.ajv*)self;
    }
    internal static unsafe std.ajw* GetComparator(std.ajm* self) {
        return (std.ajw*)self;
    }
    internal static unsafe ulong HashValue(std.ajx* self, ushort* key) {
        return gtv(key);
    }
    /// <summary>
    /// True only when the two 16-bit values are equal.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeysEqual(std.ajw* self, ushort* left, ushort* right) {
        return *left == *right;
    }
    /// <summary>
    /// Orders keys by their single 16-bit value.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeyLess(std.aih* self, ushort* left, ushort* right) {
        return *left < *right;
    }
    internal static unsafe std.aih* GetComparator(std.ahu* self) {
        return (std.aih*)self;
    }
    internal static unsafe std.aig* AllocatorConstruct(std.aig* self) {
        return self;
    }
    /// <summary>
    /// Hashes through gtv, the same as the member form.
    /// </summary>
    internal static unsafe ulong HashValue(ushort* key) {
        return gtv(key);
    }
    internal static unsafe std.aih* GetComparator(std.aiw* self) {
        return (std.aih*)self;
    }
    /// <summary>
    /// Same strict ordering as KeyLess.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool StringLess(ATL.en* first, ATL.en* second) {
        return StringCompare(first, StringGetPointer((ATL.hd*)second)) < 0;
    }
    internal static unsafe std.aim* AllocatorConstruct(std.aim* self, std.aie* other) {
        return self;
    }
    /// <summary>
    /// The string sits at offset 0 of the holder.
    /// </summary>
    internal static unsafe ATL.en* GetString(std.ajt* value) {
        return (ATL.en*)value;
    }
    internal static unsafe std.aix** Move(std.aix** argument) {
        return argument;
    }
    internal static unsafe bool* Forward(bool* argument) {
        return argument;
    }
    /// <summary>
    /// Stores the string pointer as the single tuple element.
    /// </summary>
    internal static unsafe std.ajp* TupleConstructFrom(std.ajp* self, ATL.en* value) {
        *(ATL.en**)self = value;
        return self;
    }
    internal static unsafe std.piecewise_construct_t* Forward(std.piecewise_construct_t* argument) {
        return argument;
    }
    internal static unsafe std.ajp* Forward(std.ajp* argument) {
        return argument;
    }
    internal static unsafe std.qa* Forward(std.qa* argument) {
        return argument;
    }
    internal static unsafe void CopyInPlace(std.aix** target, std.aix** source) {
        *target = *source;
    }
    internal static unsafe std.aix** ForwardPointer(std.aix** argument) {
        return argument;
    }
    /// <summary>
    /// Returns the old pointer and stores the new one.
    /// </summary>
    internal static unsafe std.aix* Exchange(std.aix** value, std.aix** newValue) {
        std.aix* old = *value;
        *value = *newValue;
        return old;
    }
    internal static unsafe std.aif* Forward(std.aif* argument) {
        return argument;
    }
    /// <summary>
    /// Copies one 16-bit value into the element.
    /// </summary>
    internal static unsafe void ConstructElement(std.ain* allocator, ushort* pointer, ushort* value) {
        *pointer = *value;
    }
    /// <summary>
    /// The key sits at offset 0 of the stored value.
    /// </summary>
    internal static unsafe ushort* GetKey(std.ajs* value) {
        return (ushort*)value;
    }
    internal static unsafe std.ahx** Forward(std.ahx** argument) {
        return argument;
    }
    internal static unsafe std.ajr* TupleConstructFrom(std.ajr* self, ushort* value) {
        *(ushort**)self = value;
        return self;
    }
    internal static unsafe std.ajr* Forward(std.ajr* argument) {
        return argument;
    }
    internal static unsafe void CopyInPlace(std.ahx** target, std.ahx** source) {
        *target = *source;
    }
    internal static unsafe std.ahx** Move(std.ahx** argument) {
        return argument;
    }
    internal static unsafe std.ahx* Exchange(std.ahx** value, std.ahx** newValue) {
        std.ahx* old = *value;
        *value = *newValue;
        return old;
    }
    internal static unsafe std.aix** AddressOf(std.aix** value) {
        return value;
    }
    internal static unsafe std.agy* Forward(std.agy* argument) {
        return argument;
    }
    internal static unsafe std.ahx** AddressOf(std.ahx** value) {
        return value;
    }
    internal static unsafe std.aii** Move(std.aii** argument) {
        return argument;
    }
    internal static unsafe std.aia* AddressOf(std.aia* value) {
        return value;
    }
    /// <summary>
    /// Tagged form. It stores the same single pointer as the untagged constructor.
    /// </summary>
    internal static unsafe std.ajp* TupleConstruct(std.ajp* self, std._Exact_args_t tag, ATL.en* value) {
        *(ATL.en**)self = value;
        return self;
    }
    internal static unsafe std.aix** MovePointer(std.aix** argument) {
        return argument;
    }
    internal static unsafe std.ajr* TupleConstruct(std.ajr* self, std._Exact_args_t tag, ushort* value) {
        *(ushort**)self = value;
        return self;
    }
    internal static unsafe std.ahx** MovePointer(std.ahx** argument) {
        return argument;
    }
    internal static unsafe std.agy* AddressOf(std.agy* value) {
        return value;
    }
    /// <summary>
    /// Returns self. There is no element to store.
    /// </summary>
    internal static unsafe std.qa* TupleConstruct(std.qa* self, std._Exact_args_t tag) {
        return self;
    }
    /// <summary>
    /// Stores the string pointer.
    /// </summary>
    internal static unsafe std.aka* TupleElementConstruct(std.aka* self, ATL.en* value) {
        *(ATL.en**)self = value;
        return self;
    }
    /// <summary>
    /// Reads the pointer back from the tuple's first field.
    /// </summary>
    internal static unsafe ATL.en* TupleGet(std.ajp* tuple) {
        return *(ATL.en**)tuple;
    }
    internal static unsafe std.akb* TupleElementConstruct(std.akb* self, ushort* value) {
        *(ushort**)self = value;
        return self;
    }
    internal static unsafe ushort* TupleGet(std.ajr* tuple) {
        return *(ushort**)tuple;
    }
    internal static unsafe std.ajp* Move(std.ajp* argument) {
        return argument;
    }
    internal static unsafe std.ajr* Move(std.ajr* argument) {
        return argument;
    }
    /// <summary>
    /// Placement pair for tag type f.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where, f.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, f.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers gwa with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterMessagingCleanup() {
        _atexit_m((delegate*<void>)(&gwa));
    }
    internal static unsafe void InitializeMessagingStringManager() {
        eih();
    }
    /// <summary>
    /// Managed error kinds 0 to 5 move up by one to native 1 to 6. For example, 3 becomes 4.
    /// </summary>
    internal static EConnectionErrorType ToConnectionErrorType(PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventType messagingErrorEventType) {
        switch (messagingErrorEventType) {
        case (PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventType)0:
            return (EConnectionErrorType)1;
        case (PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventType)1:
            return (EConnectionErrorType)2;
        case (PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventType)2:
            return (EConnectionErrorType)3;
        case (PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventType)3:
            return (EConnectionErrorType)4;
        case (PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventType)4:
            return (EConnectionErrorType)5;
        case (PRIDETIX.SqlRace.Messaging.Interface.MessagingErrorEventType)5:
            return (EConnectionErrorType)6;
        // Any other value becomes 0, so native 0 only appears for unmapped input.
        default:
            return (EConnectionErrorType)0;
        }
    }
    /// <summary>
    /// Placement pair for tag type ad.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where, ad.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, ad.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers gxw with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterSessionManagerCleanup() {
        _atexit_m((delegate*<void>)(&gxw));
    }
    internal static unsafe void InitializeSessionManagerStringManager() {
        eih();
    }
    /// <summary>
    /// Always null, since this iterator base keeps no container link.
    /// </summary>
    internal static unsafe std._Container_base0* GetContainer(std._Iterator_base0* self) {
        return null;
    }
    internal static unsafe void ContainerDestruct(std.amw* self) {
        ContainerDestruct((std.anb*)self);
    }
    /// <summary>
    /// Destroys the string at offset 0.
    /// </summary>
    internal static unsafe void StringHolderDestruct(std.amx* self) {
        StringDestruct((ATL.en*)self);
    }
    /// <summary>
    /// Creates a details-only session from a summary and returns it seen as a plain session.
    /// </summary>
    internal static unsafe FenteTra.Session* CreateDetailsOnlySession(FenteTra.SessionSummary* sessionSummary) {
        // The 504-byte block matches what DetailsOnlySessionDeletingDestructor frees.
        FenteTra.DetailsOnlySession* memory = (FenteTra.DetailsOnlySession*)@new(504ul);
        bool constructed = false;
        FenteTra.DetailsOnlySession* session;
        // The flag and the finally block together free the raw block if construction throws.
        try {
            // A null block skips construction, and the method returns null.
            session = memory != null ? fma(memory, sessionSummary) : null;
            // Set only after fma has returned, so a throw from fma leaves it false.
            constructed = true;
        } finally {
            // On failure the raw block is freed and the exception carries on to the caller. On
            // success nothing is freed.
            if (!constructed) {
                delete((void*)memory, 504ul);
            }
        }
        // The same address is returned, seen as a plain session.
        return (FenteTra.Session*)session;
    }
    /// <summary>
    /// Same pattern with ewq, freeing 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ClientSessionDeletingDestructor(FenteTra.ClientSession* self, uint flags) {
        ewq(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    /// <summary>
    /// Does nothing.
    /// </summary>
    internal static unsafe void SessionManagerDestruct(FenteTra.SessionManager* self) {
    }
    /// <summary>
    /// Same pattern with gyg, freeing 232 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* ManagedSessionManagerDeletingDestructor(FenteTra.managed_SessionManager* self, uint flags) {
        gyg(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 232ul);
        }
        return self;
    }
    /// <summary>
    /// Same steps as CreateDetailsOnlySession: a 504-byte block, construction by fma, and the block
    /// freed if fma throws.
    /// </summary>
    internal static unsafe FenteTra.Session* CreateSessionFromSummary(FenteTra.SessionSummary* sessionSummary) {
        FenteTra.DetailsOnlySession* memory = (FenteTra.DetailsOnlySession*)@new(504ul);
        bool constructed = false;
        FenteTra.DetailsOnlySession* session;
        try {
            session = memory != null ? fma(memory, sessionSummary) : null;
            constructed = true;
        } finally {
            if (!constructed) {
                delete((void*)memory, 504ul);
            }
        }
        return (FenteTra.Session*)session;
    }
    /// <summary>
    /// Advances in place through hbj on the amp view and returns self.
    /// </summary>
    internal static unsafe std.amn* IteratorIncrement(std.amn* self) {
        hbj((std.amp*)self);
        return self;
    }
    /// <summary>
    /// The value starts 32 bytes into the node.
    /// </summary>
    internal static unsafe std.amz* NodeValue(std.amn* self) {
        return (std.amz*)(*(byte**)self + 32);
    }
    /// <summary>
    /// Compares the node pointers.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEquals(std.ana* self, std.ana* right) {
        return *(long*)self != *(long*)right;
    }
    /// <summary>
    /// The end iterator is the head node pointer at offset 0.
    /// </summary>
    internal static unsafe std.amn* TreeEnd(std.anb* self, std.amn* result) {
        *(long*)result = *(long*)self;
        return result;
    }
    /// <summary>
    /// The same address is passed as storage and allocator.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.anb* self) {
        hcj((std.anh*)self, (std.ani*)self);
    }
    /// <summary>
    /// Casts the handle target to the log message handler.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe FenteTra.LogMessageHandler LogMessageHandlerRootGet(anc* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (FenteTra.LogMessageHandler)handle.Target;
    }
    /// <summary>
    /// Points the existing handle at target in place.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe anc* LogMessageHandlerRootAssign(anc* self, FenteTra.LogMessageHandler target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void LogMessageHandlerRootFree(anc* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Creates an empty handle for a later Assign.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe anc* LogMessageHandlerRootConstruct(anc* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Casts the handle target to the async error handler. The root follows the same cycle as the
    /// others.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe FenteTra.AsyncErrorHandler AsyncErrorHandlerRootGet(ane* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (FenteTra.AsyncErrorHandler)handle.Target;
    }
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ane* AsyncErrorHandlerRootAssign(ane* self, FenteTra.AsyncErrorHandler target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void AsyncErrorHandlerRootFree(ane* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe ane* AsyncErrorHandlerRootConstruct(ane* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Casts the handle target to the managed session manager.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.SessionManager SessionManagerRootGet(anf* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.SessionManager)handle.Target;
    }
    /// <summary>
    /// Same body as SessionManagerRootGet.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PRIDETIX.SqlRace.Domain.SessionManager SessionManagerRootToObject(anf* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (PRIDETIX.SqlRace.Domain.SessionManager)handle.Target;
    }
    /// <summary>
    /// Points the existing handle at target in place.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe anf* SessionManagerRootAssign(anf* self, PRIDETIX.SqlRace.Domain.SessionManager target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void SessionManagerRootFree(anf* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Creates an empty handle for a later Assign.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe anf* SessionManagerRootConstruct(anf* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Stores the node pointer only. The tree argument is not used.
    /// </summary>
    internal static unsafe std.amn* IteratorConstruct(std.amn* self, std.ang* node, std.anh* tree) {
        *(std.ang**)self = node;
        return self;
    }
    internal static unsafe std.ana* IteratorConstruct(std.ana* self, std.ang* node, std.anh* tree) {
        *(std.ang**)self = node;
        return self;
    }
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEquals(std.ana* self, std.ana* right) {
        return *(long*)self == *(long*)right;
    }
    /// <summary>
    /// Advances in place through hbj.
    /// </summary>
    internal static unsafe std.ana* IteratorIncrement(std.ana* self) {
        hbj((std.amp*)self);
        return self;
    }
    /// <summary>
    /// Value at byte 32 of the node.
    /// </summary>
    internal static unsafe std.amz* NodeValue(std.ana* self) {
        return (std.amz*)(*(byte**)self + 32);
    }
    internal static unsafe std.amp* IteratorConstruct(std.amp* self, std.ang* node, std.anh* tree) {
        *(std.ang**)self = node;
        return self;
    }
    /// <summary>
    /// The storage view shares the container address.
    /// </summary>
    internal static unsafe std.anh* GetStorage(std.anb* self) {
        return (std.anh*)self;
    }
    internal static unsafe std.ani* GetAllocator(std.anb* self) {
        return (std.ani*)self;
    }
    internal static unsafe std.ani* GetAllocator(std.anj* self) {
        return (std.ani*)self;
    }
    /// <summary>
    /// Stores the head node from hcm at offset 0.
    /// </summary>
    internal static unsafe void AllocateHeadNode(std.anb* self) {
        *(void**)self = hcm((std.ani*)self);
    }
    internal static unsafe std.anh* Move(std.anh* value) {
        return value;
    }
    /// <summary>
    /// The const iterator copies the same node pointer.
    /// </summary>
    internal static unsafe std.anl* IteratorToConst(std.amn* self, std.anl* result) {
        *(long*)result = *(long*)self;
        return result;
    }
    /// <summary>
    /// 48-byte node allocator for this tree, with the same guard and size split as before.
    /// </summary>
    internal static unsafe std.ang* Allocate(std.ani* self, ulong count) {
        if (count > 384307168202282325ul) {
            fwm();
        }
        ulong bytes = count * 48ul;
        void* memory;
        if (bytes == 0ul) {
            memory = null;
        } else if (bytes >= 4096ul) {
            memory = gqo(bytes);
        } else {
            memory = @new(bytes);
        }
        return (std.ang*)memory;
    }
    internal static unsafe std.anl* IteratorConstruct(std.anl* self, std.ang* node, std.anh* tree) {
        *(std.ang**)self = node;
        return self;
    }
    internal static unsafe void ReleaseNode(std.anh* self, std.ang* pointer) {
    }
    /// <summary>
    /// Writes the int value into the slot that hbu returns for key.
    /// </summary>
    internal static unsafe void MapSetAt(aet* self, sbyte* key, int newValue) {
        *hbu(self, key) = newValue;
    }
    /// <summary>
    /// Writes the session pointer into the slot that hbz returns, overwriting any previous pointer.
    /// </summary>
    internal static unsafe void MapSetAt(aeu* self, sbyte* key, FenteTra.Session* newValue) {
        *(FenteTra.Session**)hbz(self, key) = newValue;
    }
    /// <summary>
    /// Writes the client session pointer into the slot that hcd returns.
    /// </summary>
    internal static unsafe void MapSetAt(aev* self, sbyte* key, FenteTra.ClientSession* newValue) {
        *(FenteTra.ClientSession**)hcd(self, key) = newValue;
    }
    internal static unsafe ATL.en* AddressOf(ATL.en* argument) {
        return argument;
    }
    internal static unsafe FenteTra.Session** Forward(FenteTra.Session** argument) {
        return argument;
    }
    internal static unsafe std.amx* Forward(std.amx* argument) {
        return argument;
    }
    /// <summary>
    /// Frees a 48-byte node.
    /// </summary>
    internal static unsafe void Deallocate(std.ani* allocator, std.ang* pointer) {
        delete((void*)pointer, 48ul);
    }
    internal static unsafe void ConstructInPlace(std.ang** target, std.ang** source) {
        *target = *source;
    }
    /// <summary>
    /// Swaps two single bytes through a temporary.
    /// </summary>
    internal static unsafe void Swap(sbyte* left, sbyte* right) {
        sbyte temporary = *left;
        *left = *right;
        *right = temporary;
    }
    /// <summary>
    /// Key string at offset 0, destroyed in place. The following overloads repeat this for each map
    /// type.
    /// </summary>
    internal static unsafe void AssocDestruct(aet.CAssoc* self) {
        StringDestruct((ATL.en*)self);
    }
    internal static unsafe void AssocDestruct(aeu.CAssoc* self) {
        StringDestruct((ATL.en*)self);
    }
    internal static unsafe void AssocDestruct(aev.CAssoc* self) {
        StringDestruct((ATL.en*)self);
    }
    internal static unsafe void PairDestruct(aet.CPair* self) {
        StringDestruct((ATL.en*)self);
    }
    internal static unsafe void PairDestruct(aeu.CPair* self) {
        StringDestruct((ATL.en*)self);
    }
    internal static unsafe void PairDestruct(aev.CPair* self) {
        StringDestruct((ATL.en*)self);
    }
    /// <summary>
    /// Key string built in place from null-terminated text.
    /// </summary>
    internal static unsafe aev.CAssoc* AssocConstruct(aev.CAssoc* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    internal static unsafe aeu.CAssoc* AssocConstruct(aeu.CAssoc* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    internal static unsafe aet.CAssoc* AssocConstruct(aet.CAssoc* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    /// <summary>
    /// Returns self with no state.
    /// </summary>
    internal static unsafe std.ani* AllocatorConstruct(std.ani* self) {
        return self;
    }
    internal static unsafe aev.CPair* PairConstruct(aev.CPair* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    internal static unsafe aeu.CPair* PairConstruct(aeu.CPair* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    internal static unsafe aet.CPair* PairConstruct(aet.CPair* self, sbyte* key) {
        StringConstruct((ATL.en*)self, key);
        return self;
    }
    internal static unsafe std.ang* Exchange(std.ang** value, std.ang** newValue) {
        std.ang* old = *value;
        *value = *newValue;
        return old;
    }
    internal static unsafe void DestroyInPlace(std.ang** target) {
    }
    internal static unsafe std.ang** AddressOf(std.ang** value) {
        return value;
    }
    internal static unsafe std.ang** Forward(std.ang** argument) {
        return argument;
    }
    internal static unsafe std.amz* AddressOf(std.amz* value) {
        return value;
    }
    /// <summary>
    /// Destroys the string at offset 0 of the element. Its memory is not released.
    /// </summary>
    internal static unsafe void DestroyElement(std.ani* allocator, std.amz* pointer) {
        StringDestruct((ATL.en*)pointer);
    }
    internal static unsafe sbyte* Forward(sbyte* argument) {
        return argument;
    }
    /// <summary>
    /// Destroys the held string, then frees 16 bytes when bit 0 is set.
    /// </summary>
    internal static unsafe void* StringHolderDeletingDestructor(std.amz* self, uint flags) {
        StringDestruct((ATL.en*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 16ul);
        }
        return self;
    }
    internal static unsafe void StringHolderDestruct(std.amz* self) {
        StringDestruct((ATL.en*)self);
    }
    /// <summary>
    /// Destroys through hfl.
    /// </summary>
    internal static unsafe void ContainerDestruct(std.anr* self) {
        hfl((std.anq*)self);
    }
    /// <summary>
    /// Returns the 48-byte node limit.
    /// </summary>
    internal static unsafe ulong MaxSize(std.anb* self) {
        return 384307168202282325ul;
    }
    internal static unsafe std.ani* GetAllocatorConst(std.anb* self) {
        return (std.ani*)self;
    }
    internal static unsafe ulong MaxSize(std.ani* allocator) {
        return 384307168202282325ul;
    }
    internal static unsafe std.ani* GetAllocatorConst(std.anj* self) {
        return (std.ani*)self;
    }
    internal static unsafe ATL.en* GetString(std.amz* value) {
        return (ATL.en*)value;
    }
    internal static unsafe std.amn* Forward(std.amn* argument) {
        return argument;
    }
    internal static unsafe bool* Move(bool* argument) {
        return argument;
    }
    /// <summary>
    /// Returns the old pointer and stores the new one.
    /// </summary>
    internal static unsafe std.ang* Exchange(std.ang** value, void** newValue) {
        std.ang* old = *value;
        *value = (std.ang*)*newValue;
        return old;
    }
    internal static unsafe std.anh* GetStorageConst(std.anb* self) {
        return (std.anh*)self;
    }
    /// <summary>
    /// The comparator shares the container address.
    /// </summary>
    internal static unsafe std.aic* GetComparator(std.anb* self) {
        return (std.aic*)self;
    }
    internal static unsafe std.aic* GetComparator(std.ank* self) {
        return (std.aic*)self;
    }
    internal static unsafe void CopyInPlace(std.ang** target, std.ang** source) {
        *target = *source;
    }
    internal static unsafe std.ang** Move(std.ang** argument) {
        return argument;
    }
    internal static unsafe std.anh* AddressOf(std.anh* value) {
        return value;
    }
    internal static unsafe std.ang** MovePointer(std.ang** argument) {
        return argument;
    }
    internal static unsafe FenteTra.Session** Move(FenteTra.Session** argument) {
        return argument;
    }
    /// <summary>
    /// Placement pair for tag type m.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* where, m.__clr_placement_new_t tag) {
        return where;
    }
    internal static unsafe void delete(void* pointer, void* where, m.__clr_placement_new_t tag) {
    }
    /// <summary>
    /// Registers hht with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterStartupCleanup() {
        _atexit_m((delegate*<void>)(&hht));
    }
    internal static unsafe void InitializeStartupStringManager() {
        eih();
    }
    /// <summary>
    /// Returns the lock handle boxed, or null when no raw handle value is stored.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe System.ValueType GetLockHandle() {
        // A null raw value means no handle exists, so no GCHandle is built from zero.
        if (lockHandlePointer != null) {
            return GCHandle.FromIntPtr(new System.IntPtr(lockHandlePointer));
        }
        return null;
    }
    /// <summary>
    /// Installs a new lock object.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void SetLock(object value) {
        // Cleared first so GetLockHandle cannot return the old handle while hhy installs value.
        lockHandlePointer = null;
        // hhy gets the new lock object.
        hhy(value);
    }
    /// <summary>
    /// True whenever hhz gives back an object.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLockCreated() {
        return hhz() != null;
    }
    /// <summary>
    /// Takes one reference on the shared lock, creating the lock if needed.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static void AddLockReference() {
        // The first reference creates the lock object.
        if (!IsLockCreated()) {
            SetLock(new object());
            // A fresh lock starts counting from zero, whatever count was left over.
            lockReferenceCount = 0;
        }
        // For example, two calls on a fresh start leave the count at 2, and two
        // ReleaseLockReference calls bring it back to 0.
        lockReferenceCount = lockReferenceCount + 1;
    }
    /// <summary>
    /// Drops one reference.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseLockReference() {
        lockReferenceCount = lockReferenceCount - 1;
        // hia runs when the count reaches exactly zero. A release without a matching add moves the
        // count below zero and skips hia.
        if (lockReferenceCount == 0) {
            hia();
        }
    }
    /// <summary>
    /// Monitor.Enter on a null object throws ArgumentNullException, so the lock must exist.
    /// TryEnterLock checks that first.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void EnterLock() {
        System.Threading.Monitor.Enter(hhz());
    }
    /// <summary>
    /// Monitor.Exit must run on the thread that entered, or it throws SynchronizationLockException.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLock() {
        System.Threading.Monitor.Exit(hhz());
    }
    /// <summary>
    /// Enters only when the lock exists.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        bool entered = false;
        // When true is returned, the caller owes one ExitLock or TryExitLock.
        if (IsLockCreated()) {
            EnterLock();
            entered = true;
        }
        return entered;
    }
    /// <summary>
    /// Exits only when the lock exists, mirroring TryEnterLock.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitLock() {
        bool exited = false;
        if (IsLockCreated()) {
            ExitLock();
            exited = true;
        }
        return exited;
    }
    /// <summary>
    /// Adds a reference and reports whether a lock object is now present. Each call must be matched
    /// by ReleaseLock.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool InitializeLock() {
        AddLockReference();
        return IsLockCreated();
    }
    /// <summary>
    /// Gives back one reference taken by InitializeLock.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseLock() {
        ReleaseLockReference();
    }
    /// <summary>
    /// Sets up the exit list held in eaj, ean and eak.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        int result = 0;
        // Nothing is allocated unless the lock exists. In that case the method returns 0 and
        // leaves the fields untouched.
        if (InitializeLock()) {
            // AllocHGlobal throws OutOfMemoryException on failure instead of returning zero.
            System.IntPtr memory = Marshal.AllocHGlobal(256);
            // The begin pointer is stored encoded.
            eaj = (delegate*<void>*)EncodePointer(memory.ToPointer());
            // End equal to begin marks the list as empty.
            ean = eaj;
            // 256 bytes at 8 bytes per function pointer gives 32 entries.
            eak = 32ul;
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Same setup for the app-domain exit list fields.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_app_domain() {
        if (InitializeLock()) {
            System.IntPtr memory = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }
        // Unlike _initatexit_m, this reports 1 even when the lock was not created.
        return 1;
    }
    /// <summary>
    /// Widens the element count for the ulong overload of __ehvec_dtor.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor) {
        // The count must not be negative, because -1 would become 18446744073709551615 elements.
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }
    /// <summary>
    /// Keeps both the first failure and the one thrown during cleanup.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException) {
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    /// <summary>
    /// Wraps a load failure message.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage) {
        throw new b.ModuleLoadException(errorMessage);
    }
    /// <summary>
    /// Adds the original exception as the inner one.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException) {
        throw new b.ModuleLoadException(errorMessage, innerException);
    }
    /// <summary>
    /// InitializeUninitializer uses this to hook DomainUnload.
    /// </summary>
    internal static void RegisterModuleUninitializer(System.EventHandler handler) {
        b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    /// <summary>
    /// Returns false for reasons 0 and 1 and true for any other value.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() {
        switch (__scrt_native_dllmain_reason) {
        case 0:
        case 1:
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns 0. KeepAlive changes no state.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe int NoOpDomainCallback(void* cookie) {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }
    /// <summary>
    /// Decides whether native start-up must still run.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsNativeInitializationRequired() {
        // && binds tighter than ||. The result is true when his() holds and ebw is clear, or when
        // hit() holds, ecc is clear and the native startup state is 0.
        return his() && !ebw || hit() && !ecc && (int)__scrt_current_native_startup_state == 0;
    }
    /// <summary>
    /// Returns ebu.
    /// </summary>
    [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool GetInitializationFlag() {
        return ebu;
    }
    /// <summary>
    /// Each Reset method zeroes one field and leaves the others alone.
    /// </summary>
    internal static void ResetInitialized() {
        initialized = 0;
    }
    internal static void ResetUninitialized() {
        uninitialized = 0;
    }
    internal static void ResetIsDefaultDomain() {
        isDefaultDomain = false;
    }
    internal static void ResetVtablesProgress() {
        vtablesInitProgress = (b.Progress)0;
    }
    internal static void ResetNativeProgress() {
        nativeInitProgress = (b.Progress)0;
    }
    internal static void ResetPerProcessProgress() {
        perProcessInitProgress = (b.Progress)0;
    }
    internal static void ResetAppDomainProgress() {
        appDomainInitProgress = (b.Progress)0;
    }
    /// <summary>
    /// Initialises the default app domain through hiw.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(b.LanguageSupport* self) {
        // The message is set first, so if hiw throws inside LanguageSupportInitialize's try block,
        // this text becomes the module-load error.
        MessageRootAssign((aqa*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        // Everything else is delegated to hiw.
        hiw();
    }
    /// <summary>
    /// Registers DomainUnload as the handler for unload events.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(b.LanguageSupport* self) {
        // Same set-message-first order as InitializeDefaultAppDomain.
        MessageRootAssign((aqa*)self, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new System.EventHandler(DomainUnload));
    }
    /// <summary>
    /// Forwards to _app_exit_callback.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static void AppDomainExitCallback() {
        _app_exit_callback();
    }
    /// <summary>
    /// Native shutdown for the default domain.
    /// </summary>
    [System.Security.SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe int DefaultDomainExitCallback(void* cookie) {
        // The exit callback runs before any flag is cleared.
        _exit_callback();
        ebw = false;
        // _cexit runs and the start-up state goes back to 0 only when ebz was set, and ebz is then
        // cleared.
        if (ebz) {
            _cexit();
            // With the state at 0 and ebw and ecc cleared, IsNativeInitializationRequired can
            // report true again.
            __scrt_current_native_startup_state = (__scrt_native_startup_state)0;
            ebz = false;
        }
        // Cleared whether or not the ebz branch ran. The method returns 0.
        ecc = false;
        return 0;
    }
    /// <summary>
    /// Handler for domain unload.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void DomainUnload(object sender, System.EventArgs e) {
        // Runs only when initialized is nonzero and this call is the first to change uninitialized
        // from 0 to 1. Repeated or concurrent events do the work once.
        if (initialized != 0 && System.Threading.Interlocked.Exchange(ref uninitialized, 1) == 0) {
            // Drops the shared ebx count and notes whether it reached zero.
            bool lastReference = System.Threading.Interlocked.Decrement(ref ebx) == 0;
            // The app-domain exit callback runs on every unload that gets this far.
            AppDomainExitCallback();
            // hjn runs only for the last reference.
            if (lastReference) {
                hjn();
            }
        }
    }
    /// <summary>
    /// Undoes the reference count after a failed load.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void Cleanup(b.LanguageSupport* self, System.Exception innerException) {
        // Same decrement, callback and last-reference hjn as DomainUnload.
        try {
            bool lastReference = System.Threading.Interlocked.Decrement(ref ebx) == 0;
            AppDomainExitCallback();
            if (lastReference) {
                hjn();
            }
        } catch (System.Exception nestedException) {
            // A failure during cleanup is reported together with the original failure.
            ThrowNestedModuleLoadException(innerException, nestedException);
        } catch {
            // The bare catch handles throws that are not Exception objects, passing null as the
            // nested exception.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }
    /// <summary>
    /// Creates the empty message handle. It must come before any MessageRootAssign.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe b.LanguageSupport* LanguageSupportConstruct(b.LanguageSupport* self) {
        MessageRootConstruct((aqa*)self);
        return self;
    }
    /// <summary>
    /// Frees the message handle.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe void LanguageSupportDestruct(b.LanguageSupport* self) {
        MessageRootFree((aqa*)self);
    }
    /// <summary>
    /// Runs module start-up and turns any failure into a module-load exception.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void LanguageSupportInitialize(b.LanguageSupport* self) {
        // Tells the catch blocks whether ebx was incremented and Cleanup therefore owes a
        // decrement.
        bool referenceTaken = false;
        // Marks the following try as a constrained region.
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try {
            MessageRootAssign((aqa*)self, "The C++ module failed to load.\n");
            // The empty try with its work in finally keeps a thread abort from landing between the
            // increment and setting the flag.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                // Increments and records the flag in that order.
                System.Threading.Interlocked.Increment(ref ebx);
                referenceTaken = true;
            }
            // hjk does the rest of the start-up.
            hjk(self);
        } catch (System.Exception exception) {
            // Cleanup only when the increment happened.
            if (referenceTaken) {
                Cleanup(self, exception);
            }
            // The exception uses the last message assigned, so it names the start-up phase that
            // failed.
            ThrowModuleLoadException(MessageRootGet((aqa*)self), exception);
        } catch {
            // Same path for throws that are not Exception objects.
            if (referenceTaken) {
                Cleanup(self, null);
            }
            // The inner exception is null here.
            ThrowModuleLoadException(MessageRootGet((aqa*)self), (System.Exception)null);
        }
    }
    /// <summary>
    /// Casts the handle target to string.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe string MessageRootGet(aqa* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        return (string)handle.Target;
    }
    /// <summary>
    /// Points the existing handle at the new message.
    /// </summary>
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe aqa* MessageRootAssign(aqa* self, string target) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Target = target;
        return self;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void MessageRootFree(aqa* self) {
        GCHandle handle = GCHandle.FromIntPtr(*(System.IntPtr*)self);
        handle.Free();
        *(System.IntPtr*)self = System.IntPtr.Zero;
    }
    /// <summary>
    /// Creates a handle with no target.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe aqa* MessageRootConstruct(aqa* self) {
        *(System.IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return self;
    }
    /// <summary>
    /// Widens the count for the ulong overload of __ehvec_ctor. A negative count becomes a huge
    /// unsigned value.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void __ehvec_ctor(void* ptr, ulong size, int count, delegate*<void*, void> constructor, delegate*<void*, void> destructor) {
        // Forwards to the ulong overload.
        __ehvec_ctor(ptr, size, (ulong)count, constructor, destructor);
    }
    /// <summary>
    /// Handle of the module that declares b.ThisModule. ResolveMethodToken resolves tokens against
    /// it.
    /// </summary>
    [DebuggerStepThrough]
    internal static System.ModuleHandle GetModuleHandle() {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }
    /// <summary>
    /// Turns a method token into a native entry point.
    /// </summary>
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe delegate*<void*> ResolveMethodToken(delegate*<void*> methodToken) {
        System.ModuleHandle module = GetModuleHandle();
        // Only the low 32 bits of the pointer value are used as the token. A token that is not
        // valid in this module makes ResolveMethodHandle throw.
        System.RuntimeMethodHandle method = module.ResolveMethodHandle((int)(nint)methodToken);
        // Returns the function pointer of the resolved method.
        return (delegate*<void*>)method.GetFunctionPointer().ToPointer();
    }
}
