/*
 * Controls a COM time base: a start-to-end time range plus a cursor, driven by extern calls into
 * the object created from the GUID. The Goto methods take an absolute time, a lap, or an offset
 * from a lap or session edge. SetTimebase, the lap methods and the TimeFrom methods set the range,
 * and SetOverlayTimebase sets it for a numbered layer. The COM object reports changes back through
 * four events from its ITimeBaseEventsSink source, and the range and cursor are read through the
 * explicit ITimeBase or ITimeBase2 getters.
 */
namespace ATLAS
{

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// ComSourceInterfaces names ITimeBaseEventsSink in the null-separated form the attribute
    /// expects, which ties the four events below to that COM source interface.
    /// </summary>
    [ComImport, Guid("3C250CCD-6CC9-11D2-9457-00004B48467E"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("ATLAS.ITimeBaseEventsSink\0\0")]
    public class TimeBaseClass : ITimeBase2, TimeBase, ITimeBaseEventsSink_Event, ITimeBase
    {
        /// <summary>
        /// Adding a handler to any of these events subscribes to the COM object's
        /// ITimeBaseEventsSink connection point, and removing it unsubscribes, so handlers should
        /// be detached before the object is released to stop callbacks.
        /// </summary>
        public virtual extern event ITimeBaseEventsSink_OnNewCoverageCursorEventHandler OnNewCoverageCursor;
        public virtual extern event ITimeBaseEventsSink_OnNewCursorEventHandler OnNewCursor;
        public virtual extern event ITimeBaseEventsSink_OnNewTimeBaseEventHandler OnNewTimeBase;
        public virtual extern event ITimeBaseEventsSink_OnScrollEventHandler OnScroll;

        /// <summary>
        /// The public methods carry DispIds, in the 100s for Refresh and the Goto family and in the
        /// 200s for range setting, so late-bound callers reach them by these numbers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(100)]
        public virtual extern void Refresh();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(101)]
        public virtual extern void Goto([In] double dfTime);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(102)]
        public virtual extern void GotoStartSession();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(103)]
        public virtual extern void GotoEndSession();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(104)]
        public virtual extern void GotoLap([In] int nLap);

        /// <summary>
        /// The offset argument is passed before the lap number; GotoTimeFromEndLap below uses the
        /// same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(106)]
        public virtual extern void GotoTimeFromStartLap([In] double dfTimeFromEndLap, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(107)]
        public virtual extern void GotoTimeFromEndLap([In] double dfTimeFromEndLap, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(108)]
        public virtual extern void GotoTimeFromStartSession([In] double dfTimeFromStartSession);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(109)]
        public virtual extern void GotoTimeFromEndSession([In] double dfTimeFromEndSession);

        /// <summary>
        /// Takes an absolute start and end, while the TimeFrom methods take a start and a duration
        /// measured from a lap or session edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(200)]
        public virtual extern void SetTimebase([In] double dfStartTime, [In] double dfEndTime);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(201)]
        public virtual extern void FastestLap();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(202)]
        public virtual extern void LatestLap();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(203)]
        public virtual extern void TimedLaps();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(204)]
        public virtual extern void AllLaps();

        /// <summary>
        /// Forwards the first and last lap numbers as given; whether the range is inclusive or must
        /// be ordered is up to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(205)]
        public virtual extern void Laps([In] int nStartLap, [In] int nEndLap);

        /// <summary>
        /// Takes a start, a duration and then the lap, the same start-then-duration order used by
        /// TimeFromStartSession and TimeFromEndSession, which take no lap.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(206)]
        public virtual extern void TimeFromStartLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(207)]
        public virtual extern void TimeFromEndLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(208)]
        public virtual extern void TimeFromStartSession([In] double dfStart, [In] double dfDuration);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(209)]
        public virtual extern void TimeFromEndSession([In] double dfStart, [In] double dfDuration);

        /// <summary>
        /// nLayer comes first, and the start and end follow as in SetTimebase. Unlike most public
        /// methods here, it has no explicit ITimeBase copy below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(210)]
        public virtual extern void SetOverlayTimebase([In] int nLayer, [In] double dfStartTime, [In] double dfEndTime);

        /// <summary>
        /// Read-only, and declared only as explicit ITimeBase and ITimeBase2 members. Reading the
        /// range or cursor from a class reference needs a cast to one of them.
        /// </summary>
        extern double ITimeBase.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ITimeBase.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ITimeBase.CursorTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// ITimeBase2 repeats the three getters, and both sets forward to the same COM object.
        /// </summary>
        extern double ITimeBase2.StartTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ITimeBase2.EndTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern double ITimeBase2.CursorTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// These are explicit ITimeBase copies of the public methods, without DispIds, reached when
        /// the object is held as an ITimeBase. They take the same arguments in the same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.Refresh();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.Goto([In] double dfTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.GotoStartSession();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.GotoEndSession();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.GotoLap([In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.GotoTimeFromStartLap([In] double dfTimeFromEndLap, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.GotoTimeFromEndLap([In] double dfTimeFromEndLap, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.GotoTimeFromStartSession([In] double dfTimeFromStartSession);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.GotoTimeFromEndSession([In] double dfTimeFromEndSession);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.SetTimebase([In] double dfStartTime, [In] double dfEndTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.FastestLap();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.LatestLap();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.TimedLaps();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.AllLaps();

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.Laps([In] int nStartLap, [In] int nEndLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.TimeFromStartLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.TimeFromEndLap([In] double dfStart, [In] double dfDuration, [In] int nLap);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.TimeFromStartSession([In] double dfStart, [In] double dfDuration);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITimeBase.TimeFromEndSession([In] double dfStart, [In] double dfDuration);
    }
}
