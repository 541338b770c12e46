/*
 * Backs the waveform display settings page. It reads each setting from the waveform configuration
 * service into fields, shows them through bindable properties, and writes a changed value back to
 * the service from the setter. The event-tracking picker list is rebuilt at construction and on
 * every EventDefinitionsChanged from the event definition provider. Each rebuild merges the
 * current descriptions with those already listed and queues the collection change on the
 * dispatcher. The subscription made in the constructor is removed when managed resources are
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using System.Reactive.Concurrency;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed class WaveformConfigurationViewModel : ConfigurationViewModelBase
    {
        private readonly IEventDefinitionProvider eventDefinitionProvider;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IWaveformConfigurationService waveformConfigurationService;
        /// <summary>
        /// Keeps the text shown in the picker as given, while the service is handed its converted
        /// id.
        /// </summary>
        private string eventTrackingDefinition;
        private bool hideWindowsCursorWhenDraggingWaveformCursor;
        private bool isGridScrollingEnabled;
        private int maximumNumberOfParameters;
        private bool overrideStatisticChoiceWithRefCursor;
        private string selectedContextMenuAndKeyShortcutStatisticLevel;
        private string selectedDateNotation;

        public WaveformConfigurationViewModel(IWaveformConfigurationService waveformConfigurationService,
            IEventDefinitionProvider eventDefinitionProvider,
            IDispatcherSchedulerProvider schedulerProvider,
            IConfigurationService configurationService)
            : base(configurationService)
        {
            this.waveformConfigurationService = waveformConfigurationService;
            this.eventDefinitionProvider = eventDefinitionProvider;
            this.schedulerProvider = schedulerProvider;

            // Must exist before UpdateEventDefinitionList runs below, because that method unions
            // with it and Enumerable.Union throws on a null source.
            AllEventDefinitions = new DeferredNotificationObservableCollection<string>();

            // Subscribing before the first list build means a change raised from this point on
            // also rebuilds the list.
            SubscribeToEvents();
            UpdateEventDefinitionList();

            LoadedCommand               = new DelegateCommand(ExecuteLoadedCommand);
			// Entries are enum names, the same ToString form that LoadConfiguration stores, so the
			// selected string matches one of these items.
			ContextMenuAndKeyShortcutStatisticLevels = new List<string>
			    {StatisticLevel.ParameterSet.ToString(), StatisticLevel.PrimarySession.ToString(), StatisticLevel.AllSessions.ToString()};
            DateNotations = new List<string> { DateNotation.DayNumber.ToString(), DateNotation.Date.ToString() };
            Initialise();
        }

        #region Public Properties

        public DeferredNotificationObservableCollection<string> AllEventDefinitions { get; private set; }

        public List<string> ContextMenuAndKeyShortcutStatisticLevels { get; }
        
        public List<string> DateNotations { get; }

        public string EventTrackingDefinition
        {
            get { return this.eventTrackingDefinition; }
            // Unlike the other setters, this one forwards to the service on every assignment, even
            // an unchanged one, and does so before the field is updated and PropertyChanged is
            // raised.
            set
            {
                waveformConfigurationService.SetEventTrackingDefinition(value.ConvertDefinitionToId());
                this.SetProperty(ref this.eventTrackingDefinition, value, nameof(EventTrackingDefinition));
            }
        }

        public bool HideWindowsCursorWhenDraggingWaveformCursor
        {
            get { return this.hideWindowsCursorWhenDraggingWaveformCursor; }
            set
            {
                // The service is written only when SetProperty reports a change, so assigning the
                // current value causes no write; the setters below follow the same pattern.
                if (this.SetProperty(ref this.hideWindowsCursorWhenDraggingWaveformCursor, value, nameof(this.HideWindowsCursorWhenDraggingWaveformCursor)))
                {
                    waveformConfigurationService.SetHideCursorWhenDraggingWaveformCursor(this.hideWindowsCursorWhenDraggingWaveformCursor);
                }
            }
        }

        public bool IsGridScrollingEnabled
        {
            get { return this.isGridScrollingEnabled; }
            set
            {
                if(this.SetProperty(ref this.isGridScrollingEnabled, value, nameof(this.IsGridScrollingEnabled)))
                {
                    waveformConfigurationService.SetGridScrolling(this.isGridScrollingEnabled);
                }
            }
        }

        public ICommand LoadedCommand { get; }

        public int MaximumNumberOfParameters
        {
            get { return this.maximumNumberOfParameters; }
            set
            {
                if(this.SetProperty(ref this.maximumNumberOfParameters, value, nameof(this.MaximumNumberOfParameters)))
                {
                    waveformConfigurationService.SetMaximumNumberOfParameters(this.maximumNumberOfParameters);
                }
            }
        }

        public bool OverrideStatisticChoiceWithRefCursor
        {
            get { return overrideStatisticChoiceWithRefCursor; }
            set
            {
                if(SetProperty(ref overrideStatisticChoiceWithRefCursor, value, nameof(OverrideStatisticChoiceWithRefCursor)))
                {
                    waveformConfigurationService.SetOverrideContextMenuAndKeyShortcutStatisticLevel(overrideStatisticChoiceWithRefCursor);
                }
            }
        }

        public string SelectedContextMenuAndKeyShortcutStatisticLevel
        {
            get { return selectedContextMenuAndKeyShortcutStatisticLevel; }
            set
            {
                if(SetProperty(ref selectedContextMenuAndKeyShortcutStatisticLevel, value, nameof(SelectedContextMenuAndKeyShortcutStatisticLevel)))
                {
                    waveformConfigurationService.SetContextMenuAndKeyShortcutStatisticLevel(selectedContextMenuAndKeyShortcutStatisticLevel);
                }
            }
        }

        public string SelectedDateNotation
        {
            get { return selectedDateNotation; }
            set
            {
                if (SetProperty(ref selectedDateNotation, value, nameof(SelectedDateNotation)))
                {
                    waveformConfigurationService.SetDateNotation(selectedDateNotation);
                }
            }
        }
        #endregion

        #region Protected Methods
        protected override void LoadConfiguration()
        {
			// Fields are assigned directly rather than through the setters, so loading does not
			// write the same values straight back to the service; the NotifyPropertyChanged calls
			// afterwards refresh the bindings.
			this.eventTrackingDefinition                                = waveformConfigurationService.GetEventTrackingDefinition();
			this.hideWindowsCursorWhenDraggingWaveformCursor            = waveformConfigurationService.GetHideWindowsCursorWhenDraggingWaveformCursor();

            // Enum results are turned into their names so they line up with the entries of
            // ContextMenuAndKeyShortcutStatisticLevels and DateNotations.
            this.selectedContextMenuAndKeyShortcutStatisticLevel        = waveformConfigurationService.GetContextMenuAndKeyShortcutStatisticLevel().ToString();
            this.selectedDateNotation                                   = waveformConfigurationService.GetDateNotation().ToString();
            this.isGridScrollingEnabled                                 = waveformConfigurationService.GetGridScrollingEnabled();
            this.maximumNumberOfParameters                              = waveformConfigurationService.GetMaximumNumberOfParamters();
            this.overrideStatisticChoiceWithRefCursor                   = waveformConfigurationService.GetOverrideContextMenuAndKeyShortcutStatisticLevel();

            NotifyPropertyChanged(nameof(EventTrackingDefinition));
            NotifyPropertyChanged(nameof(HideWindowsCursorWhenDraggingWaveformCursor));
            NotifyPropertyChanged(nameof(SelectedContextMenuAndKeyShortcutStatisticLevel));
            NotifyPropertyChanged(nameof(SelectedDateNotation));
            NotifyPropertyChanged(nameof(IsGridScrollingEnabled));
            NotifyPropertyChanged(nameof(MaximumNumberOfParameters));
            NotifyPropertyChanged(nameof(OverrideStatisticChoiceWithRefCursor));
       }

        protected override void OnDisposeManagedResources()
        {
            // Detaching the handler stops the provider from calling into this view model after
            // disposal and drops the provider's reference to it.
            this.UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Re-reads three settings through their setters, so each calls the service only when the
        /// fetched value differs from the one already held.
        /// </summary>
        private void ExecuteLoadedCommand()
        {
            this.HideWindowsCursorWhenDraggingWaveformCursor    = waveformConfigurationService.GetHideWindowsCursorWhenDraggingWaveformCursor();
            this.IsGridScrollingEnabled                         = waveformConfigurationService.GetGridScrollingEnabled();
            this.MaximumNumberOfParameters                      = waveformConfigurationService.GetMaximumNumberOfParamters();
        }

        /// <summary>
        /// Rebuilds the whole list on any change; the sender and event args are not used.
        /// </summary>
        private void HandleEventDefinitionProviderHandleEventDefinitionsChanged(object sender, EventArgs e)
        {
            UpdateEventDefinitionList();
        }

        private void SubscribeToEvents()
        {
            this.eventDefinitionProvider.EventDefinitionsChanged += this.HandleEventDefinitionProviderHandleEventDefinitionsChanged;
        }

        private void UnsubscribeFromEvents()
        {
            this.eventDefinitionProvider.EventDefinitionsChanged -= this.HandleEventDefinitionProviderHandleEventDefinitionsChanged;
        }

        private void UpdateEventDefinitionList()
        {
            // A deferred query over the provider's current descriptions, enumerated again by each
            // use below.
            IEnumerable<string> existingEventDefinitions = eventDefinitionProvider.GetAllEventDefinitions().Values.Select(x => x.Description);
            // Union keeps descriptions already in the list, such as ones the provider has since
            // dropped, and removes duplicates. ToList fixes the result now, before the scheduled
            // action clears AllEventDefinitions; a lazy query would otherwise read that collection
            // while it is being emptied. For example, provider {B, A} with list {C, A} gives [A,
            // B, C].
            List<string> combinedEventDescriptions = existingEventDefinitions.Union(AllEventDefinitions).OrderBy(x => x).ToList();

            // Grab the existing tracking definition details
            string existingDescription = waveformConfigurationService.GetEventTrackingDefinition();
            // Matches a description equal to the stored value or whose id equals the stored value.
            string completeDescription = existingEventDefinitions.FirstOrDefault(x => x == existingDescription || x.ConvertDefinitionToId() == existingDescription);

            // This handles the case where, the definition isn't present in the definition list (due to being removed)
            completeDescription ??= existingDescription;

            // Assigning through the property sends the chosen description's converted id back to
            // the service and raises PropertyChanged, before the list itself is refreshed.
            EventTrackingDefinition = completeDescription;

            // The collection update is queued on the dispatcher scheduler rather than done inline,
            // so the bound collection changes on the dispatcher even when the event fires
            // elsewhere. The update may therefore run after this method has returned.
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                this.AllEventDefinitions.ClearAndAddRange(combinedEventDescriptions);
                // The current selection goes first, ahead of the sorted entries, so the picker
                // holds it even when the provider no longer lists it; when it is also among those
                // entries, it appears twice.
                this.AllEventDefinitions.Insert(0, completeDescription);
            });
        }
        #endregion
    }
}
