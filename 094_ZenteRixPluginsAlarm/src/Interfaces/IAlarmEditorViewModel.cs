/*
 * Contract for the alarm editor's view model: groups keyed by Guid, the selected group, the
 * evaluation mode and the commands that open properties.
 */
using ZenteRix.Api;
using System.Windows.Input;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmEditorViewModel
{
    /// <summary>
    /// Nullable, which allows a third, undetermined value beside checked and unchecked.
    /// </summary>
    bool? AllGroupsSelected { get; set; }

    bool? DetermineAllGroupsSelectedCheckState();

    EvaluationMode EvaluationMode { get; set; }

    ObservableDictionary<Guid, AlarmEditorGroupItemViewModel> GroupViewItems { get; }

    ICommand OpenAlarmPropertiesCommand { get; }

    ICommand OpenGroupPropertiesCommand { get; }

    AlarmEditorGroupItemViewModel SelectedAlarmEditorGroupViewItem { get; set; }
}
