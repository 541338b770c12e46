/*
 * Feeds recorder queues from one data source. That source is either a live NATS connection secured
 * with TLS and a credentials file, or a folder of JSON files replayed on a new thread.
 * ServerManager creates instances, keeps the Connections count and calls Connect. Recorders then
 * call Subscribe with a RecorderQueue keyed by SessionKey, and Unsubscribe when done. Every
 * message, whether a NATS payload or an element of a replayed file, passes through MessageHandler.
 * MessageHandler reads the vehicle and timestamp and works out the day offset from the shared
 * SessionStartDate. ProcessMessage then deserializes the concrete message, shifts its timestamp
 * and enqueues it on the matching queues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Reactive.Concurrency;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.TelraVex.Converters;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Plugins.TelraVex.Json;
using ZenteRix.Plugins.TelraVex.Properties;
using ZenteRix.Plugins.TelraVex.Recorder;
using ZenteRix.Plugins.TelraVex.Types;
using SELNEVO.Core;
using NATS.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NanosecondExtensions = ZenteRix.Api.Extensions.NanosecondExtensions;

namespace ZenteRix.Plugins.TelraVex.Server
{
    internal sealed class ServerConnection
    {
        private readonly ILogger logger;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly Options options;
        /// <summary>
        /// Built from the credentials file name. For example, a credentials path ending in
        /// "team1.creds" gives "team1.&gt;", the NATS wildcard for every subject beneath "team1".
        /// </summary>
        private readonly string subscription;
        /// <summary>
        /// Every subscribed recorder queue, keyed by session. QueueMessage fans each message out to
        /// the matching entries.
        /// </summary>
        private readonly Dictionary<SessionKey, RecorderQueue> recorderQueues;

        /// <summary>
        /// server stays null in folder mode. historicFolder stays null in live mode, and Connect
        /// uses that to pick which branch runs.
        /// </summary>
        private IConnection server;
        private string historicFolder;
        private IAsyncSubscription sub;

        /// <summary>
        /// Shared by every queue on this connection. DateTime.UnixEpoch means it has not been set
        /// yet.
        /// </summary>
        internal DateTime SessionStartDate;

        internal ServerConnection(ILogger logger, int serverId, string natsUrl, string tlsCa, string tlsCert, string tlsKey, string credentials)
        {
            this.logger = logger;
            // Starts at 1 because creating the instance counts as its first registration.
            // ServerManager increments this count when it reuses the instance and decrements it on
            // Deregister.
            Connections = 1;
            Connected = false;
            ServerId = serverId;
            ResetSessionStartDate();
            recorderQueues = new Dictionary<SessionKey, RecorderQueue>();

            subscription = $"{Path.GetFileNameWithoutExtension(credentials)}.>";
            // Options are built once here and reused by every later Connect.
            options = CreateOptions(natsUrl, tlsCa, tlsCert, tlsKey, credentials);
            logger.Information($"ELBETIA Server: '{natsUrl}'");
        }

        /// <summary>
        /// The folder constructor builds no NATS options and no subscription subject. Messages come
        /// only from files in historicFolder.
        /// </summary>
        internal ServerConnection(ILogger logger, int serverId, ISchedulerProvider schedulerProvider, string historicFolder)
        {
            this.logger = logger;
            Connections = 1;
            Connected = false;
            ServerId = serverId;
            this.historicFolder = historicFolder;
            this.schedulerProvider = schedulerProvider;
            recorderQueues = new Dictionary<SessionKey, RecorderQueue>();
            logger.Information($"ELBETIA Server: '{historicFolder}'");
            ResetSessionStartDate();
        }

        public ushort Connections { get; set; }

        public bool Connected { get; set; }

        public int ServerId { get; }

        public void Connect()
        {
            try
            {
                // An empty folder selects the live NATS branch.
                if (string.IsNullOrEmpty(historicFolder))
                {
                    server = new ConnectionFactory().CreateConnection(options);
                    logger.Information("ELBETIA Server connection SUCCEEDED");
                    Connected = true;
                }
                else
                {
                    // In folder mode nothing is opened. The connection counts as connected exactly
                    // when the directory exists.
                    Connected = Directory.Exists(historicFolder);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged. Connected keeps its previous value, so MessageHandler
                // drops every message until a later Connect succeeds.
                logger.Warning($"ELBETIA Server connection FAILED: {ex}");
            }
        }

        public void Disconnect()
        {
            // Calling this while not connected does nothing.
            if (Connected)
            {
                logger.Information("ELBETIA Server disconnection SUCCEEDED");
                historicFolder = "";               
                // Once Connected is false, MessageHandler drops every further message, including
                // those from a replay still running on the scheduler thread.
                Connected = false;
                if (server != null)
                {
                    server.Close();
                    server = null;
                }
            }
        }

        public void Subscribe(RecorderQueue queue)
        {
            // Each new subscription clears the shared start date. The next timestamped message
            // then sets it again for every queue on this connection.
            ResetSessionStartDate();
            // Dictionary.Add throws ArgumentException if this SessionKey is already subscribed.
            recorderQueues.Add(queue.SessionKey, queue);
            // The NATS subscription or folder replay starts only while Connections is 1. Queues
            // added otherwise are just inserted into the dictionary for QueueMessage to find.
            if (Connections == 1)
            {
                logger.Information("ELBETIA Server message subscription ON");
                if (server != null)
                {
                    sub = server.SubscribeAsync(subscription, (_, args) =>
                    {
                        MessageHandler(args.Message);
                    });
                }
                else if (!string.IsNullOrEmpty(historicFolder))
                {
                    // The replay runs on a new scheduler thread, so Subscribe returns before any
                    // file is read.
                    schedulerProvider.NewThread.Schedule(ProcessFolder);
                }
            }
        }

        public void Unsubscribe(SessionKey sessionKey)
        {
            // Removing an unknown key is a no-op.
            recorderQueues.Remove(sessionKey);
            if (Connections == 1)
            {
                logger.Information("ELBETIA Server message subscription OFF");
                if (server != null)
                {
                    // sub is null if no NATS subscription was ever made, hence the
                    // null-conditional call.
                    sub?.Unsubscribe();
                    Task.Delay(1000);
                }
            }
        }

        private static Options CreateOptions(string natsUrl, string tlsCa, string tlsCert, string tlsKey, string creds)
        {
            var o = ConnectionFactory.GetDefaultOptions();
            // Connect timeout is 5000 ms. Secure forces TLS, and the single URL is also the only
            // entry in the server list.
            o.Timeout = 5000;
            o.Secure = true;
            o.Url = natsUrl;
            o.SetUserCredentials(creds);
            o.Servers = new[] { natsUrl };

            // The callback captures the CA path, and ValidateServerCertificate checks that file
            // each time a certificate is validated.
            o.TLSRemoteCertificationValidationCallback = (_, certificate, _, sslPolicyErrors) => ValidateServerCertificate(certificate, sslPolicyErrors, tlsCa);
            // The client certificate is added only when both the PEM certificate and the key file
            // exist. Otherwise options carry no client certificate.
            if (File.Exists(tlsCert) && File.Exists(tlsKey))
            {
                o.AddCertificate(X509Certificate2.CreateFromPemFile(tlsCert, tlsKey));
            }

            if (File.Exists(tlsCa))
            {
                o.AddCertificate(new X509Certificate2(tlsCa));
            }
            return o;
        }

        private static bool ValidateServerCertificate(X509Certificate certificate, SslPolicyErrors sslPolicyErrors, string tlsCa)
        {
            // Certificates with no policy errors are accepted at once.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // Rejected when any error other than a chain error is present (for example a name
            // mismatch), when no certificate was given, or when the CA file is missing.
            if (certificate == null || (sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != 0 || !File.Exists(tlsCa))
            {
                return false;
            }

            // For chain errors only, the chain is rebuilt with the CA file as the sole custom root
            // and no revocation check. The result of that build decides acceptance.
            using (var caChain = new X509Chain())
            {
                caChain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                caChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                caChain.ChainPolicy.CustomTrustStore.Add(new X509Certificate2(tlsCa));
                return caChain.Build(new X509Certificate2(certificate));
            }
        }

        private void ProcessFolder()
        {
            // Files are processed in the order Directory.GetFiles returns them.
            var files = Directory.GetFiles(historicFolder);
            foreach (var file in files)
            {
                // Checked between files only. Once every queue has unsubscribed the replay stops,
                // but a file already started is finished.
                if (recorderQueues == null || !recorderQueues.Any()) break;
                ProcessFile(file);
            }
        }

        private void ProcessFile(string file)
        {
            // Files without a .json extension are skipped. JArray.Parse throws if a file's top
            // level is not a JSON array. Each array element is turned back into text and handled
            // like a live message.
            if (Path.GetExtension(file).Equals(".json", StringComparison.OrdinalIgnoreCase))
            {
                var vehicleSnapshot = File.ReadAllText(file);
                var jArray = JArray.Parse(vehicleSnapshot);
                foreach (var item in jArray)
                {
                    MessageHandler(item.ToString());
                }
            }
        }

        private void MessageHandler(Msg msg)
        {
            // The NATS payload is decoded as UTF-8 before the shared string handler parses it.
            var subMsg = Encoding.UTF8.GetString(msg.Data);
            MessageHandler(subMsg);
        }

        internal void MessageHandler(string msg)
        {
            // Parsed once into a dictionary only to read the routing tags. ProcessMessage
            // deserializes the concrete type again from the raw text.
            var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(msg);
            // Messages are dropped while disconnected or when the text is the JSON literal null.
            if (Connected && jsonObject != null)
            {
                // ushort.MaxValue means the message has no vehicle tag, and QueueMessage then
                // delivers it to every queue.
                ushort vehicle = ushort.MaxValue;
                if (jsonObject.TryGetValue(Resources.VehicleJsonTag, out var vehicleTag))
                {
                    vehicle = Convert.ToUInt16(vehicleTag);
                }
                var offsetDays = 0;
                if (jsonObject.TryGetValue(Resources.Timestamp, out var timestampTag))
                {
                    // The timestamp tag is read as Unix milliseconds. Without that tag the offset
                    // stays 0.
                    offsetDays = CheckSessionDate(Convert.ToInt64(timestampTag));
                }

                // The message type tag is read with the indexer, so a message without it throws
                // KeyNotFoundException.
                var messageType = MessageTypeConverter.GetMessageType(jsonObject[Resources.MessageTypeJsonTag].ToString());
                ProcessMessage(messageType, msg, jsonObject, vehicle, offsetDays);
            }
        }

        private void ProcessMessage(MessageType messageType, string msg, Dictionary<string, object> jsonData, ushort vehicle, int offsetDays)
        {
            switch (messageType)
            {
                // Telemetric messages keep their own timestamp and are only shifted by the day
                // offset.
                case MessageType.Telemetric:
                    var telemetricMessage = JsonConvert.DeserializeObject<TelemetricMessage>(msg);
                    telemetricMessage.Timestamp = ProcessOffsetDay(offsetDays, telemetricMessage.Timestamp);
                    QueueMessage(vehicle, telemetricMessage);

                    break;
                // Timing and Main messages are routed by their name tag. Names other than
                // heartbeat and line crossing, and every other message type, are dropped.
                case MessageType.Timing:
                case MessageType.Main:
                    var name = NameConverter.GetName(jsonData[Resources.NameJsonTag].ToString());
                    switch (name)
                    {
                        case NameType.Heartbeat:
                            var heartbeatMessage = JsonConvert.DeserializeObject<HeartbeatMessage>(msg);
                            // A zero heartbeat timestamp is first rebuilt from the time of day,
                            // then shifted. Its Type is overwritten to Heartbeat.
                            heartbeatMessage.Timestamp = ConvertTodToTimestamp(heartbeatMessage.Timestamp, heartbeatMessage.Value.TimeOfDay);
                            heartbeatMessage.Timestamp = ProcessOffsetDay(offsetDays, heartbeatMessage.Timestamp);
                            heartbeatMessage.Type = MessageType.Heartbeat;
                            QueueMessage(vehicle, heartbeatMessage);
                            break;
                        case NameType.LineCrossing:
                            var lapMarkerMessage = JsonConvert.DeserializeObject<LapMarkerMessage>(msg);
                            lapMarkerMessage.Timestamp = ConvertTodToTimestamp(lapMarkerMessage.Timestamp, lapMarkerMessage.Value.TimeOfDay);
                            lapMarkerMessage.Type = MessageType.Linecrossing;
                            // Only start/finish, first-pit and last-pit loop crossings are queued.
                            // Other loops are dropped without their timestamp being shifted.
                            if (lapMarkerMessage.Value.Loop.StartFinish || lapMarkerMessage.Value.Loop.PitFirst || lapMarkerMessage.Value.Loop.PitLast)
                            {
                                lapMarkerMessage.Timestamp = ProcessOffsetDay(offsetDays, lapMarkerMessage.Timestamp);
                                QueueMessage(vehicle, lapMarkerMessage);
                            }
                            break;
                    }
                    break;
            }
        }

        private void QueueMessage(ushort vehicle, IMessageBase message)
        {
            // A queue receives the message if its Car equals the vehicle, or if the vehicle is the
            // no-tag sentinel.
            foreach (var queue in recorderQueues.Where(queue => vehicle == ushort.MaxValue || queue.Value.Car == vehicle))
            {
                queue.Value.Queue.Enqueue(message);
            }
        }

        private static long ConvertTodToTimestamp(long timestamp, string timeOfDay)
        {
            // The timestamp is only rebuilt when it is 0 and a time-of-day string exists.
            // Otherwise it is returned unchanged.
            if (timestamp == 0 && !string.IsNullOrEmpty(timeOfDay))
            {
                var sb = new StringBuilder();
                sb.Append(Resources.TimeOfDayJsonFormat);
                // A string longer than 19 characters is treated as having fractional seconds.
                // Example: for a 23-character value whose last '.' is at index 19, fractionSec is
                // 4, so "." plus "fff" is appended to the format.
                if (timeOfDay.Length > 19)
                {
                    // fraction of a second
                    var fractionSec = timeOfDay.Length - timeOfDay.LastIndexOf('.');
                    sb.Append('.');
                    for (var i = 1; i < fractionSec; i++)
                    {
                        sb.Append('f');
                    }
                }
                var dto = DateTimeOffset.ParseExact(timeOfDay, sb.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                // The result is nanoseconds since midnight of the parsed date, not since the Unix
                // epoch.
                return NanosecondExtensions.ToNanoseconds(dto.DateTime) - NanosecondExtensions.ToNanoseconds(dto.Date);
            }
            return timestamp;
        }

        /// <summary>
        /// Reset the start session date.
        /// Set to epoch which indicates that it has never been set.
        /// </summary>
        internal void ResetSessionStartDate()
        {
            SessionStartDate = DateTime.UnixEpoch;
        }

        /// <summary>
        /// Anyone subscribed to this server has a common starting date.
        /// When recording incoming messages with a greater date timestamp we need to adjust the offset days.
        /// </summary>
        internal int CheckSessionDate(long timestamp)
        {
            // Converts the milliseconds to a UTC calendar date.
            var messageDate = DateTimeOffset.FromUnixTimeMilliseconds(timestamp).Date;
            if (SessionStartDate == DateTime.UnixEpoch)
            {
                // The first timestamped message after a reset sets the start date, so that message
                // itself gets an offset of 0.
                SessionStartDate = messageDate;
            }
            // Whole days since the start. For example, a start of day D and a message on day D+2
            // give 2, and an earlier day gives a negative offset.
            return (messageDate - SessionStartDate).Days;
        }

        /// <summary>
        /// A day is 86,400,000,000,000 ns. For example, an offset of 2 adds 172,800,000,000,000,
        /// and a negative offset subtracts.
        /// </summary>
        private static long ProcessOffsetDay(int offsetDays, long timestamp)
        {
            //makes days to nanoseconds
            return timestamp + (offsetDays != 0 ? 86400000000000L * offsetDays : 0);
        }
    }
}
