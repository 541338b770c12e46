/*
 * Keeps managed objects reachable from native memory. Each native slot stores a GCHandle in its
 * first eight bytes, converted to a 64-bit integer. Alloc methods create a handle with no target,
 * Set methods replace the target, Get methods read and cast it, and Free methods release the
 * handle and zero the slot, so a slot's life runs Alloc, then any Sets and Gets, then one Free.
 * Replace methods combine Get and Set to swap an owned object and dispose the old one. The rest
 * wrap BSTR, ANSI string and SAFEARRAY calls, forward native disposal, and guard service calls so
 * that an exception aborts the channel and becomes an error code.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client;

internal partial class Module1
{
    /// <summary>
    /// Requires a slot that already holds a live handle from an Alloc call. The handle is reused
    /// and only its target changes, so native code keeps the same integer while the managed array
    /// it reaches is swapped. Returns the slot so calls can be chained.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe SessionBaseArrayRef* SetSessionBaseArray(SessionBaseArrayRef* slot, SessionBase[] value)
    {
        // Reads the slot's first eight bytes as the IntPtr form of a GCHandle. A zero slot, one
        // never allocated or already freed, is rejected by GCHandle.FromIntPtr.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        // GCHandle is a struct, but setting Target through this local copy writes to the shared
        // handle entry, so every later read of the slot sees the new array.
        handle.Target = value;
        return slot;
    }

    /// <summary>
    /// Casts the stored target back to Session[]. A slot that was allocated but never set yields
    /// null, and a slot holding a different type throws InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Session[] GetSessionArray(NativeSessionList* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (Session[])handle.Target;
    }

    /// <summary>
    /// Reads the slot exactly as GetSessionArray does and returns the stored array reference
    /// itself. Writing to its elements therefore changes the array that the slot still holds.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Session[] GetSessionArrayCopy(NativeSessionList* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (Session[])handle.Target;
    }

    /// <summary>
    /// Releases the handle, so it no longer keeps the array alive, then zeroes the slot. A second
    /// Free or a later Get then fails in FromIntPtr instead of reaching a released handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeSessionArray(NativeSessionList* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    /// <summary>
    /// Overwrites the slot without reading it. A handle already stored there stops being reachable
    /// through the slot and can no longer be freed through it, so each Alloc needs exactly one
    /// matching Free. The new handle starts with a null target until a Set call fills it.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeSessionList* AllocSessionArray(NativeSessionList* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    /// <summary>
    /// Uses the same release-then-zero order as the other Free methods, applied to a RawHandleA
    /// slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRawHandle1(RawHandleA* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    /// <summary>
    /// Returns null while the slot is allocated but still unset, and throws InvalidCastException if
    /// the target is not a SessionBase.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SessionBase GetSessionBase(NativeBlock8Z* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionBase)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeSessionBase(NativeBlock8Z* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    /// <summary>
    /// Each Alloc in this file writes a fresh null-target handle and returns the same slot pointer,
    /// so a caller can allocate and then pass the slot straight to a Set call.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8Z* AllocSessionBase(NativeBlock8Z* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRawHandle2(RawHandleB* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe SessionEvent GetSessionEvent(NativeBlock8AB* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionEvent)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeSessionEvent(NativeBlock8AB* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeBlock8AB* AllocSessionEvent(NativeBlock8AB* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRawHandle3(RawHandleC* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe SessionDetail GetSessionDetail(NativeBlock8AA* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionDetail)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeSessionDetail(NativeBlock8AA* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeBlock8AA* AllocSessionDetail(NativeBlock8AA* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRawHandle4(LapListHandle* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe Lap GetLap(NativeBlock8U* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (Lap)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeLap(NativeBlock8U* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeBlock8U* AllocLap(NativeBlock8U* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    [SecuritySafeCritical]
    internal static unsafe SessionId GetSessionId(NativeBlock8AC* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionId)handle.Target;
    }

    /// <summary>
    /// Replaces the SessionId target in place. The integer in the slot does not change, so native
    /// copies of the slot value stay valid.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NativeBlock8AC* SetSessionId(NativeBlock8AC* slot, SessionId value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeSessionId(NativeBlock8AC* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8AC* AllocSessionId(NativeBlock8AC* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRawHandle5(ParameterListHandle* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    /// <summary>
    /// Strings use the same handle scheme. The string object is referenced, not copied into native
    /// memory, so native code can reach the text only through GetString-style reads of the handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe StringHandle* SetString(StringHandle* slot, string value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeString(StringHandle* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe StringHandle* AllocString(StringHandle* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    [SecuritySafeCritical]
    internal static unsafe ObjectId GetObjectId(NativeBlock8V* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ObjectId)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeObjectId(NativeBlock8V* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8V* AllocObjectId(NativeBlock8V* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    /// <summary>
    /// Builds a BSTR from a character buffer, using the buffer's stored length rather than scanning
    /// for a terminator. SysAllocStringLen copies that many characters, so embedded null characters
    /// are kept. The caller owns the result and must free it with SysFreeString.
    /// </summary>
    internal static unsafe char* ConvertToBstr(ATL.NativeBufferRef* buffer)
    {
        // The length comes from the buffer object. For example, a buffer holding five characters
        // produces a BSTR of length 5, even if the memory beyond them is not terminated.
        int length = GetCharBufferLength((ATL.NativeCharBufferRef*)buffer);
        char* bstr = SysAllocStringLen(GetCharBufferPointer((ATL.NativeCharBufferRef*)buffer), (uint)length);
        // SysAllocStringLen returns null when allocation fails. ReleaseFiberId is called in that
        // case, and the null pointer is still returned to the caller.
        if (bstr == null)
        {
            ReleaseFiberId();
        }
        return bstr;
    }

    /// <summary>
    /// Discards the status returned by DestroySafeArrayChecked, so callers of this wrapper cannot
    /// tell whether the array was destroyed.
    /// </summary>
    internal static unsafe void DestroySafeArray(ATL.SafeArrayRef* safeArray)
    {
        DestroySafeArrayChecked(safeArray);
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedApplication GetManagedApplication(NativeBlock8K* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedApplication)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeManagedApplication(NativeBlock8K* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedPage GetManagedPage(NativeBlock8M* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedPage)handle.Target;
    }

    /// <summary>
    /// Stores a Page in a NativeBlock8W slot. This slot is separate from the NativeBlock8M slot
    /// that GetManagedPage reads.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8W* SetPage(NativeBlock8W* slot, Page value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedWorkbook GetManagedWorkbook(ManagedWorkbookRef* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedWorkbook)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedDisplay GetManagedDisplay(NativeBlock8L* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedDisplay)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedSummaryDisplay GetManagedSummaryDisplay(NativeBlock8Q* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedSummaryDisplay)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8T* SetDisplay(NativeBlock8T* slot, Display value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8AD* SetSet(NativeBlock8AD* slot, Set value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedSet GetManagedSet(NativeBlock8P* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedSet)handle.Target;
    }

    /// <summary>
    /// Read by ReplaceUpdatesThrottler both to compare against a new value and to find the object
    /// to dispose.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe UpdatesThrottler GetUpdatesThrottler(UpdatesThrottlerRef* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (UpdatesThrottler)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeUpdatesThrottler(UpdatesThrottlerRef* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8S* SetCompositeSession(NativeBlock8S* slot, CompositeSession value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NativeBlock8AE* SetTimeBase(NativeBlock8AE* slot, TimeBase value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedTimeBase GetManagedTimeBase(ManagedTimeBaseRef* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedTimeBase)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeManagedTimeBase(ManagedTimeBaseRef* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8Z* SetSessionBase(NativeBlock8Z* slot, SessionBase value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8AB* SetSessionEvent(NativeBlock8AB* slot, SessionEvent value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8AA* SetSessionDetail(NativeBlock8AA* slot, SessionDetail value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [SecuritySafeCritical]
    internal static unsafe ManagedSession GetManagedSession(NativeBlock8O* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (ManagedSession)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NativeBlock8U* SetLap(NativeBlock8U* slot, Lap value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    /// <summary>
    /// Fills a character buffer from a null-terminated multibyte string using code page 0, the
    /// system ANSI code page. Null input, empty input and a failed size query all leave the buffer
    /// empty rather than unchanged.
    /// </summary>
    internal static unsafe ATL.NativeBufferRef* CopyAnsiString(ATL.NativeBufferRef* buffer, sbyte* source)
    {
        if (source != null)
        {
            // With a source length of -1, a null destination and a size of 0, the call returns the
            // required character count including the terminator. Subtracting 1 gives the text
            // length: "abc" returns 4, giving 3. An empty string returns 1, giving 0. A failed
            // call returns 0, giving -1.
            int length = MultiByteToWideChar(0u, 0u, source, -1, null, 0) - 1;
            // Only positive lengths reach the copy. Lengths of 0 and -1 both fall through to
            // EmptyCharBuffer.
            if (length > 0)
            {
                // Obtains a writable region of at least length characters from the buffer.
                // ReleaseCharBuffer then records that same length as the buffer's content length.
                char* destination = GetCharBufferForWrite((ATL.NativeCharBufferRef*)buffer, length);
                MultiByteToWideChar(0u, 0u, source, -1, destination, length);
                ReleaseCharBuffer((ATL.NativeCharBufferRef*)buffer, length);
                return buffer;
            }
        }
        // Reached for a null source, an empty string, or a failed size query, so the buffer never
        // keeps stale text from before the call.
        EmptyCharBuffer((ATL.NativeCharBufferRef*)buffer);
        return buffer;
    }

    /// <summary>
    /// Destroys the SAFEARRAY held in the wrapper's first pointer field and returns a status where
    /// 0 or above means success. An empty wrapper returns 0 without calling any API.
    /// </summary>
    internal static unsafe int DestroySafeArrayChecked(ATL.SafeArrayRef* safeArray)
    {
        int result = 0;
        void* array = *(void**)safeArray;
        if (array != null)
        {
            // Unlocks the array before destroying it, because SafeArrayDestroy refuses an array
            // that is still locked. If the unlock fails, destruction is skipped and the unlock
            // status is returned.
            result = SafeArrayUnlock(array);
            if (result >= 0)
            {
                // Re-reads the pointer from the wrapper rather than reusing the local copy. Both
                // hold the same value at this point.
                result = SafeArrayDestroy(*(void**)safeArray);
                // The wrapper is cleared only after a successful destroy. On failure the pointer
                // stays in place, so the wrapper still refers to the array and its status is
                // returned.
                if (result >= 0)
                {
                    *(long*)safeArray = 0L;
                }
            }
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeManagedPage(NativeBlock8M* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeManagedWorkbook(ManagedWorkbookRef* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeManagedDisplay(NativeBlock8L* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeManagedSet(NativeBlock8P* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    /// <summary>
    /// Swaps the throttler held by a holder, disposing the previous one. The holder pointer is
    /// reinterpreted as a throttler slot, so its first eight bytes must be a live GCHandle.
    /// </summary>
    internal static unsafe void ReplaceUpdatesThrottler(msclr.ThrottlerHolder* holder, UpdatesThrottler newPtr)
    {
        // Uses reference equality, so storing the instance already held does nothing. Without this
        // check, that instance would be disposed and then stored again.
        if (!ReferenceEquals(GetUpdatesThrottler((UpdatesThrottlerRef*)holder), newPtr))
        {
            if (GetUpdatesThrottler((UpdatesThrottlerRef*)holder) != null)
            {
                // The old throttler is disposed only if it implements IDisposable. Otherwise it is
                // simply dropped from the slot.
                IDisposable disposable = GetUpdatesThrottler((UpdatesThrottlerRef*)holder) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Runs after disposal, so the slot refers to the disposed object until this line
            // stores the new one. Passing null leaves the slot holding no throttler.
            SetUpdatesThrottler((UpdatesThrottlerRef*)holder, newPtr);
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeManagedSession(NativeBlock8O* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    /// <summary>
    /// Reinterprets the ATL wrapper as a CApplication pointer and passes it to
    /// ReleaseApplicationPointer.
    /// </summary>
    internal static unsafe void ReleaseNativeApplication(ATL.NativeApplicationRef* application)
    {
        ReleaseApplicationPointer((CApplication*)application);
    }

    /// <summary>
    /// Calls AddRefUnknown on the enumerator and returns the same pointer, so the caller ends up
    /// holding one more reference than before.
    /// </summary>
    internal static unsafe IEnumConnectionPoints* ReleaseEnumConnectionPoints(IEnumConnectionPoints* enumerator)
    {
        AddRefUnknown((IUnknown*)enumerator);
        return enumerator;
    }

    /// <summary>
    /// Follows the same compare, dispose, store order as ReplaceUpdatesThrottler, for the
    /// ManagedApplication slot. Here the old object is cast directly to IDisposable instead of
    /// being tested with as.
    /// </summary>
    internal static unsafe void ReplaceManagedApplication(msclr.ApplicationHolder* holder, ManagedApplication newPtr)
    {
        // If the same instance is passed again, the method does nothing, so a live application is
        // never disposed while it stays in the slot.
        if (!ReferenceEquals(GetManagedApplication((NativeBlock8K*)holder), newPtr))
        {
            if (GetManagedApplication((NativeBlock8K*)holder) != null)
            {
                ManagedApplication application = GetManagedApplication((NativeBlock8K*)holder);
                if (application != null)
                {
                    ((IDisposable)application).Dispose();
                }
            }
            // Stores the new application, possibly null, into the existing handle. The slot
            // integer is unchanged.
            SetManagedApplication((NativeBlock8K*)holder, newPtr);
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe UpdatesThrottlerRef* SetUpdatesThrottler(UpdatesThrottlerRef* slot, UpdatesThrottler value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    /// <summary>
    /// Swaps the ManagedTimeBase in a holder in three steps: compare by reference, dispose the old
    /// non-null instance, then store the new one into the same handle.
    /// </summary>
    internal static unsafe void ReplaceManagedTimeBase(msclr.TimeBaseHolder* holder, ManagedTimeBase newPtr)
    {
        if (!ReferenceEquals(GetManagedTimeBase((ManagedTimeBaseRef*)holder), newPtr))
        {
            if (GetManagedTimeBase((ManagedTimeBaseRef*)holder) != null)
            {
                ManagedTimeBase timeBase = GetManagedTimeBase((ManagedTimeBaseRef*)holder);
                if (timeBase != null)
                {
                    ((IDisposable)timeBase).Dispose();
                }
            }
            SetManagedTimeBase((ManagedTimeBaseRef*)holder, newPtr);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8K* SetManagedApplication(NativeBlock8K* slot, ManagedApplication value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ManagedTimeBaseRef* SetManagedTimeBase(ManagedTimeBaseRef* slot, ManagedTimeBase value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Target = value;
        return slot;
    }

    /// <summary>
    /// Reads a pointer to a wide string and returns null for a null pointer. The null check matters
    /// because constructing a string from a null char pointer would not produce null.
    /// </summary>
    internal static unsafe string ReadStringFromPointer(char** source)
    {
        char* text = *source;
        if (text == null)
        {
            return null;
        }
        // new string(char*) copies characters up to the first null character. The returned string
        // does not depend on the native memory afterwards.
        return new string(text);
    }

    /// <summary>
    /// Runs a service call through the time base's channel and turns any exception into an error
    /// code plus a message. A missing channel, a successful call and a failed call each produce a
    /// different result.
    /// </summary>
    internal static unsafe int InvokeWithChannelGuard(msclr.TimeBaseHolder* wrapper, StandardLayouts.OpaqueBlock30* operation)
    {
        // The channel is read once. The same instance is later passed to AbortChannel, even if the
        // time base replaces its channel during the call.
        IAutomationService channel = GetManagedTimeBase((ManagedTimeBaseRef*)wrapper).Channel;
        if (channel == null)
        {
            // With no channel, returns a fixed negative status without running the operation or
            // reporting any message.
            return -2147467260;
        }
        string message = null;
        int errorCode;
        try
        {
            // On success, returns 0 straight from the try block, so nothing is marshalled and
            // CompareStringOrdinal is not called.
            InvokeServiceCall((StandardLayouts.ServiceCallState*)operation, wrapper);
            return 0;
        }
        catch (Exception ex)
        {
            // Aborts the channel first, then notifies the time base through OnChannelAborted, so
            // the notification arrives after the channel is already aborted.
            AutomationClient.AbortChannel(channel);
            GetManagedTimeBase((ManagedTimeBaseRef*)wrapper).OnChannelAborted();
            // Records a failure code different from the no-channel code and keeps the exception
            // text for the caller.
            errorCode = -2147467259;
            message = ex.Message;
        }
        // Converts the exception message to a wide string through a marshal_context. The code and
        // that text are passed to CompareStringOrdinal, and its result becomes the method's return
        // value.
        char* text = new msclr.interop.marshal_context().MarshalToWideString(message);
        return CompareStringOrdinal(errorCode, text);
    }

    /// <summary>
    /// Mirrors InvokeWithChannelGuard for an application holder. It uses the ManagedApplication's
    /// channel, the App variants of the call and result helpers, and the same three outcomes.
    /// </summary>
    internal static unsafe int InvokeWithChannelGuardApp(msclr.ApplicationHolder* wrapper, StandardLayouts.OpaqueBlock23* operation)
    {
        IAutomationService channel = GetManagedApplication((NativeBlock8K*)wrapper).Channel;
        if (channel == null)
        {
            return -2147467260;
        }
        string message = null;
        int errorCode;
        try
        {
            InvokeServiceCallApp((StandardLayouts.ServiceCallStateApp*)operation, wrapper);
            return 0;
        }
        catch (Exception ex)
        {
            // The application is notified only after AbortChannel returns. An exception thrown by
            // AbortChannel would skip OnChannelAborted and escape this method.
            AutomationClient.AbortChannel(channel);
            GetManagedApplication((NativeBlock8K*)wrapper).OnChannelAborted();
            errorCode = -2147467259;
            message = ex.Message;
        }
        char* text = new msclr.interop.marshal_context().MarshalToWideString(message);
        return CompareStringOrdinalApp(errorCode, text);
    }

    /// <summary>
    /// Each DisposeNativeItem method reinterprets its argument as a layout type and forwards it to
    /// one DestroyTarget routine. The numbering runs in opposite directions: item 1 maps to target
    /// 28, item 14 to target 15.
    /// </summary>
    internal static unsafe void DisposeNativeItem1(StandardLayouts.OpaqueBlock04* item)
    {
        DestroyTarget28((StandardLayouts.NativeDisposeTarget28*)item);
    }

    internal static unsafe void DisposeNativeItem2(StandardLayouts.NativeDisposeTarget2* item)
    {
        DestroyTarget27((StandardLayouts.NativeDisposeTarget27*)item);
    }

    internal static unsafe void DisposeNativeItem3(StandardLayouts.OpaqueBlock07* item)
    {
        DestroyTarget26((StandardLayouts.NativeDisposeTarget26*)item);
    }

    internal static unsafe void DisposeNativeItem4(StandardLayouts.OpaqueBlock03* item)
    {
        DestroyTarget25((StandardLayouts.NativeDisposeTarget25*)item);
    }

    internal static unsafe void DisposeNativeItem5(StandardLayouts.OpaqueBlock09* item)
    {
        DestroyTarget24((StandardLayouts.NativeDisposeTarget24*)item);
    }

    internal static unsafe void DisposeNativeItem6(StandardLayouts.OpaqueBlock05* item)
    {
        DestroyTarget23((StandardLayouts.NativeDisposeTarget23*)item);
    }

    internal static unsafe void DisposeNativeItem7(StandardLayouts.OpaqueBlock13* item)
    {
        DestroyTarget22((StandardLayouts.NativeDisposeTarget22*)item);
    }

    internal static unsafe void DisposeNativeItem8(StandardLayouts.OpaqueBlock10* item)
    {
        DestroyTarget21((StandardLayouts.NativeDisposeTarget21*)item);
    }

    internal static unsafe void DisposeNativeItem9(StandardLayouts.OpaqueBlock11* item)
    {
        DestroyTarget20((StandardLayouts.NativeDisposeTarget20*)item);
    }

    internal static unsafe void DisposeNativeItem10(StandardLayouts.NativeDisposeTarget10* item)
    {
        DestroyTarget19((StandardLayouts.NativeDisposeTarget19*)item);
    }

    internal static unsafe void DisposeNativeItem11(StandardLayouts.NativeDisposeTarget11* item)
    {
        DestroyTarget18((StandardLayouts.NativeDisposeTarget18*)item);
    }

    internal static unsafe void DisposeNativeItem12(StandardLayouts.OpaqueBlock12* item)
    {
        DestroyTarget17((StandardLayouts.NativeDisposeTarget17*)item);
    }

    internal static unsafe void DisposeNativeItem13(StandardLayouts.OpaqueBlock01* item)
    {
        DestroyTarget16((StandardLayouts.NativeDisposeTarget16*)item);
    }

    internal static unsafe void DisposeNativeItem14(StandardLayouts.OpaqueBlock14* item)
    {
        DestroyTarget15((StandardLayouts.NativeDisposeTarget15*)item);
    }

    /// <summary>
    /// Returns null for a slot that is allocated but unset, and throws InvalidCastException if the
    /// target is not a CompositeSession[].
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe CompositeSession[] GetCompositeSessionArray(CompositeSessionArrayHandle* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (CompositeSession[])handle.Target;
    }

    /// <summary>
    /// Returns the very array held by the slot, just as GetCompositeSessionArray does. No new array
    /// is created.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe CompositeSession[] GetCompositeSessionArrayCopy(CompositeSessionArrayHandle* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (CompositeSession[])handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeCompositeSessionArray(CompositeSessionArrayHandle* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    /// <summary>
    /// Gives the slot a new null-target handle. A following Set call is needed before Get returns
    /// an array.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe CompositeSessionArrayHandle* AllocCompositeSessionArray(CompositeSessionArrayHandle* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    /// <summary>
    /// Casts the target to SessionEvent[]. A null target gives null, and the read fails in
    /// FromIntPtr if the slot was freed and zeroed.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SessionEvent[] GetSessionEventArray(NativeSessionEvents* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionEvent[])handle.Target;
    }

    /// <summary>
    /// Returns the same SessionEvent[] reference that the slot holds, so element writes are shared
    /// with every other reader of the slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SessionEvent[] GetSessionEventArrayCopy(NativeSessionEvents* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionEvent[])handle.Target;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, so the array is no longer referenced from native
    /// memory through this slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeSessionEventArray(NativeSessionEvents* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        handle.Free();
        *(long*)slot = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeSessionEvents* AllocSessionEventArray(NativeSessionEvents* slot)
    {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }

    /// <summary>
    /// Reads a plain HandleSlot as a SessionDetail[] handle. Whoever stores into this slot must
    /// store a SessionDetail[] or null, or this cast throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SessionDetail[] GetSessionDetailArray(HandleSlot* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionDetail[])handle.Target;
    }

    /// <summary>
    /// Returns the stored SessionDetail[] itself, so callers share the one array kept alive by the
    /// handle.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SessionDetail[] GetSessionDetailArrayCopy(HandleSlot* slot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)slot));
        return (SessionDetail[])handle.Target;
    }
}
