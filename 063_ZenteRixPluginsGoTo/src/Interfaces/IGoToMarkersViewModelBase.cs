/*
 * Contract for a disposable go-to view model that works against the active composite session
 * container, an optional session and an optional x-axis mapping. The target is chosen from
 * exact-setting definitions offered in separate time and distance lists, and is entered as a long
 * time value or a double distance value. A day choice serves sessions that span several days. A
 * markers component and the OK, Cancel and GoTo commands are exposed, and OnCloseRequested tells
 * the view to close.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Plugins.GoTo.Enums;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

namespace ZenteRix.Plugins.GoTo.Interfaces;

public interface IGoToMarkersViewModelBase : IDisposable
{
    event EventHandler? OnCloseRequested;

    ICompositeSessionContainerController ActiveCompositeSessionContainer { get; set; }
    IDialogProvider DialogProvider { get; }

    ICommand OKCommand { get; }
    ICommand CancelCommand { get; }
    ICommand GoToCommand { get; }

    bool ExactValueOrTimeNotSelected { get; }
    bool ExactTimeSelected { get; }
    string DistanceUnit { get; }
    bool IsGenericXAxisMode { get; }
    bool SessionExtendsOverMultipleDays { get; }
    IGotoMarkersComponentViewModelBase MarkersComponent { get; }

    ICompositeSessionController? Session { get; set; }

    IXAxisMappingInstance? XAxisMappingInstance { get; set; }

    ExactSettingDefinitions SelectedDefinition { get; set; }

    long TimeValue { get; set; }

    double DistanceValue { get; set; }

    int SelectedDay { get; set; }

    DeferredNotificationObservableCollection<int> ListOfDays { get; }

    ObservableCollection<ExactSettingDefinitions> ExactSettingsDefinitionsTimeList { get; }

    ObservableCollection<ExactSettingDefinitions> ExactSettingsDefinitionsDistanceList { get; }
}
