/*
 * Holds the saved settings for one export: source and target connection strings, the data source,
 * which parameters and laps to include, a custom time window, the sample rate, output file and
 * format options, and a consortium id. Every member except Guid can be read and written. The
 * PropertyChanged event lets a holder react when any setting changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using SELNEVO.Core;

using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Model;

using ZenteRix.Platform.Presentation.Wpf.Configuration;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface IExportConfiguration
    {
        /// <summary>
        /// Guid has only a getter, so code using this interface cannot give an existing
        /// configuration a new identity.
        /// </summary>
        Guid Guid { get; }
        string ConnectionStringFrom { get; set; }
        string ConnectionStringTo { get; set; }
        string DataSource { get; set; }
        string ConfigurationName { get; set; }

        ColumnSeparatorType ColumnSeparator { get; set; }
        CompositeSessionKey CompositeSessionKey { get; set; }
        string Description { get; set; }
        bool DoublePrecision { get; set; }
        bool ExportParameterIdentifiers { get; set; }
        bool ExportParameterNames { get; set; }
        bool ExportParameterUnits { get; set; }
        bool ExportRaw { get; set; }
        bool ExportSessionInformation { get; set; }
        bool ExportEventsAndErrors { get; set; }
        bool FileAutoName { get; set; }
        string FileFolder { get; set; }
        string FileName { get; set; }
        ExportFormatType Format { get; set; }
        bool IncludeEvents { get; set; }
        ParameterTitleType ParameterTitle { get; set; }
        uint SampleRate { get; set; }
        /// <summary>
        /// SelectedParameters and SelectedLaps are settable List values, so a holder can replace a
        /// whole list or change its contents in place.
        /// </summary>
        List<ParameterDefinition> SelectedParameters { get; set; }
        TimeType TimeColumn { get; set; }
        LapMode LapMode { get; set; }
        List<int> SelectedLaps { get; set; }
        bool IncludeAllParameters { get; set; }
        /// <summary>
        /// These are plain TimeSpan values, and the interface itself does not require the start to
        /// come before the end.
        /// </summary>
        TimeSpan CustomStartTime { get; set; }
        TimeSpan CustomEndTime { get; set; }
        uint ConsortiumId { get; set; }

        event PropertyChangedEventHandler PropertyChanged;
    }
}
