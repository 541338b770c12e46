/*
 * Represents one alarm group in the alarm editor with a tri-state Enabled checkbox. It is true or
 * false when all of its alarm items agree for the current EvaluationMode, and null when they
 * differ. Setting the group's Enabled writes the matching group flag and pushes the value down to
 * every alarm item. Changing a single alarm item makes it call DetermineAllAlarmsSelected, which
 * rebuilds the group state. In both cases the owning editor then recomputes its all-groups state.
 * The constructor subscribes to nothing, so SubscribeToEvents must be called for collection and
 * name changes to be tracked.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels
{
internal sealed class AlarmEditorGroupItemViewModel : ViewModelBase
{
	#region Fields

	private readonly IAlarmEditorViewModel parent;

	public readonly AlarmGroup AlarmGroup;

	/// <summary>
	/// This is set while the group pushes its value down to the alarm items. Each item calls back
	/// into DetermineAllAlarmsSelected, and the resulting Enabled assignment then returns at once
	/// instead of recursing.
	/// </summary>
	private bool enabledReEntryCheck;

	private EvaluationMode evaluationMode;

	private AlarmEditorAlarmItemViewModel selectedAlarmEditorAlarmViewItem;

	#endregion

	#region Constructors

	public AlarmEditorGroupItemViewModel([NotNull] AlarmGroup alarmGroup, IAlarmEditorViewModel parent)
	{
		if (alarmGroup == null)
			throw new ArgumentNullException(nameof(alarmGroup));

		AlarmViewItems = new ObservableCollection<AlarmEditorAlarmItemViewModel>();
		AlarmGroup     = alarmGroup;
		this.parent    = parent;
	}

	#endregion

	#region Properties

	public AlarmSourceType AlarmSource => AlarmGroup.AlarmSource;

	public ObservableCollection<AlarmEditorAlarmItemViewModel> AlarmViewItems { get; }

	public bool? Enabled
	{
		get
		{
			switch (EvaluationMode)
			{
			case EvaluationMode.Live: return EvaluateForLive;
			case EvaluationMode.Manual: return EvaluateForManual;
			case EvaluationMode.LoadSession: return EvaluateForLoadSession;
			default: throw new ArgumentOutOfRangeException($"{EvaluationMode} is out of range and not supported.");
			}
		}
		set
		{
			if (enabledReEntryCheck)
				return;

			// A null value writes null to the group flag. UpdateAlarmsEnabledState then skips the
			// push, so each alarm keeps its own setting.
			if (Enabled == value)
				return;

			switch (EvaluationMode)
			{
			case EvaluationMode.Live: EvaluateForLive = value; break;
			case EvaluationMode.LoadSession: EvaluateForLoadSession = value; break;
			case EvaluationMode.Manual: EvaluateForManual = value; break;
			default: throw new ArgumentOutOfRangeException();
			}

			enabledReEntryCheck = true;
			UpdateAlarmsEnabledState();
			enabledReEntryCheck = false;
			parent.AllGroupsSelected = parent.DetermineAllGroupsSelectedCheckState();

			NotifyPropertyChanged(nameof(Enabled));
		}
	}

	public bool? EvaluateForLive
	{
		get => AlarmGroup.EvaluateForLive;
		set => AlarmGroup.EvaluateForLive = value;
	}

	public bool? EvaluateForManual
	{
		get => AlarmGroup.EvaluateForManual;
		set => AlarmGroup.EvaluateForManual = value;
	}

	public bool? EvaluateForLoadSession
	{
		get => AlarmGroup.EvaluateForLoadSession;
		set => AlarmGroup.EvaluateForLoadSession = value;
	}

	public EvaluationMode EvaluationMode
	{
		get => evaluationMode;
		set
		{
			if (SetProperty(ref evaluationMode, value))
			{
				// Every current alarm item is switched to the same mode, so each one reads the
				// same kind of flag as the group.
				foreach (var item in AlarmViewItems)
				{
					item.EvaluationMode = value;
				}

				NotifyPropertyChanged(nameof(Enabled));
				parent.AllGroupsSelected = parent.DetermineAllGroupsSelectedCheckState();
			}
		}
	}

	public Guid GroupId => AlarmGroup.Guid;

	public string Name => AlarmGroup.Name;

	public AlarmEditorAlarmItemViewModel SelectedAlarmEditorAlarmViewItem
	{
		get => selectedAlarmEditorAlarmViewItem;
		set => SetProperty(ref selectedAlarmEditorAlarmViewItem, value);
	}

	#endregion

	#region Methods

	protected override void OnDisposeManagedResources()
	{
		if (AlarmGroup != null)
		{
			AlarmGroup.PropertyChanged -= AlarmGroupOnPropertyChanged;
		}

		base.OnDisposeManagedResources();
	}

	internal void DetermineAllAlarmsSelected()
	{
		// With no alarms the group keeps its stored flag and only a refresh is raised.
		if (!AlarmViewItems.Any())
		{
			NotifyPropertyChanged(nameof(Enabled));
			return;
		}

		// The loop stops at the first pair of differing items. For [true, false, true] it exits at
		// the second item with null; [true, true] gives true and [false, false] gives false.
		var anySelected = false;
		var anyUnselected = false;
		foreach (var alarm in AlarmViewItems)
		{
			if (alarm.Enabled)
				anySelected = true;
			else
				anyUnselected = true;

			if (anySelected && anyUnselected)
			{
				Enabled = null;
				return;
			}
		}

		// If this assignment changes the value outside the re-entry guard, the setter pushes it to
		// every alarm. Each alarm already holds that value, so it returns without calling back.
		Enabled = anySelected;
	}

	internal void SubscribeToEvents()
	{
		// Any add or remove in the alarm list triggers a recompute of the group's tri-state.
		AlarmViewItems.CollectionChanged += AlarmViewItemsCollectionChanged;
		AlarmGroup.PropertyChanged       += AlarmGroupOnPropertyChanged;
	}

	internal void UnsubscribeFromEvents()
	{
		AlarmViewItems.CollectionChanged -= AlarmViewItemsCollectionChanged;
		AlarmGroup.PropertyChanged       -= AlarmGroupOnPropertyChanged;
	}

	private void AlarmGroupOnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
		case nameof(AlarmGroup.Name):
			NotifyPropertyChanged(nameof(Name));
			break;
		case nameof(AlarmGroup.AlarmSource):
			NotifyPropertyChanged(nameof(AlarmSource));
			break;
		}
	}

	private void AlarmViewItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		DetermineAllAlarmsSelected();
	}

	private void UpdateAlarmsEnabledState()
	{
		// Enabled is read after the group flag was written, so it already holds the new value.
		if (Enabled == null)
			return;
		foreach (var viewItem in AlarmViewItems)
		{
			viewItem.Enabled = Enabled.Value;
		}
	}

	#endregion
}
}
