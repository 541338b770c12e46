/*
 * Lets the host load .ssn session files through the ISessionLoader interface. The MEF export and
 * metadata let the host select this class by file extension, with .ssv as an associate type and
 * three dependent types. A Prepare method must run first: it creates the one SessionAdapter kept
 * in a field and subscribes to that adapter's three events, which are then re-raised as this
 * loader's own events. Later queries pass straight through to the adapter, and
 * LoadSessionConfiguration and LoadSessionInformation repackage the adapter's lookups into
 * framework objects. CloseSession is the only member that copes with an importer that has not been
 * prepared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Versioning;
using SELNEVO.Core;
using SELNEVO.RDA.Serialization.PulDeserialization;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline.Packaging;
using PRIDETIX.SqlRace.Domain.Infrastructure.Eventing;

namespace RENVINIX.SqlRace.SsnFileLoader
{
    [SupportedOSPlatform("windows")]
    [Export(typeof(ISessionLoader))]
    [ExportMetadata("FileType", ".ssn")]
    [ExportMetadata("AssociateFileType", ".ssv")]
    [ExportMetadata("DependentFileTypes", ".sse;.ssz;.ssc")]
    internal sealed class Importer : ISessionLoader
    {
        #region fields

        /// <summary>
        /// Null until a Prepare method runs. From then on it is the same instance for the life of
        /// the importer, so every query reads the file given to the first Prepare call.
        /// </summary>
        private SessionAdapter sessionAdapter;

        #endregion

        #region events

        /// <summary>
        /// These three events are raised by the adapter handlers below, with this importer as
        /// sender and only the File value copied across. They can fire only once a Prepare call has
        /// created and subscribed to the adapter.
        /// </summary>
        public event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;
        public event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;
        public event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;

        #endregion

        public void CloseSession()
        {
            // The null-conditional call makes this a no-op, rather than a NullReferenceException,
            // when no Prepare call has happened.
            sessionAdapter?.CloseSession();
        }

        public ISamplesDataResult GetDataForParameter(string parameterIdentifier, long startTime, long endTime, long sampleRate, bool interpolate)
        {
            // Like the other data methods this is a direct pass-through, so it needs a prior
            // Prepare call to have created the adapter.
            return sessionAdapter.GetData(parameterIdentifier,startTime,endTime,sampleRate,interpolate);
        }

        public IEnumerable<Event> GetEventData()
        {
            return sessionAdapter.GetEventData();
        }

        public IEnumerable<Event> GetEventData(long startTimestamp, long endTimestamp)
        {
            return sessionAdapter.GetEventData(startTimestamp, endTimestamp);
        }

        public DataStatusType GetNextSample(string parameterIdentifier, long dataStartTime, out double sample, out long timestamp)
        {
            return sessionAdapter.GetNextSample(parameterIdentifier, dataStartTime, out sample, out timestamp);
        }

        public ISamplesDataResult GetNextSamples(string parameterIdentifier, long startTime, int maximumNumberOfSamples)
        {
            return sessionAdapter.GetNextSamples(parameterIdentifier, startTime, maximumNumberOfSamples);
        }

        public DataStatusType GetPrevSample(string parameterIdentifier, long dataStartTime, out double sample, out long timestamp)
        {
            return sessionAdapter.GetPrevSample(parameterIdentifier, dataStartTime, out sample, out timestamp);
        }

        public ISamplesDataResult GetPrevSamples(string parameterIdentifier, long startTime, int maximumNumberOfSamples)
        {
            return sessionAdapter.GetPrevSamples(parameterIdentifier, startTime, maximumNumberOfSamples);
        }

        public ISamplesDataResult GetSamplesForParameter(string parameterIdentifier, long startTime, long endTime)
        {
            // This maps to GetSamplesData rather than GetData, so no sample rate or interpolation
            // flag is passed.
            return sessionAdapter.GetSamplesData(parameterIdentifier, startTime, endTime);
        }

        public DateTime? GetSessionEpochDate()
        {
            //SSV loader does not store the epoch date.
            return null;
        }

        /// <summary>
        /// Builds one SessionConfiguration per application group from the adapter's per-group
        /// dictionaries, all keyed by the same group identifier. Call it after
        /// PrepareFileForLoadingSessionInformationAndConfiguration.
        /// </summary>
        public IEnumerable<ISessionConfiguration> LoadSessionConfiguration()
        {
            var sessionConfigurations = new List<ISessionConfiguration>();
            // If InitialiseConfiguration fails, the method returns an empty list rather than null,
            // so callers see no configurations instead of an error.
            if (!sessionAdapter.InitialiseConfiguration())
            {
                Log.Debug("Importer: Error in SessionAdapter.InitialiseConfiguration");
                return sessionConfigurations;
            }

            Log.Debug("Importer: Preparing to Process Application Groups");
            foreach (var applicationGroupKeyValuePair in sessionAdapter.ApplicationGroups)
            {
                // The stopwatch only feeds the per-group timing written to the debug log at the
                // end of the loop.
                var stopwatch = Stopwatch.StartNew();

                var applicationGroup = applicationGroupKeyValuePair.Value;
                var applicationGroupIdentifier = applicationGroupKeyValuePair.Key;

                string checksum;
                var checksums = new Dictionary<uint, string>();
                // The checksum dictionary is keyed by ApplicationId, using 0 when the group has
                // none. It stays empty when the adapter holds no checksum for this group.
                if (sessionAdapter.Checksums.TryGetValue(applicationGroupIdentifier, out checksum))
                {
                    var appId = applicationGroup.ApplicationId ?? 0;
                    if (!checksums.ContainsKey(appId))
                        checksums.Add(appId, checksum);

                }

                var unlockLists = new Dictionary<uint, ParameterUnlockList>();
                ParameterUnlockList parameterUnlockList;
                if (sessionAdapter.UnlockLists.TryGetValue(applicationGroupIdentifier, out parameterUnlockList))
                {
                    var appId = applicationGroup.ApplicationId ?? 0;
                    // An unlock list is added only if it names at least one parameter. An empty
                    // list leaves the dictionary empty, the same as having no entry.
                    if (!unlockLists.ContainsKey(appId) && parameterUnlockList.Parameters.Any())
                        unlockLists.Add(appId, parameterUnlockList);
                }

                List<EventDefinition> eventDefinitions;
                // Each lookup from here on falls back to a new empty list, so a group the adapter
                // has no entry for never puts a null collection into the configuration.
                if (!sessionAdapter.EventDefinitions.TryGetValue(applicationGroupIdentifier, out eventDefinitions))
                {
                    eventDefinitions = new List<EventDefinition>();
                }

                List<Channel> channels;
                if(!sessionAdapter.Channels.TryGetValue(applicationGroupIdentifier, out channels))
                {
                    channels = new List<Channel>();
                }

                List<ParameterBase> parameters;
                if(!sessionAdapter.Parameters.TryGetValue(applicationGroupIdentifier, out parameters))
                {
                    parameters = new List<ParameterBase>();
                }

                List<ConversionBase> conversions;
                if(!sessionAdapter.Conversions.TryGetValue(applicationGroupIdentifier, out conversions))
                {
                    conversions = new List<ConversionBase>();
                }

                List<ErrorDefinition> errorDefinitions;
                if(!sessionAdapter.ErrorDefinitions.TryGetValue(applicationGroupIdentifier, out errorDefinitions))
                {
                    errorDefinitions = new List<ErrorDefinition>();
                }

                List<ParameterGroup> parameterGroups;
                if (!sessionAdapter.ParameterGroups.TryGetValue(applicationGroupIdentifier, out parameterGroups))
                {
                    parameterGroups = new List<ParameterGroup>();
                }

                // Identifier joins the adapter's Name and the group key with an underscore. For
                // example, Name "Lap1" and key 7 give "Lap1_7", which keeps the configurations of
                // one session distinct per group.
                var appGroupConfiguration = new SessionConfiguration
                {
                    Identifier = $"{sessionAdapter.Name}_{applicationGroupIdentifier}",
                    ApplicationGroups = new List<ApplicationGroup> { applicationGroup },
                    Channels = channels,
                    Conversions = conversions,
                    ErrorDefinitions = errorDefinitions,
                    EventDefinitions = eventDefinitions,
                    ParameterGroups = parameterGroups,
                    Parameters = parameters,
                    // #3009118 - Configuration events are deprecated.
                    Events = new List<Event>(),
                    OwnerId = applicationGroup.ParentOwnerID,
                    Checksums = checksums,
                    UnlockLists = unlockLists,
                };
                sessionConfigurations.Add(appGroupConfiguration);
                stopwatch.Stop();
                Log.Debug("Importer: Completed Processing AppGroup:{0} in {1} ms", applicationGroup.Name, stopwatch.ElapsedMilliseconds);
            }
            return sessionConfigurations;
        }

        /// <summary>
        /// Copies session-level values directly from the adapter; TimeOfRecording comes from
        /// CreatedDateTime.
        /// </summary>
        public ISessionInformation LoadSessionInformation()
        {
            return new SessionInformation
            {
                EndTime = sessionAdapter.EndTime, 
                Identifier = sessionAdapter.Name, 
                Laps = sessionAdapter.Laps, 
                Markers = sessionAdapter.Markers, 
                Constants = sessionAdapter.Constants, 
                SessionDataItems = sessionAdapter.SessionDataItems, 
                StartTime = sessionAdapter.StartTime, 
                TimeOfRecording = sessionAdapter.CreatedDateTime,
                OwnerId = sessionAdapter.OwnerId
            };
        }

        public bool PrepareFileForLoadingSessionInformationAndConfiguration(string filePath, bool detailsOnly)
        {
            // The flag is set before the adapter is touched, so it reflects the latest request
            // even when InitialiseFile returns false.
            IsPreparedForDetailsOnly = detailsOnly;
            sessionAdapter = InitialiseSessionAdapter(filePath, intenalLoggingEnabled: true);
            // detailsOnly is passed to the adapter unchanged, and InitialiseFile's result becomes
            // this method's success value.
            return sessionAdapter.InitialiseFile(detailsOnly);
        }

        public bool PrepareFileForRetrievingData(string filePath)
        {
            // Preparing for data always clears the details-only flag, overriding any earlier
            // details-only preparation.
            IsPreparedForDetailsOnly = false;
            sessionAdapter = InitialiseSessionAdapter(filePath, intenalLoggingEnabled: true);
            return sessionAdapter.InitialiseForData();
        }

        public void UpdateSessionDetail(string detailName, string detailValue)
        {
            sessionAdapter.UpdateSessionDetail(detailName, detailValue);
        }

        public bool IsPreparedForDetailsOnly { get; private set; }

        #region private methods

        /// <summary>
        /// Creates an adapter only when none exists. A later call returns the existing adapter and
        /// does not use file, which also stops the three handlers from being subscribed a second
        /// time.
        /// </summary>
        private SessionAdapter InitialiseSessionAdapter(string file, bool intenalLoggingEnabled)
        {
            // If the importer supports the loading of multiple sessions simultaneously, its recommended that a single SessionAdapter is used per file, because it cannot be guaranteed that each SessionAdapter is thread safe.
            if (sessionAdapter == null)
            {
                sessionAdapter = new SessionAdapter(file, intenalLoggingEnabled);

                // Subscribe to the session events which are common across all session loaders.
                
                sessionAdapter.OnSessionAdapterFileLoadedEvent += SessionAdapterOnSessionAdapterFileLoadedEvent;
                sessionAdapter.OnSessionAdapterConfigurationAvailableEvent += SessionAdapterOnSessionAdapterConfigurationAvailableEvent;
                sessionAdapter.OnSessionAdapterConfigurationLoadedEvent += sessionAdapter_OnSessionAdapterConfigurationLoadedEvent;
            }

            return sessionAdapter;
        }

        /// <summary>
        /// Re-raises the adapter's configuration-loaded event to this loader's subscribers; with no
        /// subscribers it only logs.
        /// </summary>
        void sessionAdapter_OnSessionAdapterConfigurationLoadedEvent(object sender, SessionAdapterConfigurationLoadedEventArgs e)
        {
            Log.Debug("##### Importer: SessionAdapter Configuration Loaded Event received: {0}", e.File);
            
            if (OnFileSessionConfigurationLoadedEvent != null)
                OnFileSessionConfigurationLoadedEvent(this, new FileSessionConfigurationLoadedEventArgs {File = e.File});
        }

        /// <summary>
        /// Re-raises configuration-available in the same way, passing on only the File value.
        /// </summary>
        private void SessionAdapterOnSessionAdapterConfigurationAvailableEvent(object sender, SessionAdapterConfigurationAvailableEventArgs e)
        {
            Log.Debug("##### Importer: SessionAdapter Configuration Available Event received: {0}", e.File);
            if (OnFileSessionConfigurationAvailableEvent != null)
                OnFileSessionConfigurationAvailableEvent(this, new FileSessionConfigurationAvailableEventArgs {File = e.File});
        }

        /// <summary>
        /// Re-raises file-loaded in the same way, passing on only the File value.
        /// </summary>
        private void SessionAdapterOnSessionAdapterFileLoadedEvent(object sender, SessionAdapterFileLoadedEventArgs e)
        {
            Log.Debug("##### Importer: SessionAdapter File Loaded Event received: {0}", e.File);
            if (OnFileSessionFileLoadedEvent != null)
                OnFileSessionFileLoadedEvent(this, new FileSessionFileLoadedEventArgs { File = e.File });
        }
        #endregion
    }
}
