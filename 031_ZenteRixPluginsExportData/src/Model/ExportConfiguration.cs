/*
 * A set of export choices that also notifies listeners of changes. Only ConfigurationName, Format
 * and LapMode raise PropertyChanged, and only when the new value differs from the old one. All
 * other properties are plain auto-properties whose changes go unannounced, so a bound view will
 * not refresh for them. Each instance gets its own Guid at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Configuration;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal sealed class ExportConfiguration : INotifyPropertyChanged, IExportConfiguration
    {
        private string configurationName;
        private ExportFormatType format;
        private LapMode lapMode;

        public ExportConfiguration()
        {
            // Guid is get-only and assigned here, so an instance keeps one identity for its
            // lifetime, and a second configuration with the same name still has a different Guid.
            Guid = Guid.NewGuid();
        }

        public Guid Guid { get; }

        public string ConfigurationName
        {
            get => configurationName;
            set
            {
                // Skipping equal values avoids raising PropertyChanged for no-op assignments, such
                // as a binding writing back the value it just read.
                if (value == configurationName) return;
                configurationName = value;
                OnPropertyChanged();
            }
        }

        public ColumnSeparatorType ColumnSeparator { get; set; }
        public CompositeSessionKey CompositeSessionKey { get; set; }
        public string ConnectionStringFrom { get; set; }
        public string ConnectionStringTo { get; set; }
        public string DataSource { get; set; }
        public string Description { get; set; }
        public bool DoublePrecision { get; set; }
        public bool ExportEventsAndErrors { get; set; }
        public bool ExportParameterIdentifiers { get; set; }
        public bool ExportParameterNames { get; set; }
        public bool ExportParameterUnits { get; set; }
        public bool ExportRaw { get; set; }
        public bool ExportSessionInformation { get; set; }
        public bool FileAutoName { get; set; }
        public string FileFolder { get; set; }
        public string FileName { get; set; }

        public ExportFormatType Format
        {
            get => format;
            set
            {
                if (value == format) return;
                format = value;
                OnPropertyChanged();
            }
        }

        public bool IncludeEvents { get; set; }
        public ParameterTitleType ParameterTitle { get; set; }
        public uint SampleRate { get; set; }
        /// <summary>
        /// Holds the list reference as given; replacing the list or editing its contents raises no
        /// notification.
        /// </summary>
        public List<ParameterDefinition> SelectedParameters { get; set; }
        public TimeType TimeColumn { get; set; }

        public LapMode LapMode
        {
            get => lapMode;
            set
            {
                if (value == lapMode) return;
                lapMode = value;
                OnPropertyChanged();
            }
        }

        public List<int> SelectedLaps { get; set; }
        public bool IncludeAllParameters { get; set; }
        public TimeSpan CustomStartTime { get; set; }
        public TimeSpan CustomEndTime { get; set; }
        public uint ConsortiumId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
