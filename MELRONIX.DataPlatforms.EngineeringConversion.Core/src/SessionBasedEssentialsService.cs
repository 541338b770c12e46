using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.Specification;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;

namespace MELRONIX.DataPlatforms.EngineeringConversion.Core
{
    /// <summary>
    /// Loads the configuration a session names: its CFG file ("{id:X8}.cfg", the first found in the
    /// CFG folders in order) and each PGV file its rows name ("{id:X4}.pgv" in the PGV folders),
    /// both JSON. A CFG that is missing or unreadable fails the whole configuration; a PGV that
    /// fails, or a row naming a parameter its PGV does not have, leaves out only those rows. The
    /// same configuration named again for a session is not loaded again.
    /// </summary>
    public class SessionBasedEssentialsService : ISessionBasedEssentialsService, IConfigPacketProcessor
    {
        /// <summary>
        /// Property names match whatever their case. Enums may be written as names.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly ILogger logger;
        private readonly IReadOnlyList<string> cfgDirectoryPaths;
        private readonly IReadOnlyList<string> pgvDirectoryPaths;
        /// <summary>
        /// Holds only the latest configuration of each session, keyed by session key.
        /// </summary>
        private readonly ConcurrentDictionary<string, CfgResultInfo> sessionConfigs = new();

        public SessionBasedEssentialsService(ILogger logger, IReadOnlyList<string> cfgDirectoryPaths, IReadOnlyList<string> pgvDirectoryPaths)
        {
            this.logger = logger;
            this.cfgDirectoryPaths = cfgDirectoryPaths;
            this.pgvDirectoryPaths = pgvDirectoryPaths;
        }

        public event EventHandler<SessionCfgProcessedEventArgs> ProcessedConfigWithRda;

        public event EventHandler<SessionCfgProcessingFailedEventArgs> ConfigProcessingFailed;

        public event EventHandler<SessionPgvProcessingFailedEventArgs> PgvProcessingFailed;

        public void ProcessConfig(string dataSource, string sessionKey, uint configId)
        {
            // A different id replaces the session's configuration. A failed load leaves any
            // earlier one in place, and it is tried again when named again.
            if (sessionConfigs.TryGetValue(sessionKey, out var current) && current.Id == configId)
            {
                return;
            }

            CfgDefinition cfg;
            try
            {
                // The id is written as eight hex digits, e.g. 0x1A2B gives "00001A2B.cfg".
                cfg = Read<CfgDefinition>(cfgDirectoryPaths, $"{configId:X8}.cfg");
            }
            catch (Exception exception) when (exception is IOException or JsonException or UnauthorizedAccessException)
            {
                logger.Error($"CFG {configId:X8} of session {sessionKey} failed: {exception.Message}");
                ConfigProcessingFailed?.Invoke(this, new SessionCfgProcessingFailedEventArgs(sessionKey, configId, exception.Message));
                return;
            }

            var rowInfo = new Dictionary<ushort, IReadOnlyDictionary<ushort, IReadOnlyList<ParameterCalcInfo>>>();
            var events = new Dictionary<uint, EventDescriptionInfo>();
            var groups = new Dictionary<string, GroupCalcInfo>();
            // Rows are grouped by PGV so that each PGV file is read once per configuration.
            foreach (var pgvRows in cfg.Rows.GroupBy(x => x.PgvId))
            {
                var pgv = ReadPgv(sessionKey, pgvRows.Key);
                // A PGV that fails to load gets no entry, so lookups of its rows return false.
                if (pgv == null)
                {
                    continue;
                }

                // Two parameters with the same identifier make ToDictionary throw, and that
                // exception is not caught here.
                var parameters = pgv.Parameters.ToDictionary(x => x.Identifier);
                var rows = new Dictionary<ushort, IReadOnlyList<ParameterCalcInfo>>();
                foreach (var row in pgvRows)
                {
                    // One unknown parameter drops the whole row, not just that parameter.
                    var missing = row.Parameters.FirstOrDefault(x => !parameters.ContainsKey(x));
                    if (missing != null)
                    {
                        FailPgv(sessionKey, pgvRows.Key, $"row {row.RowId} names parameter {missing}, which the PGV does not have");
                        continue;
                    }

                    // Keeps the parameters in the order the row names them.
                    rows[row.RowId] = row.Parameters.Select(x => parameters[x]).ToList();
                }

                // Added even when every row failed, giving an empty row map for this PGV.
                rowInfo[pgvRows.Key] = rows;
                foreach (var eventDescription in pgv.Events)
                {
                    // An event or group id found in several PGVs keeps the last one read.
                    events[eventDescription.Identifier] = eventDescription;
                }

                foreach (var group in pgv.Groups)
                {
                    groups[group.Identifier] = group;
                }
            }

            var result = new CfgResultInfo(configId, rowInfo, events, groups);
            // Stored before the event is raised, so handlers can already query it through the
            // TryGet methods.
            sessionConfigs[sessionKey] = result;
            // Counts rows across all PGVs.
            logger.Info($"CFG {configId:X8} of session {sessionKey} processed: {rowInfo.Values.Sum(x => x.Count)} rows.");
            ProcessedConfigWithRda?.Invoke(this, new SessionCfgProcessedEventArgs(sessionKey, result));
        }

        public bool TryGetRowParameters(string sessionKey, ushort pgvId, ushort rowId, out IReadOnlyList<ParameterCalcInfo> parameters)
        {
            parameters = null;
            // False, with parameters null, when the session, the PGV or the row is unknown.
            return sessionConfigs.TryGetValue(sessionKey, out var cfg)
                   && cfg.RowInfo.TryGetValue(pgvId, out var rows)
                   && rows.TryGetValue(rowId, out parameters);
        }

        public bool TryGetEventDescription(string sessionKey, uint eventId, out EventDescriptionInfo eventDescription)
        {
            eventDescription = null;
            return sessionConfigs.TryGetValue(sessionKey, out var cfg)
                   && cfg.EventDescriptionInfo.TryGetValue(eventId, out eventDescription);
        }

        /// <summary>
        /// After removal, the same configuration id for this key is loaded again.
        /// </summary>
        public void RemoveSession(string sessionKey) => sessionConfigs.TryRemove(sessionKey, out _);

        private PgvDefinition ReadPgv(string sessionKey, ushort pgvId)
        {
            try
            {
                // For example, 0x00A1 gives "00A1.pgv".
                return Read<PgvDefinition>(pgvDirectoryPaths, $"{pgvId:X4}.pgv");
            }
            catch (Exception exception) when (exception is IOException or JsonException or UnauthorizedAccessException)
            {
                FailPgv(sessionKey, pgvId, exception.Message);
                return null;
            }
        }

        private void FailPgv(string sessionKey, ushort pgvId, string message)
        {
            logger.Error($"PGV {pgvId:X4} of session {sessionKey} failed: {message}");
            PgvProcessingFailed?.Invoke(this, new SessionPgvProcessingFailedEventArgs(sessionKey, pgvId, message));
        }

        private static T Read<T>(IReadOnlyList<string> directoryPaths, string fileName)
        {
            // The first folder, in list order, that holds the file wins.
            var path = directoryPaths.Select(x => Path.Combine(x, fileName)).FirstOrDefault(File.Exists)
                       ?? throw new FileNotFoundException($"{fileName} is not in {string.Join(";", directoryPaths)}");
            // A file holding JSON null is treated like an unreadable one.
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions)
                   ?? throw new JsonException($"{path} holds no definition");
        }
    }
}
