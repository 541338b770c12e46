using System;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PRIDETIX.SqlRaceDistribution.Messaging.Base;
using PRIDETIX.SqlRaceDistribution.Messaging.Enumerators;
using PRIDETIX.SqlRaceDistribution.Messaging.Workflow;

namespace PRIDETIX.SqlRaceDistribution.Messaging
{
    /// <summary>
    /// Runs distribution dialogues from one SQL Race database: it begins a dialogue with a
    /// server's distribution service and, once started, listens on the database's distribution
    /// queue, answering messages by ending their dialogue and reporting each state change.
    /// </summary>
    public class DistributionController
    {
        private const string BeginDialog =
            @"DECLARE @sql nvarchar(max) = N'DECLARE @h uniqueidentifier;
                  BEGIN DIALOG CONVERSATION @h FROM SERVICE ' + QUOTENAME(@from) + N' TO SERVICE @to ON CONTRACT ' + QUOTENAME(@contract) + N' WITH ENCRYPTION = OFF;
                  SEND ON CONVERSATION @h MESSAGE TYPE ' + QUOTENAME(@messageType) + N' (@body);
                  SET @handle = @h;';
              DECLARE @handle uniqueidentifier;
              EXEC sp_executesql @sql, N'@to nvarchar(256), @body varbinary(max), @handle uniqueidentifier OUTPUT', @to = @to, @body = @body, @handle = @handle OUTPUT;
              SELECT @handle;";

        /// <summary>
        /// Each RECEIVE waits at most 5000 ms and returns no row if nothing came.
        /// </summary>
        private const string Receive =
            "WAITFOR (RECEIVE TOP (1) conversation_handle, message_type_name, message_body FROM [" + DistributionNames.QueueName + "]), TIMEOUT 5000";

        private const string EndConversation = "END CONVERSATION @handle";

        private readonly string connectionString;
        private int listening;

        public DistributionController(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public event EventHandler<DistributionNotificationEventArgs> NotificationEvent;

        public event EventHandler<DistributionNotificationEventArgs> ErrorEvent;

        /// <summary>
        /// Sends the definition's message from this database's distribution service to the named
        /// server's, and starts listening for the dialogue's answers.
        /// </summary>
        public void InitiateDistribution(TestDistributionDefinition definition, string serverName)
        {
            Guid dialogueId;
            using (var connection = SqlCommands.Open(connectionString))
            {
                var ownServer = SqlCommands.ServerName(connection);
                // @from is built from the server name this connection reports.
                dialogueId = (Guid)SqlCommands.Scalar(connection, BeginDialog,
                                                      ("@from", DistributionNames.Service(DistributionNames.ServerKey(ownServer))),
                                                      ("@to", DistributionNames.Service(DistributionNames.ServerKey(serverName))),
                                                      ("@contract", DistributionNames.ContractName),
                                                      ("@messageType", DistributionNames.MessageTypeName),
                                                      ("@body", definition.CreateMessage(ownServer)));
            }

            Notify(new DistributionNotificationEventArgs(dialogueId, DistributionDialogStatus.StartedStatus,
                                                         definition.Type + " dialogue " + dialogueId + " started with " + serverName + "."));
            // Listening starts after the send. Answers that arrive earlier stay on the queue.
            StartListening();
        }

        private void StartListening()
        {
            // Only one listener runs at a time. Calls made while it runs start nothing.
            if (Interlocked.Exchange(ref listening, 1) == 0)
            {
                // LongRunning, because the loop holds its thread until it fails.
                Task.Factory.StartNew(Listen, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Receives until the queue cannot be read; the failure is reported and a later dialogue
        /// starts listening again.
        /// </summary>
        private void Listen()
        {
            try
            {
                using (var connection = SqlCommands.Open(connectionString))
                {
                    // Ends only through an exception, which also closes the connection.
                    while (true)
                    {
                        ReceiveOne(connection);
                    }
                }
            }
            catch (Exception ex)
            {
                // Guid.Empty, because a failed receive is tied to no dialogue.
                ErrorEvent?.Invoke(this, new DistributionNotificationEventArgs(Guid.Empty, DistributionDialogStatus.ErrorStatus, ex.Message));
            }
            finally
            {
                // Reset so that the next InitiateDistribution starts a new listener.
                Interlocked.Exchange(ref listening, 0);
            }
        }

        private void ReceiveOne(SqlConnection connection)
        {
            Guid handle;
            string messageType;
            byte[] body;
            using (var command = SqlCommands.Create(connection, Receive))
            {
                // 0 means no client timeout, so WAITFOR's 5 s governs each wait.
                command.CommandTimeout = 0;
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return;
                    }

                    handle = reader.GetGuid(0);
                    messageType = reader.GetString(1);
                    // A NULL body reads as empty.
                    body = reader.IsDBNull(2) ? Array.Empty<byte>() : (byte[])reader.GetValue(2);
                }
            }

            // Encoding.Unicode is UTF-16LE. The conversing notice comes before the dialogue is
            // ended.
            if (messageType == DistributionNames.MessageTypeName)
            {
                Notify(new DistributionNotificationEventArgs(handle, DistributionDialogStatus.ConversingStatus,
                                                             "Received: " + Encoding.Unicode.GetString(body)));
            }

            // Every received message ends its dialogue, whatever its type.
            SqlCommands.Execute(connection, EndConversation, ("@handle", handle));

            // An error is reported only through ErrorEvent, with no terminated notice.
            if (messageType == DistributionNames.ErrorMessageTypeName)
            {
                ErrorEvent?.Invoke(this, new DistributionNotificationEventArgs(handle, DistributionDialogStatus.ErrorStatus,
                                                                               Encoding.Unicode.GetString(body)));
                return;
            }

            // Any other type, this service's own message type included, is also reported as
            // terminated.
            Notify(new DistributionNotificationEventArgs(handle, DistributionDialogStatus.TerminatedStatus,
                                                         "Dialogue " + handle + " terminated."));
        }

        private void Notify(DistributionNotificationEventArgs e)
        {
            NotificationEvent?.Invoke(this, e);
        }
    }
}
