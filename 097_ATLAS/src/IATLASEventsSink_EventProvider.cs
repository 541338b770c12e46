/*
 * Connects .NET delegate subscriptions to a COM connection point, so that COM-side events reach
 * managed handlers. The constructor stores only the connection point container. The first add call
 * finds the connection point through Init. Each add call then registers a new sink helper with
 * Advise, and keeps the returned cookie and the delegate on that helper in a shared list. Each
 * remove call finds the first helper holding an equal delegate for that event kind and unadvises
 * it. When the last helper goes, the connection point is released and both fields are nulled, so
 * the next add starts over from Init.
 */
namespace ATLAS {
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Threading;

    [ComVisibleAttribute(false)]
    internal sealed partial class IATLASEventsSink_EventProvider: IATLASEventsSink_Event, IDisposable {
        /// <summary>
        /// Set only by the constructor and read only by Init. It is never released here, so it
        /// stays usable for any number of Init calls across the provider's life.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per successful add, in subscription order. It is null before the
        /// first Init and again after the last helper is removed; the remove methods rely on that
        /// null to do nothing.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null serves as the "not connected" flag that every add method tests. It is non-null only
        /// between a successful Init and the removal of the last helper.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Must run under the instance lock with m_ConnectionPoint null. Otherwise the new list
        /// below would drop helpers that are still advised.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;

            Guid tmp_guid;

            // The byte table gives the interface identifier of the event interface, which the
            // container is asked for below.
            byte[] tmp_byteArray = new byte[16];

            tmp_byteArray[0] = 0xAC;
            tmp_byteArray[1] = 0x0C;
            tmp_byteArray[2] = 0x25;
            tmp_byteArray[3] = 0x3C;
            tmp_byteArray[4] = 0xC9;
            tmp_byteArray[5] = 0x6C;
            tmp_byteArray[6] = 0xD2;
            tmp_byteArray[7] = 0x11;
            tmp_byteArray[8] = 0x94;
            tmp_byteArray[9] = 0x57;
            tmp_byteArray[10] = 0x00;
            tmp_byteArray[11] = 0x00;
            tmp_byteArray[12] = 0x4B;
            tmp_byteArray[13] = 0x48;
            tmp_byteArray[14] = 0x46;
            tmp_byteArray[15] = 0x7E;

            // The Guid byte-array constructor takes exactly 16 bytes and throws for any other
            // length, which is why the array is allocated at that size.
            tmp_guid = new Guid(tmp_byteArray);

            m_ConnectionPointContainer.FindConnectionPoint(ref tmp_guid, out tempConnectionPoint);
            m_ConnectionPoint = tempConnectionPoint;
            // A fresh list is made only here. Because remove nulls the list and the connection
            // point together, Init never discards helpers that still hold live cookies.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call makes its own Advise registration, even for a delegate already added. Adding
        /// the same handler twice gives two helpers with two cookies, and two remove calls are
        /// needed to drop both.
        /// </summary>
        public void add_OnSessionLoaded(IATLASEventsSink_OnSessionLoadedEventHandler pDelegate) {
            // All add and remove methods lock on this same instance. Two threads subscribing to
            // different events therefore still run one at a time, and any outside code locking on
            // the provider contends with them.
            Monitor.Enter(this);
            try {
                // This is true on the very first subscription and after the last helper has been
                // removed. In both cases the connection point must be looked up again.
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                // Advise passes the helper object to the COM source and returns the cookie, which
                // is the only handle Unadvise accepts later. If Advise throws, nothing is added to
                // the list and the finally block still releases the lock.
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                // The cookie is kept on the helper itself, so a remove call that knows only the
                // delegate can still reach the matching registration.
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                // Only the session-loaded field is set; the helper's other delegate fields keep
                // their defaults. That is what lets each remove method skip helpers made for other
                // event kinds.
                tmp_SinkHelper.m_OnSessionLoadedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                // Runs even when Init or Advise throws, so a failed subscription never leaves the
                // instance locked.
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Scans the helpers in order for the first one whose session-loaded delegate equals
        /// pDelegate. Delegate equality compares target and method, so an equal but separately
        /// created delegate also matches. Example: list [A loaded, B closed], remove A: index 0
        /// matches and is removed, A's cookie is unadvised, and the count of 2 keeps the connection
        /// point.
        /// </summary>
        public void remove_OnSessionLoaded(IATLASEventsSink_OnSessionLoadedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                // The list is null before any add and after the last remove, so removing in those
                // states quietly does nothing.
                if (m_aEventSinkHelpers != null) {
                    // The count is captured once. That is correct only because the loop breaks
                    // straight after its single RemoveAt and never reads past the shrunk list.
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        // Helpers for other events have a null field here and are skipped. A null
                        // pDelegate never matches because Equals(null) is false, so the call then
                        // changes nothing.
                        if ((tmp_SinkHelper.m_OnSessionLoadedDelegate != null) && (tmp_SinkHelper.m_OnSessionLoadedDelegate.Equals(pDelegate))) {
                            // The helper leaves the list before Unadvise. If Unadvise throws, the
                            // list no longer tracks it, and the exception passes out through the
                            // finally block.
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            // tmp_Count is the size before RemoveAt, so 1 means the list is now
                            // empty. The connection point's runtime wrapper is then released, and
                            // both fields are nulled so the next add call re-runs Init.
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after the first match, so only one of several equal
                            // subscriptions is removed per call.
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Works exactly like add_OnSessionLoaded but stores the delegate in the session-closed
        /// field. Subscriptions of different kinds reuse the same connection point, yet each still
        /// gets its own cookie.
        /// </summary>
        public void add_OnSessionClosed(IATLASEventsSink_OnSessionClosedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                // Example: add a session-loaded handler, then this one. The first call runs Init,
                // the second finds a non-null connection point and skips it, and the list ends
                // with two helpers.
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                // Setting this field alone marks the helper as a session-closed subscription for
                // remove_OnSessionClosed.
                tmp_SinkHelper.m_OnSessionClosedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches only on the session-closed field. Passing a delegate that was added through
        /// another event's add method finds nothing here, even when it is the same delegate
        /// instance.
        /// </summary>
        public void remove_OnSessionClosed(IATLASEventsSink_OnSessionClosedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnSessionClosedDelegate != null) && (tmp_SinkHelper.m_OnSessionClosedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            // The connection point is released only when this removal empties the
                            // list. Helpers for any other event kind keep it alive.
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same lock, lazy Init, Advise and append sequence. A failure in Init leaves
        /// the list and connection point as they were, so retrying this call is possible.
        /// </summary>
        public void add_OnTelemetryStarted(IATLASEventsSink_OnTelemetryStartedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                // The connection point here is the one shared with all other event kinds, so a
                // telemetry-start subscription costs one more advise on the same source.
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnTelemetryStartedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one telemetry-start subscription. Its saved cookie, not the delegate, is what
        /// tells the COM source which advise to end.
        /// </summary>
        public void remove_OnTelemetryStarted(IATLASEventsSink_OnTelemetryStartedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnTelemetryStartedDelegate != null) && (tmp_SinkHelper.m_OnTelemetryStartedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Unadvise runs while the lock is still held, so a concurrent add
                            // cannot run Init between this call and the release below.
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        public void add_OnTelemetryStopped(IATLASEventsSink_OnTelemetryStoppedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnTelemetryStoppedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Searches for a helper whose telemetry-stop field equals pDelegate and removes at most
        /// one. If nothing matches, the list and connection point are left unchanged.
        /// </summary>
        public void remove_OnTelemetryStopped(IATLASEventsSink_OnTelemetryStoppedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnTelemetryStoppedDelegate != null) && (tmp_SinkHelper.m_OnTelemetryStoppedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            // Example: one telemetry-stop helper in the list. tmp_Count is 1,
                            // RemoveAt empties the list, and the connection point is released and
                            // nulled.
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// New-lap subscriptions follow the common add pattern. The delegate is attached after
        /// Advise returns, once the cookie is known.
        /// </summary>
        public void add_OnNewLap(IATLASEventsSink_OnNewLapEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                // Recorded in the new-lap field so that remove_OnNewLap, which tests only that
                // field, can find this helper.
                tmp_SinkHelper.m_OnNewLapDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A new-lap handler is removed only if an equal delegate was added through add_OnNewLap.
        /// After the last helper of any kind goes, the provider returns to its unconnected state.
        /// </summary>
        public void remove_OnNewLap(IATLASEventsSink_OnNewLapEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnNewLapDelegate != null) && (tmp_SinkHelper.m_OnNewLapDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        public void add_OnNewBurst(IATLASEventsSink_OnNewBurstEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnNewBurstDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first new-burst helper holding an equal delegate. Any later duplicates stay
        /// advised.
        /// </summary>
        public void remove_OnNewBurst(IATLASEventsSink_OnNewBurstEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnNewBurstDelegate != null) && (tmp_SinkHelper.m_OnNewBurstDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            // The before-removal count is compared, not the list's current Count.
                            // With the list emptied by RemoveAt, the current Count would be 0
                            // here.
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Upload-completed handlers are advised one helper per call. The list order reflects
        /// subscription order, and that is the order remove searches.
        /// </summary>
        public void add_OnUploadCompleted(IATLASEventsSink_OnUploadCompletedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnUploadCompletedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Finds and unadvises one upload-completed helper. A second call with the same delegate
        /// removes the next equal one, if any.
        /// </summary>
        public void remove_OnUploadCompleted(IATLASEventsSink_OnUploadCompletedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnUploadCompletedDelegate != null) && (tmp_SinkHelper.m_OnUploadCompletedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds an export-completed handler. If the container could not supply the connection
        /// point, Init throws and no helper is created.
        /// </summary>
        public void add_OnExportCompleted(IATLASEventsSink_OnExportCompletedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnExportCompletedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes an export-completed subscription. When it was the only helper left, the
        /// connection point is released as well.
        /// </summary>
        public void remove_OnExportCompleted(IATLASEventsSink_OnExportCompletedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnExportCompletedDelegate != null) && (tmp_SinkHelper.m_OnExportCompletedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Start-of-burst subscriptions use the same shared connection point. Each one is
        /// distinguished only by its helper's start-of-burst field.
        /// </summary>
        public void add_OnStartOfBurst(IATLASEventsSink_OnStartOfBurstEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnStartOfBurstDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same search-and-unadvise sequence, keyed on the start-of-burst field. A delegate never
        /// added here leaves state untouched.
        /// </summary>
        public void remove_OnStartOfBurst(IATLASEventsSink_OnStartOfBurstEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnStartOfBurstDelegate != null) && (tmp_SinkHelper.m_OnStartOfBurstDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds a new-parameter-list handler with its own advise cookie, appended after any
        /// existing helpers.
        /// </summary>
        public void add_OnNewParameterList(IATLASEventsSink_OnNewParameterListEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnNewParameterListDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one new-parameter-list subscription. The lock keeps the scan and RemoveAt
        /// consistent with concurrent adds.
        /// </summary>
        public void remove_OnNewParameterList(IATLASEventsSink_OnNewParameterListEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnNewParameterListDelegate != null) && (tmp_SinkHelper.m_OnNewParameterListDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers an exit handler. Like every add, it may be the call that first connects to the
        /// source.
        /// </summary>
        public void add_OnExit(IATLASEventsSink_OnExitEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnExitDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removing the last exit handler tears down the connection point only if no helper of any
        /// other kind remains.
        /// </summary>
        public void remove_OnExit(IATLASEventsSink_OnExitEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnExitDelegate != null) && (tmp_SinkHelper.m_OnExitDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Upload-started subscriptions get their own helper. The helper's cookie and delegate
        /// fields are set after the successful Advise.
        /// </summary>
        public void add_OnUploadStarted(IATLASEventsSink_OnUploadStartedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnUploadStartedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Finds the first helper whose upload-started field equals pDelegate, removes it from the
        /// list, then unadvises its cookie.
        /// </summary>
        public void remove_OnUploadStarted(IATLASEventsSink_OnUploadStartedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnUploadStartedDelegate != null) && (tmp_SinkHelper.m_OnUploadStartedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds a fastest-lap-upload-completed handler through the same shared connection point and
        /// a fresh helper.
        /// </summary>
        public void add_OnFastestLapUploadCompleted(IATLASEventsSink_OnFastestLapUploadCompletedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnFastestLapUploadCompletedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one fastest-lap-upload-completed subscription. A null delegate or one never
        /// added leaves everything as it was.
        /// </summary>
        public void remove_OnFastestLapUploadCompleted(IATLASEventsSink_OnFastestLapUploadCompletedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnFastestLapUploadCompletedDelegate != null) && (tmp_SinkHelper.m_OnFastestLapUploadCompletedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Session-event handlers are stored in their own field. They are separate from
        /// session-event-ex handlers, which have their own add and remove pair.
        /// </summary>
        public void add_OnSessionEvent(IATLASEventsSink_OnSessionEventEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnSessionEventDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matches only the session-event field, so removing here never touches a session-event-ex
        /// subscription holding the same delegate.
        /// </summary>
        public void remove_OnSessionEvent(IATLASEventsSink_OnSessionEventEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnSessionEventDelegate != null) && (tmp_SinkHelper.m_OnSessionEventDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds a session-event-ex handler. It is advised independently of any plain session-event
        /// subscription.
        /// </summary>
        public void add_OnSessionEventEx(IATLASEventsSink_OnSessionEventExEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnSessionEventExDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one session-event-ex helper. When the list empties, it releases the connection
        /// point just like the other remove methods.
        /// </summary>
        public void remove_OnSessionEventEx(IATLASEventsSink_OnSessionEventExEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnSessionEventExDelegate != null) && (tmp_SinkHelper.m_OnSessionEventExDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// New-coverage-cursor subscriptions follow the shared pattern: lock, connect if needed,
        /// advise, then record the cookie and delegate.
        /// </summary>
        public void add_OnNewCoverageCursor(IATLASEventsSink_OnNewCoverageCursorEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnNewCoverageCursorDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first matching new-coverage-cursor helper and ends its advise. Unmatched
        /// calls are no-ops.
        /// </summary>
        public void remove_OnNewCoverageCursor(IATLASEventsSink_OnNewCoverageCursorEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnNewCoverageCursorDelegate != null) && (tmp_SinkHelper.m_OnNewCoverageCursorDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds a workbook-opened handler on its own helper and cookie.
        /// </summary>
        public void add_OnWorkbookOpened(IATLASEventsSink_OnWorkbookOpenedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IATLASEventsSink_SinkHelper tmp_SinkHelper = new IATLASEventsSink_SinkHelper();
                int tmp_Cookie = 0;
                m_ConnectionPoint.Advise(tmp_SinkHelper, out tmp_Cookie);
                tmp_SinkHelper.m_dwCookie = tmp_Cookie;
                tmp_SinkHelper.m_OnWorkbookOpenedDelegate = pDelegate;
                m_aEventSinkHelpers.Add(tmp_SinkHelper);
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one workbook-opened subscription. If it was the final helper, the next add of
        /// any kind reconnects through Init.
        /// </summary>
        public void remove_OnWorkbookOpened(IATLASEventsSink_OnWorkbookOpenedEventHandler pDelegate) {
            Monitor.Enter(this);
            try {
                if (m_aEventSinkHelpers != null) {
                    int tmp_Count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < tmp_Count; i++) {
                        IATLASEventsSink_SinkHelper tmp_SinkHelper = (IATLASEventsSink_SinkHelper) m_aEventSinkHelpers[i];
                        if ((tmp_SinkHelper.m_OnWorkbookOpenedDelegate != null) && (tmp_SinkHelper.m_OnWorkbookOpenedDelegate.Equals(pDelegate))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmp_SinkHelper.m_dwCookie);
                            if (tmp_Count == 1) {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cast queries the object for IConnectionPointContainer and throws
        /// InvalidCastException if it is not supported. No connection point is looked up until the
        /// first add call.
        /// </summary>
        public IATLASEventsSink_EventProvider(Object ConnectionPointContainer) {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) ConnectionPointContainer;
        }

        /// <summary>
        /// Hands teardown to Cleanup, then calls GC.SuppressFinalize so the runtime skips this
        /// object's finalizer once cleanup has already happened.
        /// </summary>
        public void Dispose() {
            this.Cleanup();
            GC.SuppressFinalize(this);
        }
    }
}
