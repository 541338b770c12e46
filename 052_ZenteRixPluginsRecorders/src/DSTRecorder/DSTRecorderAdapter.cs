/*
 * Exposes the data server calls of the native telemetry recorder to DSTRecorder; the base class
 * holds the recorder and each method here forwards one call unchanged.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SELNEVO.ATLAS.Recording;

namespace ZenteRix.Plugins.Recorders.DSTRecorder
{
    [ExcludeFromCodeCoverage]
    internal sealed class DSTRecorderAdapter : A9RecorderAdapterBase
    {
        public DSTRecorderAdapter(DataServerTelemetryRecorder recorder) : base(recorder)
        {
        }

        /// <summary>
        /// Casts the base class recorder back to the type the constructor accepted.
        /// </summary>
        private DataServerTelemetryRecorder dstRecorder => Recorder as DataServerTelemetryRecorder;

        public IReadOnlyList<string> GetServerList()
        {
            return dstRecorder.GetServerList();
        }

        public void RefreshServerList()
        {
            dstRecorder.RefreshServerList();
        }

        public bool SetAcquireIdentifierFromServer(bool value)
        {
            return dstRecorder.SetAcquireIdentifierFromServer(value);
        }

        public void SetDataServer(string selectedDataServer)
        {
            dstRecorder.SetDataServer(selectedDataServer);
        }
    }
}
