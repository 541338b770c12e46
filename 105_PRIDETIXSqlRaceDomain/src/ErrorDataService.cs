using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Works a session's errors out from its error definitions: an error is current while bit
    /// Bit of its current-error parameter is set, and logged while that bit of its logged-error
    /// parameter is set.
    /// </summary>
    internal sealed class ErrorDataService : IErrorDataService
    {
        /// <summary>
        /// The session these errors are read from; every query goes through its error definitions.
        /// </summary>
        private readonly Session session;
        /// <summary>
        /// Guards the access cache and every GetSamplesBetween call, since one cached access object
        /// is shared by all callers of this service.
        /// </summary>
        private readonly object sync = new object();
        private readonly Dictionary<string, ParameterDataAccessBase> parameterDataAccesses = new Dictionary<string, ParameterDataAccessBase>();

        public ErrorDataService(Session session)
        {
            this.session = session;
        }

        /// <summary>
        /// Cancellation is checked before each definition, so a cancelled call throws and returns
        /// none of the errors collected so far.
        /// </summary>
        public IEnumerable<ErrorData> GetErrorData(long startTime, long endTime, CancellationToken cancellationToken)
        {
            var result = new List<ErrorData>();
            foreach (var errorDefinition in session.ErrorDefinitionsInternal)
            {
                cancellationToken.ThrowIfCancellationRequested();
                result.AddRange(GetErrorData(errorDefinition, startTime, endTime).Values);
            }

            return result;
        }

        /// <summary>
        /// The error of one definition between the two times, keyed by the definition's name;
        /// empty when neither of its parameters has samples there.
        /// </summary>
        public IDictionary<string, ErrorData> GetErrorData(ErrorDefinition errorDefinition, long startTime, long endTime)
        {
            // Sorted by timestamp so changes can be found in time order. A timestamp sampled by
            // both parameters holds both flags in one entry.
            var statusByTime = new SortedDictionary<long, ErrorStatusType>();
            AddStatus(statusByTime, errorDefinition.CurrentErrorIdentifier, errorDefinition.Bit, ErrorStatusType.ErrorCurrent, startTime, endTime);
            AddStatus(statusByTime, errorDefinition.LoggedErrorIdentifier, errorDefinition.Bit, ErrorStatusType.ErrorLogged, startTime, endTime);

            var result = new Dictionary<string, ErrorData>();
            if (statusByTime.Count == 0)
            {
                return result;
            }

            // Only the changes of status are kept.
            var changes = new SortedDictionary<long, ErrorStatusType>();
            // Starts as null so the first status is always kept as a change.
            ErrorStatusType? previous = null;
            foreach (var status in statusByTime)
            {
                if (previous != status.Value)
                {
                    changes[status.Key] = status.Value;
                    previous = status.Value;
                }
            }

            // Keyed by the definition's name, so the result holds at most one entry.
            result[errorDefinition.ErrorDefinitionName] = new ErrorData(errorDefinition.ErrorDefinitionName, errorDefinition.Text, errorDefinition.Group, changes)
            {
                SessionId = session.Id
            };
            return result;
        }

        public IEnumerable<ErrorData> GetErrorDataForApplicationGroups(long startTime, long endTime, IEnumerable<string> groups)
        {
            // Duplicate group names collapse into one entry of the set.
            var groupSet = new HashSet<string>(groups);
            return session.ErrorDefinitionsInternal
                .Where(x => groupSet.Contains(x.Group))
                .SelectMany(x => GetErrorData(x, startTime, endTime).Values)
                .ToList();
        }

        public IEnumerable<ErrorData> GetErrorDataForIdentifiers(long startTime, long endTime, IEnumerable<string> identifiers)
        {
            var identifierSet = new HashSet<string>(identifiers);
            return session.ErrorDefinitionsInternal
                .Where(x => Matches(x, identifierSet))
                .SelectMany(x => GetErrorData(x, startTime, endTime).Values)
                .ToList();
        }

        /// <summary>
        /// True when an error of that name (or on that parameter) is current at the time.
        /// </summary>
        public bool IsInError(string identifier, long time)
        {
            // Reads every sample from the session start up to the time on each call.
            var identifierSet = new HashSet<string> { identifier };
            return session.ErrorDefinitionsInternal
                .Where(x => Matches(x, identifierSet))
                .SelectMany(x => GetErrorData(x, session.StartTime, time).Values)
                .Any(x => x.IsCurrentAt(time));
        }

        /// <summary>
        /// A definition matches on its own name or on either of its parameter identifiers.
        /// </summary>
        private static bool Matches(ErrorDefinition errorDefinition, ISet<string> identifiers)
        {
            return identifiers.Contains(errorDefinition.ErrorDefinitionName)
                   || identifiers.Contains(errorDefinition.CurrentErrorIdentifier)
                   || identifiers.Contains(errorDefinition.LoggedErrorIdentifier);
        }

        private void AddStatus(IDictionary<long, ErrorStatusType> statusByTime, string parameterIdentifier, byte bit, ErrorStatusType flag, long startTime, long endTime)
        {
            var parameterDataAccess = GetParameterDataAccess(parameterIdentifier);
            if (parameterDataAccess == null)
            {
                return;
            }

            ParameterValues values;
            // Held only around the read; the samples are merged into the caller's map outside the
            // lock.
            lock (sync)
            {
                values = parameterDataAccess.GetSamplesBetween(startTime, endTime);
            }

            for (int i = 0; i < values.SampleCount; i++)
            {
                // A timestamp not yet in the map starts from the enum's default value.
                statusByTime.TryGetValue(values.Timestamp[i], out var status);
                // Bit 0 is the lowest bit. For example, a sample of 6 (binary 110) sets the flag
                // with Bit 1 but not with Bit 0.
                if ((((long)values.Data[i] >> bit) & 1) == 1)
                {
                    status |= flag;
                }

                // The entry is written even when the bit is clear, so a cleared error still shows
                // up as a change of status.
                statusByTime[values.Timestamp[i]] = status;
            }
        }

        private ParameterDataAccessBase GetParameterDataAccess(string parameterIdentifier)
        {
            // An empty identifier, or one not in the session, gives null, and that side of the
            // definition adds no status.
            if (string.IsNullOrEmpty(parameterIdentifier) || !session.ContainsParameterInSession(parameterIdentifier))
            {
                return null;
            }

            lock (sync)
            {
                // One access object per parameter, created on first use and kept until Dispose.
                if (!parameterDataAccesses.TryGetValue(parameterIdentifier, out var parameterDataAccess))
                {
                    parameterDataAccess = session.CreateParameterDataAccess(parameterIdentifier);
                    parameterDataAccesses[parameterIdentifier] = parameterDataAccess;
                }

                return parameterDataAccess;
            }
        }

        /// <summary>
        /// Disposes every cached access and empties the cache. A later query creates new ones.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                foreach (var parameterDataAccess in parameterDataAccesses.Values)
                {
                    parameterDataAccess.Dispose();
                }

                parameterDataAccesses.Clear();
            }
        }
    }
}
