/*
 * Per-event view model that copies its display fields from a SessionEventItem at construction. It
 * also keeps one ParameterDataController per parameter column, keyed by the column's primary
 * parameter identifier. Adds and removes go to a ConcurrentDictionary, because
 * InitializeParameterColumnData fills it from several threads at once. Each successful change
 * republishes a plain Dictionary copy as ParameterDataControllers under a lock and raises a
 * notification, so bindings see a new object rather than an edited one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    public class EventDataViewModel : ViewModelBase
    {
        private readonly ConcurrentDictionary<Guid, ParameterDataController> parameterDataControllersConcurrentDictionary;
        private Dictionary<Guid, ParameterDataController> parameterDataControllers;
        private readonly EventDisplayParameterColumnController columnController;
        private readonly SessionEventItem sessionEventItem;
        private readonly object resetLock = new object();

        /// <summary>
        /// Leaves the dictionaries, column controller and event item null. The parameter methods
        /// need the other constructor.
        /// </summary>
        public EventDataViewModel()
        {
        }

        public EventDataViewModel(EventDisplayParameterColumnController columnController, SessionEventItem sessionEventItem)
        {
            this.columnController = columnController;
            this.sessionEventItem = sessionEventItem;
            parameterDataControllersConcurrentDictionary = new ConcurrentDictionary<Guid, ParameterDataController>();
            parameterDataControllers = new Dictionary<Guid, ParameterDataController>();

            InitializeValues();
        }

        private void InitializeValues()
        {
            Priority = sessionEventItem.Priority;
            
            // DateTime comes from TimeStamp while TimeInNsString comes from UniqueTimestamp, both
            // relative to the session epoch.
            DateTime = sessionEventItem.TimeStamp.ToDateTime(sessionEventItem.SessionEpoch);
            
            TimeInNS = sessionEventItem.UniqueTimestamp;
            
            // The escaped format gives literal separators, for example 13:05:09.042.
            TimeInNsString = sessionEventItem.UniqueTimestamp.ToDateTime(sessionEventItem.SessionEpoch).ToString(@"HH\:mm\:ss\.fff");
            
            EventId = sessionEventItem.DisplayId;
            Description = sessionEventItem.DisplayText;
            GroupName = sessionEventItem.DisplayGroup;
            Status = sessionEventItem.Status;
        }

        
        public DateTime DateTime { get; private set; }

        public string Description { get; set; }

        public string EventId { get; set; }

        public string GroupName { get; set; }

        public EventPriority Priority { get; set; }

        public string Status { get; set; }

        public long TimeInNS { get; set; }

        public string TimeInNsString { get; private set; }

        public override string ToString()
        {
            return $"{TimeInNS}, {TimeInNsString}, {Priority}, {GroupName}, {EventId}, {Description}";
        }


        public void InitializeParameterColumnData()
        {
            var parameterColumnViewModels = columnController.ParameterColumnItems;

            if (parameterColumnViewModels.Count == 0)
            {
                return;
            }

            // AddParameterData runs concurrently here, so its notifications may be raised on
            // worker threads.
            Parallel.ForEach(parameterColumnViewModels, AddParameterData);
        }

        public Dictionary<Guid, ParameterDataController> ParameterDataControllers
        {
            get => parameterDataControllers;
            set
            {
                parameterDataControllers = value;
                NotifyPropertyChanged(nameof(ParameterDataControllers));
            }
        }

        public void UpdateParameterData(IParameterController parameterController)
        {
            // Assume the id of the parameter controller matches the id of the parameter
            parameterDataControllers.TryGetValue(parameterController.InstanceIdentifier, out var parameterDataController);
            parameterDataController?.UpdateSampleData();
        }

        public void AddParameterData(ParameterColumnViewModel parameterColumnViewModel)
        {
            // For a column already present, only the notification is re-raised and no second
            // controller is made.
            if (parameterDataControllersConcurrentDictionary.ContainsKey(parameterColumnViewModel.PrimaryParameterIdentifier))
            {
                NotifyPropertyChanged(nameof(ParameterDataControllers));
                return;
            }

            // The controller is built and sampled before insertion. If another thread adds the
            // same id first, TryAdd fails and this one is discarded without republishing.
            var parameterDataController = new ParameterDataController(parameterColumnViewModel, this);
            parameterDataController.UpdateSampleData();
            if (!parameterDataControllersConcurrentDictionary.TryAdd(parameterColumnViewModel.PrimaryParameterIdentifier, parameterDataController))
            {
                // Could not add
                return;
            }

            ResetParameterDataControllers();
        }
        
        public void RemoveParameterData(ParameterColumnViewModel parameterColumnInfo)
        {
            // An unknown id returns without republishing or notifying.
            if (!parameterDataControllersConcurrentDictionary.TryRemove(parameterColumnInfo.PrimaryParameterIdentifier, out var _))
            {
                // Could not remove
                return;
            }

            ResetParameterDataControllers();
        }

        private void ResetParameterDataControllers()
        {
            // Serialises snapshot building so that parallel adds publish one copy at a time.
            lock (resetLock)
            {
                ParameterDataControllers = parameterDataControllersConcurrentDictionary.ToDictionary(x => x.Key, x => x.Value);
            }
        }
        
        /// <summary>
        /// Empties the store, then publishes an empty dictionary so bound columns clear.
        /// </summary>
        public void ClearParameterData()
        {
            parameterDataControllersConcurrentDictionary.Clear();
            ResetParameterDataControllers();
        }
    }
}
