using System.Collections.Generic;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// What <see cref="ISessionExportService.Export"/> exports: the session, from where to where, and which of its
    /// parameters, laps, time range and entities.
    /// </summary>
    public sealed class ExportSettings
    {
        public string ConnectionStringFrom { get; set; }

        /// <summary>
        /// The database to export into; empty when the export goes to <see cref="FilePath"/>.
        /// </summary>
        public string ConnectionStringTo { get; set; }

        public SessionKey SessionKey { get; set; }

        public string FilePath { get; set; }

        public IReadOnlyList<string> ParametersToExport { get; set; }

        public IReadOnlyList<int> LapsToExport { get; set; }

        public long? CustomStartTime { get; set; }

        public long? CustomEndTime { get; set; }

        public bool ExportEvents { get; set; }

        public bool ExportErrors { get; set; }

        public bool ExportMarkers { get; set; }

        public bool ExportSessionConstants { get; set; }

        public uint ConsortiumId { get; set; }

        public string SessionIdentifier { get; set; }
    }
}
