using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Items;
using PRIDETIX.SqlRace.Domain.Repositories.Laps;
using PRIDETIX.SqlRace.Domain.Repositories.Maps;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The session's entities: laps, events, markers, maps, session items and constants, errors,
    /// CAN frames and associated sessions. Each collection writes through its repository.
    /// </summary>
    public partial class Session
    {
        /// <summary>
        /// Replaced only through SetLapCollection, which moves the lap event handlers from the old
        /// collection to the new one.
        /// </summary>
        private LapCollection laps;
        private EventCollection events;
        private PersistableCollection<Marker> markers;
        private MapCollection<MapBase> maps;
        private SessionDataItemsCollection<SessionDataItem> items;
        private SessionDataItemsCollection<Constant> constants;
        private ErrorCollection errors;
        private CanCollection canData;
        private IAssociateCollection associates;
        private IExtendedAssociateCollection extendedAssociates;
        private ErrorProcessor errorProcessor;
        private IErrorDataService errorDataService;

        #region Collections

        public override ILapCollection LapCollection => laps;

        [Obsolete("This property breaks encapsulation and is not immutable. If you capture the instance, it may be replaced by SQL Race at a later stage, and you will have wrong data. Please use LapCollection property instead.")]
        public override LapCollection Laps
        {
            get => laps;
            // Goes through SetLapCollection so that LapCompleted, LapStarted and NewFastestLap
            // keep coming from whichever collection is current.
            protected set => SetLapCollection(value);
        }

        /// <summary>
        /// The same instance as laps, seen through its internal interface.
        /// </summary>
        internal ILapCollectionInternal LapCollectionInternal => laps;

        internal override IList<Lap> MergedLaps { get; set; }

        public override EventCollection Events => events;

        public override PersistableCollection<Marker> Markers => markers;

        public override MapCollection<MapBase> Maps => maps;

        public override SessionDataItemsCollection<SessionDataItem> Items => items;

        public override SessionDataItemsCollection<Constant> Constants => constants;

        public override ErrorCollection Errors => errors;

        internal ErrorCollection ErrorsInternal => errors;

        public override CanCollection CanData => canData;

        internal CanCollection CanDataInternal => canData;

        public override IAssociateCollection Associates => associates;

        public override IExtendedAssociateCollection ExtendedAssociates => extendedAssociates;

        /// <summary>
        /// Makes the collections of a local session, each over its repository for the session's
        /// context, with what the repositories hold already.
        /// </summary>
        internal void CreateEntityCollections()
        {
            // Dependencies are resolved here only while the entity counters are unset.
            // CreateSessionWithTeamId resolves them before calling this. Load sets a context and
            // calls this straight away.
            if (SessionEntityCounters == null)
            {
                ResolveDependencies(SessionContext);
            }

            // Laps are read by the session key. Markers, maps, items and constants are read by Id.
            SetLapCollection(new LapCollection(
                ServiceLocator.GetInstance<ILapRepository>(SessionContext),
                ServiceLocator.GetInstance<IBinaryItemRepository<LapDataItem>>(SessionContext),
                ServiceLocator.GetInstance<IBinaryItemRepository<LapConstant>>(SessionContext),
                ServiceLocator.GetInstance<IMapRepository<LapMapBase>>(SessionContext),
                eventAggregator,
                this,
                LoadStored(() => DataAccessFactory.GetInstance<ILapDal>(SessionContext).GetLaps(Key))));

            markers = new PersistableCollection<Marker>(ServiceLocator.GetInstance<IItemRepository<Marker>>(SessionContext), SessionContext, eventAggregator,
                LoadStored(() => DataAccessFactory.GetInstance<IMarkerDal>(SessionContext).GetItems(Id)));
            // A marker added to the collection is raised as the session's MarkerAdded.
            // DisposeEntities and SetMarkers take this handler off again.
            markers.ItemAdded += HandleMarkerAdded;

            maps = new MapCollection<MapBase>(ServiceLocator.GetInstance<IMapRepository<MapBase>>(SessionContext), this, eventAggregator,
                LoadStored(() => DataAccessFactory.GetInstance<IMapDal<MapBase>>(SessionContext).GetMaps(Id)));

            items = new SessionDataItemsCollection<SessionDataItem>(ServiceLocator.GetInstance<IBinaryItemRepository<SessionDataItem>>(SessionContext), SessionContext, eventAggregator,
                LoadStored(() => DataAccessFactory.GetInstance<IItemsDal<SessionDataItem>>(SessionContext).GetItems(Id)));

            constants = new SessionDataItemsCollection<Constant>(ServiceLocator.GetInstance<IBinaryItemRepository<Constant>>(SessionContext), SessionContext, eventAggregator,
                LoadStored(() => DataAccessFactory.GetInstance<IItemsDal<Constant>>(SessionContext).GetItems(Id)));

            associates = new SessionRepositoryAssociateCollection(SessionRepository, this);
            // Starts empty. SetExtendedAssociates replaces it when a remote session gives the list
            // whole.
            extendedAssociates = new SessionRepositoryExtendedAssociateCollection(SessionRepository, this, new List<ExtendedAssociate>());
        }

        /// <summary>
        /// What the session's store holds already; a session kept only in memory has nothing
        /// stored.
        /// </summary>
        private IList<T> LoadStored<T>(Func<IList<T>> load)
        {
            // The load delegate runs only for a stored context, so a transient session never asks
            // a data access object for rows.
            return IsTransientContext ? new List<T>() : load();
        }

        private void SetLapCollection(LapCollection lapCollection)
        {
            // The cast comes before anything changes. A collection without the internal interface
            // throws here and leaves the current collection and its handlers as they were.
            var internalView = (ILapCollectionInternal)lapCollection;
            // Null on the first call, when there is nothing to detach.
            if (laps != null)
            {
                var previous = (ILapCollectionInternal)laps;
                // Detached first so that events of a replaced collection no longer reach the
                // session's subscribers.
                previous.LapCompleted -= HandleLapCompleted;
                previous.LapStarted -= HandleLapStarted;
                previous.NewFastestLap -= HandleNewFastestLap;
            }

            laps = lapCollection;
            internalView.LapCompleted += HandleLapCompleted;
            internalView.LapStarted += HandleLapStarted;
            internalView.NewFastestLap += HandleNewFastestLap;
        }

        /// <summary>
        /// The event collection reads and writes through the event store that suits the
        /// connection (remote, SQLite or SQL Server).
        /// </summary>
        internal void InitialiseEvents()
        {
            var builder = ServiceLocator.GetInstance<ChannelDataStoreBuilder>();
            events = new EventCollection(
                builder.ResolveCorrectEventDataStore(SessionContext.ConnectionContext, this),
                this,
                eventAggregator,
                ServiceLocator.GetInstance<IAutoResetEventAdapterFactory>());
            // Forwarded through RaiseEventDataAddedEvent, the one place EventDataAdded is raised.
            events.ItemAdded += HandleEventAdded;
        }

        /// <summary>
        /// Errors are worked out from the error definitions and the data of their parameters.
        /// </summary>
        internal void InitialiseErrors()
        {
            errors = new ErrorCollection(SessionContext, eventAggregator);
            errors.ErrorDataAdded += HandleErrorDataAdded;
            // The service is made for this session before the processor that reads through it. The
            // processor's table from error channel ids to parameter ids is built at once.
            errorDataService = ServiceLocator.GetInstance<IErrorDataServiceFactory>().Create(this);
            errorProcessor = new ErrorProcessor(this, errorDataService);
            errorProcessor.PrepareErrorChannelIdToParameterIdTable();
        }

        internal void InitialiseCanData()
        {
            canData = new CanCollection(ServiceLocator.GetInstance<ChannelDataStoreBuilder>().ResolveCorrectCanDataStore(SessionContext.ConnectionContext, this), SessionContext, eventAggregator);
            canData.CanDataAdded += HandleCanDataAdded;
        }

        /// <summary>
        /// Takes the session's handlers off every collection that exists. Of the collections, only
        /// the CAN collection is disposed here.
        /// </summary>
        private void DisposeEntities()
        {
            if (laps != null)
            {
                var internalView = (ILapCollectionInternal)laps;
                internalView.LapCompleted -= HandleLapCompleted;
                internalView.LapStarted -= HandleLapStarted;
                internalView.NewFastestLap -= HandleNewFastestLap;
            }

            if (markers != null)
            {
                markers.ItemAdded -= HandleMarkerAdded;
            }

            if (events != null)
            {
                events.ItemAdded -= HandleEventAdded;
            }

            if (errors != null)
            {
                errors.ErrorDataAdded -= HandleErrorDataAdded;
            }

            if (canData != null)
            {
                // Unsubscribed before Dispose so nothing raised during disposal reaches the
                // session.
                canData.CanDataAdded -= HandleCanDataAdded;
                canData.Dispose();
            }

            errorDataService?.Dispose();
        }

        #endregion

        #region Entity events

        /// <summary>
        /// The collections' events are raised again with the session, not the collection, as
        /// sender.
        /// </summary>
        private void HandleLapCompleted(object sender, LapEventArgs e)
        {
            LapCompleted?.Invoke(this, e);
        }

        private void HandleLapStarted(object sender, LapEventArgs e)
        {
            LapStarted?.Invoke(this, e);
        }

        private void HandleNewFastestLap(object sender, LapEventArgs e)
        {
            NewFastestLap?.Invoke(this, e);
        }

        private void HandleMarkerAdded(object sender, ItemEventArgs e)
        {
            MarkerAdded?.Invoke(this, e);
        }

        private void HandleEventAdded(object sender, ItemEventArgs e)
        {
            RaiseEventDataAddedEvent(e);
        }

        private void HandleErrorDataAdded(object sender, ItemErrorArgs e)
        {
            ErrorDataAdded?.Invoke(this, e);
        }

        private void HandleCanDataAdded(object sender, ItemCanArgs e)
        {
            CanDataAdded?.Invoke(this, e);
        }

        /// <summary>
        /// Raises EventDataAdded; combined sessions raise it for their children's events too.
        /// </summary>
        internal void RaiseEventDataAddedEvent(ItemEventArgs args)
        {
            EventDataAdded?.Invoke(this, args);
        }

        #endregion

        #region Queries

        public override IReadOnlyList<Lap> GetLapsInRange(long startTime, long endTime)
        {
            // Before CreateEntityCollections or SetLaps there is no collection, so the answer is
            // an empty list rather than null.
            if (laps == null)
            {
                return new List<Lap>();
            }

            // Both ends of the range are inclusive, and a lap with no end time runs to the
            // session's EndTime. With EndTime 500, an open lap from 100 is in the range 400 to 600
            // (100 <= 600 and 500 >= 400), and so is a lap ending exactly at 400.
            return laps.Where(x => x.StartTime <= endTime && (x.EndTime ?? EndTime) >= startTime).ToList();
        }

        public override IEnumerable<Event> GetEventData(long startTime, long endTime)
        {
            // Empty until InitialiseEvents has run.
            return events?.GetEventData(startTime, endTime) ?? (IEnumerable<Event>)new List<Event>();
        }

        public override IEnumerable<ErrorData> GetErrorData(long startTime, long endTime)
        {
            // Passes CancellationToken.None, so once started the query runs to the end.
            return errorDataService?.GetErrorData(startTime, endTime, CancellationToken.None) ?? new List<ErrorData>();
        }

        public override IEnumerable<ErrorData> GetErrorDataForApplicationGroups(long startTime, long endTime, IEnumerable<string> groups)
        {
            return errorDataService?.GetErrorDataForApplicationGroups(startTime, endTime, groups) ?? new List<ErrorData>();
        }

        public override IEnumerable<ErrorData> GetErrorDataForIdentifiers(long startTime, long endTime, IEnumerable<string> identifiers)
        {
            return errorDataService?.GetErrorDataForIdentifiers(startTime, endTime, identifiers) ?? new List<ErrorData>();
        }

        public override bool IsInError(string identifier, long time)
        {
            // False until InitialiseErrors has made the service.
            return errorDataService != null && errorDataService.IsInError(identifier, time);
        }

        #endregion

        #region Associates

        public override void AssociateWithParent(SessionKey parentSessionKey)
        {
            // The association is stored parent first, then child; here this session is the child.
            SessionRepository.AddAssociation(parentSessionKey, Key);
        }

        public override void AssociateWithParent(SessionKey parentSessionKey, string associateName, int versionNumber)
        {
            // The group is left at the repository's default.
            SessionRepository.AddAssociation(parentSessionKey, Key, associateName, versionNumber: versionNumber);
        }

        public override void AssociateWithParent(SessionKey parentSessionKey, string associateName, string associateGroup, int versionNumber)
        {
            SessionRepository.AddAssociation(parentSessionKey, Key, associateName, associateGroup, versionNumber);
        }

        public override void AssociateWithChild(SessionKey childSessionKey, string associateName, string associateGroup, int versionNumber)
        {
            // Same key order as AssociateWithParent, with this session as the parent.
            SessionRepository.AddAssociation(Key, childSessionKey, associateName, associateGroup, versionNumber);
        }

        internal IEnumerable<ExtendedAssociate> GetParentSessions()
        {
            return SessionRepository.GetParentSessions(Key);
        }

        #endregion

        #region Entities given whole (remote sessions)

        /// <summary>
        /// Replaces the collection with one over the keys given, rather than reading them from the
        /// repository.
        /// </summary>
        internal void SetAssociates(IList<SessionKey> associateKeys)
        {
            associates = new SessionRepositoryAssociateCollection(SessionRepository, this, associateKeys);
        }

        internal void SetExtendedAssociates(IList<ExtendedAssociate> extendedAssociateList)
        {
            extendedAssociates = new SessionRepositoryExtendedAssociateCollection(SessionRepository, this, extendedAssociateList);
        }

        /// <summary>
        /// The session subscribes to nothing on this collection, so it is replaced outright.
        /// </summary>
        internal void SetSessionItems(IList<SessionDataItem> sessionItems)
        {
            items = new SessionDataItemsCollection<SessionDataItem>(ServiceLocator.GetInstance<IBinaryItemRepository<SessionDataItem>>(SessionContext), SessionContext, eventAggregator, sessionItems);
        }

        internal void SetConstants(IList<Constant> sessionConstants)
        {
            constants = new SessionDataItemsCollection<Constant>(ServiceLocator.GetInstance<IBinaryItemRepository<Constant>>(SessionContext), SessionContext, eventAggregator, sessionConstants);
        }

        /// <summary>
        /// Unlike the item, constant and map setters, this one moves a handler, so MarkerAdded
        /// keeps following the current collection.
        /// </summary>
        internal void SetMarkers(IList<Marker> sessionMarkers)
        {
            if (markers != null)
            {
                markers.ItemAdded -= HandleMarkerAdded;
            }

            markers = new PersistableCollection<Marker>(ServiceLocator.GetInstance<IItemRepository<Marker>>(SessionContext), SessionContext, eventAggregator, sessionMarkers);
            markers.ItemAdded += HandleMarkerAdded;
        }

        internal void SetLaps(IList<Lap> sessionLaps)
        {
            // Goes through SetLapCollection so the lap event handlers move to the new collection.
            SetLapCollection(new LapCollection(
                ServiceLocator.GetInstance<ILapRepository>(SessionContext),
                ServiceLocator.GetInstance<IBinaryItemRepository<LapDataItem>>(SessionContext),
                ServiceLocator.GetInstance<IBinaryItemRepository<LapConstant>>(SessionContext),
                ServiceLocator.GetInstance<IMapRepository<LapMapBase>>(SessionContext),
                eventAggregator,
                this,
                sessionLaps));
        }

        internal void SetMaps(IList<MapBase> sessionMaps)
        {
            // The session subscribes to nothing on the maps collection, so it is replaced
            // outright.
            maps = new MapCollection<MapBase>(ServiceLocator.GetInstance<IMapRepository<MapBase>>(SessionContext), this, eventAggregator, sessionMaps);
        }

        #endregion
    }
}
