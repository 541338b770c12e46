/*
 * Backs an error filter panel. It gathers the parameter groups and error definitions of every
 * loaded composite session's primary session into sorted, reference-counted group view models. The
 * user can check items, save, import, export or copy filter sets through an error filter provider
 * keyed by FilterId. Session service and container events register containers and schedule merge
 * or release work on the dispatcher, where changes to the group collection happen. A merge builds
 * groups, then adds error definitions, then applies the provider's stored configuration; provider
 * notifications repeat only that last step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.ErrorFilterDisplay.Interfaces;
using ZenteRix.Plugins.FilterDisplay.Common.Extensions;
using ZenteRix.Plugins.FilterDisplay.Common.Interfaces;
using ZenteRix.Plugins.FilterDisplay.Common.ViewModel;

namespace ZenteRix.Plugins.ErrorFilterDisplay.ViewModel
{
    /// <summary>
    /// Each instance follows one filter configuration, chosen by FilterId, and shows one group per
    /// parameter group identifier gathered from the primary sessions of registered containers.
    /// </summary>
    [Export(typeof(IErrorFilterViewModel), Lifetime.InstancePerDependency)]
    internal sealed class ErrorFilterViewModel : ViewModelBase, IErrorFilterViewModel
    {
        /// <summary>
        /// Identifier of the global filter configuration; FilterId falls back to it when no id is
        /// set, and the copy command falls back to it when OtherDisplayFilterId is null.
        /// </summary>
        private static readonly string GlobalFilterIdentifier = string.Empty;
        /// <summary>
        /// Used by CopyButtonContent when no other display name is set, giving "Copy from Global".
        /// </summary>
        private const string GlobalButtonContent = "Global";

        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IDialogProvider dialogProvider;

        private readonly IErrorFilterProvider errorFilterProvider;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Containers this instance has subscribed to, by instance identifier; it prevents double
        /// subscription and lets removal detach the same three handlers.
        /// </summary>
        private readonly IDictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController> allCompositeSessionContainerControllers = new Dictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController>();
        /// <summary>
        /// Group view models keyed by parameter group Description, used to route each error
        /// definition to its group; entries are written by indexer, so a recreated group replaces
        /// the old entry.
        /// </summary>
        private readonly Dictionary<string, FilterGroupViewModel> groupNamesToErrorGroupViewModels = new Dictionary<string, FilterGroupViewModel>();


        private bool activeDisplayIsAvailable;
        private bool canBeSyncedToGlobal;
        private string filterId;

        private bool isSelectAllClicked;
        private bool isUnSelectAllClicked;
        private string otherDisplayName;
        private bool syncedToGlobal;

        /// <summary>
        /// Order matters: the collection must exist before the sorted view wraps it, and events are
        /// subscribed before existing containers are walked so a container loaded in between is not
        /// missed; meeting it twice is harmless because known identifiers are skipped.
        /// IsSelectAllClicked starts true, so the first select-all command unchecks everything.
        /// </summary>
        public ErrorFilterViewModel(ILogger logger, ISignalBus signalBus, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDialogProvider dialogProvider, IErrorFilterProvider errorFilterProvider, ISessionService sessionService, IDispatcherSchedulerProvider schedulerProvider)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.dialogProvider = dialogProvider;
            this.errorFilterProvider = errorFilterProvider;
            this.sessionService = sessionService;
            this.schedulerProvider = schedulerProvider;

            ErrorGroupViewModels = new ObservableCollection<FilterGroupViewModel>();
            InitializeCollectionView();
            InitializeCommands();
            SubscribeToEvents();
            SyncToExistingCompositeSessionContainers();
            IsSelectAllClicked = true;
            activeDisplayIsAvailable = true;
        }

        /// <summary>
        /// The setter notifies on every assignment, even when the value is unchanged.
        /// </summary>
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
                if (CanBeSyncedToGlobal == value)
                    return;

                canBeSyncedToGlobal = value;
                NotifyPropertyChanged(nameof(CanBeSyncedToGlobal));
            }
        }

        /// <summary>
        /// Derived from OtherDisplayName, whose setter therefore also raises this property's
        /// change; with no name it reads "Copy from Global".
        /// </summary>
        public string CopyButtonContent => "Copy from " + (OtherDisplayName ?? GlobalButtonContent);

        public ICommand CopyFromOtherDisplayCommand { get; private set; }

        /// <summary>
        /// Reads never return null: an unset id yields the global identifier. Setting the same
        /// non-empty id is ignored, while null or empty always re-applies the stored configuration
        /// through SyncErrorFilters.
        /// </summary>
        public string FilterId
        {
            get => filterId ?? GlobalFilterIdentifier;
            set
            {
                if (!string.IsNullOrEmpty(value) && FilterId == value)
                    return;

                filterId = value;
                SyncErrorFilters();
            }
        }

        public ListCollectionView ErrorGroupsView { get; set; }

        public ObservableCollection<FilterGroupViewModel> ErrorGroupViewModels { get; }

        public ICommand ExportErrorFiltersCommand { get; private set; }

        public ICommand ImportErrorFiltersCommand { get; private set; }

        public bool IsSelectAllClicked
        {
            get => isSelectAllClicked;
            set
            {
                isSelectAllClicked = value;
                NotifyPropertyChanged(nameof(IsSelectAllClicked));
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

        /// <summary>
        /// Source configuration for CopyFromOtherDisplayCommand; null means the global
        /// configuration.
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

        /// <summary>
        /// The public setter also writes the flag to the provider for FilterId, even when
        /// unchanged; code that only mirrors provider state uses SetSyncedToGlobal so nothing is
        /// written back.
        /// </summary>
        public bool SyncedToGlobal
        {
            get => syncedToGlobal;
            set
            {
                SetSyncedToGlobal(value);
                errorFilterProvider.SetGroupedFiltersSyncedToGlobal(FilterId, SyncedToGlobal);
            }
        }

        /// <summary>
        /// Load and unload handlers act on a container only when it holds exactly one composite
        /// session; containers with more sessions are left as they are.
        /// </summary>
        private bool CompositeSessionContainerHasOneCompositeSession(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return compositeSessionContainerController.CompositeSessions.Count == 1;
        }

        /// <summary>
        /// Sets every item's check to IsUnSelectAllClicked, then swaps both flags. Starting from
        /// Select=true, UnSelect=false, the first run unchecks all and leaves Select=false,
        /// UnSelect=true; the next run checks all again.
        /// </summary>
        private void ExecuteAllSelectOrUnSelectCommand()
        {
            foreach (var item in ErrorGroupViewModels)
            {
                SetAllChecked(item.FilterItemViewModels, IsUnSelectAllClicked);
            }

            IsSelectAllClicked = !IsSelectAllClicked;
            IsUnSelectAllClicked = !IsUnSelectAllClicked;
        }
        /// <summary>
        /// Asks the provider to migrate the other display's configuration into this one; a null
        /// source id means the global configuration. The groups are not touched here;
        /// HandleFilterProviderNewFiltersAvailable refreshes them when the provider raises
        /// NewFiltersAvailable.
        /// </summary>
        private void ExecuteCopyFromOtherDisplayCommand()
        {
            errorFilterProvider.MigrateFilter(OtherDisplayFilterId ?? string.Empty, FilterId);
        }

        /// <summary>
        /// A blank path means the dialog was cancelled. If the provider has no configuration for
        /// FilterId, nothing is exported.
        /// </summary>
        private void ExecuteExportErrorFiltersCommand()
        {
            string dialogFilter = Properties.Resources.ExportErrorFilterDialogFilter;
            string filePath = dialogProvider.ShowSaveFileDialog(dialogFilter, atlasEnvironmentInfoProvider.WorkbooksFolderPath);
            if (string.IsNullOrWhiteSpace(filePath))
                return;

            if (errorFilterProvider.TryGetGroupedFiltersConfigurationFor(FilterId, out var configuration))
            {
                ErrorFilterFileHelper.ExportErrorFilter(filePath, configuration.GroupIdsToFilters, signalBus, FilterId);
            }
        }

        /// <summary>
        /// The chosen file is parsed and stored for FilterId; any exception from reading or storing
        /// is sent as an error status message and logged instead of propagating out of the command.
        /// </summary>
        private void ExecuteImportErrorFiltersCommand()
        {
            var dialogFilter = Properties.Resources.ImportErrorFilterDialogFilter;
            var filePath = dialogProvider.ShowOpenFileDialog(dialogFilter, atlasEnvironmentInfoProvider.WorkbooksFolderPath);

            if (string.IsNullOrWhiteSpace(filePath))
                return;

            try
            {
                var errorDefinitions = ErrorFilterFileHelper.ImportFile(filePath);
                errorFilterProvider.SetGroupedFilters(FilterId, errorDefinitions);
            }
            catch (Exception ex)
            {
                var message = $"Error occurred saving error filters to {filePath} Generic error: {ex.Message}";
                signalBus.SendStatusMessage(message, Api.Status.StatusMessageState.Error);
                logger.Error(message);
            }
        }

        /// <summary>
        /// Stores the current check state as this filter's configuration: only items whose
        /// IsNotFiltered is false are saved, grouped by group name.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            var dictionary = GetUnselectedItems();
            errorFilterProvider.SetGroupedFilters(filterId ?? GlobalFilterIdentifier, dictionary);
        }

        /// <summary>
        /// Maps group name to item keys for items with IsNotFiltered false; groups with no such
        /// item are left out, so if every item has IsNotFiltered true the map is empty.
        /// </summary>
        private IReadOnlyDictionary<string, ISet<string>> GetUnselectedItems()
        {
            var dict = new Dictionary<string, ISet<string>>();
            foreach (var errorGroup in ErrorGroupViewModels)
            {
                var groupName = errorGroup.FilterGroupName;
                
                // The key is the item name up to its first space, e.g. "E1 Overheat" gives "E1"; a
                // name without a space makes Substring throw, since IndexOf returns -1. Duplicate
                // keys collapse in the set.
                var unselectedList = errorGroup.FilterItemViewModels
                    .Where(e => !e.IsNotFiltered)
                    .Select(d => d.FilterItemName.Substring(0, d.FilterItemName.IndexOf(" ", StringComparison.Ordinal)))
                    .ToHashSet();

                if (unselectedList.Any())
                {
                    dict.Add(groupName, unselectedList);
                }
            }

            return dict;
        }

        /// <summary>
        /// Stops tracking a container only when it holds a single composite session; its primary
        /// session's groups are then released.
        /// </summary>
        private void HandleCompositeSessionContainerCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs args)
        {
            if (CompositeSessionContainerHasOneCompositeSession(args.CompositeSessionContainerController))
            {
                RemoveCompositeSessionContainer(args.CompositeSessionContainerController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Re-merges the container's current primary session; a null primary is ignored by
        /// SyncErrorDefinitionsFrom.
        /// </summary>
        private void HandleCompositeSessionContainerErrorDefinitionsChanged(object sender, CompositeSessionContainerControllerEventArgs args)
        {
            SyncErrorDefinitionsFrom(args.CompositeSessionContainer.PrimaryCompositeSession);
        }

        private void HandleCompositeSessionContainerPrimaryCompositeSessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs args)
        {
            // With no old primary session there is nothing to release, so only the new primary is
            // synced.
            if (args.OldPrimaryCompositeSessionController == null)
            {
                SyncErrorDefinitionsFrom(args.NewPrimaryCompositeSessionController);
                return;
            }

            UnsyncErrorDefinitionsFrom(args.OldPrimaryCompositeSessionController);

            // The new primary is merged only when present and not the same controller as the old
            // one.
            if (args.NewPrimaryCompositeSessionController != null && args.OldPrimaryCompositeSessionController != args.NewPrimaryCompositeSessionController)
            {
                SyncErrorDefinitionsFrom(args.NewPrimaryCompositeSessionController);
            }
        }

        /// <summary>
        /// Re-applies configuration on the dispatcher scheduler, since SyncErrorFilters changes
        /// bound group view models and properties.
        /// </summary>
        private void HandleFilterProviderNewFiltersAvailable(object sender, FilteredArgs e)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, SyncErrorFilters);
        }

        /// <summary>
        /// Registration only subscribes to the container's events; error definitions are merged
        /// once the container raises ErrorDefinitionsChanged or PrimaryCompositeSessionChanged.
        /// </summary>
        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs args)
        {
            if (CompositeSessionContainerHasOneCompositeSession(args.CompositeSessionContainerController))
            {
                UpdateCompositeSessionContainerControllers(args.CompositeSessionContainerController);
            }
        }

        private void InitializeCollectionView()
        {
            var listCollectionView = new ListCollectionView(ErrorGroupViewModels);
            // Groups appear sorted by name whatever order sessions add them in; the view follows
            // adds and removes on the underlying collection.
            listCollectionView.SortDescriptions.Add(new SortDescription("FilterGroupName", ListSortDirection.Ascending));
            ErrorGroupsView = listCollectionView;
        }
        private void InitializeCommands()
        {
            ExportErrorFiltersCommand = new DelegateCommand(ExecuteExportErrorFiltersCommand);
            ImportErrorFiltersCommand = new DelegateCommand(ExecuteImportErrorFiltersCommand);
            CopyFromOtherDisplayCommand = new DelegateCommand(ExecuteCopyFromOtherDisplayCommand);
            SelectOrUnSelectAllCommand = new DelegateCommand(ExecuteAllSelectOrUnSelectCommand);
            SaveCommand = new DelegateCommand(ExecuteSaveCommand);
        }

        /// <summary>
        /// Groups are matched by Identifier against FilterGroupName. A new group is created with
        /// this session as its first reference and indexed by Description for
        /// MergeErrorDefinitionsFrom; an existing one gains a reference, so every session sharing a
        /// group keeps it alive.
        /// </summary>
        private void MergeApplicationGroupIdsFrom(ICompositeSessionController compositeSession)
        {
            var parameterGroups = compositeSession.ParameterGroups;
            if (parameterGroups == null)
            {
                return;
            }

            foreach (var parameterGroup in parameterGroups)
            {
                // Parameter groups without a unique identifier get no view model.
                if (string.IsNullOrEmpty(parameterGroup.GetUniqueIdentifier()))
                {
                    continue;
                }
                var errorGroupViewModel = ErrorGroupViewModels.FirstOrDefault(x => x.FilterGroupName == parameterGroup.Identifier);

                if (errorGroupViewModel == null)
                {
                    errorGroupViewModel = new FilterGroupViewModel(new FilterItemViewModelFactory(), parameterGroup.Identifier, compositeSession.InstanceIdentifier);
                    groupNamesToErrorGroupViewModels[parameterGroup.Description] = errorGroupViewModel;
                    ErrorGroupViewModels.Add(errorGroupViewModel);
                }
                else
                {
                    errorGroupViewModel.AddReference(compositeSession.InstanceIdentifier);
                }
            }
        }

        /// <summary>
        /// Uses this filter's configuration, or the global one when FilterId has none; if neither
        /// exists, no definitions are added. MergeApplicationGroupIdsFrom must run first so the
        /// group lookup by description succeeds.
        /// </summary>
        private void MergeErrorDefinitionsFrom(ICompositeSessionController compositeSession)
        {
            var errorDefinitions = compositeSession.ErrorDefinitions;
            if (errorDefinitions == null)
            {
                return;
            }

            if (!errorFilterProvider.TryGetGroupedFiltersConfigurationFor(FilterId, out var filtersConfiguration) && !errorFilterProvider.TryGetGroupedFiltersConfigurationFor(GlobalFilterIdentifier, out filtersConfiguration))
            {
                return;
            }

            foreach (var error in errorDefinitions)
            {
                // The group is the second ':'-separated part of CurrentIdentifier, e.g. "a:b:c"
                // gives "b"; it must equal an already merged group Description, or the dictionary
                // indexer throws KeyNotFoundException. The error key is the name up to its first
                // space, as in GetUnselectedItems.
                var groupName = error.CurrentIdentifier.Split(':')[1];
                var errorName = error.Name.Substring(0, error.Name.IndexOf(" ", StringComparison.Ordinal));
                var errorGroupViewModel = groupNamesToErrorGroupViewModels[groupName];
                // Names listed in the configuration for this group are passed false; every other
                // definition is passed true.
                var shouldFilter = true;
                if (filtersConfiguration.GroupIdsToFilters.ContainsKey(groupName) && filtersConfiguration.GroupIdsToFilters[groupName].Contains(errorName))
                {
                    shouldFilter = false;
                }

                // Hash id and identifier are both the short key, matching the keys stored in the
                // configuration; the full name is kept as the description.
                errorGroupViewModel.AddToFilterDefinition(new FilterDefinition
                {
                    DefinitionHashId = errorName,
                    DefinitionIdentifier = errorName,
                    Description = error.Name,
                    Priority = Api.Data.Events.EventPriority.Unknown,
                    GroupName = groupName
                }, compositeSession.InstanceIdentifier, shouldFilter);
            }
        }

        /// <summary>
        /// Drops this session's reference from each matching group and removes a group from the
        /// collection once its reference count reaches zero; parameter groups without a view model
        /// are skipped.
        /// </summary>
        private void ReleaseApplicationGroupsFrom(CompositeSessionIdentifier compositeSessionInstanceIdentifier, IEnumerable<IParameterGroup> parameterGroups)
        {
            foreach (var parameterGroup in parameterGroups)
            {
                var errorGroupViewModel = ErrorGroupViewModels.FirstOrDefault(x => x.FilterGroupName == parameterGroup.Identifier);
                if (errorGroupViewModel == null)
                {
                    continue;
                }

                errorGroupViewModel.RemoveReference(compositeSessionInstanceIdentifier);
                if (errorGroupViewModel.References.Count == 0)
                {
                    ErrorGroupViewModels.Remove(errorGroupViewModel);
                }
            }
        }

        /// <summary>
        /// Unknown identifiers are ignored. Handlers are detached before the container leaves the
        /// registry, and its primary session's groups are then released on the dispatcher.
        /// </summary>
        private void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier identifier)
        {
            if (allCompositeSessionContainerControllers.TryGetValue(identifier, out var compositeSessionContainer))
            {
                compositeSessionContainer.ErrorDefinitionsChanged -= HandleCompositeSessionContainerErrorDefinitionsChanged;
                compositeSessionContainer.CompositeSessionUnloading -= HandleCompositeSessionContainerCompositeSessionUnloading;
                compositeSessionContainer.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerPrimaryCompositeSessionChanged;

                allCompositeSessionContainerControllers.Remove(identifier);

                UnsyncErrorDefinitionsFrom(compositeSessionContainer.PrimaryCompositeSession);
            }
        }
        private static void SetAllChecked(IEnumerable<IFilterItemViewModel> viewCollection, bool enabled)
        {
            foreach (var item in viewCollection)
            {
                item.SetChecked(enabled);
            }
        }
        /// <summary>
        /// Changes the flag and notifies only on a real change, without writing to the provider.
        /// </summary>
        private void SetSyncedToGlobal(bool value)
        {
            if (SyncedToGlobal == value)
                return;

            syncedToGlobal = value;
            NotifyPropertyChanged(nameof(SyncedToGlobal));
        }
        private void SubscribeToEvents()
        {
            sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
            errorFilterProvider.NewFiltersAvailable += HandleFilterProviderNewFiltersAvailable;
        }

        /// <summary>
        /// Runs on the dispatcher in a fixed order: groups first, because MergeErrorDefinitionsFrom
        /// looks groups up by description, then definitions, then the stored configuration is
        /// applied to the resulting items.
        /// </summary>
        private void SyncErrorDefinitionsFrom(ICompositeSessionController primaryCompositeSession)
        {
            if (primaryCompositeSession == null)
            {
                return;
            }

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                MergeApplicationGroupIdsFrom(primaryCompositeSession);
                MergeErrorDefinitionsFrom(primaryCompositeSession);
                SyncErrorFilters();
            });
        }

        /// <summary>
        /// If the provider has no configuration for FilterId, groups and sync flags stay unchanged.
        /// Otherwise each group applies the stored map and both flags follow the configuration.
        /// </summary>
        private void SyncErrorFilters()
        {
            if (FilterId == null)
            {
                return;
            }

            if (!errorFilterProvider.TryGetGroupedFiltersConfigurationFor(FilterId, out var configuration))
            {
                return;
            }

            foreach (var errorGroupViewModel in ErrorGroupViewModels)
            {
                errorGroupViewModel.SyncToFilters(configuration.GroupIdsToFilters);
            }

            CanBeSyncedToGlobal = configuration.CanBeSyncedToGlobal;
            SetSyncedToGlobal(configuration.SyncedToGlobal);
        }

        /// <summary>
        /// Handles containers that existed before the CompositeSessionLoaded subscription,
        /// registering each and scheduling a merge of its primary session.
        /// </summary>
        private void SyncToExistingCompositeSessionContainers()
        {
            foreach (var compositeSessionContainerController in sessionService.CompositeSessionContainerControllers)
            {
                UpdateCompositeSessionContainerControllers(compositeSessionContainerController);
                SyncErrorDefinitionsFrom(compositeSessionContainerController.PrimaryCompositeSession);
            }
        }

        /// <summary>
        /// The identifier and a list copy of the parameter groups are taken now, so the release
        /// scheduled on the dispatcher uses the groups as they were at the time of the call.
        /// </summary>
        private void UnsyncErrorDefinitionsFrom(ICompositeSessionController compositeSession)
        {
            if (compositeSession == null)
            {
                return;
            }

            var sessionIdentifier = compositeSession.InstanceIdentifier;
            var parameterGroupsforSession = compositeSession.ParameterGroups.ToList();
            Scheduler.Schedule(schedulerProvider.Dispatcher, () => ReleaseApplicationGroupsFrom(sessionIdentifier, parameterGroupsforSession));
        }

        /// <summary>
        /// Idempotent per container identifier, so a container is never subscribed twice and each
        /// event runs its handler once.
        /// </summary>
        private void UpdateCompositeSessionContainerControllers(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (allCompositeSessionContainerControllers.ContainsKey(compositeSessionContainerController.InstanceIdentifier))
            {
                return;
            }

            allCompositeSessionContainerControllers.Add(compositeSessionContainerController.InstanceIdentifier, compositeSessionContainerController);

            compositeSessionContainerController.ErrorDefinitionsChanged += HandleCompositeSessionContainerErrorDefinitionsChanged;
            compositeSessionContainerController.CompositeSessionUnloading += HandleCompositeSessionContainerCompositeSessionUnloading;
            compositeSessionContainerController.PrimaryCompositeSessionChanged += HandleCompositeSessionContainerPrimaryCompositeSessionChanged;
        }
    }
}
