/*
 * Contract for the summary display's view model, combining IDisplayViewModel with property change
 * notification. Its properties cover grid styling, plot axes, legend, tooltips, warning and
 * critical highlights, lap visibility and count, and snapshot export. Its methods handle parameter
 * context menus, properties, reordering, drag-drop targets and table rebuilds. Parameters are
 * identified throughout by a Guid instance identifier.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;

// Local Usings.
using ZenteRix.Api;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.SummaryDisplay.Enums;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces;

namespace ZenteRix.Plugins.SummaryDisplay.Interfaces {
    internal interface ISummaryDisplayViewModel : IDisplayViewModel, INotifyPropertyChanged {
        AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }
        IList<int> ColumnWidths { get; set; }
        /// <summary>
        /// Colours in this group are strings, while the plot colours further down are Color values.
        /// </summary>
        string DataGridColumnHeaderColour { get; set; }
        int DataGridColumnHeaderHeight { get; set; }
        string DataGridColumnHeaderTextColour { get; set; }
        string DefaultRowBackColourPrimary { get; set; }
        string DefaultRowBackColourSecondary { get; set; }
        string DefaultRowTextColourPrimary { get; set; }
        string DefaultRowTextColourSecondary { get; set; }
        /// <summary>
        /// GridColour, a string, and GridColor, a Color, further down are separate members that
        /// differ only in spelling.
        /// </summary>
        string GridColour { get; set; }
        HideLapsOption HideLapsOption { get; set; }
        string GridTextFontFamily { get; set; }
        int GridTextFontSize { get; set; }
        bool IncludeHiddenColumns { get; set; }
        bool ExportColumnHeaders { get; set; }
        LegendPosition LegendPosition { get; set; }
        int PointMarkerSize { get; set; }
        int RowHeight { get; set; }
        int SelectedRow { get; set; }
        bool ShareYAxis { get; set; }
        bool AutoSetSharedYAxisDisplayRange { get; set; }
        Color AxisColor { get; set; }
        Color GridColor { get; set; }
        double SharedYAxisDisplayMinimum { get; set; }
        double SharedYAxisDisplayMaximum { get; set; }
        bool ShowLegend { get; set; }
        bool ShowPointMarkers { get; set; }
        bool ShowSeriesNameInTooltip { get; set; }
        bool ShowTooltipLine { get; set; }
        ShowTooltipMode ShowTooltipMode { get; set; }
        bool ShowYAxis { get; set; }
        bool ShowAsPlot { get; set; }
        FixedLapCountOption FixedLapCount { get; set; }
        int LapCount { get; set; }
        /// <summary>
        /// Critical and warning highlights each have a border width, a colour and a gap width,
        /// alongside flags to highlight points and to show limit lines.
        /// </summary>
        int CriticalHighlightBorderWidth { get; set; }
        Color CriticalHighlightColor { get; set; }
        int CriticalHighlightGapWidth { get; set; }
        bool HighlightCriticalPoints { get; set; }
        bool HighlightWarningPoints { get; set; }
        bool ShowCriticalLimitLines { get; set; }
        bool ShowWarningLimitLines { get; set; }
        int WarningHighlightBorderWidth { get; set; }
        Color WarningHighlightColor { get; set; }
        int WarningHighlightGapWidth { get; set; }

        // Common Display.
        bool ShowGrid { get; set; }
        bool ShowLapName { get; set; }
        bool ShowLapNumber { get; set; }
        bool ShowLapTime { get; set; }
        /// <summary>
        /// These four snapshot settings share names and types with members of
        /// ISummaryDisplayDataHandler.
        /// </summary>
        SnapshotFileFormat SnapshotFileFormat { get; set; }
        SnapshotExportType SnapshotExportType { get; set; }
        string SnapshotFilename { get; set; }
        bool AutomaticSnapshots { get; set; }

        void AddWarningMessageToLogFile(string messageToLog);
        /// <summary>
        /// Resolves a parameter's model from the same Guid instance identifier used by the context
        /// menu and properties methods.
        /// </summary>
        ParameterSetModel GetParameterSetModelFromInstanceIdentifier(System.Guid parameterInstanceId);
        void InitialiseContextMenu();
        void InitialiseContextMenuForParameters(System.Guid parameterInstanceId);
        /// <summary>
        /// The forceHeaderRefresh flag has the same name as the one taken by
        /// ISummaryControl.SetDataSource.
        /// </summary>
        void RebuildTableAndSendToDisplay(bool forceHeaderRefresh);
        void ReorderParameters(ParameterSetModel parameter);
        void RequestUpdateDisplay();
        void SetDragDropTargetColumnIndex(int index);
        void ShowParameterProperties(System.Guid parameterInstanceId, bool forceShow);
    }
}
