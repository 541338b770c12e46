/*
 * Edits the properties of one alarm group. EditAlarmGroup wraps the group in a view item, and the
 * save, select-all and deselect-all commands then act on it, so EditAlarmGroup must be called
 * before those commands run. Closing goes through whatever the host assigns to CloseCommand. That
 * command is also invoked when the edited group is removed from the store.
 */
using System;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;
using Properties = ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.ViewModels
{
internal sealed class GroupPropertiesViewModel : ViewModelBase, IGroupPropertiesViewModel
{
	private readonly IAlarmGroupStore       alarmGroupStore;
	private readonly IDialogProvider        dialogProvider;
	private          GroupPropertiesViewItem viewItem;

	public GroupPropertiesViewModel(IAlarmGroupStore alarmGroupStore, IDialogProvider dialogProvider)
	{
		this.alarmGroupStore = alarmGroupStore;
		this.dialogProvider  = dialogProvider;

		InitialiseCommands();
		this.alarmGroupStore.ElementRemoved += OnAlarmGroupRemoved;
	}

	public ICommand CloseCommand      { get; set; }
	public ICommand DeSelectAllCommand { get; set; }
	public ICommand SaveGroupCommand   { get; set; }
	public ICommand SelectAllCommand   { get; set; }

	public GroupPropertiesViewItem ViewItem
	{
		get => viewItem;
		set
		{
			// This is a reference comparison, so a new view item for the same group still replaces
			// the old one and raises a notification.
			if (viewItem == value)
				return;
			viewItem = value;
			NotifyPropertyChanged(nameof(ViewItem));
		}
	}

	public void EditAlarmGroup(AlarmGroup alarmGroup)
	{
		if (alarmGroup == null)
			throw new ArgumentNullException(nameof(alarmGroup));
		ViewItem = new GroupPropertiesViewItem(alarmGroup);
	}

	protected override void OnDisposeManagedResources()
	{
		alarmGroupStore.ElementRemoved -= OnAlarmGroupRemoved;
		base.OnDisposeManagedResources();
	}

	private void InitialiseCommands()
	{
		SaveGroupCommand = new DelegateCommand(() =>
		{
			var alarmGroup = viewItem.AlarmGroup;

			// Saving a group from a non-primary source needs a Yes from the user, and on Yes the
			// group becomes primary. Any other answer leaves the group and the view item
			// unchanged.
			if (alarmGroup.AlarmSource != AlarmSourceType.Primary)
			{
				var result = dialogProvider.ShowYesNoMessageBox(Properties.Resources.SaveChangesToExternalAlarmGroupWarning, null);
				if (result != Api.Presentation.Dialogs.DialogResult.Yes)
					return;
				alarmGroup.AlarmSource = AlarmSourceType.Primary;
			}

			// The dialog is closed before the view item is written back to its group. If no
			// CloseCommand is assigned, only the sync happens.
			CloseCommand?.Execute(null);
			ViewItem.SyncToDefinition();
		});

		DeSelectAllCommand = new DelegateCommand(() =>
		{
			ViewItem.ToggleAllSets(false);
		});

		SelectAllCommand = new DelegateCommand(() =>
		{
			viewItem.ToggleAllSets(true);
		});
	}

	private void OnAlarmGroupRemoved(object sender, AlarmGroup group)
	{
		// Only removal of the group currently being edited closes the dialog; groups are compared
		// with Equals.
		if (ViewItem != null && group.Equals(ViewItem.AlarmGroup))
		{
			CloseCommand?.Execute(null);
		}
	}
}
}
