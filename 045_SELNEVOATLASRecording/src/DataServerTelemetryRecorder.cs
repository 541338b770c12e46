using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Records the telemetry that a data server on the network serves. The servers are found by
    /// asking the network; none answers here, so the server list stays as the user gave it.
    /// </summary>
    public sealed class DataServerTelemetryRecorder : RecorderModule
    {
        private readonly List<string> servers = new List<string>();

        internal DataServerTelemetryRecorder()
            : base("Data server telemetry recorder")
        {
        }

        public string DataServer { get; private set; }

        public bool AcquireIdentifierFromServer { get; private set; }

        public IReadOnlyList<string> GetServerList()
        {
            return servers.ToList();
        }

        /// <summary>
        /// Keeps the servers still known: the one picked.
        /// </summary>
        public void RefreshServerList()
        {
            servers.RemoveAll(server => server != DataServer);
        }

        public void SetDataServer(string dataServer)
        {
            DataServer = dataServer;
            if (!string.IsNullOrEmpty(dataServer) && !servers.Contains(dataServer))
            {
                servers.Add(dataServer);
            }
        }

        /// <summary>
        /// Whether the session identifier is taken from the server rather than from the recorder.
        /// </summary>
        public bool SetAcquireIdentifierFromServer(bool value)
        {
            AcquireIdentifierFromServer = value;
            return true;
        }
    }
}
