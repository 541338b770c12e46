/*
 * Wraps a COM session-event object whose readable values (a description, status, time, priority,
 * group and id) are all getters forwarded to the COM object. Each getter is implemented only
 * explicitly. Through ISessionEvent, code sees description, status and time; priority and group
 * need a cast to ISessionEvent2, and the id a cast to ISessionEvent3.
 */
namespace ATLAS
{

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [ComImport, Guid("3C250CDA-6CC9-11D2-9457-00004B48467E"), ClassInterface(ClassInterfaceType.None)]
    public class SessionEventClass : ISessionEvent3, SessionEvent, ISessionEvent, ISessionEvent2
    {
        extern string ISessionEvent.Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern string ISessionEvent.Status
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern double ISessionEvent.Time
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// ISessionEvent2 repeats the three ISessionEvent getters, and both sets forward to the
        /// same COM object.
        /// </summary>
        extern string ISessionEvent2.Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern string ISessionEvent2.Status
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern double ISessionEvent2.Time
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ISessionEvent2.Priority
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern string ISessionEvent2.Group
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Id is an int, the same type that get_EventById and get_EventByIdAndTime in
        /// SessionEventsClass take as lEventId.
        /// </summary>
        extern int ISessionEvent3.Id
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}
