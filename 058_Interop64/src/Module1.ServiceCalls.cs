/*
 * Links native slots to managed objects through GCHandle values, each stored as a 64-bit integer
 * in the first 8 bytes of a slot. An Alloc method creates a handle with a null target and writes
 * it into a slot; a Set method replaces that target with a List; Get and Read methods cast the
 * target back to a typed array; a Free method releases the handle and zeroes the slot. So for each
 * slot, Alloc has to come first and Free last. The RunServiceCall methods fetch a service channel
 * from the managed object behind a native wrapper and run a native operation. On any exception
 * they abort that channel and pass a fixed error code and the exception message to a per-method
 * function, whose result they return. The Destroy and Delete methods hand native objects to
 * teardown functions, and the Delete variants also free the object's memory when the low bit of
 * their flags is set.
 */
#pragma warning disable 1591

internal partial class Module1 {
    
    /// <summary>
    /// Reads the 64-bit value at the start of the slot and turns it back into the GCHandle that
    /// AllocDzHandle stored there. It releases that handle, then writes zero into the slot. The
    /// slot must hold a live handle, because converting a zero IntPtr to a GCHandle throws
    /// InvalidOperationException. Zeroing the slot therefore makes a second Free on it throw,
    /// instead of releasing the same handle value twice.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeDzHandle(HandleSlot* r) {
        // Only the first 8 bytes of the slot are read, because the pointer is cast to long*
        // whatever the layout of HandleSlot is.
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        // h is a struct copy, but it carries the same handle value as the slot, so Free releases
        // the real handle-table entry. After this the value still in the slot names no live
        // handle, which is why the next step clears it.
        h.Free();
        *(long*)r = 0;
    }
    
    /// <summary>
    /// Allocates a fresh GCHandle and stores its IntPtr as a long in the first 8 bytes of the
    /// caller's slot. The target starts as null, because default of an array type is null. Any
    /// earlier value in the slot is overwritten, not freed. The method returns the same pointer it
    /// was given, so the call can be used inside an expression.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe HandleSlot* AllocDzHandle(HandleSlot* r) {
        // GCHandle.Alloc with a single argument makes a Normal handle, which keeps its target
        // reachable. The explicit cast to IntPtr gives the value that the Get, Read, Set and Free
        // methods later convert back into a GCHandle.
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Lap[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Rebuilds the GCHandle from the slot's first 8 bytes and returns its target cast to Lap[]. A
    /// null target, as right after an Alloc method, comes back as null. A target of any other type
    /// makes the cast throw InvalidCastException. A zero slot throws during the IntPtr-to-GCHandle
    /// conversion, before the cast runs. The handle stays allocated, and freeing it is still the
    /// caller's job.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Lap[] GetLapsFromDvHandle(LapArrayHandle* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        // The cast does not copy the array: the caller gets the same object the handle holds, so
        // element changes made through the result are seen by every later reader of this handle.
        return ((ZenteRix.Automation.Api.Models.Lap[])(h.Target));
    }
    
    /// <summary>
    /// Same steps and results as GetLapsFromDvHandle on the same slot type. Neither method frees or
    /// changes the handle.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Lap[] ReadLapsFromDvHandle(LapArrayHandle* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.Lap[])(h.Target));
    }
    
    /// <summary>
    /// The LapArrayHandle form of FreeDzHandle: release the handle, then zero the slot, so a later
    /// Get, Read or Free on that slot meets a zero value and throws.
    /// </summary>
    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe void FreeDvHandle(LapArrayHandle* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Free();
        *(long*)r = 0;
    }
    
    /// <summary>
    /// Fills a LapArrayHandle slot with a new handle. The array type written inside default() has
    /// no effect on the result: default of any array type is null, so the new handle's target is
    /// null either way. Get and Read on this slot return null until a target is set.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe LapArrayHandle* AllocDvHandle(LapArrayHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.ParameterBase[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Same pattern as the Lap getters, for ParameterBaseArrayHandle slots. A slot filled by
    /// AllocNiHandle and never given a target returns null here, not an empty array, so callers
    /// must handle null.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.ParameterBase[] GetParametersFromNiHandle(ParameterBaseArrayHandle* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.ParameterBase[])(h.Target));
    }
    
    /// <summary>
    /// Identical steps to GetParametersFromNiHandle; the handle and its target are left as they
    /// were.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.ParameterBase[] ReadParametersFromNiHandle(ParameterBaseArrayHandle* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.ParameterBase[])(h.Target));
    }
    
    /// <summary>
    /// Releases the handle in a ParameterBaseArrayHandle slot and leaves the slot at zero. The
    /// target object itself is not touched; it is just no longer kept reachable by this handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeNiHandle(ParameterBaseArrayHandle* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Free();
        *(long*)r = 0;
    }
    
    /// <summary>
    /// Allocates a null-target handle into a ParameterBaseArrayHandle slot and returns the slot
    /// pointer unchanged.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ParameterBaseArrayHandle* AllocNiHandle(ParameterBaseArrayHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.ParameterBase[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Returns the Page[] held by the handle in a PageHandleSlot. The result is null when no target
    /// has been set, and a zero slot throws InvalidOperationException.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Page[] GetPagesFromEgHandle(PageHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.Page[])(h.Target));
    }
    
    /// <summary>
    /// Same steps as GetPagesFromEgHandle over the same slot type.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Page[] ReadPagesFromEgHandle(PageHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.Page[])(h.Target));
    }
    
    /// <summary>
    /// Releases the handle in a PageHandleSlot, then zeroes the first 8 bytes, so the slot no
    /// longer carries the released handle value.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeEgHandle(PageHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Free();
        *(long*)r = 0;
    }
    
    /// <summary>
    /// Writes a new null-target handle into a PageHandleSlot. Calling it on a slot that still holds
    /// a handle leaves that earlier handle allocated, with nothing in this slot pointing at it.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe PageHandleSlot* AllocEgHandle(PageHandleSlot* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Page[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Replaces the target of the handle stored in a PageListHandle slot with the given list and
    /// returns the slot. Setting Target on the local copy h is enough, because h holds the same
    /// handle value and the target is kept in the runtime's handle table, not in the struct. The
    /// slot's own bytes are not changed. The slot must already hold a live handle, for example one
    /// from AllocIvHandle, since a zero value throws InvalidOperationException. Passing null for t
    /// clears the target.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe PageListHandle* SetPagesInIvHandle(PageListHandle* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.Page> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        // The list is stored by reference, not copied. Later changes to t are visible through the
        // handle, and the handle keeps the list reachable until the handle is freed or given
        // another target.
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Creates the null-target handle that SetPagesInIvHandle later retargets, and writes it into
    /// the PageListHandle slot.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe PageListHandle* AllocIvHandle(PageListHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Page[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Returns the target of the handle in a SetHandleSlot cast to Set[], or null if no target has
    /// been set.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Set[] GetSetsFromEhHandle(SetHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.Set[])(h.Target));
    }
    
    /// <summary>
    /// Same steps as GetSetsFromEhHandle on the same slot type.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Set[] ReadSetsFromEhHandle(SetHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.Set[])(h.Target));
    }
    
    /// <summary>
    /// Releases the handle in a SetHandleSlot and zeroes the slot, following the release-then-clear
    /// order of the other Free methods.
    /// </summary>
    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe void FreeEhHandle(SetHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Free();
        *(long*)r = 0;
    }
    
    /// <summary>
    /// Stores a new null-target handle in a SetHandleSlot and returns the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe SetHandleSlot* AllocEhHandle(SetHandleSlot* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Set[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Same retargeting as SetPagesInIvHandle, for SetListHandle slots. Whatever target the handle
    /// had before is dropped from the handle, and only the list passed in stays referenced.
    /// </summary>
    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe SetListHandle* SetSetsInJbHandle(SetListHandle* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.Set> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Allocates the handle that SetSetsInJbHandle later retargets and writes it into the
    /// SetListHandle slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe SetListHandle* AllocJbHandle(SetListHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Set[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Returns the Display[] target of the handle in a DisplayHandleSlot. A null target returns
    /// null, and a target of another type throws InvalidCastException.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Display[] GetDisplaysFromEfHandle(DisplayHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.Display[])(h.Target));
    }
    
    /// <summary>
    /// Same steps as GetDisplaysFromEfHandle on the same slot type.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.Display[] ReadDisplaysFromEfHandle(DisplayHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.Display[])(h.Target));
    }
    
    /// <summary>
    /// Releases the handle in a DisplayHandleSlot, then zeroes the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeEfHandle(DisplayHandleSlot* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Free();
        *(long*)r = 0;
    }
    
    /// <summary>
    /// Allocates a null-target handle into a DisplayHandleSlot and returns the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe DisplayHandleSlot* AllocEfHandle(DisplayHandleSlot* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Display[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Makes the handle in a DisplayListHandle slot refer to the given list, without copying it.
    /// The slot must already hold a live handle, for example from AllocJgHandle.
    /// </summary>
    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe DisplayListHandle* SetDisplaysInJgHandle(DisplayListHandle* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.Display> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Allocates the handle for a DisplayListHandle slot. Its target stays null until
    /// SetDisplaysInJgHandle runs.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe DisplayListHandle* AllocJgHandle(DisplayListHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Display[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Points the handle in a CompositeSessionListHandle slot at the given list. A later call with
    /// another list replaces this one, and the same handle value stays in the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe CompositeSessionListHandle* SetCompositeSessionsInJpHandle(CompositeSessionListHandle* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.CompositeSession> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Writes a new null-target handle into a CompositeSessionListHandle slot, ready for
    /// SetCompositeSessionsInJpHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe CompositeSessionListHandle* AllocJpHandle(CompositeSessionListHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.CompositeSession[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Returns the handle target cast to SessionBase[]. By C# array covariance, an array whose
    /// element type derives from SessionBase also passes the cast.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe ZenteRix.Automation.Api.Models.SessionBase[] GetSessionsFromFeHandle(SessionBaseArrayRef* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        return ((ZenteRix.Automation.Api.Models.SessionBase[])(h.Target));
    }
    
    /// <summary>
    /// Releases the handle in a SessionBaseArrayRef slot and zeroes the slot, so
    /// GetSessionsFromFeHandle on it afterwards throws instead of reading a released handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeFeHandle(SessionBaseArrayRef* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Free();
        *(long*)r = 0;
    }
    
    /// <summary>
    /// Allocates a null-target handle into a SessionBaseArrayRef slot and returns the slot pointer.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe SessionBaseArrayRef* AllocFeHandle(SessionBaseArrayRef* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.SessionBase[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Points the handle stored in a RawHandleA slot at the given list of sessions. The first 8
    /// bytes must hold a handle made by AllocJuHandle or a similar Alloc.
    /// </summary>
    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe RawHandleA* SetSessionsInJuHandle(RawHandleA* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.SessionBase> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Allocates the handle for a RawHandleA slot; its target is null until SetSessionsInJuHandle
    /// runs.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe RawHandleA* AllocJuHandle(RawHandleA* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.SessionBase[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Points the handle in a RawHandleB slot at the given list of session events. The list is
    /// shared, not copied.
    /// </summary>
    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe RawHandleB* SetSessionEventsInJwHandle(RawHandleB* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.SessionEvent> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Allocates a null-target handle into a RawHandleB slot for SetSessionEventsInJwHandle to
    /// fill.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe RawHandleB* AllocJwHandle(RawHandleB* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.SessionEvent[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Points the handle in a RawHandleC slot at the given list of session details, replacing any
    /// earlier target.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe RawHandleC* SetSessionDetailsInJzHandle(RawHandleC* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.SessionDetail> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Allocates a null-target handle into a RawHandleC slot and returns the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCritical()]
    internal static unsafe RawHandleC* AllocJzHandle(RawHandleC* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.SessionDetail[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Points the handle in a LapListHandle slot at the given list of laps. A null list leaves the
    /// handle allocated with a null target.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe LapListHandle* SetLapsInKdHandle(LapListHandle* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.Lap> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Allocates the handle for a LapListHandle slot, to be retargeted by SetLapsInKdHandle.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe LapListHandle* AllocKdHandle(LapListHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.Lap[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Points the handle in a ParameterListHandle slot at the given list of parameters. A slot that
    /// still holds zero makes the conversion throw before Target is set.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe ParameterListHandle* SetParametersInKfHandle(ParameterListHandle* r, System.Collections.Generic.List<ZenteRix.Automation.Api.Models.ParameterBase> t) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Target = t;
        return r;
    }
    
    /// <summary>
    /// Allocates a null-target handle into a ParameterListHandle slot and returns the slot.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe ParameterListHandle* AllocKfHandle(ParameterListHandle* r) {
        System.IntPtr local = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(default(ZenteRix.Automation.Api.Models.ParameterBase[]))));
        *(long*)r = (long)local.ToPointer();
        return r;
    }
    
    /// <summary>
    /// Releases the handle stored in the first 8 bytes of a NativeBlock8Q and zeroes them.
    /// NativeBlock8Q is also the type that RunServiceCallWithIobKp casts its wrapper to before
    /// calling GetManagedSummaryDisplay.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void FreeKpHandle(NativeBlock8Q* r) {
        System.IntPtr local = new System.IntPtr(*(long*)r);
        System.Runtime.InteropServices.GCHandle h = ((System.Runtime.InteropServices.GCHandle)(local));
        h.Free();
        *(long*)r = 0;
    }

    /// <summary>
    /// Passes the pointer to iqm, reinterpreted as IUnknown*, and returns the same pointer
    /// unchanged. The cast only reinterprets the address, so pa has to point at an object whose
    /// layout begins the way IUnknown's does.
    /// </summary>
    internal static unsafe IEnumConnections* ReleaseComEnumConnections(IEnumConnections* pa) {
        iqm(((IUnknown*)(pa)));
        return pa;
    }
    
    /// <summary>
    /// Runs one native operation against the service channel of the managed session behind the
    /// wrapper. It returns 0 on success, a fixed code when there is no channel, or the result of
    /// inq after a failure.
    /// </summary>
    internal static unsafe int RunServiceCallWithInq(msclr.ManagedCallWrapperA* wrapper, StandardLayouts.OpaqueBlock27* operation) {
        // The message starts null and is set only in the catch block.
        string abortedExceptionMessage = null;
        int abortedHResult;
        // GetManagedSession and the Channel read run outside the try block. An exception from
        // either goes straight to the caller instead of becoming an error code.
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSession(((NativeBlock8O*)(wrapper))).Channel;
        // With no channel, the operation is not run and inq is not called. The caller gets a fixed
        // negative code that differs from the one used for a failed call.
        if ((channel == null)) {
            // new Nullable<int>(x).GetValueOrDefault() equals x, so this returns -2147467260 as
            // written.
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        // The try block either returns 0 or throws, so the lines after the catch run only after an
        // exception. That is why abortedHResult, assigned only in the catch, is definitely
        // assigned when it is read.
        try {
            // inf receives the operation block reinterpreted as a NativeOperationContext, together
            // with the wrapper.
            inf(((StandardLayouts.NativeOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            // The channel fetched before the call is aborted first. If AbortChannel itself throws,
            // that exception leaves this method and inq is never called.
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSession(((NativeBlock8O*)(wrapper)));
            // Every caught exception maps to this one code; only the message differs. For example,
            // an exception whose message is "Timeout" leads to inq(-2147467259,
            // context.ixs("Timeout")).
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        // The marshal_context is created only on this failure path, and ixs is applied to the
        // exception message before inq runs.
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        // The value inq returns becomes this method's result, so after a failure the caller does
        // not see 0 unless inq returns 0.
        return inq(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Same flow as RunServiceCallWithInq: 0 on success and the same no-channel code. After a
    /// failure the code and converted message go to ins instead.
    /// </summary>
    internal static unsafe int RunServiceCallWithIns(msclr.ManagedCallWrapperA* wrapper, StandardLayouts.OpaqueBlock27* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSession(((NativeBlock8O*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            inf(((StandardLayouts.NativeOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSession(((NativeBlock8O*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return ins(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Same flow as RunServiceCallWithInq, with inv as the failure function.
    /// </summary>
    internal static unsafe int RunServiceCallWithInv(msclr.ManagedCallWrapperA* wrapper, StandardLayouts.OpaqueBlock27* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSession(((NativeBlock8O*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            inf(((StandardLayouts.NativeOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSession(((NativeBlock8O*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return inv(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Same flow as RunServiceCallWithInq, with inw as the failure function.
    /// </summary>
    internal static unsafe int RunServiceCallWithInw(msclr.ManagedCallWrapperA* wrapper, StandardLayouts.OpaqueBlock27* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSession(((NativeBlock8O*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            inf(((StandardLayouts.NativeOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSession(((NativeBlock8O*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return inw(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Same flow as RunServiceCallWithInq, with inx as the failure function.
    /// </summary>
    internal static unsafe int RunServiceCallWithInx(msclr.ManagedCallWrapperA* wrapper, StandardLayouts.OpaqueBlock27* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSession(((NativeBlock8O*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            inf(((StandardLayouts.NativeOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSession(((NativeBlock8O*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return inx(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// The same shape for a ManagedCallWrapperB. The channel comes from GetManagedSet on the
    /// wrapper seen as NativeBlock8P, the operation runs through ina with a
    /// NativeAsyncOperationContext, and failures go to inz. Success is reported as soon as ina
    /// returns. Only exceptions thrown while ina is running are caught here.
    /// </summary>
    internal static unsafe int RunAsyncServiceCallWithInz(msclr.ManagedCallWrapperB* wrapper, StandardLayouts.OpaqueBlock28* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSet(((NativeBlock8P*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            ina(((StandardLayouts.NativeAsyncOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSet(((NativeBlock8P*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return inz(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Same as RunAsyncServiceCallWithInz, except failures go to ioa.
    /// </summary>
    internal static unsafe int RunAsyncServiceCallWithIoa(msclr.ManagedCallWrapperB* wrapper, StandardLayouts.OpaqueBlock28* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSet(((NativeBlock8P*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            ina(((StandardLayouts.NativeAsyncOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSet(((NativeBlock8P*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return ioa(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Uses a ManagedCallWrapperC. The channel comes from GetManagedSummaryDisplay on the wrapper
    /// seen as NativeBlock8Q, and the operation runs through imz as a NativeOperationBContext.
    /// Failures go to iob, which receives failures from three of the methods here.
    /// </summary>
    internal static unsafe int RunServiceCallWithIobKp(msclr.ManagedCallWrapperC* wrapper, StandardLayouts.OpaqueBlock29* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSummaryDisplay(((NativeBlock8Q*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imz(((StandardLayouts.NativeOperationBContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSummaryDisplay(((NativeBlock8Q*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return iob(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Same set-based path as RunAsyncServiceCallWithInz, through ina, but failures go to iob, the
    /// function RunServiceCallWithIobKp also uses.
    /// </summary>
    internal static unsafe int RunAsyncServiceCallWithIobKq(msclr.ManagedCallWrapperB* wrapper, StandardLayouts.OpaqueBlock28* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSet(((NativeBlock8P*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            ina(((StandardLayouts.NativeAsyncOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSet(((NativeBlock8P*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return iob(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Uses a ManagedCallWrapperD. The channel comes from GetManagedDisplay via NativeBlock8L, the
    /// operation runs through imy as a NativeOperationCContext, and failures again end in iob.
    /// </summary>
    internal static unsafe int RunServiceCallWithIobKo(msclr.ManagedCallWrapperD* wrapper, StandardLayouts.OpaqueBlock24* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedDisplay(((NativeBlock8L*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imy(((StandardLayouts.NativeOperationCContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedDisplay(((NativeBlock8L*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return iob(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Uses a ManagedCallWrapperF. The channel comes from GetManagedWorkbook via
    /// ManagedWorkbookRef, the operation runs through imw as a NativeOperationDContext, and
    /// failures go to iod.
    /// </summary>
    internal static unsafe int RunServiceCallWithIodKn(msclr.ManagedCallWrapperF* wrapper, StandardLayouts.OpaqueBlock31* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imw(((StandardLayouts.NativeOperationDContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return iod(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Same workbook path as RunServiceCallWithIodKn, with failures passed to ioe.
    /// </summary>
    internal static unsafe int RunServiceCallWithIoeKn(msclr.ManagedCallWrapperF* wrapper, StandardLayouts.OpaqueBlock31* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imw(((StandardLayouts.NativeOperationDContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return ioe(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Uses a ManagedCallWrapperE. The channel comes from GetManagedPage via NativeBlock8M, the
    /// operation runs through imu as a NativeOperationEContext, and failures go to iof.
    /// </summary>
    internal static unsafe int RunServiceCallWithIofKm(msclr.ManagedCallWrapperE* wrapper, StandardLayouts.OpaqueBlock25* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedPage(((NativeBlock8M*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imu(((StandardLayouts.NativeOperationEContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedPage(((NativeBlock8M*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return iof(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Set-based path through ina, with failures passed to iof, the same function
    /// RunServiceCallWithIofKm uses.
    /// </summary>
    internal static unsafe int RunAsyncServiceCallWithIofKq(msclr.ManagedCallWrapperB* wrapper, StandardLayouts.OpaqueBlock28* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSet(((NativeBlock8P*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            ina(((StandardLayouts.NativeAsyncOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSet(((NativeBlock8P*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return iof(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Workbook path through imw, with failures passed to ioh.
    /// </summary>
    internal static unsafe int RunServiceCallWithIohKn(msclr.ManagedCallWrapperF* wrapper, StandardLayouts.OpaqueBlock31* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imw(((StandardLayouts.NativeOperationDContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return ioh(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Workbook path through imw, with failures passed to ioi.
    /// </summary>
    internal static unsafe int RunServiceCallWithIoiKn(msclr.ManagedCallWrapperF* wrapper, StandardLayouts.OpaqueBlock31* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imw(((StandardLayouts.NativeOperationDContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return ioi(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Workbook path through imw, with failures passed to ill.
    /// </summary>
    internal static unsafe int RunServiceCallWithIllKn(msclr.ManagedCallWrapperF* wrapper, StandardLayouts.OpaqueBlock31* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            imw(((StandardLayouts.NativeOperationDContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedWorkbook(((ManagedWorkbookRef*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return ill(abortedHResult, context.ixs(abortedExceptionMessage));
    }
    
    /// <summary>
    /// Set-based path through ina, with failures passed to ill, shared with
    /// RunServiceCallWithIllKn.
    /// </summary>
    internal static unsafe int RunAsyncServiceCallWithIllKq(msclr.ManagedCallWrapperB* wrapper, StandardLayouts.OpaqueBlock28* operation) {
        string abortedExceptionMessage = null;
        int abortedHResult;
        ZenteRix.Automation.Api.IAutomationService channel = GetManagedSet(((NativeBlock8P*)(wrapper))).Channel;
        if ((channel == null)) {
            return new System.Nullable<int>(-2147467260).GetValueOrDefault();
        }
        try {
            ina(((StandardLayouts.NativeAsyncOperationContext*)(operation)), wrapper);
            return 0;
        }
        catch (System.Exception abortedException) {
            ZenteRix.Automation.Client.AutomationClient.AbortChannel(channel);
            GetManagedSet(((NativeBlock8P*)(wrapper)));
            abortedHResult = -2147467259;
            abortedExceptionMessage = abortedException.Message;
        }
        msclr.interop.marshal_context context = new msclr.interop.marshal_context();
        return ill(abortedHResult, context.ixs(abortedExceptionMessage));
    }

    /// <summary>
    /// Hands pa, reinterpreted as AtlHandleAImpl*, to imd and frees no memory itself.
    /// DeleteAtlHandleA calls the same imd and can also free the block.
    /// </summary>
    internal static unsafe void DestroyAtlHandleA(ATL.AtlHandleA* pa) {
        imd(((ATL.AtlHandleAImpl*)(pa)));
    }

    /// <summary>
    /// Hands pa to img as an AtlHandleXImpl* without freeing it. DeleteAtlHandleX adds the optional
    /// free.
    /// </summary>
    internal static unsafe void DestroyAtlHandleX(ATL.AtlHandleX* pa) {
        img(((ATL.AtlHandleXImpl*)(pa)));
    }

    /// <summary>
    /// Hands pa to imj as an AtlHandleVImpl*; the memory stays allocated.
    /// </summary>
    internal static unsafe void DestroyAtlHandleV(ATL.AtlHandleV* pa) {
        imj(((ATL.AtlHandleVImpl*)(pa)));
    }

    /// <summary>
    /// Hands pa to imm as an AtlHandleTImpl*; the memory stays allocated.
    /// </summary>
    internal static unsafe void DestroyAtlHandleT(ATL.AtlHandleT* pa) {
        imm(((ATL.AtlHandleTImpl*)(pa)));
    }

    /// <summary>
    /// Hands pa to imp as an AtlHandleMImpl*; the memory stays allocated.
    /// </summary>
    internal static unsafe void DestroyAtlHandleM(ATL.AtlHandleM* pa) {
        imp(((ATL.AtlHandleMImpl*)(pa)));
    }

    /// <summary>
    /// Hands pa to ims as an AtlHandleFImpl*; the memory stays allocated.
    /// </summary>
    internal static unsafe void DestroyAtlHandleF(ATL.AtlHandleF* pa) {
        ims(((ATL.AtlHandleFImpl*)(pa)));
    }

    /// <summary>
    /// Hands the block to ilz, reinterpreted as a NativeCompletionHandlerContext, without freeing
    /// it.
    /// </summary>
    internal static unsafe void DestroyNativeCompletionHandler(StandardLayouts.OpaqueBlock15* pa) {
        ilz(((StandardLayouts.NativeCompletionHandlerContext*)(pa)));
    }

    /// <summary>
    /// Runs ims, as DestroyAtlHandleF does, then frees pa only when bit 0 of flags is set. With
    /// flags 1 or 3, delete runs; with 0 or 2, only ims runs. pa is returned either way, and after
    /// a free it points at released memory that must not be read.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleF(ATL.AtlHandleF* pa, uint flags) {
        ims(((ATL.AtlHandleFImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            // delete is given 8 as the size here and in each of the other Delete methods.
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }

    /// <summary>
    /// Runs ieg on pa as an AtlHandleGImpl*, then frees it when bit 0 of flags is set, and returns
    /// pa.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleG(ATL.AtlHandleG* pa, uint flags) {
        ieg(((ATL.AtlHandleGImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }

    /// <summary>
    /// Runs imp, as DestroyAtlHandleM does, then frees pa only if flags has bit 0 set.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleM(ATL.AtlHandleM* pa, uint flags) {
        imp(((ATL.AtlHandleMImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }

    /// <summary>
    /// Runs imm, as DestroyAtlHandleT does, then frees pa only if flags has bit 0 set.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleT(ATL.AtlHandleT* pa, uint flags) {
        imm(((ATL.AtlHandleTImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }

    /// <summary>
    /// Runs ieo on pa as an AtlHandleWImpl*, then applies the same bit 0 test for freeing.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleW(ATL.AtlHandleW* pa, uint flags) {
        ieo(((ATL.AtlHandleWImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }

    /// <summary>
    /// Runs imj, as DestroyAtlHandleV does, then frees pa only if flags has bit 0 set.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleV(ATL.AtlHandleV* pa, uint flags) {
        imj(((ATL.AtlHandleVImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }

    /// <summary>
    /// Runs img, as DestroyAtlHandleX does, then frees pa only if flags has bit 0 set.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleX(ATL.AtlHandleX* pa, uint flags) {
        img(((ATL.AtlHandleXImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }

    /// <summary>
    /// Runs imd, as DestroyAtlHandleA does, then frees pa only if flags has bit 0 set; the return
    /// value is pa in both cases.
    /// </summary>
    internal static unsafe void* DeleteAtlHandleA(ATL.AtlHandleA* pa, uint flags) {
        imd(((ATL.AtlHandleAImpl*)(pa)));
        if (((flags & 1u) != 0u)) {
            delete(((void*)(pa)), 8ul);
        }
        return pa;
    }
}
