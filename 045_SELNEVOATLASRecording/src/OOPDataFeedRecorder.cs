using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Records a session that another process plays to it: with auto record enabled it listens
    /// on its end point, takes one feed connection, reads the exported session that the feed
    /// sends (SQL Race's session export format) until the sender closes it, and imports it into
    /// its SQL Race connection. The recorder then stops.
    /// </summary>
    public sealed class OOPDataFeedRecorder : IDisposable
    {
        private readonly object syncRoot = new object();
        private IPEndPoint endPoint;
        private string connectionString;
        private ImportPlaybackMode playbackMode;
        private TcpListener listener;
        private TcpClient feed;
        private Task feedTask;
        private volatile RecorderState status = RecorderState.Idle;
        private Guid configurationId;

        internal OOPDataFeedRecorder()
        {
        }

        public RecorderState Status => status;

        /// <summary>
        /// The address the feed connects to, written "address:port"; one that cannot be read
        /// leaves the recorder with no end point.
        /// </summary>
        public void SetEndPoint(string endPointText)
        {
            lock (syncRoot)
            {
                if (!IPEndPoint.TryParse(endPointText ?? string.Empty, out endPoint))
                {
                    Recorders.Log($"End point '{endPointText}' is not an address and port.");
                }
            }
        }

        /// <summary>
        /// Sets where the recorded sessions go, where the server listener finds them until the
        /// recorder is disposed; true when SQL Race can open the connection.
        /// </summary>
        public bool SetSQLRaceConnection(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, ImportPlaybackMode importPlaybackMode)
        {
            Recorders.ConfigLog($"Recorder {recorderId}: SQL Race connection '{connectionIdentifier}' (engine {dbEngine}, data source '{dataSource}'), playback {importPlaybackMode}.");
            if (string.IsNullOrEmpty(connectionString) || !SessionManager.CreateSessionManager().IsAvailable(connectionString))
            {
                Recorders.ConfigLog($"Recorder {recorderId}: connection '{connectionIdentifier}' is not available.");
                return false;
            }

            lock (syncRoot)
            {
                this.connectionString = connectionString;
                playbackMode = importPlaybackMode;
                configurationId = recorderId;
            }

            RecordersConfiguration.GetRecordersConfiguration().AddConfiguration(recorderId, dbEngine, dataSource, connectionIdentifier, connectionString, false);

            return true;
        }

        /// <summary>
        /// Enabling starts listening for the feed (false, and the recorder stopped, when there is
        /// no end point or connection or the end point cannot be listened on); disabling stops
        /// listening for a feed that has not connected yet, which stops the recorder.
        /// </summary>
        public bool SetAutoRecordEnabled(bool enabled)
        {
            lock (syncRoot)
            {
                if (!enabled)
                {
                    if (status == RecorderState.AutoRecordIdle)
                    {
                        listener?.Stop();
                    }

                    return true;
                }

                if (status == RecorderState.AutoRecordIdle || status == RecorderState.AutoRecording)
                {
                    return true;
                }

                if (endPoint == null || connectionString == null)
                {
                    Recorders.Log("Auto record needs an end point and a SQL Race connection.");
                    status = RecorderState.Stopped;
                    return false;
                }

                try
                {
                    listener = new TcpListener(endPoint);
                    listener.Start();
                }
                catch (SocketException ex)
                {
                    Recorders.Log($"Cannot listen on {endPoint}: {ex.Message}");
                    listener = null;
                    status = RecorderState.Stopped;
                    return false;
                }

                status = RecorderState.AutoRecordIdle;
                Recorders.Log($"Waiting for the data feed on {endPoint}.");
                TcpListener feedListener = listener;
                string target = connectionString;
                ImportPlaybackMode mode = playbackMode;
                feedTask = Task.Run(() => Record(feedListener, target, mode));
                return true;
            }
        }

        /// <summary>
        /// Ends a recording in progress by closing its feed, and stops listening.
        /// </summary>
        public void StopRecording()
        {
            lock (syncRoot)
            {
                listener?.Stop();
                feed?.Close();
            }
        }

        public void Dispose()
        {
            StopRecording();
            feedTask?.Wait(TimeSpan.FromSeconds(10));
            RecordersConfiguration.GetRecordersConfiguration().RemoveConfiguration(configurationId);
        }

        private void Record(TcpListener feedListener, string target, ImportPlaybackMode mode)
        {
            try
            {
                TcpClient client = feedListener.AcceptTcpClient();
                lock (syncRoot)
                {
                    feed = client;
                    status = RecorderState.AutoRecording;
                }

                Recorders.Log($"Data feed connected from {client.Client.RemoteEndPoint}.");
                using var exported = new FragmentedMemoryStream();
                using (client)
                {
                    client.GetStream().CopyTo(exported);
                }

                SessionKey key = mode == ImportPlaybackMode.SessionRetiming ? SessionKey.NewKey() : SessionKey.Empty;
                SessionKey recorded = SessionManager.CreateSessionManager().ImportSession(target, exported, key);
                Recorders.Log($"Session {recorded} recorded from the data feed.");
            }
            catch (SocketException) when (status == RecorderState.AutoRecordIdle)
            {
                Recorders.Log("Stopped waiting for the data feed.");
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is SocketException)
            {
                Recorders.Log("The data feed was closed before the session was received: " + ex.Message);
            }
            catch (Exception ex)
            {
                Recorders.Log("The session from the data feed was not recorded: " + ex.Message);
            }
            finally
            {
                lock (syncRoot)
                {
                    feedListener.Stop();
                    feed = null;
                    status = RecorderState.Stopped;
                }
            }
        }
    }
}
