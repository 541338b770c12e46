/*
 * Base data-access class for parameter storage: it writes a session's channel definitions to the
 * database and rebuilds Channel objects from query rows. Both write methods first load every
 * channel into a ChannelDataTable tagged with the session id. AddChannels then passes that table
 * as a table-valued parameter to a stored procedure, while AddChannelsBulkCopy copies it straight
 * into a table. Subclasses also get the connection context and helpers for session-scoped string
 * encryption.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Encryption;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal abstract class ParameterDalBase : DataAccessBase
    {
        private readonly ConnectionContextBase connectionContext;

        protected ParameterDalBase(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
            this.connectionContext = connectionContext;
        }

        protected ConnectionContextBase ConnectionContext
        {
            get { return this.connectionContext; }
        }

        public void AddChannels(SessionContext sessionContext, IEnumerable<Channel> channels)
        {
            using (var channelTable = new ChannelDataTable(sessionContext.SessionId, 1000))
            {
                // First write a datatable with the channels
                channels.ForEach(channelTable.Add);

                // Then do the insert
                using (var dh = new DataHelper(ConnectionString))
                {
                    dh.CommandTimeout = 300;
                    // The Structured type sends the whole table as one table-valued parameter, so
                    // all channels go to the procedure in a single call.
                    dh.AddParameter("@pChannelTable", ParameterDirection.Input, SqlDbType.Structured, channelTable);
                    dh.ExecuteNonQuery("prc_ChannelBulkInsert");
                }
            }
        }

        public void AddChannelsBulkCopy(SessionContext sessionContext, IEnumerable<Channel> channels)
        {
            using (var channelTable = new ChannelDataTable(sessionContext.SessionId, 1000))
            {
                // First write a datatable with the channels
                channels.ForEach(channelTable.Add);

                // Then do the insert
                using (var dh = new DataHelper(ConnectionString))
                {
                    // Alternative path that writes the same table straight into PRIDETIX.Channel
                    // by bulk copy, without the stored procedure.
                    dh.BulkCopy<Channel>("PRIDETIX.Channel", channelTable);
                }
            }
        }

        protected static string EncryptString(Guid sessionKey, string applicationName, string parameters)
        {
            // The key text is the session key's string form followed by the application name, so
            // DecryptString needs the same pair that was used to encrypt.
            using (var encryption = new Encryption(sessionKey + applicationName))
            {
                return encryption.Encrypt(parameters);
            }
        }

        protected static string DecryptString(Guid sessionKey, string applicationName, string encryptedValue)
        {
            using (var encryption = new Encryption(sessionKey + applicationName))
            {
                return encryption.Decrypt(encryptedValue);
            }
        }

        protected Channel CreateChannel(SessionBase session, IDataRecord reader, ChannelOrdinals ordinals)
        {
            // The column must hold a boxed long for the unboxing to succeed. The cast to uint then
            // keeps only the low 32 bits, in the default unchecked context.
            uint channelId = (uint)(long)reader[ordinals.ChannelId];
            var channel = new Channel(channelId,
                    reader.GetString(ordinals.ChannelName),
                    reader.GetInt64(ordinals.ChannelInterval),
                    (Enumerators.DataType)reader.GetByte(ordinals.ChannelDataTypeId),
                    (Enumerators.ChannelDataSourceType)reader.GetByte(ordinals.ChannelSourceId))
            {
                SessionId = session.Id
            };
            ((IChannel)channel).SessionContext = new SessionContext(session, this.ConnectionContext);
            return channel;
        }
    }
}
