/*
 * Exposes the export workflow to a view. It has settable options that match a saved configuration
 * and read-only views of the chosen laps and parameters. Its methods load and save settings, list
 * sessions, laps and parameters, validate the export and run it asynchronously. It extends
 * INotifyPropertyChanged and adds LoadedSessionsChanged, so a bound view can refresh when an
 * option or the set of loaded sessions changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using SELNEVO.Core;

using ZenteRix.Api;
using ZenteRix.Platform.Presentation.Wpf.Configuration;
using ZenteRix.Plugins.ExportData.Components;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Model;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface IExportController : INotifyPropertyChanged
    {
        event EventHandler LoadedSessionsChanged;

        ColumnSeparatorType ColumnSeparator { get; set; }
        string ConnectionStringFrom { get; set; }
        string ConnectionStringTo { get; set; }
        string Description { get; set; }
        bool ExportParameterUnits { get; set; }
        bool ExportSessionInformation { get; set; }
        bool ExportEventsAndErrors { get; set; }
        bool FileAutoName { get; set; }
        string FileFolder { get; set; }
        ExportFormatType FileFormat { get; set; }
        string FileName { get; set; }
        LapMode LapMode { get; set; }
        ParameterTitleType ParameterTitle { get; set; }
        uint SampleRate { get; set; }
        /// <summary>
        /// The lap and parameter selections have only getters here; through this interface they
        /// change via SelectLaps and SetSelectedParameters.
        /// </summary>
        IReadOnlyList<int> SelectedLapNumbers { get; }
        IReadOnlyList<TimeSpan> SelectedLapStartTimes { get; }
        IReadOnlyList<ParameterDefinition> SelectedParameters { get; }
        ISession Session { get; set; }
        TimeType TimeColumn { get; set; }
        TimeBase Timing { get; set; }
        TimeSpan StartTime { get; set; }
        TimeSpan EndTime { get; set; }
        bool IncludeAllParameters { get; set; }
        bool IsInteractionEnabled { get; set; }

        string DataSource { get; set; }
        IConsortium Consortium { get; set; }
        /// <summary>
        /// This is nullable, so a session can report no consortium id at all.
        /// </summary>
        uint? SessionConsortiumId { get; }

        IList<IConsortium> GetLicencedConsortiums();
        /// <summary>
        /// The ProgressReport argument is optional and defaults to null, so callers can run the
        /// export without tracking progress.
        /// </summary>
        Task ExecuteExport(ProgressReport report = null);
        ParameterDefinition[] GetAvailableParameters();
        Session[] GetLoadedSessions();
        void LoadConfiguration(IExportConfiguration configuration);
        IEnumerable<Lap> LoadedLaps();
        void ResetState();
        /// <summary>
        /// The configuration is passed by ref, so the implementation can swap in a new object for
        /// the caller's reference instead of only filling in the existing one.
        /// </summary>
        void SaveConfiguration(ref IExportConfiguration configuration);
        void SelectLaps(IEnumerable<ILap> laps);
        void SetSelectedParameters(IList<ParameterDefinition> parameters);
        void SetTimeDefinition(TimebaseDefinition definition);
        /// <summary>
        /// Returns success as a bool and passes any message back through the ref string.
        /// </summary>
        bool ValidateExport(ref string errorMessage);
    }
}
