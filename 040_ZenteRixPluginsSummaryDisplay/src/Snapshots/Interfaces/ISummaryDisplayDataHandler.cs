/*
 * Contract for an object that supplies data to a summary display and exports snapshots, raising
 * events when a lap is added or statistics are refreshed. It exposes the display cache, the
 * session container controller and the parameter set provider, plus export and lap-hiding options.
 * It is disposable.
 */
using System;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.SummaryDisplay.Enums;
using ZenteRix.Plugins.SummaryDisplay.Models.DisplayCache;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces {
    internal interface ISummaryDisplayDataHandler : IDisposable {
        event EventHandler NewLapAdded;
        event EventHandler StatisticsRefreshed;

        DisplayCache Cache { get; }
        ICompositeSessionContainerController CompositeSessionContainerController { get; }

        Display Display { get; }
        bool ExportColumnHeaders { get; set; }
        bool ShouldRetrieveDataForDisplay { get; set; }
        HideLapsOption HideLapsOption { get; set; }
        bool IncludeHiddenColumns { get; set; }

        IParameterSetProvider ParameterSetProvider { get; }

        SnapshotExportType SnapshotExportType { get; set; }
        SnapshotFileFormat SnapshotFileFormat { get; set; }
        string SnapshotFilename { get; set; }
        bool AutomaticSnapshots { get; set; }

        string GetDisplayIdentity();
        void Initialise();
        void OnStatisticsColumnsChanged();
        /// <summary>
        /// Takes the new controller as an argument, since the property above has only a getter in
        /// this contract.
        /// </summary>
        void OnCompositeSessionContainerChanged(ICompositeSessionContainerController compositeSessionContainerController);
        void RefreshAllParameters();
        void RefreshParameter(IParameterController parameterController);
        void RefreshParameterSetProvider();
        void RequestSnapshot();
        void RequestStatistics();
        /// <summary>
        /// Takes a TimeSpan rather than a numeric rate.
        /// </summary>
        void SetUpdateFrequencyHertz(TimeSpan value);
        void SetupEosReferenceParameter();
    }
}
