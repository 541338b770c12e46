/*
 * Presents alarm summaries from the summary service as a UI collection, and lets the user clear it
 * or move a session to an alarm's time. The constructor loads whatever the service holds now, then
 * subscribes to summary additions and to alarm definition property changes. Each of these pulls
 * the service's recently buffered summaries and appends them to the collection on the dispatcher
 * scheduler, so the collection's adds and clears happen there. Disposal removes both event
 * subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Stores;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.ViewModels
{
internal sealed class AlarmSummaryViewModel : ViewModelBase, IAlarmSummaryViewModel
{
	#region Fields

	private readonly IAlarmDefinitionStore alarmDefinitionStore;
	private readonly IAlarmSummaryService  alarmSummaryService;

	private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
	private readonly ISessionService              sessionService;

	private AlarmSummaryViewItem selectedItem;

	#endregion

	#region Constructors

	/// <summary>
	/// The current buffer is loaded before subscribing, so the first fill does not wait for an
	/// event to arrive. The commands are created last.
	/// </summary>
	public AlarmSummaryViewModel(IAlarmDefinitionStore alarmDefinitionStore, IAlarmSummaryService alarmSummaryService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ISessionService sessionService)
	{
		this.alarmDefinitionStore        = alarmDefinitionStore;
		this.alarmSummaryService         = alarmSummaryService;
		this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
		this.sessionService              = sessionService;
		AlarmSummaryViewItems = new DeferredNotificationObservableCollection<AlarmSummaryViewItem>();

		UpdateUIFromBuffer();
		SubscribeToEvents();
		InitialiseCommands();
	}

	#endregion

	#region Properties

	public DeferredNotificationObservableCollection<AlarmSummaryViewItem> AlarmSummaryViewItems { get; }

	public ICommand ClearSummaryCommand { get; private set; }

	public ICommand SelectedElementChangedCommand { get; private set; }

	public AlarmSummaryViewItem SelectedItem
	{
		get => selectedItem;
		set
		{
			// Null replaced by null, and an item equal to the current one, are both ignored, so no
			// change notification is raised for them. Equality uses the item's Equals, not
			// reference identity.
			if ((selectedItem == null && value == null) || (selectedItem != null && selectedItem.Equals(value)))
				return;
			selectedItem = value;
			NotifyPropertyChanged(nameof(SelectedItem));
		}
	}

	public void SelectItem(IAlarmTriggeredData triggeredData)
	{
		if (triggeredData == null)
		{
			SelectedItem = null;
			return;
		}

		// This matches AlarmTriggeredData by reference. If no item in the collection holds that
		// exact instance, the selection becomes null.
		SelectedItem = AlarmSummaryViewItems.FirstOrDefault(x => x.AlarmTriggeredData == triggeredData);
	}

	#endregion

	#region Methods

	protected override void OnDisposeManagedResources()
	{
		UnsubscribeFromEvents();
		base.OnDisposeManagedResources();
	}

	private void ClearUI()
	{
		// The service's summaries are cleared at once on the calling thread. The visible
		// collection is cleared later, on the dispatcher.
		alarmSummaryService.ClearAlarmSummaries();

		Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
		{
			AlarmSummaryViewItems.Clear();
		});
	}

	private void HandleAlarmDefinitionStorePropertyChanged(object sender, AlarmDefinitionPropertyChangedEventArgs e)
	{
		// Only Name and Priority are copied onto summary items; any other definition change is
		// ignored.
		if (e.PropertyName != "Name" && e.PropertyName != "Priority")
			return;

		var alarmDefinition = e.AlarmDefinition;
		// Every summary item whose AlarmGuid equals the definition's Guid gets the new values.
		// This update runs on whichever thread raised the event, not on the dispatcher.
		AlarmSummaryViewItems.Where(x => x.AlarmGuid.Equals(alarmDefinition.Guid)).ToList().ForEach(x =>
		{
			x.AlarmName = alarmDefinition.Name;
			x.Priority  = alarmDefinition.Priority;
		});
		//Force an update of the UI
		UpdateUIFromBuffer();
	}

	private void HandleAlarmSummaryServiceAlarmSummaryAdded(object sender, AlarmSummaryAddedEventArgs args)
	{
		UpdateUIFromBuffer();
	}

	private void InitialiseCommands()
	{
		ClearSummaryCommand = new DelegateCommand(ClearUI);
		SelectedElementChangedCommand = new DelegateCommand<AlarmSummaryViewItem>(item =>
		{
			if (item != null)
			{
				// The container is found first and then the session inside it, both by instance
				// identifier. If either is missing, nothing happens. Otherwise the session is
				// moved to the item's TimeNS.
				var compositeSessionContainerController = sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier == item.CompositeSessionContainerIdentifier);
				var compositeSessionController          = compositeSessionContainerController?.CompositeSessions.FirstOrDefault(x => x.InstanceIdentifier == item.CompositeSessionInstanceIdentifier);
				compositeSessionController?.SetPoint(item.TimeNS, false);
			}
		});
	}

	private void SubscribeToEvents()
	{
		alarmSummaryService.AlarmSummaryAdded += HandleAlarmSummaryServiceAlarmSummaryAdded;
		alarmDefinitionStore.PropertyChanged  += HandleAlarmDefinitionStorePropertyChanged;
	}

	private void UnsubscribeFromEvents()
	{
		alarmSummaryService.AlarmSummaryAdded -= HandleAlarmSummaryServiceAlarmSummaryAdded;
		alarmDefinitionStore.PropertyChanged  -= HandleAlarmDefinitionStorePropertyChanged;
	}

	private void UpdateUIFromBuffer()
	{
		// The list is fetched on the calling thread and handed to the dispatcher. Items are
		// appended, not merged, so an item the service returns twice would appear twice.
		var viewItems = alarmSummaryService.GetRecentlyBufferedAlarmSummaries();

		Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
		{
			AlarmSummaryViewItems.AddRange(viewItems);
		});
	}

	#endregion
}
}
