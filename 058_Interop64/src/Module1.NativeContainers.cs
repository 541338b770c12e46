/*
 * Converts between native memory blocks and managed objects. Most methods read the first 64 bits
 * of a native block as a GCHandle value, turn it back into a handle, and then read, replace or
 * free the object it targets. A slot goes through Alloc (null target), Set (target assigned), Get
 * (target read) and Free (handle released and slot zeroed). The copy helpers allocate a second
 * handle to the same object rather than sharing the slot. The equality helpers compare a string or
 * ObjectId behind one handle with a property of a model behind another. The remaining methods
 * forward native teardown to storage release routines by pointer cast, and two service wrappers
 * turn a thrown exception into an error code and message.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Runs the base release first, and frees the block itself with size 8 only when bit 0 of flags
    /// is set. With flags 1 or 3 both steps run; with 0 or 2 only the release runs and the memory
    /// stays with the caller. The pointer is returned in every case, but after a freeing call it no
    /// longer refers to live memory.
    /// </summary>
    internal static unsafe void* DestroyMemoryBlock(global::ATL.MemoryBlock* r, uint flags)
    {
        ReleaseMemoryBlockBase((global::ATL.MemoryBlockBase*)r);
        if ((flags & 1u) != 0U)
        {
            delete((void*)r, (ulong)8);
        }

        return (void*)r;
    }

    /// <summary>
    /// Does the same base release as DestroyMemoryBlock but has no flag and frees nothing, so the
    /// block's own memory remains the caller's to manage.
    /// </summary>
    internal static unsafe void FinalizeMemoryBlock(global::ATL.MemoryBlock* r)
    {
        ReleaseMemoryBlockBase((global::ATL.MemoryBlockBase*)r);
    }

    /// <summary>
    /// Reads the first 64 bits at r as a GCHandle value and returns its target as the page list.
    /// The slot must hold a live handle: a zero value makes the conversion to GCHandle throw
    /// InvalidOperationException, and a target of another type throws InvalidCastException. The
    /// list comes back by reference, so changes made through it are seen by every holder of that
    /// handle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Page> GetPageList(global::PageListHandle* r)
    {
        // The handle is stored as a raw 64-bit integer at offset 0 of the block. The IntPtr built
        // from it keeps all 64 bits only in a 64-bit process; elsewhere this constructor throws
        // OverflowException for values that do not fit.
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Page>)p_gch.Target;
    }

    /// <summary>
    /// Same slot read as GetPageList, with the target cast to the list of sets.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Set> GetSetList(global::SetListHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Set>)p_gch.Target;
    }

    /// <summary>
    /// Same slot read as GetPageList, with the target cast to the list of displays;
    /// GetDisplayListView further down does exactly the same.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Display> GetDisplayList(global::DisplayListHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Display>)p_gch.Target;
    }

    /// <summary>
    /// Same slot read as GetPageList, with the target cast to the list of composite sessions.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.CompositeSession> GetCompositeSessionList(global::CompositeSessionListHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.CompositeSession>)p_gch.Target;
    }

    /// <summary>
    /// Same slot read, with the target cast to the list of session bases.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.SessionBase> GetSessionBaseList(global::RawHandleA* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.SessionBase>)p_gch.Target;
    }

    /// <summary>
    /// Same slot read, with the target cast to the list of session events.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.SessionEvent> GetSessionEventList(global::RawHandleB* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.SessionEvent>)p_gch.Target;
    }

    /// <summary>
    /// Same slot read, with the target cast to the list of session details.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.SessionDetail> GetSessionDetailList(global::RawHandleC* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.SessionDetail>)p_gch.Target;
    }

    /// <summary>
    /// Same slot read, with the target cast to the list of laps.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Lap> GetLapList(global::LapListHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Lap>)p_gch.Target;
    }

    /// <summary>
    /// Initializes the base part of the container from the source A_0 and the container-base
    /// pointer A_1, then returns r so the call can be chained. The cast relies on the base layout
    /// starting at offset 0 of the container. The seven constructors that follow repeat this
    /// pattern for their own layouts and base initializers.
    /// </summary>
    internal static unsafe global::StandardLayouts.ContainerF* ConstructContainerFromLf(global::StandardLayouts.ContainerF* r, global::ATL.AtlHandleF* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseF((global::StandardLayouts.ContainerBaseF*)r, A_0, A_1);
        return r;
    }

    internal static unsafe global::StandardLayouts.ContainerG* ConstructContainerFromGr(global::StandardLayouts.ContainerG* r, global::ATL.AtlHandleG* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseG((global::StandardLayouts.ContainerBaseG*)r, A_0, A_1);
        return r;
    }

    internal static unsafe global::StandardLayouts.ContainerM* ConstructContainerFromLm(global::StandardLayouts.ContainerM* r, global::ATL.AtlHandleM* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseM((global::StandardLayouts.ContainerBaseM*)r, A_0, A_1);
        return r;
    }

    internal static unsafe global::StandardLayouts.ContainerT* ConstructContainerFromLt(global::StandardLayouts.ContainerT* r, global::ATL.AtlHandleT* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseT((global::StandardLayouts.ContainerBaseT*)r, A_0, A_1);
        return r;
    }

    internal static unsafe global::StandardLayouts.ContainerW* ConstructContainerFromFw(global::StandardLayouts.ContainerW* r, global::ATL.AtlHandleW* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseW((global::StandardLayouts.ContainerBaseW*)r, A_0, A_1);
        return r;
    }

    internal static unsafe global::StandardLayouts.ContainerV* ConstructContainerFromLv(global::StandardLayouts.ContainerV* r, global::ATL.AtlHandleV* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseV((global::StandardLayouts.ContainerBaseV*)r, A_0, A_1);
        return r;
    }

    internal static unsafe global::StandardLayouts.ContainerX* ConstructContainerFromLx(global::StandardLayouts.ContainerX* r, global::ATL.AtlHandleX* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseX((global::StandardLayouts.ContainerBaseX*)r, A_0, A_1);
        return r;
    }

    internal static unsafe global::StandardLayouts.ContainerA* ConstructContainerFromMa(global::StandardLayouts.ContainerA* r, global::ATL.AtlHandleA* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitContainerBaseA((global::StandardLayouts.ContainerBaseA*)r, A_0, A_1);
        return r;
    }

    /// <summary>
    /// This release wrapper and the ones after it only reinterpret the holder as its storage layout
    /// and forward to the matching release routine. Each depends on the storage sitting at offset 0
    /// of its holder, so reordering a holder's fields would make the wrong bytes be released.
    /// </summary>
    internal static unsafe void ReleaseSequence(global::StandardLayouts.SequenceHolder* r)
    {
        ReleaseSequenceStorage((global::StandardLayouts.SequenceStorage*)r);
    }

    internal static unsafe void ReleaseList(global::StandardLayouts.OpaqueBlock06* r)
    {
        ReleaseListStorage((global::StandardLayouts.ListStorage*)r);
    }

    internal static unsafe void ReleaseDeque(global::StandardLayouts.OpaqueBlock08* r)
    {
        ReleaseDequeStorage((global::StandardLayouts.DequeStorage*)r);
    }

    internal static unsafe void ReleaseMap(global::StandardLayouts.MapHolder* r)
    {
        ReleaseMapStorage((global::StandardLayouts.MapStorage*)r);
    }

    internal static unsafe void ReleaseSet(global::StandardLayouts.SetHolder* r)
    {
        ReleaseSetStorage((global::StandardLayouts.SetStorage*)r);
    }

    internal static unsafe void ReleaseQueue(global::StandardLayouts.QueueHolder* r)
    {
        ReleaseQueueStorage((global::StandardLayouts.QueueStorage*)r);
    }

    /// <summary>
    /// The ReturnSelf overloads read and write nothing and hand back the pointer they receive. The
    /// layout type of r alone picks which overload runs.
    /// </summary>
    internal static unsafe global::StandardLayouts.EmptyLayout01* ReturnSelf(global::StandardLayouts.EmptyLayout01* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout02* ReturnSelf(global::StandardLayouts.EmptyLayout02* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout03* ReturnSelf(global::StandardLayouts.EmptyLayout03* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout04* ReturnSelf(global::StandardLayouts.EmptyLayout04* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout05* ReturnSelf(global::StandardLayouts.EmptyLayout05* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout06* ReturnSelf(global::StandardLayouts.EmptyLayout06* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout07* ReturnSelf(global::StandardLayouts.EmptyLayout07* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout08* ReturnSelf(global::StandardLayouts.EmptyLayout08* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout09* ReturnSelf(global::StandardLayouts.EmptyLayout09* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout10* ReturnSelf(global::StandardLayouts.EmptyLayout10* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout11* ReturnSelf(global::StandardLayouts.EmptyLayout11* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout12* ReturnSelf(global::StandardLayouts.EmptyLayout12* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout13* ReturnSelf(global::StandardLayouts.EmptyLayout13* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout14* ReturnSelf(global::StandardLayouts.EmptyLayout14* r)
    {
        return r;
    }

    /// <summary>
    /// Clears the variant's contents first, then frees its 24 bytes only when bit 0 of flags is
    /// set, in the same way as DestroyMemoryBlock. With flags 0 the variant is emptied but its
    /// storage is left in place, and the pointer is returned either way.
    /// </summary>
    internal static unsafe void* ReleaseVariant(global::ATL.CComVariant* r, uint flags)
    {
        ClearVariant(r);
        if ((flags & 1u) != 0U)
        {
            delete((void*)r, (ulong)24);
        }

        return (void*)r;
    }

    /// <summary>
    /// Resolves the string behind r and the page behind lhs, then compares them with the string ==
    /// operator, which is ordinal and case-sensitive. For example, "Lap 1" matches "Lap 1" but not
    /// "lap 1", and a null title matches only a null string. A null page target makes the Title
    /// access throw. The result crosses to native code as a single byte because of the U1
    /// marshaling.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PageTitleEquals(global::NativeBlock8G* r, global::NativeBlock8W* lhs)
    {
        string txt = GetStringValue((global::StringHandle*)r);
        return GetPage(lhs).Title == txt;
    }

    /// <summary>
    /// Same comparison as PageTitleEquals, applied to the set's Name.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SetNameEquals(global::NativeBlock8F* r, global::NativeBlock8AD* lhs)
    {
        string txt = GetStringValue((global::StringHandle*)r);
        return GetSet(lhs).Name == txt;
    }

    /// <summary>
    /// Same comparison as PageTitleEquals, applied to the display's Name.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DisplayNameEquals(global::NativeBlock8D* r, global::NativeBlock8T* lhs)
    {
        string txt = GetStringValue((global::StringHandle*)r);
        return GetDisplay(lhs).Name == txt;
    }

    /// <summary>
    /// Same comparison as PageTitleEquals, applied to the session detail's Name, which is resolved
    /// through GetSessionDetail2.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SessionDetailNameEquals(global::NativeBlock8E* r, global::NativeBlock8AA* lhs)
    {
        string txt = GetStringValue((global::StringHandle*)r);
        return GetSessionDetail2(lhs).Name == txt;
    }

    /// <summary>
    /// Resolves a single page from its handle slot in the same way as the list getters. GetDisplay,
    /// GetSet and GetSessionDetail2 below differ only in the type they cast the target to.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.Page GetPage(global::NativeBlock8W* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.Page)p_gch.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.Display GetDisplay(global::NativeBlock8T* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.Display)p_gch.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.Set GetSet(global::NativeBlock8AD* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.Set)p_gch.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.SessionDetail GetSessionDetail2(global::NativeBlock8AA* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.SessionDetail)p_gch.Target;
    }

    /// <summary>
    /// Every string-holding native block in this class is cast to StringHandle before it reaches
    /// this method, so each of those layouts must keep its handle value at offset 0. A zero slot
    /// throws InvalidOperationException at the handle conversion.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetStringValue(global::StringHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (string)p_gch.Target;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout15* ReturnSelf(global::StandardLayouts.EmptyLayout15* r)
    {
        return r;
    }

    /// <summary>
    /// Delegates to CopyGcHandle, so r receives a new handle to the same string object as A_0
    /// rather than a copy of A_0's handle value.
    /// </summary>
    internal static unsafe global::NativeBlock8E* AssignFromHandle(global::NativeBlock8E* r, global::NativeBlock8E* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout16* ReturnSelf(global::StandardLayouts.EmptyLayout16* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout17* ReturnSelf(global::StandardLayouts.EmptyLayout17* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout18* ReturnSelf(global::StandardLayouts.EmptyLayout18* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout19* ReturnSelf(global::StandardLayouts.EmptyLayout19* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout20* ReturnSelf(global::StandardLayouts.EmptyLayout20* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout21* ReturnSelf(global::StandardLayouts.EmptyLayout21* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout22* ReturnSelf(global::StandardLayouts.EmptyLayout22* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout23* ReturnSelf(global::StandardLayouts.EmptyLayout23* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout24* ReturnSelf(global::StandardLayouts.EmptyLayout24* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout25* ReturnSelf(global::StandardLayouts.EmptyLayout25* r)
    {
        return r;
    }

    /// <summary>
    /// Same handle copy as the NativeBlock8E overload, for this string layout.
    /// </summary>
    internal static unsafe global::NativeBlock8D* AssignFromHandle(global::NativeBlock8D* r, global::NativeBlock8D* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout26* ReturnSelf(global::StandardLayouts.EmptyLayout26* r)
    {
        return r;
    }

    /// <summary>
    /// Same handle copy as the NativeBlock8E overload, for this string layout.
    /// </summary>
    internal static unsafe global::NativeBlock8F* AssignFromHandle(global::NativeBlock8F* r, global::NativeBlock8F* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout27* ReturnSelf(global::StandardLayouts.EmptyLayout27* r)
    {
        return r;
    }

    /// <summary>
    /// Same handle copy as the NativeBlock8E overload, for this string layout.
    /// </summary>
    internal static unsafe global::NativeBlock8G* AssignFromHandle(global::NativeBlock8G* r, global::NativeBlock8G* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout28* ReturnSelf(global::StandardLayouts.EmptyLayout28* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout29* ReturnSelf(global::StandardLayouts.EmptyLayout29* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout30* ReturnSelf(global::StandardLayouts.EmptyLayout30* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout31* ReturnSelf(global::StandardLayouts.EmptyLayout31* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout32* ReturnSelf(global::StandardLayouts.EmptyLayout32* r)
    {
        return r;
    }

    /// <summary>
    /// Assignment for this layout also goes through CopyGcHandle, so it matches AssignFromHandle
    /// exactly.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::NativeBlock8G* CopyAssign(global::NativeBlock8G* r, global::NativeBlock8G* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::NativeBlock8F* CopyAssign(global::NativeBlock8F* r, global::NativeBlock8F* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::NativeBlock8D* CopyAssign(global::NativeBlock8D* r, global::NativeBlock8D* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::NativeBlock8E* CopyAssign(global::NativeBlock8E* r, global::NativeBlock8E* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    /// <summary>
    /// Reads the source handle from r, allocates a new normal GCHandle that targets the same
    /// object, stores the new handle's value in t and returns t. Note the order: t is the
    /// destination and r is the source. The object itself is not duplicated, so one string becomes
    /// reachable through two handles. Each handle has to be freed on its own, and freeing one
    /// leaves the other valid.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::StringHandle* CopyGcHandle(global::StringHandle* t, global::StringHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.IntPtr p_5;
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        // GCHandle.Alloc accepts a null target, so copying a slot whose handle targets null still
        // produces a valid handle in t.
        p_5 = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(p_gch.Target);
        *(long*)t = (long)p_5.ToPointer();
        return t;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout33* ReturnSelf(global::StandardLayouts.EmptyLayout33* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout34* ReturnSelf(global::StandardLayouts.EmptyLayout34* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout35* ReturnSelf(global::StandardLayouts.EmptyLayout35* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout36* ReturnSelf(global::StandardLayouts.EmptyLayout36* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout37* ReturnSelf(global::StandardLayouts.EmptyLayout37* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout38* ReturnSelf(global::StandardLayouts.EmptyLayout38* r)
    {
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout39* ReturnSelf(global::StandardLayouts.EmptyLayout39* r)
    {
        return r;
    }

    /// <summary>
    /// Same construction pattern as the container constructors above, with a variant as the source.
    /// </summary>
    internal static unsafe global::StandardLayouts.VariantContainer* ConstructContainerFromVariant(global::StandardLayouts.VariantContainer* r, global::ATL.CComVariant* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitVariantContainerBase((global::StandardLayouts.VariantContainerBase*)r, A_0, A_1);
        return r;
    }

    /// <summary>
    /// Both string value layouts are released through the StringValueA storage type, so
    /// StringValueB must keep the same storage layout at offset 0.
    /// </summary>
    internal static unsafe void ReleaseNodeBase(global::StandardLayouts.StringValueA* r)
    {
        ReleaseStringStorage((global::StandardLayouts.StringValueA._Bxty*)r);
    }

    internal static unsafe void ReleaseNodeBase(global::StandardLayouts.StringValueB* r)
    {
        ReleaseStringStorage((global::StandardLayouts.StringValueA._Bxty*)r);
    }

    /// <summary>
    /// The auto-delete critical section is passed by cast to the safe-delete termination routine,
    /// which relies on the two types sharing their leading layout.
    /// </summary>
    internal static unsafe void ReleaseCriticalSection(global::ATL.CComAutoDeleteCriticalSection* r)
    {
        TermCriticalSection((global::ATL.CComSafeDeleteCriticalSection*)r);
    }

    /// <summary>
    /// The interface view is produced by a plain pointer cast with no offset adjustment, so the
    /// interface must start at offset 0 of the manager.
    /// </summary>
    internal static unsafe global::ATL.IAtlStringMgr* GetStringManagerInterface(global::ATL.CAtlStringMgr* r)
    {
        return (global::ATL.IAtlStringMgr*)r;
    }

    internal static unsafe void* GetStaticInitializerPointer(global::ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* r)
    {
        return (void*)r;
    }

    /// <summary>
    /// Adds nothing beyond forwarding to the core static initializer.
    /// </summary>
    internal static unsafe void InitStringManagerStatics()
    {
        InitStringManagerStaticsCore();
    }

    internal static unsafe void DisposeStringBuffer(global::ATL.NativeBufferRef* r)
    {
        DisposeCharBuffer((global::ATL.NativeCharBufferRef*)r);
    }

    /// <summary>
    /// Copies the native characters into a new managed string. The length is checked before the
    /// copy because the string constructor takes an int count. A buffer of 3,000,000,000 characters
    /// therefore throws ArgumentOutOfRangeException, while one of 5 characters yields a 5-character
    /// string. The native buffer is only read here and is not released.
    /// </summary>
    internal static unsafe string ConvertToManagedString(global::ATL.NativeBufferRef* _from_obj)
    {
        ulong size = (ulong)GetCharBufferLength((global::ATL.NativeCharBufferRef*)_from_obj);
        char* ptr = GetCharBufferData((global::ATL.NativeCharBufferRef*)_from_obj);
        if (size > (ulong)((int.MaxValue)))
        {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }

        return new string(ptr, 0, (int)size);
    }

    /// <summary>
    /// Replaces the target of the handle already stored in r with t, without allocating or freeing
    /// anything. The slot must already hold a live handle. Handles copied earlier with
    /// CopyObjectIdHandle are separate handles, so they keep pointing at the old object.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::NativeBlock8V* SetObjectId(global::NativeBlock8V* r, global::ZenteRix.Automation.Api.Models.ObjectId t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    internal static unsafe int AddRefParameter(global::CParameter* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseParameter(global::CParameter* r)
    {
    }

    internal static unsafe int SetSampleValues(global::CParameter* r, int nSamples, global::tagVARIANT* afData, global::tagVARIANT* astrValues)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetDataSource(global::CParameter* r, global::EParameterDataSource* eDataSource)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetParameters(global::CParameter* r, global::IParameters** ppParameters)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int SetYScaleMode(global::CParameter* r, global::EYScaleMode eYScaleMode)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetParameterInfo(global::CParameter* r, char** pIdentifier, char** pName, char** pDescription, char** pUnits, char** pFormat, double* pdfDisplayMax, double* pdfDisplayMin, double* pdfWarningMax, double* pdfWarningMin, double* pdfPhysicalMax, double* pdfPhysicalMin, double* pdfMaxFrequency, double* pdfMinFrequency, global::EParameterDataSource* peDataSource, global::EYScaleMode* peYScaleMode, short* pbInterpolate)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetEnumValues(global::CParameter* r, global::tagVARIANT* adfEnumValues, global::tagVARIANT* astrEnumStrings, int* pnEnumCount)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int SetRange(global::CParameter* r, int nMin, int nMax)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetConversionType(global::CParameter* r, char** pConversionType)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetCoefficients(global::CParameter* r, double* pCoeff1, double* pCoeff2, double* pCoeff3, double* pCoeff4, double* pCoeff5, double* pCoeff6)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetChannelId(global::CParameter* r, int* pChannelId)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetGroupPaths(global::CParameter* r, char** pstrGroupPaths)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetGroupNames(global::CParameter* r, global::tagVARIANT* astrGroupNames)
    {
        return unchecked((int)0x80004001u);
    }

    internal static unsafe int GetEnumMapping(global::CParameter* r, global::tagVARIANT* adfEnumValues, global::tagVARIANT* adfMapToValues, short* pbInterpolated, int* pnEnumCount)
    {
        return unchecked((int)0x80004001u);
    }

    /// <summary>
    /// The key block is cast to the shared string-handle layout before the free routine runs, so it
    /// must keep its handle at offset 0.
    /// </summary>
    internal static unsafe void ReleaseStringKey(global::NativeBlock8A* r)
    {
        FreeString((global::StringHandle*)r);
    }

    internal static unsafe void ReleaseParameterList(global::StandardLayouts.ParameterListHolder* r)
    {
        ReleaseParameterListStorage((global::StandardLayouts.ParameterListStorage*)r);
    }

    /// <summary>
    /// Resolves a single parameter from its handle slot; GetParameterBaseInstance further down does
    /// the same.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.ParameterBase GetParameterBase(global::NativeBlock8Y* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.ParameterBase)p_gch.Target;
    }

    /// <summary>
    /// Frees the handle and then zeroes the slot. A second free or a later Get on this slot then
    /// fails at the GCHandle conversion with InvalidOperationException instead of using a released
    /// handle.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeParameterBaseHandle(global::NativeBlock8Y* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Free();
        *(long*)r = 0;
    }

    /// <summary>
    /// Creates a normal handle with a null target and writes its value into the slot. This starts
    /// the lifecycle that SetParameterBase fills and FreeParameterBaseHandle ends.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe global::NativeBlock8Y* AllocParameterBaseHandle(global::NativeBlock8Y* r)
    {
        global::System.IntPtr h = (global::System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)r = (long)h.ToPointer();
        return r;
    }

    /// <summary>
    /// Swaps the target of the existing handle for t. The slot must have been filled by
    /// AllocParameterBaseHandle or a copy beforehand, because a zero slot throws here.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::NativeBlock8Y* SetParameterBase(global::NativeBlock8Y* r, global::ZenteRix.Automation.Api.Models.ParameterBase t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same slot read as the other list getters, with the target cast to the list of parameters;
    /// GetParameterListView does exactly the same.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.ParameterBase> GetParameterList(global::ParameterListHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.ParameterBase>)p_gch.Target;
    }

    /// <summary>
    /// Same construction pattern as the other container constructors, with a memory block as the
    /// source.
    /// </summary>
    internal static unsafe global::StandardLayouts.BufferContainer* ConstructContainerFromMb(global::StandardLayouts.BufferContainer* r, global::ATL.MemoryBlock* A_0, global::StandardLayouts._Container_base0* A_1)
    {
        InitBufferContainerBase((global::StandardLayouts.BufferContainerBase*)r, A_0, A_1);
        return r;
    }

    /// <summary>
    /// Runs a native operation against the display's service channel and reports the outcome as an
    /// HRESULT-style int. It returns 0 on success. It returns 0x80004004 when the channel is null,
    /// without running the operation. When the operation throws, it passes 0x80004005 and the
    /// exception message to SetParameterErrorInfo and returns that call's result.
    /// </summary>
    internal static unsafe int ExecuteServiceOperation(global::msclr.ManagedCallWrapperD* wrapper, global::StandardLayouts.OpaqueBlock24* operation)
    {
        global::ZenteRix.Automation.Api.IAutomationService service = GetManagedDisplay((global::NativeBlock8L*)wrapper).Channel;
        // The null check happens before the try, so a missing channel neither runs the operation
        // nor aborts anything.
        if ((global::ZenteRix.Automation.Api.IAutomationService)null == service)
        {
            return unchecked((int)0x80004004u);
        }

        string descr = null;
        int retval;
        try
        {
            // Success returns 0 straight from inside the try, which skips the message marshaling
            // below. Only exceptions escaping InvokeOperation reach the catch.
            InvokeOperation((global::StandardLayouts.NativeOperationCContext*)operation, wrapper);
            return 0;
        }
        catch (Exception e)
        {
            // Every exception type aborts the channel here, before the error code and message are
            // recorded.
            global::ZenteRix.Automation.Client.AutomationClient.AbortChannel(service);
            GetManagedDisplay((global::NativeBlock8L*)wrapper);
            retval = unchecked((int)0x80004005u);
            descr = e.Message;
        }

        // This line is reached only through the catch, so descr holds the exception's message. It
        // is converted to a native UTF-16 string for the error-info call.
        char* pstr = new msclr.interop.marshal_context().ToNativeString(descr);
        return SetParameterErrorInfo(retval, pstr);
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.ParameterBase> GetParameterListView(global::ParameterListHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.ParameterBase>)p_gch.Target;
    }

    internal static unsafe void ReleaseParameterCollection(global::StandardLayouts.OpaqueBlock02* r)
    {
        ReleaseParameterCollectionStorage((global::StandardLayouts.ParameterCollectionStorage*)r);
    }

    /// <summary>
    /// Compares the parameter's Identifier with the string behind r using the ordinal,
    /// case-sensitive string == operator, so "Speed" does not match "speed".
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MatchesParameterIdentifier(global::NativeBlock8A* r, global::NativeBlock8Y* lhs)
    {
        string txt = GetStringValue((global::StringHandle*)r);
        return GetParameterBaseInstance(lhs).Identifier == txt;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.ParameterBase GetParameterBaseInstance(global::NativeBlock8Y* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.ParameterBase)p_gch.Target;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout40* ReturnSelf(global::StandardLayouts.EmptyLayout40* r)
    {
        return r;
    }

    /// <summary>
    /// Gives r its own handle to A_0's string through CopyGcHandle; CopyAssign below does the same.
    /// </summary>
    internal static unsafe global::NativeBlock8A* AssignFromHandle(global::NativeBlock8A* r, global::NativeBlock8A* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::NativeBlock8A* CopyAssign(global::NativeBlock8A* r, global::NativeBlock8A* A_0)
    {
        CopyGcHandle((global::StringHandle*)r, (global::StringHandle*)A_0);
        return r;
    }

    internal static unsafe global::StandardLayouts.EmptyLayout41* ReturnSelf(global::StandardLayouts.EmptyLayout41* r)
    {
        return r;
    }

    /// <summary>
    /// Passes the 64-bit value at the start of the capture block directly to GetActiveDisplay on
    /// the workbook resolved from service. No handle conversion is applied to that value here.
    /// </summary>
    internal static unsafe void ActivateDisplay(global::ActivateDisplayFunction.__l2.DisplayCapture* r, global::msclr.ManagedCallWrapperF* service)
    {
        GetManagedWorkbook((global::ManagedWorkbookRef*)service).GetActiveDisplay(*(long*)r);
    }

    /// <summary>
    /// The key layout is cast to the ObjectId slot layout before the free routine runs, so both
    /// must keep the handle at offset 0.
    /// </summary>
    internal static unsafe void ReleaseObjectIdKey(global::NativeBlock8H* r)
    {
        FreeObjectId((global::NativeBlock8V*)r);
    }

    /// <summary>
    /// The capture holds the address of an ObjectId slot rather than the slot itself, so its first
    /// 64 bits are read as a pointer and that pointer is treated as the slot. MatchesDisplayId, by
    /// contrast, treats its argument directly as the slot. The display wrapper is resolved before
    /// the id, and RemoveDisplay runs only if both lookups succeed.
    /// </summary>
    internal static unsafe void RemoveDisplayById(global::RemoveDisplayFunction.__l2.DisplayIdCapture* r, global::msclr.ManagedCallWrapperD* service)
    {
        global::ManagedDisplay p_mt = GetManagedDisplay((global::NativeBlock8L*)service);
        global::ZenteRix.Automation.Api.Models.ObjectId id = GetObjectId((global::NativeBlock8V*)*(long*)r);
        p_mt.RemoveDisplay(id);
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Display> GetDisplayListView(global::DisplayListHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::System.Collections.Generic.List<global::ZenteRix.Automation.Api.Models.Display>)p.Target;
    }

    /// <summary>
    /// Same flow as ExecuteServiceOperation: 0 on success, 0x80004004 for a null channel, and abort
    /// plus 0x80004005 on any exception. The only difference is that failures are reported through
    /// SetDisplayErrorInfo.
    /// </summary>
    internal static unsafe int ExecuteServiceCall(global::msclr.ManagedCallWrapperD* wrapper, global::StandardLayouts.OpaqueBlock24* operation)
    {
        global::ZenteRix.Automation.Api.IAutomationService service = GetManagedDisplay((global::NativeBlock8L*)wrapper).Channel;
        if ((global::ZenteRix.Automation.Api.IAutomationService)null == service)
        {
            return unchecked((int)0x80004004u);
        }

        string descr = null;
        int retval;
        try
        {
            InvokeOperation((global::StandardLayouts.NativeOperationCContext*)operation, wrapper);
            return 0;
        }
        catch (Exception e)
        {
            global::ZenteRix.Automation.Client.AutomationClient.AbortChannel(service);
            GetManagedDisplay((global::NativeBlock8L*)wrapper);
            retval = unchecked((int)0x80004005u);
            descr = e.Message;
        }

        char* pstr = new msclr.interop.marshal_context().ToNativeString(descr);
        return SetDisplayErrorInfo(retval, pstr);
    }

    /// <summary>
    /// Compares the display's Id with the ObjectId behind r using the == operator that ObjectId
    /// defines, so whether two ids match is decided by that type's equality.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MatchesDisplayId(global::NativeBlock8H* r, global::NativeBlock8T* lhs)
    {
        global::ZenteRix.Automation.Api.Models.ObjectId r_1 = GetObjectId((global::NativeBlock8V*)r);
        return GetDisplay(lhs).Id == r_1;
    }

    /// <summary>
    /// Gives r its own handle to the same ObjectId as A_0 through CopyObjectIdHandle; CopyAssign
    /// below does the same.
    /// </summary>
    internal static unsafe global::NativeBlock8H* AssignFromObjectId(global::NativeBlock8H* r, global::NativeBlock8H* A_0)
    {
        CopyObjectIdHandle((global::NativeBlock8V*)r, (global::NativeBlock8V*)A_0);
        return r;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::NativeBlock8H* CopyAssign(global::NativeBlock8H* r, global::NativeBlock8H* A_0)
    {
        CopyObjectIdHandle((global::NativeBlock8V*)r, (global::NativeBlock8V*)A_0);
        return r;
    }

    /// <summary>
    /// Same copy as CopyGcHandle, applied to ObjectId slots. A new handle targeting the same object
    /// is written into t, and t is returned.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal static unsafe global::NativeBlock8V* CopyObjectIdHandle(global::NativeBlock8V* t, global::NativeBlock8V* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.IntPtr p_2;
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_2 = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(p_gch.Target);
        *(long*)t = (long)p_2.ToPointer();
        return t;
    }

    internal static unsafe int AddRefDisplayParameters(global::CDisplayParameters* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseDisplayParameters(global::CDisplayParameters* r)
    {
    }

    /// <summary>
    /// Replaces the target of the existing handle with the array reference. The array is not
    /// copied, so later changes to its elements are visible through the slot. A null t leaves a
    /// live handle whose target is null.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::ParameterBaseArrayHandle* SetParameterBaseArray(global::ParameterBaseArrayHandle* r, global::ZenteRix.Automation.Api.Models.ParameterBase[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same slot read as the other getters, with the target cast to an array of display parameters;
    /// GetDisplayParameterArrayView does exactly the same.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.DisplayParameter[] GetDisplayParameterArray(global::DisplayParameterArrayHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.DisplayParameter[])p_gch.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe global::ZenteRix.Automation.Api.Models.DisplayParameter[] GetDisplayParameterArrayView(global::DisplayParameterArrayHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        global::System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (global::ZenteRix.Automation.Api.Models.DisplayParameter[])p_gch.Target;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, so any later read or free of this slot throws at the
    /// handle conversion instead of using a released handle.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeDisplayParameterArrayHandle(global::DisplayParameterArrayHandle* r)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Free();
        *(long*)r = 0;
    }

    /// <summary>
    /// Starts a display-parameter slot with a null-target handle, ready for
    /// SetDisplayParameterArray to assign its array.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe global::DisplayParameterArrayHandle* AllocDisplayParameterArrayHandle(global::DisplayParameterArrayHandle* r)
    {
        global::System.IntPtr h = (global::System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)r = (long)h.ToPointer();
        return r;
    }

    /// <summary>
    /// Forwards to the table storage release through the same offset-0 cast as the other release
    /// wrappers.
    /// </summary>
    internal static unsafe void ReleaseTableContainer(global::StandardLayouts.TableContainer* r)
    {
        ReleaseTableStorage((global::StandardLayouts.TableStorage*)r);
    }

    internal static unsafe global::StandardLayouts.EmptyLayout42* ReturnSelf(global::StandardLayouts.EmptyLayout42* r)
    {
        return r;
    }

    /// <summary>
    /// Module teardown is delegated to the ATL module termination through a pointer cast.
    /// </summary>
    internal static unsafe void DestroyAtlModule(global::ATL.AtlModuleInstance* r)
    {
        TermAtlModule((global::ATL.CAtlModule*)r);
    }

    /// <summary>
    /// Same in-place target replacement as the other setters, here with a display-parameter array;
    /// the slot must hold a live handle.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::DisplayParameterArrayHandle* SetDisplayParameterArray(global::DisplayParameterArrayHandle* r, global::ZenteRix.Automation.Api.Models.DisplayParameter[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Replaces the handle's target with the color value t; the slot must already hold a live
    /// handle.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::NativeBlock8R* SetColor(global::NativeBlock8R* r, global::ZenteRix.Automation.Api.Models.Color t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same in-place target replacement, with a composite session array stored by reference.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::CompositeSessionArrayHandle* SetCompositeSessionArray(global::CompositeSessionArrayHandle* r, global::ZenteRix.Automation.Api.Models.CompositeSession[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same in-place target replacement, with a session detail array stored by reference.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::HandleSlot* SetSessionDetailArray(global::HandleSlot* r, global::ZenteRix.Automation.Api.Models.SessionDetail[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same in-place target replacement, with a session event array stored by reference.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::NativeSessionEvents* SetSessionEventArray(global::NativeSessionEvents* r, global::ZenteRix.Automation.Api.Models.SessionEvent[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same in-place target replacement, with a session array stored by reference.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::NativeSessionList* SetSessionArray(global::NativeSessionList* r, global::ZenteRix.Automation.Api.Models.Session[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same in-place target replacement, with a parameter array stored by reference.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::NativeParameterList* SetParameterArray(global::NativeParameterList* r, global::ZenteRix.Automation.Api.Models.Parameter[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Same in-place target replacement, with a lap array stored by reference.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::LapArrayHandle* SetLapArray(global::LapArrayHandle* r, global::ZenteRix.Automation.Api.Models.Lap[] t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }

    /// <summary>
    /// Replaces the handle's target with a single parameter; every other handle to the previous
    /// parameter keeps its own target.
    /// </summary>
    [DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe global::NativeBlock8X* SetParameter(global::NativeBlock8X* r, global::ZenteRix.Automation.Api.Models.Parameter t)
    {
        global::System.IntPtr h = new global::System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle p_gch = (global::System.Runtime.InteropServices.GCHandle)h;
        p_gch.Target = t;
        return r;
    }
}
