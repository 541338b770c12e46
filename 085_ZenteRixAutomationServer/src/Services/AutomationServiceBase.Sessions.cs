/*
 * Serves the session-level operations of the automation service: reading and writing session
 * details, adding events, transient parameters and their data, appending further sessions, and
 * reading laps, events and parameters. Most calls find the composite session inside
 * CallOnMainThread and convert the result to a DTO before leaving that delegate. Event and
 * transient-data calls only look up the key or session on the main thread, then call
 * sessionEventService, eventDataProvider or transientDataService on the calling thread. Bad input
 * or a missing item raises a sender fault, and a failed service call raises a receiver fault.
 * AddTransientParameter polls GetSessionParameter until the new parameter appears, and the append
 * methods validate input before starting or queuing the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreWCF;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Server.Properties;
using SELNEVO.Core;

#pragma warning disable CS1591

namespace ZenteRix.Automation.Server.Services
{
    public abstract partial class AutomationServiceBase
    {
        /// <summary>
        /// Writes the detail into the summary of the composite session's first controller only,
        /// which is the same summary GetSessionDetail and GetSessionDetails read. The entry is then
        /// read back so the returned DTO shows what the summary actually stored.
        /// </summary>
        public ZenteRix.Automation.Api.Models.SessionDetail AddOrUpdateSessionDetail(ZenteRix.Automation.Api.Models.SessionId sessionId, string name, string valueToAdd)
        {
            return CallOnMainThread(() =>
            {
                // The name checks run before the session lookup, so a blank or read-only name
                // faults even when the session id is unknown.
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault(nameof(name), Resources.NameCannotBeEmpty), "InvalidName", nameof(AddOrUpdateSessionDetail));
                }

                if (ReadOnlySessionDetails.Contains(name))
                {
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("ReadOnlySessionDetail", nameof(AddOrUpdateSessionDetail));
                }

                var compositeSession = FindCompositeSession<SessionServiceFault>(sessionId);

                // A composite session can hold several controllers. With none, there is no summary
                // to write to, so the call faults and nothing is changed.
                var first = compositeSession.SessionControllers.FirstOrDefault();
                if(first == null)
                {
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoSessionDetailsFound", nameof(AddOrUpdateSessionDetail));
                }

                first.SessionSummary.AddOrUpdateProperty(name, valueToAdd, true);
                // The entry is found again by an exact key match on the name that was just
                // written.
                return first.SessionSummary.Properties.First(kvp => kvp.Key == name).ToDto();
            });
        }

        /// <summary>
        /// Records an event in two steps: it creates an event definition, then adds one occurrence
        /// of it at the same timestamp carrying rawData. Only the key lookup runs on the main
        /// thread.
        /// </summary>
        public void AddSessionEvent(ZenteRix.Automation.Api.Models.SessionId sessionId, long timestamp, string description, string groupName, EventPriority eventPriority, bool persist, double[] rawData)
        {
            CompositeSessionKey key = CallOnMainThread(() => GetCompositeSessionKey<SessionServiceFault>(sessionId));

            // The priority cast converts by underlying numeric value, so the API enum and the data
            // enum must give each member the same number.
            ZenteRix.Api.Data.Events.Interfaces.IEventDefinition definition = sessionEventService.AddEventDefinition(key, 
                                                                                                                       timestamp,
                                                                                                                       description,
                                                                                                                       groupName,
                                                                                                                       (ZenteRix.Api.Data.Events.EventPriority)eventPriority,
                                                                                                                       persist);

            // If no definition is created, the call stops here and no occurrence is added.
            if (definition == null)
            {
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("FailedToCreateEventDefinition", nameof(AddSessionEvent));
            }

            // The occurrence is tied to the definition through the id of the definition just
            // created.
            bool success = sessionEventService.AddEvent(key, definition.EventDefinitionId, timestamp, rawData);

            if (!success)
            {
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("FailedToAddSessionEvent", nameof(AddSessionEvent));
            }
        }

        /// <summary>
        /// The timestamps and values arrays go to transientDataService as they are. Any check that
        /// their lengths match is left to that service.
        /// </summary>
        public void AddTimeDataToTransientParameter(ZenteRix.Automation.Api.Models.SessionId sessionId, string parameterIdentifier, long[] timestamps, double[] values)
        {
            var compositeSession = CallOnMainThread(() =>
            {
                return FindCompositeSession<SessionServiceFault>(sessionId);
            });

            // Only the session lookup runs on the main thread. The data itself is added on the
            // calling thread.
            var success = transientDataService.AddData(compositeSession, parameterIdentifier, timestamps, values);

            if (!success)
            {
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("DataNotAdded", nameof(AddTimeDataToTransientParameter));
            }
        }

        /// <summary>
        /// Adds a transient parameter, then returns it in the same DTO form that
        /// GetSessionParameter produces, including its index in the session's parameter list.
        /// </summary>
        public ZenteRix.Automation.Api.Models.Parameter AddTransientParameter(ZenteRix.Automation.Api.Models.SessionId sessionId, string identifier, string name, string description, string[] groups, double minimum, double maximum)
        {
            var compositeSession = CallOnMainThread(() =>
            {
                return FindCompositeSession<SessionServiceFault>(sessionId);
            });

            //add the parameter

            var success = transientDataService.AddParameter(compositeSession, identifier, name, description, groups, minimum, maximum);

            // Stays null if AddParameter fails. In that case the retry loop is skipped and the
            // ParameterNotAdded fault below is raised.
            ZenteRix.Automation.Api.Models.Parameter restParameter = null;
            if (success)
            {
                //there is a bug that gets parameters on the UI Queue,
                //so wait for the processing to be completed.

                int retryCount = 20;

                // Makes up to 20 lookups and sleeps 250 ms after each one that finds nothing. If
                // the parameter never shows up, that adds up to about 20 × 250 = 5000 ms of
                // waiting before the fault.
                for (int count = 0; count < retryCount; ++count)
                {
                    try
                    {
                        restParameter = GetSessionParameter(sessionId, identifier);
                    }
                    catch (FaultException<SessionServiceFault> fe)
                    {
                        // Compares the fault reason with the same string GetSessionParameter
                        // passes when no parameter matches. Only that case is retried.
                        if (fe.Reason.GetMatchingTranslation().Text == "NoParameterFound")
                        {
                            // retry
                            System.Threading.Thread.Sleep(250);
                            continue;
                        }
                        else
                        {
                            // Any other fault, such as an unknown session or an invalid
                            // identifier, goes back to the client unchanged.
                            throw;
                        }
                    }
                    // found restParameter
                    break;
                }
            }

            // Null here means either AddParameter reported failure or every retry found nothing.
            if (restParameter == null)
            {
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("ParameterNotAdded", nameof(AddTransientParameter));
            }

            return restParameter;
        }

        #region Append

        /// <summary>
        /// Checks every path before doing any work. The first missing file faults, and nothing is
        /// appended.
        /// </summary>
        public void AppendSessions(ZenteRix.Automation.Api.Models.SessionId sessionId, string[] filePaths)
        {
            var paths = new List<string>(filePaths.Length);
            foreach (var filePath in filePaths)
            {
                if (!fileSystemProvider.FileExists(filePath))
                {
                    LogTrace("File does not exist.");
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("FileDoesNotExist", nameof(AppendSessions));
                }
                paths.Add(filePath);
            }

            // The copied list builds the transient data source, and the original array is still
            // passed on to the append.
            var dataSource = GetTransientFilesDataSource(paths);
            AppendSessions(dataSource, sessionId, filePaths);
        }

        /// <summary>
        /// An async void method: the caller gets control back at the first await that yields. Any
        /// exception from AppendSessionsAsync is only logged, so the client never receives a fault
        /// from the append itself.
        /// </summary>
        public async void AppendSessions(ZenteRix.Api.Data.DataSource.IDataSource dataSource, ZenteRix.Automation.Api.Models.SessionId sessionId, string[] filePaths)
        {
            try
            {
                await AppendSessionsAsync(dataSource, sessionId, filePaths);
            }
            catch (Exception ex)
            {
                LogError("AppendSessionsAsync failed: " + ex.Message);
            }
        }

        /// <summary>
        /// FindSet and FindCompositeSession run only so an unknown set or session faults. Their
        /// results are not used.
        /// </summary>
        public void AppendSqlRaceSessions(ZenteRix.Automation.Api.Models.SessionId sessionId, string[] keys, string[] connectionStrings)
        {
            FindSet<SessionServiceFault>(sessionId.Set);
            FindCompositeSession<SessionServiceFault>(sessionId);
            inputValidationServiceForSqlRaceSessions.Validate(keys, connectionStrings);

            // Each key must give a summary. For example, 3 keys returning 2 summaries faults. Only
            // the counts are compared, not which keys matched.
            var sessionSummaries = GetSessionSummaries(connectionStrings, keys).ToList();
            if (sessionSummaries.Count != keys.Length)
            {
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("SessionCouldNotBeFound", nameof(AppendSqlRaceSessions));
            }
            
            try
            {
                // Use this method to queue up jobs to be processed. We will not wait for AppendSession to finish,
                // and we pass no versions.
                {
                    // The requests are queued with null versions. That is the only difference from
                    // AppendSqlRaceSessionsWithAssociates.
                    QueueAppendSessionRequests(sessionId, sessionSummaries, null);
                }
            }
            catch (OperationCanceledException)
            {
                // We treat a cancel as a success -- but it means that we will return as if we're finished appending,
                // though we're not necessarily at the point where all data has been added.
            }
            catch (Exception ex)
            {                
                // The full exception is kept in the log, while the client gets only a generic
                // receiver fault.
                logger.Error("AppendSqlRaceSessions Fatal Error", ex);
                
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("AppendSqlRaceSessionFatalError", nameof(AppendSqlRaceSessions));
            }
        }

        /// <summary>
        /// Same flow as AppendSqlRaceSessions, but it also passes versions to both validation and
        /// queuing.
        /// </summary>
        public void AppendSqlRaceSessionsWithAssociates(ZenteRix.Automation.Api.Models.SessionId sessionId, string[] keys, string[] connectionStrings, long[] versions)
        {
            FindSet<SessionServiceFault>(sessionId.Set);
            FindCompositeSession<SessionServiceFault>(sessionId);
            inputValidationServiceForSqlRaceSessions.Validate(keys, connectionStrings, versions);

            var sessionSummaries = GetSessionSummaries(connectionStrings, keys).ToList();
            if (sessionSummaries.Count != keys.Length)
            {
                throw FaultFactory.CreateSenderFault<ApplicationServiceFault>("SessionCouldNotBeFound", nameof(AppendSqlRaceSessionsWithAssociates));
            }

            try
            {
                // Use this method to queue up jobs to be processed. We will not wait for AppendSession to finish.
                {
                    QueueAppendSessionRequests(sessionId, sessionSummaries, versions);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancel is treated as a success.
            }
            catch (FaultException<SessionServiceFault> ex)
            {
                // A version mismatch fault is rethrown as it is, so the client can tell it apart.
                // Every other session fault is replaced with the generic fatal-error fault.
                if (ex.Reason.GetMatchingTranslation().Text == "VersionMissMatch")
                {
                    logger.Error("AppendSqlRaceSessionsWithAssociates Version miss match.", ex);
                    throw;
                }
                else
                {
                    logger.Error("AppendSqlRaceSessionsWithAssociates Fatal Error", ex);
                    
                    throw FaultFactory.CreateReceiverFault<SessionServiceFault>("AppendSqlRaceSessionWithAssociatesFatalError", nameof(AppendSqlRaceSessionsWithAssociates));
                }
            }
            catch (Exception ex)
            {
                logger.Error("AppendSqlRaceSessionsWithAssociates Fatal Error", ex);
                
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("AppendSqlRaceSessionWithAssociatesFatalError", nameof(AppendSqlRaceSessionsWithAssociates));
            }
        }

        /// <summary>
        /// The lengths are compared first. For example, 2 paths and 1 version fault before any file
        /// is checked.
        /// </summary>
        public void AppendSessionsWithAssociates(ZenteRix.Automation.Api.Models.SessionId sessionId, string[] filePaths, long[] versions)
        {
            if (filePaths.Length != versions.Length)
            {
                throw FaultFactory.CreateSenderFault<SessionServiceFault>("FilePathsLengthDoesNotEqualVersionsLength", nameof(AppendSessionsWithAssociates));
            }

            var paths = new List<string>(filePaths.Length);
            foreach (var filePath in filePaths)
            {
                if (!fileSystemProvider.FileExists(filePath))
                {
                    LogTrace("File does not exist.");
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("FileDoesNotExist", nameof(AppendSessionsWithAssociates));
                }
                paths.Add(filePath);
            }

            var dataSource = GetTransientFilesDataSource(paths);
            AppendSessionsWithAssociates(dataSource, sessionId, filePaths, versions);
        }

        /// <summary>
        /// Like the other async void overload, it returns at the first await that yields and only
        /// logs failures.
        /// </summary>
        public async void AppendSessionsWithAssociates(ZenteRix.Api.Data.DataSource.IDataSource dataSource, ZenteRix.Automation.Api.Models.SessionId sessionId, string[] filePaths, long[] versions)
        {
            try
            {
                await AppendSessionsWithAssociatesAsync(dataSource, sessionId, filePaths, versions);

            }
            catch (Exception ex)
            {
                LogError("AppendSessionsWithAssociatesAsync: failed " + ex.Message);
            }
        }

        #endregion

        #region Get session

        public ZenteRix.Automation.Api.Models.CompositeSession GetCompositeSession(ZenteRix.Automation.Api.Models.SessionId sessionId)
        {
            // ToDto runs inside the delegate, so the session is read entirely on the main thread.
            return CallOnMainThread(() =>
            {
                return FindCompositeSession<SessionServiceFault>(sessionId)
                    .ToDto();
            });
        }

        public ZenteRix.Automation.Api.Models.Session GetSession(ZenteRix.Automation.Api.Models.SessionId sessionId)
        {
            return CallOnMainThread(() =>
            {
                return FindSession<SessionServiceFault>(sessionId)
                    .ToDto();
            });
        }
        #endregion

        #region Get session details

        public SessionDetail GetSessionDetail(SessionId sessionId, string name)
        {
            // The name is validated before moving to the main thread, unlike
            // AddOrUpdateSessionDetail, which checks inside the delegate.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault(nameof(name), Resources.NameCannotBeEmpty), "InvalidName", nameof(GetSessionDetail));
            }

            return CallOnMainThread(() =>
            {
                // The null-conditional gives null when the composite session has no controllers.
                // That case is reported separately from a missing key.
                var SessionProperties = FindCompositeSession<SessionServiceFault>(sessionId).SessionControllers.FirstOrDefault()?.SessionSummary.Properties;

                if (SessionProperties == null)
                {
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoSessionDetailsFound", nameof(GetSessionDetail));
                }

                // A name that is not in the properties gets its own NoSessionDetailFound fault,
                // distinct from the no-controller case above.
                if (!SessionProperties.TryGetValue(name, out object value))
                {
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoSessionDetailFound", nameof(GetSessionDetail));
                }

                return new KeyValuePair<string, object>(name, value).ToDto();

            });
        }

        public ZenteRix.Automation.Api.Models.SessionDetail[] GetSessionDetails(ZenteRix.Automation.Api.Models.SessionId sessionId)
        {
            return CallOnMainThread(() =>
            {
                // Returns every property of the first controller's summary, in the dictionary's
                // enumeration order.
                var SessionProperties = FindCompositeSession<SessionServiceFault>(sessionId).SessionControllers.FirstOrDefault()?.SessionSummary.Properties;

                if (SessionProperties == null)
                {
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoSessionDetailsFound", nameof(GetSessionDetails));
                }

                return SessionProperties.Select(property => property.ToDto()).ToArray();

            });
        }
        #endregion

        #region Get session events

        public SessionEvent GetSessionEvent(SessionId sessionId, int id)
        {
            // Only the key lookup runs on the main thread. The event data is read on the calling
            // thread.
            CompositeSessionKey key = CallOnMainThread(() =>
            {
                return GetCompositeSessionKey<SessionServiceFault>(sessionId);
            });

            // Matches on DefinitionKey, not on position. If several items share the key, the first
            // one in the provider's order is returned.
            ZenteRix.Api.Data.Events.SessionEventItem item = eventDataProvider.GetSortedEventDataForCompositeSession(key)
                                     .FirstOrDefault(x => x.DefinitionKey == id);

            if (item == null)
            {
                throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoMatchingSessionEventItemToDefinitionKey", nameof(GetSessionEvent));
            }

            return item.ToDto();
        }

        public SessionEvent[] GetSessionEvents(SessionId sessionId)
        {
            CompositeSessionKey key = CallOnMainThread(() =>
            {
                return GetCompositeSessionKey<SessionServiceFault>(sessionId);
            });

            // Converts every item in the order eventDataProvider returns them.
            return eventDataProvider.GetSortedEventDataForCompositeSession(key)
                                     .Select(sessionEventItem => sessionEventItem.ToDto())
                                     .ToArray();
        }
        #endregion

        #region Get session laps

        public ZenteRix.Automation.Api.Models.Lap GetSessionFastestLap(ZenteRix.Automation.Api.Models.SessionId sessionId)
        {
            return CallOnMainThread(() =>
            {
                // No null check is made here, unlike the lap-by-id and lap-by-number lookups.
                return FindCompositeSession<SessionServiceFault>(sessionId)
                    .GetFastestLap()
                    .ToDto();          
            });
        }

        public Lap GetSessionLapById(SessionId sessionId, int lapId)
        {
            return CallOnMainThread(() =>
            {
                var session = FindCompositeSession<SessionServiceFault>(sessionId);
                // The lap id is looked up against the first controller's key. First throws if the
                // session has no controllers.
                var lap = session.GetLap(lapId, session.SessionControllers.First().Key);

                if (lap == null)
                {
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoLapFound", nameof(GetSessionLapById));
                }

                return lap.ToDto();
            });
        }

        public Lap GetSessionLapByNumber(SessionId sessionId, short lapNumber)
        {
            return CallOnMainThread(() =>
            {
                // Lookup by lap number passes no controller key.
                var lap = FindCompositeSession<SessionServiceFault>(sessionId)
                    .GetLap(lapNumber);

                if (lap == null)
                {
                    throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoLapFound", nameof(GetSessionLapByNumber));
                }

                return lap.ToDto();
            });
        }

        public ZenteRix.Automation.Api.Models.Lap[] GetSessionLaps(ZenteRix.Automation.Api.Models.SessionId sessionId)
        {
            return CallOnMainThread(() =>
            {
                return FindCompositeSession<SessionServiceFault>(sessionId)
                    .Laps.Select(l => l.ToDto())
                    .ToArray();
            });
        }

        #endregion

        #region Get session parameters

        public Parameter GetSessionParameter(SessionId sessionId, string parameterIdentifier)
        {
            // The identifier is validated before moving to the main thread.
            if (string.IsNullOrWhiteSpace(parameterIdentifier))
            {
                throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault(nameof(parameterIdentifier), Resources.ParameterIdentifierCannotBeEmpty), "InvalidParameterIdentifier", nameof(GetSessionParameter));
            }

            return CallOnMainThread(() =>
            {
                ZenteRix.Api.Data.Sessions.ICompositeSessionController compositeSession = FindCompositeSession<SessionServiceFault>(sessionId);

                // The parameter found here may have an Identifier that differs from the text
                // passed in. The loop below then searches for that resolved identifier.
                var bySet = compositeSession.GetParameterByIdentifier(parameterIdentifier);
                if (bySet != null)
                    parameterIdentifier = bySet.Identifier;

                // The index is the parameter's position in compositeSession.Parameters, matching
                // GetSessionParameterByIndex and GetSessionParameters. For example, a match at the
                // third entry gives index 2.
                int parameterIndex = 0;
                foreach (ZenteRix.Api.Data.Parameters.IParameter p in compositeSession.Parameters)
                {
                    if (p.Identifier == parameterIdentifier)
                        return bySet.ToDto(parameterIndex);
                    parameterIndex++;
                }

                // AddTransientParameter retries on exactly this string.
                throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoParameterFound", nameof(GetSessionParameter));
            });
        }

        public ZenteRix.Automation.Api.Models.Parameter GetSessionParameterById(ZenteRix.Automation.Api.Models.SessionId sessionId, ObjectId parameterInstanceIdentifier)
        {
            return CallOnMainThread(() =>
            {
                // Scans the whole parameter list comparing instance identifiers, and counts
                // positions to give the same index as the other parameter calls.
                var compositeSession = FindCompositeSession<SessionServiceFault>(sessionId);
                int parameterIndex = 0;
                foreach (var parameter in compositeSession.Parameters)
                {
                    if (parameter.InstanceIdentifier == parameterInstanceIdentifier)
                        return parameter.ToDto(parameterIndex);
                    parameterIndex++;
                }

                throw FaultFactory.CreateSenderFault<SessionServiceFault>("NoParameterFound", nameof(GetSessionParameterById));
            });
        }

        public ZenteRix.Automation.Api.Models.Parameter GetSessionParameterByIndex(ZenteRix.Automation.Api.Models.SessionId sessionId, int parameterIndex)
        {
            return CallOnMainThread(() =>
            {
                IReadOnlyList<ZenteRix.Api.Data.Parameters.IParameter> parameters = FindCompositeSession<SessionServiceFault>(sessionId)
                    .Parameters;

                // Valid indexes run from 0 to Count − 1. For example, with 5 parameters an index
                // of 5 or −1 faults.
                if (parameterIndex < 0 || parameterIndex >= parameters.Count)
                {
                    throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault(nameof(parameterIndex), Resources.ParameterIndexOutOfRange), "InvalidParameterIndex", nameof(GetSessionParameterByIndex));
                }

                return parameters[parameterIndex].ToDto(parameterIndex);
            });
        }

        public int GetSessionParameterCount(ZenteRix.Automation.Api.Models.SessionId sessionId)
        {
            return CallOnMainThread(() =>
            {
                // Counts the same list the index-based lookups use, so valid indexes are 0 to this
                // value minus one.
                return FindCompositeSession<SessionServiceFault>(sessionId).Parameters.Count;
            });
        }

        public ZenteRix.Automation.Api.Models.Parameter[] GetSessionParameters(ZenteRix.Automation.Api.Models.SessionId sessionId)
        {
            return CallOnMainThread(() =>
            {
                return FindCompositeSession<SessionServiceFault>(sessionId)
                    .Parameters.Select((t, i) => t.ToDto(i))
                    .ToArray();
            });
        }

        #endregion
    }
}
