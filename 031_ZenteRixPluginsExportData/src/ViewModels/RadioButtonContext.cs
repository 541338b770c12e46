/*
 * Builds the lap-mode radio button items for an export format, one item per LapMode with its
 * label, enabled flag and selected flag. GetAvailableLapModesButtons picks between two builders by
 * format. As written, both builders return the same six enabled items in the same order, with only
 * the item that matches the given lapMode selected.
 */
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Model;
using System.Collections.ObjectModel;

namespace ZenteRix.Plugins.ExportData.ViewModels
{
    internal class RadioButtonContext
    {
        /// <summary>
        /// Display labels passed as Name to the items.
        /// </summary>
        private const string FastestLap = "Fastest Lap";
        private const string LatestLap = "Latest Lap";
        private const string TimedLaps = "Timed Laps";
        private const string AllLaps = "All Laps";
        private const string SelectedLaps = "Selected Laps";
        private const string Custom = "Custom";

        public string Name { get; }

        public LapMode LapMode { get; }
        /// <summary>
        /// Plain settable properties; the class raises no change notification.
        /// </summary>
        public bool IsEnabled { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// Holds isEnabled, boxed, as passed to the constructor; later changes to IsEnabled do not
        /// reach it.
        /// </summary>
        public object EnabledCommand { get; }

        public RadioButtonContext(string name, LapMode lapMode, bool isEnabled, bool isSelected)
        {
            EnabledCommand = isEnabled;
            Name = name;
            LapMode = lapMode;
            IsEnabled = isEnabled;
            IsSelected = isSelected;
        }

        internal static ObservableCollection<RadioButtonContext> GetAvailableLapModesButtons(ExportFormatType formatType, LapMode lapMode)
        {
            // Ssn2 and SqlRaceDb formats take the first builder; every other format takes the
            // default one.
            if (formatType == ExportFormatType.Ssn2 || formatType == ExportFormatType.SqlRaceDb)
            {
                return GetSsn2OrSqlRaceDbCollection(lapMode);
            }
            return GetDefaultCollection(lapMode);
        }

        internal static ObservableCollection<RadioButtonContext> GetSsn2OrSqlRaceDbCollection(LapMode lapMode)
        {
            // E.g. lapMode Timed marks only the third item selected; a value outside these six
            // leaves none selected.
            return new ObservableCollection<RadioButtonContext>
            {
                new RadioButtonContext(FastestLap, LapMode.Fastest, true, lapMode == LapMode.Fastest),
                new RadioButtonContext(LatestLap, LapMode.Latest, true, lapMode == LapMode.Latest),
                new RadioButtonContext(TimedLaps, LapMode.Timed, true, lapMode == LapMode.Timed),
                new RadioButtonContext(AllLaps, LapMode.All, true, lapMode == LapMode.All),
                new RadioButtonContext(SelectedLaps, LapMode.Selected, true, lapMode == LapMode.Selected),
                new RadioButtonContext(Custom, LapMode.Custom, true, lapMode == LapMode.Custom),
            };
        }

        internal static ObservableCollection<RadioButtonContext> GetDefaultCollection(LapMode lapMode)
        {
            // Same six items as the first builder; lapMode Fastest selects the first.
            return new ObservableCollection<RadioButtonContext>
            {
                new RadioButtonContext(FastestLap, LapMode.Fastest, true, lapMode == LapMode.Fastest),
                new RadioButtonContext(LatestLap, LapMode.Latest, true, lapMode == LapMode.Latest),
                new RadioButtonContext(TimedLaps, LapMode.Timed, true, lapMode == LapMode.Timed),
                new RadioButtonContext(AllLaps, LapMode.All, true, lapMode == LapMode.All),
                new RadioButtonContext(SelectedLaps, LapMode.Selected, true, lapMode == LapMode.Selected),
                new RadioButtonContext(Custom, LapMode.Custom, true, lapMode == LapMode.Custom),
            };
        }
    }
}
