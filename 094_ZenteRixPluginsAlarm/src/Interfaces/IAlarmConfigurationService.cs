/*
 * Contract for alarm settings: file and folder locations, delayed parameter range, evaluation and
 * popup modes, and per-mode alarm and warning switches, loaded by LoadFromConfig.
 */
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmConfigurationService
{
    /// <summary>
    /// Change events exist only for the two locations, the popup mode and the delayed parameter
    /// range; no change event is declared for the other settings.
    /// </summary>
    event EventHandler AlarmFileLocationChanged;
    event EventHandler AlarmFolderLocationChanged;
    event EventHandler AlarmPopupModeChanged;
    event EventHandler DelayedParameterRangeChanged;

    string AlarmFileLocation { get; set; }

    string AlarmFolderLocation { get; set; }

    long DelayedParameterRange { get; set; }

    EvaluationMode EvaluationMode { get; set; }

    bool LiveAlarmsEnabled { get; set; }

    bool LiveWarningsEnabled { get; set; }

    bool LoadSessionAlarmsEnabled { get; set; }

    bool LoadSessionWarningsEnabled { get; set; }

    bool ManualWarningsEnabled { get; set; }

    PopUpMode PopupWindowMode { get; set; }

    void LoadFromConfig();
}
