/*
 * Checks the key, connection-string and optional version arrays sent for SQL Race session
 * requests, logging a trace line and throwing an ApplicationServiceFault sender fault at the first
 * rule that fails. The three-array overload checks versions first, then reuses the two-array
 * checks, then compares all three lengths.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Automation.Api.Faults;
using System;
using System.Linq;

namespace ZenteRix.Automation.Server.Internal.Services
{
    internal class InputValidationServiceForSqlRaceSessions : IInputValidationServiceForSqlRaceSessions
    {
        private readonly ILogger logger;
        private readonly ISessionService sessionService;

        public InputValidationServiceForSqlRaceSessions(ILogger logger, ISessionService sessionService)
        {
            this.logger = logger;
            this.sessionService = sessionService;
        }

        /// <summary>
        /// Checks run in a fixed order: keys present, each key a parsable Guid, connection strings
        /// present, each one non-empty and accepted by the session service's CanConnectToDatabase.
        /// Only after all that are the lengths compared, so a length mismatch is reported only
        /// after every connection string has been tried.
        /// </summary>
        public void Validate(String[] keys, String[] connectionStrings)
        {
            if (keys == null || !keys.Any())
            {
                logger.Trace($"No Keys.");
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("KeyExpected", nameof(Validate));
            }

            foreach (String key in keys)
            {
                Guid guidKey;
                // A null entry also fails TryParse and is reported as InvalidKey.
                if (!Guid.TryParse(key, out guidKey))
                {
                    logger.Trace($"Invalid Key: {key}");
                    throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("InvalidKey", nameof(Validate));
                }
            }

            if (connectionStrings == null || !connectionStrings.Any())
            {
                logger.Trace($"No ConnectionStrings.");
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("ConnectionStringExpected", nameof(Validate));
            }

            foreach (String connectionString in connectionStrings)
            {
                if (string.IsNullOrEmpty(connectionString))
                {
                    logger.Trace($"Invalid ConnectionString {connectionString}");
                    throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("ConnectionStringExpected", nameof(Validate));
                }

                if (!sessionService.CanConnectToDatabase(connectionString))
                {
                    logger.Trace("Can not connect to the database.");
                    throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("FailedToConnectToDatabase", nameof(Validate));
                }
            }
            if (keys.Length != connectionStrings.Length)
            {
                logger.Trace("Keys and ConnectionStrings length must match.");
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("KeysAndConnectionStringsLengthMustMatch", nameof(Validate));
            }
        }

        /// <summary>
        /// The version values only have to exist; their signs and sizes are not checked here.
        /// </summary>
        public void Validate(String[] keys, String[] connectionStrings, Int64[] versions)
        {
            if (versions == null || !versions.Any())
            {
                logger.Trace($"No Versions.");
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("VersionExpected", nameof(Validate));
            }

            Validate(keys, connectionStrings);

            // The keys against connection strings part of this test already passed inside the
            // two-array Validate, so in practice only the versions length can fail it, for example
            // two keys with three versions.
            if (keys.Length != connectionStrings.Length || keys.Length != versions.Length)
            {
                logger.Trace("Keys, ConnectionStrings and Versions length must match.");
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("KeysAndConnectionStringsAndVersionLengthMustMatch", nameof(Validate));
            }
        }
    }
}
