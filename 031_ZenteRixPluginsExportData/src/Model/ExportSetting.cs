/*
 * Mutable settings for one export run, filled with defaults at construction: tab separator,
 * time-of-day timing and time column, a SampleRate of 10, all laps, auto-named files in the
 * working directory, and empty parameter and lap lists. Events and errors, identifiers, names,
 * units and session information are switched on. FormatterFactory reads Format, ColumnSeparator,
 * ExportSessionInformation, ExportParameterUnits and ParameterTitle from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenteRix.Api;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Platform.Presentation.Wpf.Configuration;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal class ExportSetting
    {
        public ExportSetting()
        {
            // Timing must be created before its Definition is assigned further down, or that
            // assignment would throw.
            Timing = new TimeBase();
            ColumnSeparator = ColumnSeparatorType.Tab;
            TimeColumn = TimeType.TimeOfDay;
            SelectedParameters = new List<ParameterDefinition>();
            SelectedLapTimes = new List<TimeSpan>();
            SelectedLapNumbers = new List<int>();
            SampleRate = 10;
            Timing.Definition = TimebaseDefinition.TimeOfDay;
            // Environment.CurrentDirectory is read once here, so later changes to the process
            // directory do not move an existing setting's folder.
            FileFolder = Environment.CurrentDirectory;
            FileAutoName = true;
            LapMode = LapMode.All;
            CustomStartTime = TimeSpan.Zero;
            CustomEndTime = TimeSpan.Zero;
        }

        public string ConnectionStringFrom { get; set; }
        public string ConnectionStringTo { get; set; }
        public ColumnSeparatorType ColumnSeparator { get; set; }
        public bool IsInteractionEnabled { get; set; }
        public string DataSource { get; set; }
        public string Description { get; set; }
        public bool DoublePrecision { get; set; }
        public bool ExportEventsAndErrors { get; set; } = true;
        public bool ExportParameterIdentifiers { get; set; } = true;
        public bool ExportParameterNames { get; set; } = true;
        public bool ExportParameterUnits { get; set; } = true;
        public bool ExportRaw { get; set; }
        public bool ExportSessionInformation { get; set; } = true;
        public bool FileAutoName { get; set; }
        public string FileFolder { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Computed on each read; Path.Combine throws ArgumentNullException if FileFolder or
        /// FileName is null, and FileName has no default, so it must be set before this is read.
        /// </summary>
        public string FilePath => Path.Combine(FileFolder, FileName);

        public ExportFormatType Format { get; set; }
        public bool IncludeEvents { get; set; }

        public ParameterTitleType ParameterTitle { get; set; }

        public uint SampleRate { get; set; }
        public List<TimeSpan> SelectedLapTimes { get; set; }
        public List<int> SelectedLapNumbers { get; set; }

        public List<ParameterDefinition> SelectedParameters { get; set; }
        public TimeType TimeColumn { get; set; }

        public TimeBase Timing { get; set; }
        public LapMode LapMode { get; set; }
        public bool IncludeAllParameters { get; set; }
        public TimeSpan CustomStartTime { get; set; }
        public TimeSpan CustomEndTime { get; set; }
        public IConsortium Consortium { get; set; }
    }
}
