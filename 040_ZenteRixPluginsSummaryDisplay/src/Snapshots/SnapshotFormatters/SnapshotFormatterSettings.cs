using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters
{
    /// <summary>
    /// Shared settings passed to every formatter.
    /// </summary>
    internal class SnapshotFormatterSettings
    {
        public PluginDisplayPropertyOptions.SnapshotExportType ExportType { get; set; } = PluginDisplayPropertyOptions.SnapshotExportType.AllLapsInSnapshot;
        public PluginDisplayPropertyOptions.SnapshotFileFormat Format { get; set; }
        public string OutputPath { get; set; }
        /// <summary>
        /// Keyed by parameter instance identifier. Formatters throw if an exported parameter has no
        /// entry.
        /// </summary>
        public IDictionary<Guid, IParameterController> ParameterControllers { get; set; }
        /// <summary>
        /// Adds a leading zero-based lap index column to text exports.
        /// </summary>
        public bool IncludeHiddenColumns { get; set; }
        public bool ExportColumnHeaders { get; set; }
    }
}
