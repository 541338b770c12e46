/*
 * Tracks a time base (start, end and cursor point) for either one composite session or one display
 * and pushes its changes to subscribed callback clients. TimeBaseDataBase keeps clients by session
 * id, attaches the source's change events when the first client joins and detaches them when the
 * last leaves. On each event it recomputes the TimeBase and broadcasts to a copy of the client
 * list. SessionTimeBaseData reads a composite session controller directly. DisplayTimeBaseData
 * reads the display's primary composite session, follows the display when its session container is
 * replaced, and prefers the display's private range when it has one.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using System;
using System.Collections.Generic;
using CompositeSessionContainerIdentifier = ZenteRix.Api.Core.Sessions.CompositeSessionContainerIdentifier;
using CompositeSessionIdentifier = ZenteRix.Api.Core.Sessions.CompositeSessionIdentifier;
using DisposableBase = ZenteRix.Api.Core.System.DisposableBase;
using ICompositeSessionContainerController = ZenteRix.Api.Data.Sessions.ICompositeSessionContainerController;
using ICompositeSessionController = ZenteRix.Api.Data.Sessions.ICompositeSessionController;
using IDataRange = ZenteRix.Api.Data.IDataRange;
using IDisplayPrivateTimeBase = ZenteRix.Api.Presentation.ViewModels.IDisplayPrivateTimeBase;
using IDisplayViewModel = ZenteRix.Api.Presentation.ViewModels.IDisplayViewModel;
using IDynamicPropertyStateProvider = ZenteRix.Api.Presentation.IDynamicPropertyStateProvider;
using PointChangedEventArgs = ZenteRix.Api.Data.Sessions.PointChangedEventArgs;
using TimebaseChangedEventArgs = ZenteRix.Api.Data.Sessions.TimebaseChangedEventArgs;

namespace ZenteRix.Automation.Server.Services
{
    public abstract partial class AutomationServiceBase : IAlarmsService, IAutomationService, IApplicationService, IApplicationServiceWeb, IDataSourceService, IDiagnosticsService, IDialogProviderService, IDisplayService, INumericDisplayService, IPageService, IParameterDataAccessService, IRecorderService, ISessionService, ISetService, ISummaryDisplayService, ITimeBaseService, ITimeBaseServiceWeb, ITracerService, IUpdateLoopStatisticsService, IWaveformDisplayService, IWorkbookService
    {
        #region Dynamic Property State

        private sealed partial class ParameterProperties : PropertiesBase, IDynamicPropertyStateProvider
        {
        }

        /// <summary>
        /// Subclasses supply the source: how to build a TimeBase, how to attach and detach change
        /// events, and what to release on disposal.
        /// </summary>
        private abstract class TimeBaseDataBase : DisposableBase
        {
            /// <summary>
            /// Keyed by client session id, so one session can hold at most one subscription per
            /// instance.
            /// </summary>
            protected readonly IDictionary<string, ITimeBaseCallbackService> Clients = new Dictionary<string, ITimeBaseCallbackService>();
            protected readonly ObjectId Id = ObjectId.New();
            /// <summary>
            /// Guards Clients, the TimeBase property and event registration, which both client
            /// calls and change events touch.
            /// </summary>
            protected readonly object TimeBaseLock = new object();

            public TimeBase TimeBase { get; private set; }

            /// <summary>
            /// Returns false when disposed or when the session is already subscribed. Only the move
            /// from zero to one client attaches the change events, so a second client adds no extra
            /// handlers.
            /// </summary>
            public bool AddClient(string currentSessionId, ITimeBaseCallbackService callback)
            {
                lock (TimeBaseLock)
                {
                    if (base.IsDisposed)
                    {
                        return false;
                    }

                    if (Clients.ContainsKey(currentSessionId))
                    {
                        return false;
                    }

                    Clients.Add(currentSessionId, callback);
                    if (Clients.Count == 1)
                    {
                        RegisterChangeEvents();
                    }
                }

                return true;
            }

            /// <summary>
            /// After disposal this returns a new empty TimeBase and leaves the stored one
            /// untouched.
            /// </summary>
            public TimeBase Refresh()
            {
                lock (TimeBaseLock)
                {
                    if (base.IsDisposed)
                    {
                        return new TimeBase();
                    }

                    TimeBase = GetTimeBase();
                    return TimeBase;
                }
            }

            /// <summary>
            /// Returns false when disposed or when the session was not subscribed. Removing the
            /// last client detaches the change events, so handlers stay attached only while someone
            /// listens.
            /// </summary>
            public bool RemoveClient(string currentSessionId)
            {
                lock (TimeBaseLock)
                {
                    if (base.IsDisposed)
                    {
                        return false;
                    }

                    if (!Clients.Remove(currentSessionId))
                    {
                        return false;
                    }

                    if (Clients.Count == 0)
                    {
                        UnregisterChangeEvents();
                    }
                }
                return true;
            }

            protected void OnPointChanged(object sender, PointChangedEventArgs e)
            {
                Dictionary<string, ITimeBaseCallbackService> clients;

                // The client list is copied under the lock and the broadcast runs after the lock
                // is released. The callbacks, and the removal of a failing client, therefore work
                // on the copy rather than on the dictionary being changed.
                lock (TimeBaseLock)
                {
                    TimeBase = GetTimeBase();
                    clients = new Dictionary<string, ITimeBaseCallbackService>(Clients);
                }

                // Each client gets the cursor point of the TimeBase just recomputed;
                // OnTimeBaseCallbackException is passed as the exception handler.
                Broadcast(
                    callbacks: clients,
                    operation: (c) => { c.OnCursorPointChanged(TimeBase.CursorPoint); },
                    onException: OnTimeBaseCallbackException
                );
            }

            protected void OnTimebaseChanged(object sender, TimebaseChangedEventArgs e)
            {
                Dictionary<string, ITimeBaseCallbackService> clients;

                lock (TimeBaseLock)
                {
                    TimeBase = GetTimeBase();
                    clients = new Dictionary<string, ITimeBaseCallbackService>(Clients);
                }

                // Clients receive the new start and end times here; the cursor point is sent by
                // OnPointChanged.
                Broadcast(
                    callbacks: clients,
                    operation: (c) => { c.OnTimeBaseChanged(TimeBase.StartTime, TimeBase.EndTime); },
                    onException: OnTimeBaseCallbackException
                );
            }

            /// <summary>
            /// Events are attached only while clients exist, so they are detached only then. This
            /// must run before OnDisposing, which clears the references UnregisterChangeEvents
            /// uses.
            /// </summary>
            protected override void OnDisposeManagedResources()
            {
                lock (TimeBaseLock)
                {
                    if (Clients.Count > 0)
                    {
                        UnregisterChangeEvents();
                    }

                    this.OnDisposing();
                }
            }

            /// <summary>
            /// The failing session is dropped, so later broadcasts leave it out, and the change
            /// events are detached if it was the last client.
            /// </summary>
            private void OnTimeBaseCallbackException(string sessionId, Exception ex)
            {
                RemoveClient(sessionId);
            }

            public abstract ICompositeSessionController GetCompositeSessionController();

            protected abstract void OnDisposing();

            protected abstract TimeBase GetTimeBase();

            protected abstract void RegisterChangeEvents();

            protected abstract void UnregisterChangeEvents();
        }

        private class SessionTimeBaseData : TimeBaseDataBase
        {
            private ICompositeSessionController _compositeSessionController;

            /// <summary>
            /// Refresh runs in the constructor so TimeBase holds a value before any client
            /// subscribes. Id is already set because field initializers run before the constructor
            /// body.
            /// </summary>
            public SessionTimeBaseData(ICompositeSessionController compositeSessionController)
            {
                _compositeSessionController = compositeSessionController;

                this.Refresh();
            }

            public override ICompositeSessionController GetCompositeSessionController()
            {
                return _compositeSessionController;
            }

            /// <summary>
            /// Reference comparison, since == on an interface type compares references.
            /// </summary>
            public bool Matches(ICompositeSessionController controller)
            {
                return _compositeSessionController == controller;
            }

            public bool Matches(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier)
            {
                return _compositeSessionController.CompositeSessionContainerInstanceIdentifier == compositeSessionContainerInstanceIdentifier
                    && _compositeSessionController.InstanceIdentifier == compositeSessionInstanceIdentifier;
            }

            protected override TimeBase GetTimeBase()
            {
                // The TimeBase carries this instance's Id together with the controller's timebase
                // and its current cursor point.
                return _compositeSessionController.Timebase.ToDto(Id, _compositeSessionController.Point);
            }
            protected override void OnDisposing()
            {
                _compositeSessionController = null;
            }

            /// <summary>
            /// Both events go to the shared base handlers, which recompute TimeBase before
            /// broadcasting.
            /// </summary>
            protected override void RegisterChangeEvents()
            {
                _compositeSessionController.TimebaseChanged += OnTimebaseChanged;
                _compositeSessionController.PointChanged += this.OnPointChanged;
            }

            protected override void UnregisterChangeEvents()
            {
                _compositeSessionController.TimebaseChanged -= this.OnTimebaseChanged;
                _compositeSessionController.PointChanged -= this.OnPointChanged;
            }
        }

        private class DisplayTimeBaseData : TimeBaseDataBase
        {
            private IDisplayViewModel _display;
            private ICompositeSessionContainerController _displaySet;

            /// <summary>
            /// The container-changed handler is attached at construction whether or not there are
            /// clients. Refresh then calls GetCompositeSessionController, so constructing for a
            /// display with no container or no primary session throws the NoSession fault.
            /// </summary>
            public DisplayTimeBaseData(IDisplayViewModel display)
            {
                _display = display;
                _displaySet = display.CompositeSessionContainerController;

                _display.CompositeSessionContainerChanged += OnDisplayCompositeSessionContainerChanged;

                this.Refresh();
            }

            public override ICompositeSessionController GetCompositeSessionController()
            {
                // A null container and a container without a primary session both end in the
                // NoSession receiver fault.
                if (_displaySet?.PrimaryCompositeSession == null)
                {
                    throw FaultFactory.CreateReceiverFault<TimeBaseServiceFault>("NoSession", nameof(GetCompositeSessionController));
                }
                else
                {
                    return _displaySet.PrimaryCompositeSession;
                }
            }

            public bool Matches(IDisplayViewModel displayViewModel)
            {
                return _display == displayViewModel;
            }

            public bool Matches(string displayIdentity)
            {
                return _display.ScopeIdentity.Identity.Equals(displayIdentity);
            }

            protected override TimeBase GetTimeBase()
            {
                ICompositeSessionController compositeSessionController = GetCompositeSessionController();

                // A display that offers a private time base supplies its own start and end, while
                // the cursor point still comes from the primary session. Other displays use the
                // session timebase as it is.
                IDisplayPrivateTimeBase displayPrivateTimeBase = _display as IDisplayPrivateTimeBase;
                if (displayPrivateTimeBase == null)
                {
                    return compositeSessionController.Timebase.ToDto(Id, compositeSessionController.Point);
                }

                IDataRange privateTimeBase = displayPrivateTimeBase.GetPrivateTimeBase();

                return new TimeBase()
                {
                    Id = Id,
                    StartTime = privateTimeBase.Start,
                    EndTime = privateTimeBase.End,
                    CursorPoint = compositeSessionController.Point
                };
            }

            /// <summary>
            /// Detaches the container-changed handler that the constructor attached; the base class
            /// has already detached the session events by this point.
            /// </summary>
            protected override void OnDisposing()
            {
                _display.CompositeSessionContainerChanged -= this.OnDisplayCompositeSessionContainerChanged;
                _display = null;

                _displaySet = null;
            }

            protected override void RegisterChangeEvents()
            {
                // The container may be null, which GetCompositeSessionController also allows, so
                // both methods skip it rather than failing.
                if (_displaySet != null)
                {
                    _displaySet.PrimaryCompositeSessionTimebaseChanged += this.OnTimebaseChanged;
                    _displaySet.PrimaryCompositeSessionPointChanged += this.OnPointChanged;
                }
            }

            protected override void UnregisterChangeEvents()
            {
                if (_displaySet != null)
                {
                    _displaySet.PrimaryCompositeSessionTimebaseChanged -= this.OnTimebaseChanged;
                    _displaySet.PrimaryCompositeSessionPointChanged -= this.OnPointChanged;
                }
            }

            /// <summary>
            /// When the display switches containers, the handlers move from the old container to
            /// the new one, but only while clients exist. Detaching must happen before _displaySet
            /// is replaced, or the old container would keep calling this object.
            /// </summary>
            private void OnDisplayCompositeSessionContainerChanged(object sender, EventArgs e)
            {
                lock (TimeBaseLock)
                {
                    if (Clients.Count > 0)
                    {
                        UnregisterChangeEvents();
                    }

                    _displaySet = _display.CompositeSessionContainerController;

                    if (Clients.Count > 0)
                    {
                        RegisterChangeEvents();
                    }
                }
            }
        }

        #endregion Dynamic Property State
    }
}
