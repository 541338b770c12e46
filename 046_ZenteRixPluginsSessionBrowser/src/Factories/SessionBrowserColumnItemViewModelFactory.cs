/*
 * Builds the default set of session browser columns as a fresh dictionary keyed by column name, so
 * each call hands out new column objects that callers may change freely. The special-purpose
 * columns (pinned, primary, colour, overlay mode, recorder) are flagged and unsortable. The
 * pinned, primary and colour columns have empty headers and fixed widths of 22, 40 and 22. The
 * rest are plain data columns with a header, an optional data type and a default visibility.
 * Identifier is the one column both visible and locked.
 */
using System.Collections.Generic;
using System.Windows.Data;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using System.Linq;
using ZenteRix.Plugins.SessionBrowser.Views;
using ZenteRix.Plugins.SessionBrowser.Views.Converters;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.Factories
{
    internal sealed class SessionBrowserColumnItemViewModelFactory : ISessionBrowserColumnItemViewModelFactory
    {
        /// <summary>
        /// These names double as dictionary keys. The overlay mode column keeps its key,
        /// "OverLayMode", distinct from the shorter header "Mode" that it displays.
        /// </summary>
        private const string ColourColumnName = "Colour";
        private const string RecorderColumnName = "Recorders";
        private const string PrimaryColumnName = "Primary";
        private const string OverlayModeColumnName = "OverLayMode";
        private const string OverlayModeColumnHeader = "Mode";

        /// <summary>
        /// The timing columns bind through an indexer path such as "[StartTime]" and pass the raw
        /// value through a nanosecond converter. Fastest lap uses the ShortDateTime format; start
        /// and end times use the full DateTime format.
        /// </summary>
        public IDictionary<string, ISessionBrowserColumnItem> CreateDefaultColumnItems()
        {
            // Names must be unique, since ToDictionary throws on a duplicate key, so a new column
            // needs a name not already in this list. The second ToDictionary only recasts the
            // values to the interface type.
            return new[]
                {
                    new ColumnItem("IsPinned") { IsPinnedColumn = true, IsSortable = false, Header = string.Empty, Width = 22 },
                    new ColumnItem(PrimaryColumnName) { IsPrimaryColumn=true, IsSortable = false, Header = string.Empty, Width = 40 },
                    new ColumnItem(ColourColumnName) { IsColorColumn = true, IsSortable = false, Header = string.Empty, Width = 22},
                    new ColumnItem("Identifier") { Binding = new Binding("Identifier"), Header = "Identifier", IsVisible = true, IsLocked = true, IsIdentifierColumn=true},
                    new ColumnItem(OverlayModeColumnName) { IsSortable = false, Header = OverlayModeColumnHeader, Width = 55, IsOverlayModeColumn=true},
                    new ColumnItem(RecorderColumnName) { IsRecorderColumn=true, IsSortable = false},
                    new ColumnItem("SessionType") { Header = "Session Type", IsVisible = false},
                    new ColumnItem("VersionString") {Header = "Version", IsVisible = false},
                    new ColumnItem("State") {IsStateColumn=false, Header = "State", IsVisible = true},
                    new ColumnItem("Driver") {Header = "Driver", IsVisible = true},
                    new ColumnItem("Circuit") {Header = "Circuit", IsVisible = true},
                    new ColumnItem("Car") {Header = "Car", IsVisible = false},
                    new ColumnItem("LapCount") {Header = "Laps", DataType = typeof(string), IsVisible=true},
                    new ColumnItem("Fastest Lap") {Binding = new Binding("[Fastest Lap]") { Converter = new NanosecondToDateTimeConverter(), ConverterParameter = NanoSecondConversionFormat.ShortDateTime }, Header = "Fastest Lap", DataType = typeof(long), IsVisible=true},
                    new ColumnItem("Date of recording") { Header = "Date of recording", DataType = typeof(string), IsVisible=false },
                    new ColumnItem("TimeOfRecording") {Header = "Time of Recording", DataType = typeof(System.DateTime), IsVisible=true},
                    new ColumnItem("StartTime") {Binding = new Binding("[StartTime]") { Converter = new NanosecondToDateTimeConverter(), ConverterParameter = NanoSecondConversionFormat.DateTime }, Header = "Start Time", DataType = typeof(string), IsVisible=false},
					new ColumnItem("EndTime") {Binding = new Binding("[EndTime]") { Converter = new NanosecondToDateTimeConverter(), ConverterParameter = NanoSecondConversionFormat.DateTime }, Header = "End Time", DataType = typeof(string), IsVisible=false},
                    new ColumnItem("FriendlyName"){Header = "FriendlyName", DataType = typeof(string), IsVisible=false,
						IsDataSourceColumn = false
					},
					new ColumnItem("Session Description") {Header = "Session Description", IsVisible=true},
					new ColumnItem("Session Name") {Header = "Session Name", IsVisible=false},
					new ColumnItem("Session Number") {Header = "Session Number", IsVisible=false},
					new ColumnItem("DataSourceRoot") {Header = "DataSourceRoot", DataType = typeof(string), IsVisible=false},
					new ColumnItem("SessionKey") {Header = "Key", DataType = typeof(System.Guid), IsVisible=false},
				}.ToDictionary(sessionInfoProperty => sessionInfoProperty.Name).ToDictionary(x => x.Key, y => (ISessionBrowserColumnItem)y.Value);
        }
    }
}
