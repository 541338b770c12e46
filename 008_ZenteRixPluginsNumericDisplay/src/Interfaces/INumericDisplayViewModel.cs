/*
 * View model contract for the numeric display, extending IDisplayViewModel. It carries the same
 * display settings as CommonNumericProperties and adds actions for selection, removal, dropped
 * parameter sets and the context menu, plus access to the view. Colours and font family are
 * strings here, while the properties view model holds them as WPF types.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Interfaces
{
  internal interface INumericDisplayViewModel : IDisplayViewModel
  {
    #region Display Properties
    ParameterTextAlignmentOptions ParametersTextNameAlignment { get; set; }
    ParameterTextAlignmentOptions ParametersTextValueAlignment { get; set; }

    /// <summary>
    /// These two background flags appear here and in CommonNumericProperties but not in
    /// INumericDisplayPropertiesViewModel.
    /// </summary>
    bool DisplayBackgroundColourApplyWarningAndCritical { get; set; }
    bool ParameterBackgroundColourUseParameterForegroundColour { get; set; }
    bool ParametersTextUseSingleColour { get; set; }
    bool ParametersTextApplyWarningColourToText { get; set; }
    bool ParametersTextApplyCriticalColourToText { get; set; }
    string ParametersTextSingleColour { get; set; }
    string ParametersColourCritical { get; set; }
    string ParametersColourWarning { get; set; }
    string SelectedItemsBackgroundColour { get; set; }
    bool SelectedItemsUseParameterForegroundColour { get; set; }
    string SelectedItemsForegroundColour { get; set; }
    bool ParametersTextShowName { get; set; }
    bool ParametersTextShowDescription { get; set; }
    bool ParametersTextShowStatusIndicator { get; set; }
    bool ParametersTextShowValue { get; set; }
    bool ParametersTextShowUnits { get; set; }
    bool ParametersTextShowSigns { get; set; }
    bool ParametersTextShowCriticalIndicator { get; set; }
    bool ParametersTextShowWarningIndicator { get; set; }
    bool ParametersTextShowUpIndicator { get; set; }
    bool ParametersTextShowDownIndicator { get; set; }
    Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }
    bool ParametersValueFormattingShowLeadingHexZeroX { get; set; }
    string ParametersTextFontFamily { get; set; }
    bool ParametersTextFontUseFixedSize { get; set; }
    int ParametersTextFontUserSelectedFixedSize { get; set; }
    bool DisplayShowGrid { get; set; }
    string DisplayGridColour { get; set; }
    int PaddingColumns { get; set; }
    Thickness PaddingDisplayBorder { get; set; }
    Thickness PaddingDisplayItem { get; set; }
    #endregion

    #region Actions
    void UpdateParametersFromDropEvent(IEnumerable<ParameterSetModel> parameterSetModels);
    void RemoveSelectedParameters();
    void RefreshView();
    void SelectNextParameter(bool directionUp);
    /// <summary>
    /// Carries the Ctrl and Shift state alongside the identifier, matching the fields of
    /// StructHelper.ClickArgs except its double-click flag.
    /// </summary>
    void SelectParameter(Guid instanceIdentifier, bool forceShow, bool ctrlKeyPressed, bool shiftKeyPressed);
    void InitialiseContextMenu();
    /// <summary>
    /// Returns a read-only list, so callers cannot add or remove items through it. Because
    /// ParameterDisplayItem is a struct, each element read is a copy.
    /// </summary>
    IReadOnlyList<ParameterDisplayItem> GetDisplayParameters();
    #endregion

    #region Properties
    /// <summary>
    /// Only a getter is exposed, so callers cannot replace the collection instance through this
    /// interface.
    /// </summary>
    DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; }
    INumericDisplayView View { get; set; }
    #endregion
  }
}
