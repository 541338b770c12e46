/*
 * Chooses the snapshot writer for a settings object. The four delimited formats all use
 * CsvSnapshotFormatter, each with a different separator character, and Xml uses
 * XmlSnapshotFormatter. The same settings instance is handed to the chosen formatter, which reads
 * its options when Write is called.
 */
using System;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.Services
{
    // Controls below is ZenteRix.Plugins.Controls, not this plug-in's own Controls namespace.
    using Controls = ZenteRix.Plugins.Controls;

    internal class SnapshotFormatterFactory : ISnapshotFormatterFactory
    {
        public ISnapshotFormatter Create(SnapshotFormatterSettings settings)
        {
            // Any SnapshotFileFormat value not matched here throws NotImplementedException, so a
            // new format needs its own arm before it can be exported.
            return settings.Format switch
            {
                Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.SnapshotFileFormat.Csv => new CsvSnapshotFormatter(',', settings),
                Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.SnapshotFileFormat.Tsv => new CsvSnapshotFormatter('\t', settings),
                Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.SnapshotFileFormat.Ssv => new CsvSnapshotFormatter(' ', settings),
                Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.SnapshotFileFormat.Psv => new CsvSnapshotFormatter(';', settings),
                Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.SnapshotFileFormat.Xml => new XmlSnapshotFormatter(settings),
                _ => throw new NotImplementedException($"Unhandled SnapshotFileFormat {settings.Format}")
            };
        }
    }
}
