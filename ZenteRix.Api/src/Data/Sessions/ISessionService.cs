using ZenteRix.Api.Core;
using System;
using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The loaded sessions: the sets (composite session containers), their loading and unloading.
    /// </summary>
    public interface ISessionService
    {
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

        /// <summary>
        /// A loaded session that was live has ended (its recording closed).
        /// </summary>
        event EventHandler<SessionSummaryEventArgs> LiveSessionClosed;

        event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        /// <summary>
        /// One session was removed from its composite session (the unload request that named it).
        /// </summary>
        event EventHandler<IdentifierEventArgs<ISessionUnloadRequest>> SessionRemoved;

        /// <summary>
        /// The session that a load appends to, in the set of the number given, was processed.
        /// </summary>
        event EventHandler<LoadSessionSummaryEventArgs> AppendTargetSessionProcessed;

        /// <summary>
        /// Raised before a composite session is unloaded.
        /// </summary>
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

        /// <summary>
        /// The colour of a loaded composite session changed.
        /// </summary>
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionColorChanged;

        /// <summary>
        /// The composite sessions of a set changed.
        /// </summary>
        event EventHandler<ContainerCompositeSessionCollectionChangedEventArgs> CompositeSessionContainerCollectionChanged;

        /// <summary>
        /// The parameters of a loaded composite session changed.
        /// </summary>
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionParametersChanged;

        /// <summary>
        /// Raised when a loaded composite session received new data (its end time moved on).
        /// </summary>
        event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived;

        /// <summary>
        /// Raised before a set is removed.
        /// </summary>
        event EventHandler<IdentifierEventArgs<CompositeSessionContainerIdentifier>> CompositeSessionContainerRemoving;

        IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers { get; }

        /// <summary>
        /// The set that holds the composite session with the key; null when no set holds it.
        /// </summary>
        ICompositeSessionContainerController GetCompositeSessionContainerController(CompositeSessionKey key);

        ICompositeSessionContainerController AddCompositeSessionContainer();

        /// <summary>
        /// A live session was created (its summary).
        /// </summary>
        event EventHandler<SessionSummaryEventArgs> LiveSessionCreated;

        /// <summary>
        /// The configuration of a session (its key) was processed.
        /// </summary>
        event EventHandler<IdentifierEventArgs<SELNEVO.Core.SessionKey>> ConfigurationProcessed;

        /// <summary>
        /// Whether a set holds the session.
        /// </summary>
        bool IsSessionInUse(SELNEVO.Core.SessionKey sessionKey);

        /// <summary>
        /// Adds a set with the model's number (the next free number when the model is null or names none); null when
        /// that number is taken.
        /// </summary>
        ICompositeSessionContainerController TryAddCompositeSessionContainer(ZenteRix.Api.Model.CompositeSessionContainerModel compositeSessionContainerModel);

        void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier);

        bool QueueSessionLoadRequest(ISessionLoadRequest sessionLoadRequest, IList<string> viewTypes);

        bool QueueSessionUnloadRequest(ISessionUnloadRequest sessionUnloadRequest);

        void UnloadAllSessions();

        bool CanConnectToDatabase(string connectionString);

        void SessionReferenceCopy(string setName);

        void SessionReferenceLoad(SessionReference sessionReference, CompositeSessionContainerIdentifier targetSetIdentifier);

        void SetLoadedSessionIsOnTimeLine(ICompositeSessionContainerController compositeSessionContainerController);

        void ScheduleBackgroundWorkbookProcessing(Workbook workbook, IList<string> visibleParameters);

        /// <summary>
        /// The summary of a session loaded live changed (its state or details).
        /// </summary>
        event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated;

        /// <summary>
        /// The set the display (its scope identity) is associated with in the workbook; null when there is none.
        /// </summary>
        ICompositeSessionContainerController GetCompositeSessionContainerControllerForDisplay(IScopeIdentity displayScopeIdentity);

        /// <summary>
        /// Whether a session of the composite session of the set is live.
        /// </summary>
        bool IsSessionLive(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier);

        /// <summary>
        /// Makes the composite session the set's primary one.
        /// </summary>
        void SetPrimaryCompositeSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier);

        /// <summary>
        /// Puts every set that holds sessions on the timeline.
        /// </summary>
        void SetAllLoadedSessionsIsOnTimeLine();

        /// <summary>
        /// Gives the composite session the colour of its place in its set (the colours of the sessions of a set, in order).
        /// </summary>
        void SetLoadedSessionCompositeSessionColor(ICompositeSessionController compositeSessionController);
    }
}
