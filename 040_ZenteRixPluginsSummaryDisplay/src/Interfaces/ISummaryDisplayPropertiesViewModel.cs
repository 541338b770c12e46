/*
 * Contract for the summary display's properties panel, extending IDisplayPropertiesViewModel with
 * header, row, grid, font and colour settings, lap column toggles, refresh rate and snapshot
 * format.
 */
using System.Windows.Media;

using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;

namespace ZenteRix.Plugins.SummaryDisplay.Interfaces {
    internal interface ISummaryDisplayPropertiesViewModel : IDisplayPropertiesViewModel {
        int DataGridColumnHeaderHeight { get; set; }
        /// <summary>
        /// Colours here are Color values and the font is a FontFamily, whereas
        /// ISummaryDisplayViewModel holds these settings as strings, so copying between the two
        /// needs a conversion.
        /// </summary>
        Color DataGridColumnHeaderColour { get; set; }
        Color DataGridColumnHeaderTextColour { get; set; }
        bool ShowLapNumber { get; set; }
        bool ShowLapName { get; set; }
        bool ShowLapTime { get; set; }
        AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }
        FontFamily GridTextFontFamily { get; set; }
        int GridTextFontSize { get; set; }
        bool ShowGrid { get; set; }
        Color GridColour { get; set; }
        int RowHeight { get; set; }
        Color DefaultRowBackColourPrimary { get; set; }
        Color DefaultRowBackColourSecondary { get; set; }
        Color DefaultRowTextColourPrimary { get; set; }
        Color DefaultRowTextColourSecondary { get; set; }
        bool IncludeHiddenColumns { get; set; }
        SnapshotFileFormat SnapshotFileFormat { get; set; }
    }
}
