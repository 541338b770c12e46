/*
 * Backs the form that creates or edits one alarm definition, wrapping it in an
 * AlarmPropertiesItemViewModel held in ViewItem. CreateAlarmDefinition or EditAlarmDefinition must
 * run before the commands, since both commands read ViewItem. SaveAlarmCommand confirms any switch
 * to Primary source, copies the edits into the definition, then adds it to the store or moves it
 * between groups, and closes through CloseCommand. Store, session and event-definition events keep
 * the group list, parameter names and sorted event descriptions current. Disposal detaches those
 * handlers again.
 */
namespace ZenteRix.Plugins.Alarm.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Windows.Data;
    using System.Windows.Input;

    using ZenteRix.Api;
    using ZenteRix.Api.Data.Events.Interfaces;
    using ZenteRix.Api.Data.Sessions;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.Dialogs;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.Alarm.Interfaces;
    using ZenteRix.Plugins.Alarm.Models;
    using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;
    using Properties;

    internal sealed class AlarmPropertiesViewModel : ViewModelBase, IAlarmPropertiesViewModel
    {
        private readonly IAlarmDefinitionFactory alarmDefinitionFactory;
        private readonly IAlarmDefinitionStore alarmDefinitionStore;
        private readonly IAlarmGroupStore alarmGroupStore;
        private readonly IAudioService audioService;
        private readonly IDialogProvider dialogProvider;
        private readonly IEventDefinitionProvider eventDefinitionProvider;
        /// <summary>
        /// Maps event definition keys to their descriptions and is the source that
        /// EventDefinitionsView wraps and sorts.
        /// </summary>
        private readonly ObservableDictionary<int, string> eventDefinitions;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;
        private AlarmPropertiesItemViewModel viewItem;

        public AlarmPropertiesViewModel(ISessionService sessionService, IAlarmGroupStore alarmGroupStore, IAlarmDefinitionStore alarmDefinitionStore,
            IAlarmDefinitionFactory alarmDefinitionFactory, IAudioService audioService, IDialogProvider dialogProvider, 
            IEventDefinitionProvider eventDefinitionProvider, IDispatcherSchedulerProvider schedulerProvider)
        {
            this.sessionService = sessionService;
            this.alarmGroupStore = alarmGroupStore;
            this.alarmDefinitionStore = alarmDefinitionStore;
            this.alarmDefinitionFactory = alarmDefinitionFactory;
            this.audioService = audioService;
            this.dialogProvider = dialogProvider;
            this.eventDefinitionProvider = eventDefinitionProvider;
            this.schedulerProvider = schedulerProvider;

            // The fill is scheduled on the dispatcher, so the view can be created before any
            // entries arrive and will pick them up when they do.
            this.eventDefinitions = new ObservableDictionary<int, string>();
            this.UpdateEventDefinitionList();
            this.EventDefinitionsView = CollectionViewSource.GetDefaultView(eventDefinitions);
            // Sorting on "Value" orders the list by description text rather than by the integer
            // key.
            this.EventDefinitionsView.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));

            this.InitialiseCommands();
            // Commands are built before the handlers are attached, so any handler that runs finds
            // SaveAlarmCommand and TestAudioCommand already set.
            this.SubscribeToEvents();
        }

        /// <summary>
        /// The sequence is lazy and re-reads the store on each enumeration, so raising a change
        /// notification for AlarmGroups is enough to refresh bindings.
        /// </summary>
        public IEnumerable<AlarmGroup> AlarmGroups => this.alarmGroupStore.Elements.Select(x => x);

        /// <summary>
        /// Flattens parameter identifiers from every composite session controller, drops duplicates
        /// and sorts them; for example, {B, A} and {B, C} give A, B, C.
        /// </summary>
        public IEnumerable<string> AvailableParameterNames => this.sessionService.CompositeSessionContainerControllers.SelectMany(s => s.Parameters)
            .Select(p => p.Identifier).Distinct().OrderBy(s => s);

        public ICommand CloseCommand { get; set; }

        public ICollectionView EventDefinitionsView { get; }

        public ICommand SaveAlarmCommand { get; private set; }

        public ICommand TestAudioCommand { get; private set; }

        public AlarmPropertiesItemViewModel ViewItem
        {
            get { return this.viewItem; }
            set
            {
                // Assigning the current item again raises no change notification.
                if (this.viewItem == value) return;
                this.viewItem = value;
                this.NotifyPropertyChanged();
            }
        }

        public void CreateAlarmDefinition(AlarmGroup alarmGroup)
        {
            if (alarmGroup == null)
            {
                throw new ArgumentNullException(nameof(alarmGroup));
            }

            var alarmDefinition = this.alarmDefinitionFactory.Create(alarmGroup);
            // New = true makes a later save add the definition to the store instead of treating it
            // as a group move.
            this.ViewItem = new AlarmPropertiesItemViewModel(alarmDefinition) {New = true};
        }

        public void EditAlarmDefinition(AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition == null)
            {
                throw new ArgumentNullException(nameof(alarmDefinition));
            }

            // With New = false, saving writes the edits back and only touches the stores when the
            // group has changed.
            this.ViewItem = new AlarmPropertiesItemViewModel(alarmDefinition) {New = false};
        }

        protected override void OnDisposeManagedResources()
        {
            // Detaches from the long-lived stores and services so they no longer call into this
            // disposed instance.
            this.UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }

        private void HandleEventDefinitionProviderHandleEventDefinitionsChanged(object sender, EventArgs e)
        {
            this.UpdateEventDefinitionList();
        }

        private void InitialiseCommands()
        {
            this.SaveAlarmCommand = new DelegateCommand(() =>
                {
                    var d = this.viewItem.AlarmDefinition;
                    // Captured before SyncToDefinition runs, so a group change can be detected by
                    // comparing it with d.GroupGuid afterwards.
                    var previousGroupGuid = d.GroupGuid;

                    // Looks up the group chosen in the form, which is not yet written to the
                    // definition; if none matches, the save stops and the window stays open.
                    var group = this.alarmGroupStore.Elements.FirstOrDefault(x => x.Guid == this.ViewItem.GroupGuid);
                    if (group == null)
                    {
                        return;
                    }

                    //if we are attempting to move a primary definition into an external group, we need to warn the user
                    if (group.AlarmSource != AlarmSourceType.Primary)
                    {
                        if (this.dialogProvider.ShowYesNoMessageBox(Resources.AddDefinitionToExternalGroupWarning) != DialogResult.Yes)
                        {
                            return;
                        }

                        // The group is switched to Primary before the definition's own check, so
                        // declining the second prompt still leaves the group marked Primary.
                        group.AlarmSource = AlarmSourceType.Primary;
                    }

                    //if we are saving to an external definition, we need to warn the user
                    if (d.AlarmSource != AlarmSourceType.Primary)
                    {
                        if (this.dialogProvider.ShowYesNoMessageBox(Resources.SaveChangesToExternalAlarmDefinitionWarning) != DialogResult.Yes)
                        {
                            return;
                        }

                        d.AlarmSource = AlarmSourceType.Primary;
                    }

                    // The Primary checks run before this call, so declining either prompt returns
                    // before the form's edits reach the definition.
                    this.ViewItem.SyncToDefinition();

                    if (this.viewItem.New)
                    {
                        // New is cleared before Add, so pressing save again on the same item does
                        // not add the definition a second time.
                        this.viewItem.New = false;
                        this.alarmDefinitionStore.Add(d);
                    }
                    else
                    {
                        if (previousGroupGuid != d.GroupGuid)
                        {
                            // An empty previous GUID means the definition had no group, so there
                            // is nothing to remove it from.
                            if (previousGroupGuid != Guid.Empty)
                            {
                                var group1 = this.alarmGroupStore.Elements.FirstOrDefault(x => x.Guid == previousGroupGuid);
                                group1?.RemoveAlarmDefinition(d);
                            }

                            group.AddAlarmDefinition(d);

                            // The old group GUID is passed so the store can update its record of
                            // the definition's former group.
                            this.alarmDefinitionStore.UpdateAlarmDefinitionGroup(d, previousGroupGuid);
                        }
                    }

                    this.CloseCommand?.Execute(null);
                },
                () => this.ViewItem.GroupGuid != Guid.Empty);

            this.TestAudioCommand = new DelegateCommand(() =>
            {
                // Audio warning types other than TextToSpeech and SoundEffect play nothing.
                switch (this.ViewItem.AudioWarningType)
                {
                    case AudioWarningType.TextToSpeech:
                        this.audioService.PlayTextToSpeech(this.viewItem.AlarmDefinition.Guid,
                            string.IsNullOrWhiteSpace(this.viewItem.Comment) ? "Alarm comment will be played" : this.viewItem.Comment);
                        break;
                    case AudioWarningType.SoundEffect:
                        this.audioService.PlaySoundEffect();
                        break;
                }
            });
        }


        private void OnAlarmDefinitionRemoved(object sender, AlarmDefinition alarmDefinition)
        {
            // Closes the form when the definition being edited is deleted elsewhere, so a save
            // cannot act on a removed definition.
            if (alarmDefinition.Equals(this.ViewItem.AlarmDefinition))
            {
                this.CloseCommand?.Execute(null);
            }
        }

        private void OnAlarmGroupAdded(object sender, AlarmGroup alarmGroup)
        {
            // Only the property name is raised; bindings re-enumerate AlarmGroups and see the
            // added group.
            this.NotifyPropertyChanged("AlarmGroups");
        }

        private void OnAlarmGroupRemoved(object sender, AlarmGroup signalData)
        {
            this.NotifyPropertyChanged("AlarmGroups");
        }

        private void SessionServiceOnCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs compositeSessionControllerEventArgs)
        {
            this.NotifyPropertyChanged("AvailableParameterNames");
        }

        private void SubscribeToEvents()
        {
            this.sessionService.CompositeSessionParametersChanged += this.SessionServiceOnCompositeSessionParametersChanged;
            this.alarmGroupStore.ElementAdded += this.OnAlarmGroupAdded;
            this.alarmGroupStore.ElementRemoved += this.OnAlarmGroupRemoved;
            this.alarmDefinitionStore.ElementRemoved += this.OnAlarmDefinitionRemoved;
            this.eventDefinitionProvider.EventDefinitionsChanged += this.HandleEventDefinitionProviderHandleEventDefinitionsChanged;
        }

        private void UnsubscribeFromEvents()
        {
            this.sessionService.CompositeSessionParametersChanged -= this.SessionServiceOnCompositeSessionParametersChanged;
            this.alarmGroupStore.ElementAdded -= this.OnAlarmGroupAdded;
            this.alarmGroupStore.ElementRemoved -= this.OnAlarmGroupRemoved;
            this.alarmDefinitionStore.ElementRemoved -= this.OnAlarmDefinitionRemoved;
            this.eventDefinitionProvider.EventDefinitionsChanged -= this.HandleEventDefinitionProviderHandleEventDefinitionsChanged;
        }

        private void UpdateEventDefinitionList()
        {
            // Read and projected on the calling thread, so the scheduled action only copies an
            // already built description map.
            var eventDefinitions = this.eventDefinitionProvider.GetAllEventDefinitions();

            // Load into ObservableDictionary on the Dispatcher thread due to data binding
            var eventDescriptions = eventDefinitions.ToDictionary(x => x.Key, x => x.Value.Description);

            this.schedulerProvider.Dispatcher.Schedule(() =>
            {
                this.eventDefinitions.AddOrUpdateRange(eventDescriptions);
            });
        }
    }
}
