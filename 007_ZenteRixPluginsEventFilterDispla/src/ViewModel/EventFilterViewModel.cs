/*
 * Keeps a checklist of event definitions for one display's filter id, grouped by application
 * parameter group, and writes the user's choices back to the event filter provider. Session
 * containers come from the session service. When a container's primary composite session changes
 * or its event definitions change, group view models are created or reference-counted and event
 * items are merged in. Each item's checked state comes from the stored filter configuration for
 * FilterId, or failing that the global one. Collection updates run through the dispatcher
 * scheduler, and a NewFiltersAvailable signal from the provider re-applies the stored filter to
 * every group. Commands toggle items by priority, save the unselected items, import from files
 * (with a separate path for .evm files), export, and copy another display's filter into this one.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Data.Filter.Types;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.EventFilterDisplay.EVMHelper;
using ZenteRix.Plugins.EventFilterDisplay.Interfaces;
using ZenteRix.Plugins.EventFilterDisplay.Properties;
using ZenteRix.Plugins.FilterDisplay.Common.Extensions;
using ZenteRix.Plugins.FilterDisplay.Common.Interfaces;
using ZenteRix.Plugins.FilterDisplay.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Data;
using System.Windows.Input;

namespace ZenteRix.Plugins.EventFilterDisplay.ViewModel
{
    internal sealed class EventFilterViewModel : ViewModelBase, IEventFilterViewModel
    {
        /// <summary>
        /// Serves as the filter id while filterId is unset, and as the fallback configuration key
        /// in MergeEventDefinitionsFrom.
        /// </summary>
        private static readonly string GlobalFilterIdentifier = string.Empty;
        /// <summary>
        /// Compared case-sensitively against the end of the chosen import path to pick the
        /// EvmFileHelper branch.
        /// </summary>
        private const string Atlas9EventFilterFile = ".evm";
        private const string GlobalButtonContent = "Global";
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IEventDefinitionProvider eventDefinitionProvider;
        private readonly IEventFilterProvider eventFilterProvider;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Holds every container whose events this instance subscribes to, keyed by the container's
        /// instance identifier. Presence here prevents a second subscription and lets
        /// RemoveCompositeSessionContainer detach the same handlers.
        /// </summary>
        private readonly IDictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController>
            allCompositeSessionContainerControllers =
                new Dictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController>();
        /// <summary>
        /// Keyed by the parameter group's Description, but MergeEventDefinitionsFrom looks it up by
        /// an event definition's GroupName, so event items attach to a group only where those two
        /// strings agree. Entries are written only when a group view model is first created.
        /// </summary>
        private readonly Dictionary<string, FilterGroupViewModel> groupNamesToEventGroupViewModels =
            new Dictionary<string, FilterGroupViewModel>();
        /// <summary>
        /// Keyed by the parameter group's unique identifier. The .evm import matches each
        /// application id's ToString() against these keys.
        /// </summary>
        private readonly Dictionary<string, FilterGroupViewModel> uniqueIdentifierToEventGroupViewModels =
            new Dictionary<string, FilterGroupViewModel>();
        private bool activeDisplayIsAvailable;
        private bool canBeSyncedToGlobal;
        private string filterId;
        /// <summary>
        /// Paired toggle flags for the priority commands. Each command passes its UnSelect flag as
        /// the checked state and then flips both flags, so a Select/UnSelect pair stays opposite as
        /// long as it starts opposite.
        /// </summary>
        private bool isSelectAllClicked;
        private bool isSelectHighClicked;
        private bool isSelectLowClicked;
        private bool isSelectMediumClicked;
        private bool isUnSelectAllClicked;
        private bool isUnSelectHighClicked;
        private bool isUnSelectLowClicked;
        private bool isUnSelectMediumClicked;
        private string otherDisplayName;
        private bool syncedToGlobal;

        public EventFilterViewModel(ILogger logger,
            ISignalBus signalBus,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IDialogProvider dialogProvider,
            IEventFilterProvider eventFilterProvider,
            IEventDefinitionProvider eventDefinitionProvider,
            ISessionService sessionService,
            IDispatcherSchedulerProvider schedulerProvider)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.dialogProvider = dialogProvider;
            this.eventFilterProvider = eventFilterProvider;
            this.eventDefinitionProvider = eventDefinitionProvider;
            this.sessionService = sessionService;
            this.schedulerProvider = schedulerProvider;

            // The collection must exist before InitializeCollectionView wraps it in a
            // ListCollectionView. It is get-only, so the view keeps pointing at the same instance.
            EventGroupViewModels = new System.Collections.ObjectModel.ObservableCollection<FilterGroupViewModel>();
            InitializeCollectionView();
            InitializeCommands();
            SubscribeToEvents();
            // Picks up containers that were loaded before this instance existed. Later ones arrive
            // through the CompositeSessionLoaded subscription made just above.
            SyncToExistingCompositeSessionContainers();
            // All Select flags start true and all UnSelect flags false, so the first click of any
            // priority command unchecks the matching items.
            IsSelectHighClicked = true;
            IsSelectMediumClicked = true;
            IsSelectLowClicked = true;
            IsSelectAllClicked = true;
            // Assigned to the field, so no change notification is raised during construction.
            this.activeDisplayIsAvailable = true;
        }

        public bool ActiveDisplayIsAvailable
        {
            get => activeDisplayIsAvailable;
            set
            {
                activeDisplayIsAvailable = value;
                NotifyPropertyChanged(nameof(ActiveDisplayIsAvailable));
            }
        }
        public bool CanBeSyncedToGlobal
        {
            get => canBeSyncedToGlobal;
            set
            {
                // Only this setter and SyncedToGlobal skip notifications for unchanged values. The
                // other flag setters raise PropertyChanged on every assignment.
                if (CanBeSyncedToGlobal == value) return;
                canBeSyncedToGlobal = value;
                NotifyPropertyChanged(nameof(CanBeSyncedToGlobal));
            }
        }
        /// <summary>
        /// Derived text: with OtherDisplayName "Lap view" it reads "Copy from Lap view", and with
        /// null it falls back to "Copy from Global". OtherDisplayName's setter raises the
        /// notification for it.
        /// </summary>
        public string CopyButtonContent => "Copy from " + (OtherDisplayName ?? GlobalButtonContent);
        public ICommand CopyFromOtherDisplayCommand { get; private set; }
        public ListCollectionView EventGroupsView { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<FilterGroupViewModel> EventGroupViewModels { get; }
        public ICommand ExportEventFiltersCommand { get; private set; }
        public string FilterId
        {
            // Reads fall back to GlobalFilterIdentifier while the backing field is null.
            get => filterId ?? GlobalFilterIdentifier;
            set
            {
                // An unchanged non-empty id is ignored. A null or empty assignment always stores
                // and re-syncs, so assigning one twice still refreshes the groups from the
                // provider.
                if (!string.IsNullOrEmpty(value) && FilterId == value)
                    return;
                filterId = value;
                // Re-applies the stored configuration for the new id to every group.
                SyncEventFilters();
            }
        }
        public ICommand ImportEventFiltersCommand { get; private set; }
        public bool IsSelectAllClicked
        {
            get => isSelectAllClicked;
            set
            {
                isSelectAllClicked = value;
                NotifyPropertyChanged(nameof(IsSelectAllClicked));
            }
        }
        public bool IsSelectHighClicked
        {
            get => isSelectHighClicked;
            set
            {
                isSelectHighClicked = value;
                NotifyPropertyChanged(nameof(IsSelectHighClicked));
            }
        }
        public bool IsSelectLowClicked
        {
            get => isSelectLowClicked;
            set
            {
                isSelectLowClicked = value;
                NotifyPropertyChanged(nameof(IsSelectLowClicked));
            }
        }
        public bool IsSelectMediumClicked
        {
            get => isSelectMediumClicked;
            set
            {
                isSelectMediumClicked = value;
                NotifyPropertyChanged(nameof(IsSelectMediumClicked));
            }
        }
        public bool IsUnSelectAllClicked
        {
            get => isUnSelectAllClicked;
            set
            {
                isUnSelectAllClicked = value;
                NotifyPropertyChanged(nameof(IsUnSelectAllClicked));
            }
        }
        public bool IsUnSelectHighClicked
        {
            get => isUnSelectHighClicked;
            set
            {
                isUnSelectHighClicked = value;
                NotifyPropertyChanged(nameof(IsUnSelectHighClicked));
            }
        }
        public bool IsUnSelectLowClicked
        {
            get => isUnSelectLowClicked;
            set
            {
                isUnSelectLowClicked = value;
                NotifyPropertyChanged(nameof(IsUnSelectLowClicked));
            }
        }
        public bool IsUnSelectMediumClicked
        {
            get => isUnSelectMediumClicked;
            set
            {
                isUnSelectMediumClicked = value;
                NotifyPropertyChanged(nameof(IsUnSelectMediumClicked));
            }
        }
        /// <summary>
        /// Source id for the copy command. It may be null; ExecuteCopyFromOtherDisplayCommand
        /// substitutes a value before calling the provider.
        /// </summary>
        public string OtherDisplayFilterId { get; set; }
        public string OtherDisplayName
        {
            get => otherDisplayName;
            set
            {
                otherDisplayName = value;
                NotifyPropertyChanged(nameof(OtherDisplayName));
                NotifyPropertyChanged(nameof(CopyButtonContent));
            }
        }
        public ICommand SaveCommand { get; private set; }
        public ICommand SelectOrUnSelectAllCommand { get; private set; }
        public ICommand SelectOrUnSelectHighCommand { get; private set; }
        public ICommand SelectOrUnSelectLowCommand { get; private set; }
        public ICommand SelectOrUnSelectMediumCommand { get; private set; }
        public bool SyncedToGlobal
        {
            get => syncedToGlobal;
            set
            {
                // SetSyncedToGlobal guards the local flag, but the provider call below runs on
                // every assignment, even when the value did not change.
                SetSyncedToGlobal(value);
                eventFilterProvider.SetGroupedFiltersSyncedToGlobal(FilterId, SyncedToGlobal);
            }
        }

        /// <summary>
        /// Turns hexadecimal event ids into definition ids. For example, "1A" parses to 26, which
        /// is looked up in the provider's definitions and, if found, converted with
        /// ConvertDefinitionToId. Ids with no matching definition are skipped and duplicates
        /// collapse in the set. Text that is not valid hexadecimal makes Convert.ToInt32 throw, and
        /// ExecuteImportEventFiltersCommand catches that.
        /// </summary>
        public ISet<string> GetEventDescriptionsFrom(IReadOnlyList<string> eventIds)
        {
            var eventIdentifiers = new HashSet<string>();
            var eventDefinitions = eventDefinitionProvider.GetAllEventDefinitions();
            foreach (var eventId in eventIds)
            {
                var hashId = Convert.ToInt32(eventId, 16);
                if (eventDefinitions.TryGetValue(hashId, out IEventDefinition eventDefinition))
                {
                    eventIdentifiers.Add(eventDefinition.ConvertDefinitionToId());
                }
            }

            return eventIdentifiers;
        }

        /// <summary>
        /// On load, a count of one means the loaded session is the container's only one. On unload,
        /// it means the session going away is the only one.
        /// </summary>
        private bool CompositeSessionContainerHasOneCompositeSession(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return compositeSessionContainerController.CompositeSessions.Count == 1;
        }

        /// <summary>
        /// Passes IsUnSelectAllClicked as the checked state. With the starting flags (UnSelect
        /// false), the first run unchecks every item in every group; both flags then flip, so the
        /// next run checks them again.
        /// </summary>
        private void ExecuteAllSelectOrUnSelectCommand()
        {
            foreach (var filterGroupViewModel in EventGroupViewModels)
                SetAllChecked(filterGroupViewModel.FilterItemViewModels, EventPriority.All, IsUnSelectAllClicked);
            IsSelectAllClicked = !IsSelectAllClicked;
            IsUnSelectAllClicked = !IsUnSelectAllClicked;
        }

        /// <summary>
        /// Copies the other display's stored filter onto this display's id; a null source id is
        /// passed as string.Empty. Nothing is refreshed here, because the groups change only
        /// through SyncEventFilters paths such as NewFiltersAvailable.
        /// </summary>
        private void ExecuteCopyFromOtherDisplayCommand()
        {
            eventFilterProvider.MigrateFilter(OtherDisplayFilterId ?? string.Empty, FilterId);
        }

        /// <summary>
        /// Stops silently when the dialog returns a null or whitespace path, or when the provider
        /// has no configuration for FilterId. The provider's stored configuration is written, not
        /// the current unsaved check boxes.
        /// </summary>
        private void ExecuteExportEventFiltersCommand()
        {
            var fileToSave = dialogProvider.ShowSaveFileDialog(Resources.ExportEventFilterDialogFilter, atlasEnvironmentInfoProvider.WorkbooksFolderPath);
            if (string.IsNullOrWhiteSpace(fileToSave))
                return;
            if (!eventFilterProvider.TryGetGroupedFiltersConfigurationFor(FilterId, out ReadOnlyGroupedFiltersConfiguration eventFilter))
                return;
            EventFilterFileHelper.ExportEventFilter(fileToSave, eventFilter.GroupIdsToFilters, signalBus, FilterId);
        }

        private void ExecuteHighSelectOrUnSelectCommand()
        {
            foreach (var filterGroupViewModel in EventGroupViewModels)
                SetAllChecked(filterGroupViewModel.FilterItemViewModels, EventPriority.High, IsUnSelectHighClicked);
            IsSelectHighClicked = !IsSelectHighClicked;
            IsUnSelectHighClicked = !IsUnSelectHighClicked;
        }

        /// <summary>
        /// Replaces this display's grouped filters from a file chosen in the workbooks folder. Any
        /// exception from reading, mapping or storing is sent on the signal bus as an error status
        /// and logged.
        /// </summary>
        private void ExecuteImportEventFiltersCommand()
        {
            var fileToOpen = dialogProvider.ShowOpenFileDialog(Resources.ImportEventFilterDialogFilter, atlasEnvironmentInfoProvider.WorkbooksFolderPath);
            if (string.IsNullOrWhiteSpace(fileToOpen)) return;
            try
            {
                // Ordinal comparison is case-sensitive, so a path ending in an upper-case
                // extension takes the other branch.
                if (fileToOpen.EndsWith(Atlas9EventFilterFile, StringComparison.Ordinal))
                {
                    var evmVersion2Dto = EvmFileHelper.ImportEvmFile(fileToOpen);
                    // Application ids are translated to group names through the groups loaded now,
                    // so entries for groups not currently present are dropped from the import.
                    var filterDefinitions = MapEventIdentifiersToEventDefinitions(evmVersion2Dto);
                    eventFilterProvider.SetGroupedFilters(FilterId, filterDefinitions);
                }
                else
                {
                    var filterDefinitions = EventFilterFileHelper.ImportFile(fileToOpen);
                    eventFilterProvider.SetGroupedFilters(FilterId, filterDefinitions);
                }
            }
            catch (Exception ex)
            {
                var message =  "Error occurred saving events to " + fileToOpen + " Generic error: " + ex.Message;
                signalBus.SendStatusMessage(message, Api.Status.StatusMessageState.Error);
                logger.Error(message);
            }
        }

        /// <summary>
        /// Persists the current check boxes; only items whose IsNotFiltered is false are stored.
        /// Reading the backing field with this fallback gives the same key as the FilterId getter.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            var definitions = GetUnselectedItems();
            eventFilterProvider.SetGroupedFilters(filterId ?? GlobalFilterIdentifier, definitions);
        }

        private void ExecuteSelectOrUnSelectLowCommand()
        {
            foreach (var filterGroupViewModel in EventGroupViewModels)
                SetAllChecked(filterGroupViewModel.FilterItemViewModels, EventPriority.Low, IsUnSelectLowClicked);
            IsSelectLowClicked = !IsSelectLowClicked;
            IsUnSelectLowClicked = !IsUnSelectLowClicked;
        }

        private void ExecuteSelectOrUnSelectMediumCommand()
        {
            foreach (var filterGroupViewModel in EventGroupViewModels)
                SetAllChecked(filterGroupViewModel.FilterItemViewModels, EventPriority.Medium, IsUnSelectMediumClicked);
            IsSelectMediumClicked = !IsSelectMediumClicked;
            IsUnSelectMediumClicked = !IsUnSelectMediumClicked;
        }

        /// <summary>
        /// Builds a map from group name to sets of definition ids. Example: a group with item A
        /// (IsNotFiltered true) and item B (false) yields {group: {id of B}}. A group in which
        /// every item has IsNotFiltered true is left out entirely.
        /// </summary>
        private IReadOnlyDictionary<string, ISet<string>> GetUnselectedItems()
        {
            var definitions = new Dictionary<string, ISet<string>>();
            foreach (var filterGroupViewModel in EventGroupViewModels)
            {
                var groupKey = filterGroupViewModel.FilterGroupName;
                var unselected = filterGroupViewModel.FilterItemViewModels
                    .Where(e => !e.IsNotFiltered)
                    .Select((d) => d.FilterItemName.ConvertDefinitionToId()).ToHashSet();
                if (unselected.Count > 0)
                    definitions.Add(groupKey, unselected);
            }

            return definitions;
        }

        /// <summary>
        /// Drops the container only when the unloading session is its only one; otherwise the
        /// container stays subscribed.
        /// </summary>
        private void HandleCompositeSessionContainerCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs args)
        {
            if (CompositeSessionContainerHasOneCompositeSession(args.CompositeSessionContainerController))
            {
                RemoveCompositeSessionContainer(args.CompositeSessionContainerController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Merges the container's current primary session; the merge itself runs on the dispatcher.
        /// </summary>
        private void HandleCompositeSessionContainerEventDefinitionsChanged(object sender, CompositeSessionContainerControllerEventArgs args)
        {
            SyncEventDefinitionsFrom(args.CompositeSessionContainer.PrimaryCompositeSession);
        }

        private void HandleCompositeSessionContainerPrimaryCompositeSessionChanged(object sender,
            PrimaryCompositeSessionChangedEventArgs args)
        {
            // With no previous primary there is nothing to release, and on this path the new
            // primary is not merged either.
            if (args.OldPrimaryCompositeSessionController == null) return;
            UnsyncEventDefinitionsFrom(args.OldPrimaryCompositeSessionController);
            // When old and new are the same instance, the session is released above and not merged
            // again.
            if (args.NewPrimaryCompositeSessionController != null && args.OldPrimaryCompositeSessionController != args.NewPrimaryCompositeSessionController)
                SyncEventDefinitionsFrom(args.NewPrimaryCompositeSessionController);
        }

        private void HandleEventFilterProviderNewEventFiltersAvailable(object sender, FilteredArgs e)
        {
            // Deferred to the dispatcher, so the group view models behind the bound collection
            // view are updated there rather than on the raising thread.
            Scheduler.Schedule(schedulerProvider.Dispatcher, SyncEventFilters);
        }

        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs args)
        {
            // Only registers the container and its handlers; no definitions are merged here. Group
            // items appear once one of the container events handled in this class triggers a
            // merge.
            if (CompositeSessionContainerHasOneCompositeSession(args.CompositeSessionContainerController))
                UpdateCompositeSessionContainerControllers(args.CompositeSessionContainerController);
        }

        private void InitializeCollectionView()
        {
            // The sort key is the property name as a string, so renaming FilterGroupName on the
            // group view model needs this updated too. Sorting happens in the view, not in the
            // underlying collection.
            var view = new ListCollectionView(EventGroupViewModels);
            view.SortDescriptions.Add(
                new SortDescription("FilterGroupName", ListSortDirection.Ascending));
            EventGroupsView = view;
        }

        private void InitializeCommands()
        {
            ExportEventFiltersCommand = new DelegateCommand(ExecuteExportEventFiltersCommand);
            ImportEventFiltersCommand = new DelegateCommand(ExecuteImportEventFiltersCommand);
            SelectOrUnSelectHighCommand = new DelegateCommand(ExecuteHighSelectOrUnSelectCommand);
            SelectOrUnSelectLowCommand = new DelegateCommand(ExecuteSelectOrUnSelectLowCommand);
            SelectOrUnSelectMediumCommand = new DelegateCommand(ExecuteSelectOrUnSelectMediumCommand);
            SelectOrUnSelectAllCommand = new DelegateCommand(ExecuteAllSelectOrUnSelectCommand);
            CopyFromOtherDisplayCommand = new DelegateCommand(ExecuteCopyFromOtherDisplayCommand);
            SaveCommand = new DelegateCommand(ExecuteSaveCommand);
        }

        /// <summary>
        /// An application id whose ToString() matches a loaded group's unique identifier
        /// contributes that group's FilterGroupName with its hex ids converted; unmatched ids are
        /// skipped. Two ids resolving to groups with the same FilterGroupName make Add throw, which
        /// the import handler catches and reports.
        /// </summary>
        private IReadOnlyDictionary<string, ISet<string>> MapEventIdentifiersToEventDefinitions(IEvmVersion2Dto filterDefinitions)
        {
            var hexFilterDefinitions = new Dictionary<string, ISet<string>>();
            foreach (var maskedEventIdPair in filterDefinitions.ApplicationIdsToMaskedEventIds)
            {
                if (uniqueIdentifierToEventGroupViewModels.TryGetValue(maskedEventIdPair.Key.ToString(), out FilterGroupViewModel viewModel))
                {
                    var maskedEventIds = maskedEventIdPair.Value;
                    var eventDescriptions = GetEventDescriptionsFrom(maskedEventIds);
                    hexFilterDefinitions.Add(viewModel.FilterGroupName, eventDescriptions);
                }
            }

            return hexFilterDefinitions;
        }

        /// <summary>
        /// Creates or reference-counts one group view model per parameter group of the session,
        /// skipping groups without a unique identifier. A match means FilterGroupName equals the
        /// parameter group's Identifier. A new view model goes into both lookup maps and the
        /// collection, while an existing one only gains this session's reference, so the maps keep
        /// their first registration.
        /// </summary>
        private void MergeApplicationGroupIdsFrom(ICompositeSessionController compositeSession)
        {
            var parameterGroups = compositeSession.ParameterGroups;
            if (parameterGroups == null) return;
            foreach (var parameterGroup in parameterGroups)
            {
                var uniqueIdentifier = parameterGroup.GetUniqueIdentifier();
                if (string.IsNullOrEmpty(uniqueIdentifier)) continue;

                var viewModel = EventGroupViewModels.FirstOrDefault(x => x.FilterGroupName == parameterGroup.Identifier);
                if (viewModel == null)
                {
                    viewModel = new FilterGroupViewModel(new FilterItemViewModelFactory(),parameterGroup.Identifier, compositeSession.InstanceIdentifier);
                    uniqueIdentifierToEventGroupViewModels[uniqueIdentifier] = viewModel;
                    groupNamesToEventGroupViewModels[parameterGroup.Description] = viewModel;
                    EventGroupViewModels.Add(viewModel);
                }
                else
                {
                    viewModel.AddReference(compositeSession.InstanceIdentifier);
                }
            }
        }

        /// <summary>
        /// Must run after MergeApplicationGroupIdsFrom, because events attach only to groups
        /// already in groupNamesToEventGroupViewModels. Events of unknown groups are ignored.
        /// </summary>
        private void MergeEventDefinitionsFrom(ICompositeSessionController compositeSession)
        {
            var eventDefinitions = compositeSession.EventDefinitions;
            if (eventDefinitions == null) return;

            // Falls back to the global configuration when this id has none. With neither, no event
            // items are added at all.
            if (!eventFilterProvider.TryGetGroupedFiltersConfigurationFor(FilterId, out ReadOnlyGroupedFiltersConfiguration eventFilter) &&
                !eventFilterProvider.TryGetGroupedFiltersConfigurationFor(GlobalFilterIdentifier, out eventFilter))
            {
                return;
            }

            foreach (var eventDefinition in eventDefinitions)
            {
                if (groupNamesToEventGroupViewModels.ContainsKey(eventDefinition.GroupName))
                {
                    var groupViewModel = groupNamesToEventGroupViewModels[eventDefinition.GroupName];
                    // Example: if the configuration maps the event's group to a set containing
                    // this event's converted id, the item is added with enabled false. Any other
                    // event, including one whose group is absent from the map, is added enabled.
                    var enabled = true;
                    if (eventFilter.GroupIdsToFilters.ContainsKey(eventDefinition.GroupName) &&
                        eventFilter.GroupIdsToFilters[eventDefinition.GroupName].Contains(eventDefinition.ConvertDefinitionToId()))
                    {
                        enabled = false;
                    }
                    groupViewModel.AddToFilterDefinition(
                        new FilterDefinition
                        {
                            DefinitionHashId = eventDefinition.EventDefinitionId.ToString(),
                            DefinitionIdentifier = eventDefinition.ConvertDefinitionToId(),
                            Description = eventDefinition.Description,
                            GroupName = eventDefinition.GroupName,
                            Priority = eventDefinition.Priority
                        },
                        compositeSession.InstanceIdentifier, enabled);
                }
            }
        }

        /// <summary>
        /// Reverse of MergeApplicationGroupIdsFrom: each matching group loses this session's
        /// reference and leaves the collection once no session references it.
        /// </summary>
        private void ReleaseApplicationGroupsFrom(CompositeSessionIdentifier compositeSessionInstanceIdentifier,
            IEnumerable<IParameterGroup> parameterGroups)
        {
            foreach (var parameterGroup in parameterGroups)
            {
                var viewModel = EventGroupViewModels.FirstOrDefault(x => x.FilterGroupName == parameterGroup.Identifier);
                if (viewModel != null)
                {
                    viewModel.RemoveReference(compositeSessionInstanceIdentifier);
                    if (viewModel.References.Count == 0)
                    {
                        EventGroupViewModels.Remove(viewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Unknown identifiers are ignored. Handlers are detached using the same method groups used
        /// when subscribing, and the primary session's groups are then released on the dispatcher.
        /// </summary>
        private void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier identifier)
        {
            if (allCompositeSessionContainerControllers.TryGetValue(identifier, out ICompositeSessionContainerController compositeSessionContainer))
            {
                compositeSessionContainer.EventDefinitionsChanged -= HandleCompositeSessionContainerEventDefinitionsChanged;
                compositeSessionContainer.CompositeSessionUnloading -= HandleCompositeSessionContainerCompositeSessionUnloading;
                compositeSessionContainer.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerPrimaryCompositeSessionChanged;
                allCompositeSessionContainerControllers.Remove(identifier);
                UnsyncEventDefinitionsFrom(compositeSessionContainer.PrimaryCompositeSession);
            }
        }

        /// <summary>
        /// Acts only on items whose priority passes HasBitFlag against the requested priority, and
        /// forwards enabled to SetChecked unchanged.
        /// </summary>
        private static void SetAllChecked(IEnumerable<IFilterItemViewModel> viewCollection, EventPriority priority, bool enabled)
        {
            foreach (var filterItem in viewCollection.Where(filterItem => priority.HasBitFlag(filterItem.Priority)))
            {
                filterItem.SetChecked(enabled);
            }
        }

        /// <summary>
        /// Updates and notifies without writing to the provider. SyncEventFilters uses this so that
        /// state read from the provider is not written straight back through the SyncedToGlobal
        /// setter.
        /// </summary>
        private void SetSyncedToGlobal(bool value)
        {
            if (SyncedToGlobal == value) return;
            syncedToGlobal = value;
            NotifyPropertyChanged(nameof(SyncedToGlobal));
        }

        private void SubscribeToEvents()
        {
            sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
            eventFilterProvider.NewFiltersAvailable += HandleEventFilterProviderNewEventFiltersAvailable;
        }

        /// <summary>
        /// Null primary sessions are ignored. The three steps run together on the dispatcher in
        /// order: groups first so that events can find them, then events, then the stored filter
        /// applied to the merged items.
        /// </summary>
        private void SyncEventDefinitionsFrom(ICompositeSessionController primaryCompositeSession)
        {
            if (primaryCompositeSession == null) return;
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                MergeApplicationGroupIdsFrom(primaryCompositeSession);
                MergeEventDefinitionsFrom(primaryCompositeSession);
                SyncEventFilters();
            });
        }

        private void SyncEventFilters()
        {
            if (FilterId == null) return;
            // Without a configuration for this id, the groups and both sync flags keep their
            // current state.
            if (!eventFilterProvider.TryGetGroupedFiltersConfigurationFor(FilterId, out ReadOnlyGroupedFiltersConfiguration eventFilter))
                return;
            foreach (var eventGroupViewModel in EventGroupViewModels)
                eventGroupViewModel.SyncToFilters(eventFilter.GroupIdsToFilters);
            // Both flags come from the same configuration object that was just applied to the
            // groups.
            CanBeSyncedToGlobal = eventFilter.CanBeSyncedToGlobal;
            SetSyncedToGlobal(eventFilter.SyncedToGlobal);
        }

        /// <summary>
        /// Registers every container the session service already knows and merges its primary
        /// session, covering containers loaded before construction.
        /// </summary>
        private void SyncToExistingCompositeSessionContainers()
        {
            foreach (var compositeSessionContainerController in sessionService.CompositeSessionContainerControllers)
            {
                UpdateCompositeSessionContainerControllers(compositeSessionContainerController);
                SyncEventDefinitionsFrom(compositeSessionContainerController.PrimaryCompositeSession);
            }
        }

        /// <summary>
        /// The identifier and a ToList snapshot of the groups are taken now. The deferred release
        /// therefore uses the groups as they were at this call, even if the session changes before
        /// the dispatcher runs it.
        /// </summary>
        private void UnsyncEventDefinitionsFrom(ICompositeSessionController compositeSession)
        {
            if (compositeSession == null) return;
            var sessionIdentifier = compositeSession.InstanceIdentifier;
            var parameterGroupsforSession = compositeSession.ParameterGroups.ToList();
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                ReleaseApplicationGroupsFrom(sessionIdentifier, parameterGroupsforSession);
            });
        }

        private void UpdateCompositeSessionContainerControllers(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // Skipping known identifiers keeps handlers from being attached twice, which would run
            // each merge or release twice per event.
            if (allCompositeSessionContainerControllers.ContainsKey(compositeSessionContainerController.InstanceIdentifier))
                return;
            allCompositeSessionContainerControllers.Add(compositeSessionContainerController.InstanceIdentifier, compositeSessionContainerController);
            compositeSessionContainerController.EventDefinitionsChanged +=
                HandleCompositeSessionContainerEventDefinitionsChanged;
            compositeSessionContainerController.CompositeSessionUnloading +=
                HandleCompositeSessionContainerCompositeSessionUnloading;
            compositeSessionContainerController.PrimaryCompositeSessionChanged +=
                HandleCompositeSessionContainerPrimaryCompositeSessionChanged;
        }
    }
}
