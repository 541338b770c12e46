/*
 * Presents alarm groups and their alarm definitions as an editable tree, keeping a dictionary of
 * group view items keyed by group Guid in step with the group, definition and alarm info stores.
 * The constructor builds the commands and schedules the initial fill on the dispatcher; store
 * events are subscribed only after that fill, and most handlers queue their changes to the view
 * items onto the dispatcher. Commands either send signals on the signal bus to open property
 * editors, or confirm with a yes/no dialog and then change a store on a background task, whose
 * events then flow back through the handlers. A tri-state "all groups" flag is derived from the
 * groups' Enabled values and, when set to true or false, is pushed down to every group.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Plugins.Alarm.Signal;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZenteRix.Plugins.Alarm.ViewModels
{
	internal sealed class AlarmEditorViewModel : ViewModelBase, IAlarmEditorViewModel
	{
		private readonly IAlarmConfigurationService alarmConfigurationService;
		private readonly IAlarmDefinitionStore alarmDefinitionStore;
		private readonly IAlarmGroupFactory alarmGroupFactory;
		private readonly IAlarmGroupStore alarmGroupStore;
		private readonly IAlarmInfoStore alarmInfoStore;
		private readonly IAlarmService alarmService;
		private readonly IDialogProvider dialogProvider;
		private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
		private readonly ISignalBus signalBus;
		/// <summary>
		/// Set while AllGroupsSelected pushes its value to the groups, so that assignments to
		/// AllGroupsSelected during that push are ignored instead of re-entering the setter.
		/// </summary>
		private bool allGroupsSelectedReEntryCheck = false;
		/// <summary>
		/// Tri-state: true or false when every group agrees, null when groups differ or a group has
		/// no Enabled value.
		/// </summary>
		private bool? allGroupsSelected = false;
		private AlarmEditorGroupItemViewModel selectedAlarmEditorGroupViewItem = null;

		public AlarmEditorViewModel(ISignalBus signalBus, IDialogProvider dialogProvider,
			IDispatcherSchedulerProvider dispatcherSchedulerProvider,
			IAlarmConfigurationService alarmConfigurationService,
			IAlarmDefinitionStore alarmDefinitionStore,
			IAlarmGroupStore alarmGroupStore,
			IAlarmGroupFactory alarmGroupFactory,
			IAlarmInfoStore alarmInfoStore,
			IAlarmService alarmService)
		{
			this.alarmConfigurationService = alarmConfigurationService;
			this.signalBus = signalBus;
			this.dialogProvider = dialogProvider;
			this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
			this.alarmDefinitionStore = alarmDefinitionStore;
			this.alarmGroupStore = alarmGroupStore;
			this.alarmGroupFactory = alarmGroupFactory;
			this.alarmInfoStore = alarmInfoStore;
			this.alarmService = alarmService;

			// GroupViewItems must exist before InitialiseDefinitions runs, because the scheduled
			// fill and every later handler index into it.
			this.GroupViewItems = new ObservableDictionary<Guid, AlarmEditorGroupItemViewModel>();
			this.InitialiseCommands();
			this.InitialiseDefinitions();
		}

		public bool? AllGroupsSelected
		{
			get => allGroupsSelected;
			set
			{
				// While the flag is set, the assignment is dropped entirely, not just the push to
				// the groups.
				if (!allGroupsSelectedReEntryCheck)
				{
					if (SetProperty(ref allGroupsSelected, value))
					{
						if (!allGroupsSelectedReEntryCheck)
						{
							// The flag stays set only for the push, so assigning null stores null
							// but UpdateGroupsEnabledState leaves the groups unchanged.
							allGroupsSelectedReEntryCheck = true;
							UpdateGroupsEnabledState();
							allGroupsSelectedReEntryCheck = false;
						}
					}
				}
			}
		}

		public ICommand CreateNewAlarmCommand { get; private set; }

		public ICommand CreateNewGroupCommand { get; private set; }

		public ICommand DeleteAlarmCommand { get; private set; }

		public ICommand DeleteGroupCommand { get; private set; }

		public ICommand EditAlarmCommand { get; private set; }

		public ICommand EditGroupCommand { get; private set; }

		public EvaluationMode EvaluationMode
		{
			// The mode is held by the configuration service, not by this view model.
			get => alarmConfigurationService.EvaluationMode;
			set
			{
				// On a change, the new mode is copied to every group and alarm view item, and
				// AllGroupsSelected is recomputed, before the change is notified.
				if (alarmConfigurationService.EvaluationMode != value)
				{
					alarmConfigurationService.EvaluationMode = value;
					UpdateItemEvaluationModes(value);
					NotifyPropertyChanged(nameof(EvaluationMode));
				}
			}
		}

		public ObservableDictionary<Guid, AlarmEditorGroupItemViewModel> GroupViewItems { get; }

		public ICommand ManualRunForCurrentTimeRangeCommand { get; private set; }

		public ICommand ManualRunForSessionCommand { get; private set; }

		public ICommand ManualRunFromCursorToEndCommand { get; private set; }

		public ICommand OpenAlarmPropertiesCommand { get; private set; }

		public ICommand OpenGroupPropertiesCommand { get; private set; }

		public AlarmEditorGroupItemViewModel SelectedAlarmEditorGroupViewItem
		{
			get => selectedAlarmEditorGroupViewItem;
			set => SetProperty(ref selectedAlarmEditorGroupViewItem, value);
		}

		public ICommand SelectionChangedCommand { get; private set; }

		/// <summary>
		/// Used as CanExecute for OpenAlarmPropertiesCommand; the group must be non-null before its
		/// selected alarm is read.
		/// </summary>
		private bool IsAlarmEditorAlarmViewItemSelected => SelectedAlarmEditorGroupViewItem != null
			&& SelectedAlarmEditorGroupViewItem.SelectedAlarmEditorAlarmViewItem != null;

		private bool IsAlarmEditorGroupViewItemSelected => SelectedAlarmEditorGroupViewItem != null;

		/// <summary>
		/// Walks every group's Enabled value and returns early on the first null Enabled, or as
		/// soon as both true and false have been seen. For example, {true, true} gives true,
		/// {false} gives false, {true, false} gives null, and {true, null} gives null. With no
		/// groups, neither flag is set, so the result is false.
		/// </summary>
		public bool? DetermineAllGroupsSelectedCheckState()
		{
			bool trueExists = false;
			bool falseExists = false;
			foreach (KeyValuePair<Guid, AlarmEditorGroupItemViewModel> item in GroupViewItems)
			{
				if (item.Value.Enabled.HasValue)
				{
					if (item.Value.Enabled.Value)
					{
						trueExists = true;
					}
					else
					{
						falseExists = true;
					}

					if (trueExists && falseExists)
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}

			return trueExists;
		}

		protected override void OnDisposeManagedResources()
		{
			// Unsubscribing detaches this view model from the store events and from its own
			// collection.
			this.UnsubscribeFromEvents();
			base.OnDisposeManagedResources();
		}

		private void AddAlarmDefinitionViewItem(AlarmDefinition alarmDefinition)
		{
			// The return value is ignored; when no info is found and alarmInfo is left null, the
			// build status falls back to Unknown.
			this.alarmInfoStore.TryGetByAlarmDefinition(alarmDefinition, out AlarmInfo alarmInfo);
			// The definition's group must already have a view item in GroupViewItems, which is why
			// the initial fill adds groups before definitions.
			AlarmEditorAlarmItemViewModel alarm = new AlarmEditorAlarmItemViewModel(alarmDefinition, GroupViewItems[alarmDefinition.GroupGuid])
			{
				EvaluationMode = EvaluationMode,
				BuildStatus = alarmInfo?.BuildStatus ?? AlarmBuildStatus.Unknown
			};

			GroupViewItems[alarm.AlarmDefinition.GroupGuid].AlarmViewItems.Add(alarm);
		}

		private void AddAlarmGroupToDisplayList(AlarmGroup group)
		{
			// Each group view item gets the current evaluation mode and a reference back to this
			// view model.
			AlarmEditorGroupItemViewModel viewItem = new AlarmEditorGroupItemViewModel(group, this) { EvaluationMode = EvaluationMode };
			GroupViewItems.Add(viewItem.GroupId, viewItem);
			viewItem.SubscribeToEvents();
			// Each added group becomes the selection, so after the initial fill the last group
			// read from the store is selected.
			SelectedAlarmEditorGroupViewItem = viewItem;
		}

		private void EvaluateGroupsCheckStates()
		{
			foreach (var item in GroupViewItems)
			{
				// Runs after the definitions are added, so each group can set its check state from
				// the alarms it now holds.
				item.Value.DetermineAllAlarmsSelected();
			}
		}

		private void GroupViewItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) =>
			AllGroupsSelected = DetermineAllGroupsSelectedCheckState();

		private void InitialiseAlarmDefinitionViewItems()
		{
			foreach (AlarmDefinition alarmDefinition in alarmDefinitionStore.Elements)
			{
				AddAlarmDefinitionViewItem(alarmDefinition);
			}
		}

		private void InitialiseAlarmGroupViewItems()
		{
			// AllGroupsSelected is set explicitly below, because the CollectionChanged handler is
			// not yet subscribed during the initial fill.
			GroupViewItems.Clear();

			foreach (AlarmGroup group in alarmGroupStore.Elements)
			{
				AddAlarmGroupToDisplayList(group);
			}

			AllGroupsSelected = DetermineAllGroupsSelectedCheckState();
		}

		private void InitialiseCommands()
		{
			OpenGroupPropertiesCommand = new DelegateCommand(
				OnOpenGroupProperties,
				() => IsAlarmEditorGroupViewItemSelected);

			OpenAlarmPropertiesCommand = new DelegateCommand(
				OnOpenAlarmProperties,
				() => IsAlarmEditorAlarmViewItemSelected);

			CreateNewAlarmCommand = new DelegateCommand(
				() =>
				{
					// CanExecute guarantees a selected group before this runs.
					AlarmGroup parentGroup = SelectedAlarmEditorGroupViewItem.AlarmGroup;

					// Adding an alarm to a group whose source is not Primary needs confirmation,
					// and confirming changes the group's source to Primary before the editor
					// opens.
					if (parentGroup.AlarmSource != AlarmSourceType.Primary)
					{
						DialogResult result = dialogProvider.ShowYesNoMessageBox(Resources.AddNewGroupToExternalGroupWarning);

						if (result != DialogResult.Yes)
						{
							return; // User did not confirm positive result
						}
						else
						{
							parentGroup.AlarmSource = AlarmSourceType.Primary;
						}
					}

					signalBus.SendAsync<OpenAlarmPropertiesEditor>(
						new OpenAlarmPropertiesEditor(new OpenAlarmPropertiesEditorData(parentGroup)));
				},
				() => SelectedAlarmEditorGroupViewItem != null);

			ManualRunForSessionCommand = new DelegateCommand(
				() =>
				{
					// Runs are enqueued on a thread-pool task so the command returns without
					// waiting for the alarm service.
					Task.Run(() => alarmService.EnqueueAlarmRun(ManualAlarmRunMethod.Session));
				});

			ManualRunForCurrentTimeRangeCommand = new DelegateCommand(
				() =>
				{
					Task.Run(() => alarmService.EnqueueAlarmRun(ManualAlarmRunMethod.CurrentTimeBase));
				});

			ManualRunFromCursorToEndCommand = new DelegateCommand(
				() =>
				{
					Task.Run(() => alarmService.EnqueueAlarmRun(ManualAlarmRunMethod.FromCursorToEnd));
				});

			Action<AlarmDefinition> deleteAlarm = (AlarmDefinition alarmDefinition) =>
			{
				DialogResult result = dialogProvider.ShowYesNoMessageBox(
					String.Format(Resources.DeleteWarningText, Resources.AlarmFriendlyName.ToLowerInvariant(), alarmDefinition.Name));

				if (result != DialogResult.Yes)
				{
					return; // User did not confirm deletion
				}
				else
				{
					// Only the store is changed here; the view item is removed later by
					// OnAlarmDefinitionRemoved when the store raises ElementRemoved.
					Task.Run(() =>
					{
						alarmDefinitionStore.Remove(alarmDefinition);
					});
				}
			};

			Action<AlarmGroup> deleteGroup = (AlarmGroup alarmGroup) =>
			{
				DialogResult result = dialogProvider.ShowYesNoMessageBox(
					String.Format(Resources.DeleteWarningText, Resources.GroupFriendlyName.ToLowerInvariant(), alarmGroup.Name));

				if (result != DialogResult.Yes)
				{
					return; // User did not confirm deletion
				}
				else
				{
					Task.Run(() =>
					{
						// The group's view item is removed later by OnAlarmGroupRemoved when the
						// store raises ElementRemoved.
						alarmGroupStore.Remove(alarmGroup);
					});
				}
			};

			DeleteAlarmCommand = new DelegateCommand<AlarmEditorAlarmItemViewModel>(
					(AlarmEditorAlarmItemViewModel item) =>
					{
						// A null command parameter, such as when no alarm row is selected, makes
						// the command do nothing.
						if (item == null)
						{
							return;
						}

						deleteAlarm(item.AlarmDefinition);
					});

			DeleteGroupCommand = new DelegateCommand<KeyValuePair<Guid, AlarmEditorGroupItemViewModel>>(
				(KeyValuePair<Guid, AlarmEditorGroupItemViewModel> item) =>
				{
					// A default KeyValuePair has a null Value, so an empty parameter makes the
					// command do nothing.
					if (item.Value == null)
					{
						return;
					}

					deleteGroup(item.Value.AlarmGroup);
				});

			EditAlarmCommand = new DelegateCommand<AlarmEditorAlarmItemViewModel>(
				(AlarmEditorAlarmItemViewModel item) =>
				{
					if (item == null)
					{
						return;
					}

					signalBus.SendAsync<OpenAlarmPropertiesEditor>(
						new OpenAlarmPropertiesEditor(new OpenAlarmPropertiesEditorData(item.AlarmDefinition)));
				});

			EditGroupCommand = new DelegateCommand<KeyValuePair<Guid, AlarmEditorGroupItemViewModel>>(
				(KeyValuePair<Guid, AlarmEditorGroupItemViewModel> item) =>
				{
					if (item.Value == null)
					{
						return;
					}

					signalBus.SendAsync<OpenGroupPropertiesEditor>(
						new OpenGroupPropertiesEditor(item.Value.AlarmGroup));
				});

			CreateNewGroupCommand = new DelegateCommand(
				() =>
				{
					// The new group reaches the view through the store's ElementAdded event, which
					// adds its view item and selects it.
					Task.Run(() =>
					{
						AlarmGroup newGroup = this.alarmGroupFactory.Create();
						this.alarmGroupStore.Add(newGroup);
					});
				});
		}

		private void InitialiseDefinitions()
		{
			// The returned IDisposable is discarded, so the scheduled fill cannot be cancelled.
			// Its steps run in order: groups, then definitions (which need their groups), then the
			// check states, and subscribing comes last, so store events raised during the fill are
			// not handled.
			IDisposable _ = this.dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
			{
				this.InitialiseAlarmGroupViewItems();
				this.InitialiseAlarmDefinitionViewItems();
				this.EvaluateGroupsCheckStates();
				this.SubscribeToEvents();
			});
		}

		private void OnAlarmDefinitionAdded(object sender, AlarmDefinition alarmDefinition)
		{
			this.OnAlarmDefinitionAddedOrLoaded(alarmDefinition);
		}

		/// <summary>
		/// Added and Loaded definitions are handled the same way: the view item is built on the
		/// dispatcher.
		/// </summary>
		private void OnAlarmDefinitionAddedOrLoaded(AlarmDefinition alarmDefinition)
		{
			IDisposable _ = dispatcherSchedulerProvider.Dispatcher.Schedule(
				() =>
				{
					this.AddAlarmDefinitionViewItem(alarmDefinition);
				});
		}

		private void OnAlarmDefinitionGroupChanged(object sender, AlarmGroupChangedEventArgs args)
		{
			IDisposable _ = dispatcherSchedulerProvider.Dispatcher.Schedule(
				() =>
				{
					// The definition's group Guid already holds its new group; the previous Guid
					// is needed to find the old view item.
					UpdateAlarmDefinitionGroupId(args.AlarmDefinition, args.PreviousGroupId);
				});
		}

		private void OnAlarmDefinitionLoaded(object sender, AlarmDefinition alarmDefinition)
		{
			this.OnAlarmDefinitionAddedOrLoaded(alarmDefinition);
		}

		private void OnAlarmDefinitionRemoved(object sender, AlarmDefinition alarmDefinition)
		{
			// Every group is searched for the definition's view item. The lookup runs on the
			// event's thread and the removal runs on the dispatcher.
			AlarmEditorGroupItemViewModel? groupViewItem = GroupViewItems.Select(g => g.Value).FirstOrDefault(g => g.AlarmViewItems.Any(x => x.AlarmDefinition.Guid == alarmDefinition.Guid));
			AlarmEditorAlarmItemViewModel? alarmViewItem = groupViewItem?.AlarmViewItems.FirstOrDefault(x => x.AlarmDefinition.Guid == alarmDefinition.Guid);

			// When the definition has no view item in any group, nothing is scheduled.
			if (alarmViewItem == null)
			{
				return;
			}

			IDisposable _ = this.dispatcherSchedulerProvider.Dispatcher.Schedule(
				() =>
				{
					// The view item is removed from the group where it was found.
					if (groupViewItem != null)
					{
						groupViewItem.AlarmViewItems.Remove(alarmViewItem);
					}
				});
		}

		private void OnAlarmGroupRemoved(object sender, AlarmGroup signalData)
		{
			// Groups are matched with == against the removed group; when none matches,
			// FirstOrDefault yields a default pair with a null Value.
			KeyValuePair<Guid, AlarmEditorGroupItemViewModel> groupViewItem = GroupViewItems.FirstOrDefault(x => x.Value.AlarmGroup == signalData);
			if (groupViewItem.Value == null)
			{
				return;
			}

			// The selection is cleared and the group's subscriptions are dropped on the event's
			// thread; only the dictionary removal is queued on the dispatcher.
			if (groupViewItem.Value == SelectedAlarmEditorGroupViewItem)
			{
				SelectedAlarmEditorGroupViewItem = null;
			}

			groupViewItem.Value.UnsubscribeFromEvents();

			IDisposable _ =
				this.dispatcherSchedulerProvider.Dispatcher.Schedule(
				() =>
				{
					GroupViewItems.Remove(groupViewItem.Key);
				});
		}

		private void OnBuildStatusChanged(object sender, AlarmInfo alarmInfo)
		{
			// The build status is updated on the thread that raised the event, without going
			// through the dispatcher.
			this.SetAlarmDefinitionBuildStatus(alarmInfo.AlarmDefinition, alarmInfo.BuildStatus);
		}

		private void OnGroupAdded(object sender, AlarmGroup alarmGroup)
		{
			this.OnGroupAddedOrLoaded(alarmGroup);
		}

		private void OnGroupAddedOrLoaded(AlarmGroup alarmGroup)
		{
			IDisposable _ = this.dispatcherSchedulerProvider.Dispatcher.Schedule(() =>
			{
				AddAlarmGroupToDisplayList(alarmGroup);
			});
		}

		private void OnGroupLoaded(object sender, AlarmGroup alarmGroup)
		{
			this.OnGroupAddedOrLoaded(alarmGroup);
		}

		private void OnOpenAlarmProperties()
		{
			this.signalBus.SendAsync<OpenAlarmPropertiesEditor>(
				new OpenAlarmPropertiesEditor(new OpenAlarmPropertiesEditorData(SelectedAlarmEditorGroupViewItem.SelectedAlarmEditorAlarmViewItem.AlarmDefinition)));
		}

		private void OnOpenGroupProperties()
		{
			this.signalBus.SendAsync<OpenGroupPropertiesEditor>(
				new OpenGroupPropertiesEditor(SelectedAlarmEditorGroupViewItem.AlarmGroup));
		}

		private void SetAlarmDefinitionBuildStatus(AlarmDefinition definition, AlarmBuildStatus status)
		{
			// The group is found by the definition's GroupGuid, and only the first alarm item with
			// a matching definition Guid is updated; when no group matches, nothing changes.
			if (GroupViewItems.TryGetValue(definition.GroupGuid, out AlarmEditorGroupItemViewModel? groupViewItem))
			{
				foreach (var item in groupViewItem.AlarmViewItems)
				{
					if (item.AlarmDefinition.Guid == definition.Guid)
					{
						item.BuildStatus = status;
						break;
					}
				}
			}
		}

		private void SubscribeToEvents()
		{
			// Each handler added here is removed in UnsubscribeFromEvents, which must stay in step
			// with this list.
			this.GroupViewItems.CollectionChanged += this.GroupViewItemsCollectionChanged;

			this.alarmDefinitionStore.ElementLoaded += OnAlarmDefinitionLoaded;
			this.alarmDefinitionStore.ElementAdded += OnAlarmDefinitionAdded;
			this.alarmDefinitionStore.ElementRemoved += OnAlarmDefinitionRemoved;
			this.alarmDefinitionStore.ElementGroupChanged += OnAlarmDefinitionGroupChanged;

			this.alarmGroupStore.ElementLoaded += OnGroupLoaded;
			this.alarmGroupStore.ElementAdded += OnGroupAdded;
			this.alarmGroupStore.ElementRemoved += OnAlarmGroupRemoved;

			this.alarmInfoStore.BuildStatusChanged += OnBuildStatusChanged;
		}

		private void UnsubscribeFromEvents()
		{
			this.GroupViewItems.CollectionChanged -= this.GroupViewItemsCollectionChanged;

			this.alarmDefinitionStore.ElementLoaded -= this.OnAlarmDefinitionLoaded;
			this.alarmDefinitionStore.ElementAdded -= this.OnAlarmDefinitionAdded;
			this.alarmDefinitionStore.ElementRemoved -= this.OnAlarmDefinitionRemoved;
			this.alarmDefinitionStore.ElementGroupChanged -= this.OnAlarmDefinitionGroupChanged;

			this.alarmGroupStore.ElementLoaded -= OnGroupLoaded;
			this.alarmGroupStore.ElementAdded -= OnGroupAdded;
			this.alarmGroupStore.ElementRemoved -= this.OnAlarmGroupRemoved;

			this.alarmInfoStore.BuildStatusChanged -= OnBuildStatusChanged;
		}

		private void UpdateAlarmDefinitionGroupId(AlarmDefinition alarmDefinition, Guid previousGroupId)
		{
			// Guid.Empty as the previous group means there is no old view item to remove, so the
			// definition is only added.
			if (previousGroupId != Guid.Empty)
			{
				// The previous group must still have a view item, because the dictionary indexer
				// is used without a check.
				AlarmEditorAlarmItemViewModel? alarmViewItem = GroupViewItems[previousGroupId]
					.AlarmViewItems
					.FirstOrDefault(x => x.AlarmDefinition.Equals(alarmDefinition));

				if (alarmViewItem != null)
				{
					GroupViewItems[previousGroupId].AlarmViewItems.Remove(alarmViewItem);
				}
			}

			// Adds the view item under the definition's current GroupGuid, which completes the
			// move between groups.
			AddAlarmDefinitionViewItem(alarmDefinition);
		}

		private void UpdateGroupsEnabledState()
		{
			// A null state means the groups differ, so there is no single value to push to them.
			if (!AllGroupsSelected.HasValue)
			{
				return;
			}

			foreach (var item in GroupViewItems)
			{
				// Every group receives the same value; for example, ticking "all" while
				// AllGroupsSelected is false sets each group's Enabled to true.
				item.Value.Enabled = AllGroupsSelected;
			}
		}

		private void UpdateItemEvaluationModes(EvaluationMode mode)
		{
			foreach (var item in GroupViewItems)
			{
				item.Value.EvaluationMode = mode;

				foreach (var alarmItem in item.Value.AlarmViewItems)
				{
					alarmItem.EvaluationMode = mode;
				}
			}

			// Recomputed after the modes are copied so the tri-state reflects the groups' Enabled
			// values at that point.
			AllGroupsSelected = DetermineAllGroupsSelectedCheckState();
		}
	}
}
