using System.Collections.Generic;
using System.IO;

using ZenteRix.Api.Data;
using ZenteRix.Plugins.SummaryDisplay.Models;

namespace ZenteRix.Plugins.SummaryDisplay.Interfaces {
    /// <summary>
    /// Defines an operation to write a display snapshot to a specified stream.
    /// </summary>
    internal interface ISnapshotFormatter {
        /// <summary>
        /// Write a specified list of Laps and ParameterStatisticsValues to an Atlas Summary display plugin snapshot of the specified file type.
        /// </summary>
        /// <param name="stream">Stream to write out.</param>
        /// <param name="laps">Laps.</param>
        /// <param name="values">ParameterStatisticsValues.</param>
        void Write(Stream stream, IEnumerable<ILap> laps, IEnumerable<ParameterStatisticsValues> values);
    }
}
