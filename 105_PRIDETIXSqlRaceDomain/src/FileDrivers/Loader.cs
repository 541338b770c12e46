/*
 * Loads a file session through an injected data file driver and exposes it as a session loader. A
 * caller first calls one of the two Prepare methods, which set IsPreparedForDetailsOnly and ask
 * the driver to load either info and configuration or data. LoadSessionConfiguration then builds
 * one session configuration from the driver's parameter list, and LoadSessionInformation builds
 * timing, laps, markers and constants. Sample queries go straight to the driver, while event
 * queries return empty sequences and the two GetDataForParameter overloads throw
 * NotSupportedException.
 */
using SELNEVO.Core;
using SELNEVO.FFC.Configuration.Format;
using SELNEVO.RDA;
using SELNEVO.RDA.Serialization.PulDeserialization;
using SELNEVO.Utilities;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.FileDrivers
{
    /// <summary>
    /// Exported through MEF under the ISessionLoader contract, so a composition container can hand
    /// this class to importers of that interface.
    /// </summary>
    [Export(typeof(ISessionLoader))]
    sealed internal class Loader : ISessionLoader
    {
        /// <summary>
        /// Owner identifier written into every SessionInformation that LoadSessionInformation
        /// builds.
        /// </summary>
        internal const uint NullTeamId = 65535u;
        /// <summary>
        /// Source of all sample data, configuration values and session metadata; apart from
        /// IsPreparedForDetailsOnly, this class keeps no state about the file itself.
        /// </summary>
        private readonly IDataFileDriver fileDriver;

        public Loader(IDataFileDriver fileDriver)
        {
            this.fileDriver = fileDriver;
        }

        public event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;
        public event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;
        public event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;

        /// <summary>
        /// Reflects which preparation ran last: true after
        /// PrepareFileForLoadingSessionInformationAndConfiguration, false after
        /// PrepareFileForRetrievingData.
        /// </summary>
        public bool IsPreparedForDetailsOnly { get; private set; }
        
        public void UpdateSessionDetail(string detailName, string detailValue)
        {
        }

        public void CloseSession()
        {
        }

        #region Data

        public ISamplesDataResult GetDataForParameter(string parameterIdentifier, long sampleRate, long startTime, long endTime, bool interpolate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Event> GetEventData()
        {
            return Enumerable.Empty<Event>();
        }

        public IEnumerable<Event> GetEventData(long startTime, long endTime)
        {
            return Enumerable.Empty<Event>();
        }

        /// <summary>
        /// These sample getters pass the arguments through to the driver unchanged, so the driver
        /// decides the status values, the out values and the time search.
        /// </summary>
        public SELNEVO.Core.DataStatusType GetNextSample(string parameterIdentifier, long startTime, out double sample, out long timestamp)
        {
            return this.fileDriver.GetNextSample(parameterIdentifier, startTime, out sample, out timestamp);
        }

        public ISamplesDataResult GetNextSamples(string parameterIdentifier, long startTime, int maximumNumberOfSamples)
        {
            return this.fileDriver.GetNextSamples(parameterIdentifier, startTime, maximumNumberOfSamples);
        }

        public SELNEVO.Core.DataStatusType GetPrevSample(string parameterIdentifier, long startTime, out double sample, out long timestamp)
        {
            return this.fileDriver.GetPrevSample(parameterIdentifier, startTime, out sample, out timestamp);
        }

        public ISamplesDataResult GetPrevSamples(string parameterIdentifier, long startTime, int maximumNumberOfSamples)
        {
            return this.fileDriver.GetPrevSamples(parameterIdentifier, startTime, maximumNumberOfSamples);
        }

        public ISamplesDataResult GetSamplesForParameter(string parameterIdentifier, long startTime, long endTime)
        {
            return this.fileDriver.GetSamplesForParameter(parameterIdentifier, startTime, endTime);
        }

        public DateTime? GetSessionEpochDate()
        {
            return this.fileDriver.GetSessionEpochDate();
        }

        #endregion Data

        #region Configuration and Information

        /// <summary>
        /// Builds one configuration with one conversion, one channel and one parameter per accepted
        /// identifier, all linked by a shared conversion identifier and channel id.
        /// </summary>
        public IEnumerable<ISessionConfiguration> LoadSessionConfiguration()
        {
            var parameters = new List<ParameterBase>();
            var channels = new List<IChannel>();
            // Channel ids start at 1 and rise only for accepted identifiers, so for identifiers
            // "", "A", "B" the skipped empty one takes no id, "A" gets 1 and "B" gets 2.
            uint channelId = 1;

            var conversions = new List<ConversionBase>();
            var applicationGroups = new Dictionary<string, ApplicationGroup>();
            var parameterGroups = new List<ParameterGroup>();

            foreach (var parameterIdentifier in this.fileDriver.ParameterIdentifiers)
            {
                // Null, empty and over-150-character identifiers are skipped before anything is
                // added, so the parameter, channel and conversion lists stay in step.
                if (string.IsNullOrEmpty(parameterIdentifier) || parameterIdentifier.Length > 150)
                {
                    continue;
                }

                var parameterMax = this.fileDriver.GetParameterMaxValue(parameterIdentifier);
                var parameterMin = this.fileDriver.GetParameterMinValue(parameterIdentifier);
                // The display format is asked for with the maximum value, which comes from the
                // same driver call that later sets the parameter's range.
                var format = this.fileDriver.GetParameterFormat(parameterIdentifier, parameterMax);

                // For parameter "A" this gives "conversion_A", the key that the Parameter below
                // uses to find its conversion.
                var conversionIdentifier = $"conversion_{parameterIdentifier}";
                var conversion = RationalConversion.CreateSimple1To1Conversion(conversionIdentifier, this.fileDriver.GetParameterUnit(parameterIdentifier), format);

                conversions.Add(conversion);

                channels.Add(new Channel(channelId, parameterIdentifier, 0, DataType.Double, ChannelDataSourceType.RowData, "", false));


                var applicationGroupIdentifier = this.fileDriver.GetParameterApplicationGroup(parameterIdentifier);

                // Application groups are shared by identifier, so the description comes from the
                // first parameter that names the group and is ignored for later ones.
                if (!applicationGroups.TryGetValue(applicationGroupIdentifier, out var applicationGroup))
                {
                    applicationGroup = new ApplicationGroup(applicationGroupIdentifier, this.fileDriver.GetParameterApplicationGroupDescription(parameterIdentifier) ?? "");

                    applicationGroups.Add(applicationGroupIdentifier, applicationGroup);
                }


                var parameterGroup = this.fileDriver.GetParameterGroup(parameterIdentifier);

                // A blank group name attaches the parameter to no parameter group and gives it an
                // empty group list below.
                if (!string.IsNullOrWhiteSpace(parameterGroup))
                {
                    // A group name is added to an application group only when it is not already in
                    // SubGroupIdentifiers, which stops repeats within one application group.
                    if (!applicationGroup.SubGroupIdentifiers.Contains(parameterGroup))
                    {
                        var pg = new ParameterGroup(parameterGroup, parameterGroup);

                        applicationGroup.AddSubGroup(pg);
                        parameterGroups.Add(pg);
                    }
                }

                // The driver's maximum and minimum are each passed twice, and the channel id is
                // the one just given to the Channel above.
                parameters.Add(new Parameter(
                    parameterIdentifier,
                    this.fileDriver.GetParameterName(parameterIdentifier),
                    this.fileDriver.GetParameterDescription(parameterIdentifier),
                    parameterMax,
                    parameterMin,
                    parameterMax,
                    parameterMin,
                    0,
                    0,
                    0,
                    conversionIdentifier,
                    string.IsNullOrWhiteSpace(parameterGroup) ? new List<string>() : new List<string>() { parameterGroup },
                    channelId,
                    applicationGroupIdentifier));

                // The increment sits at the end of the loop so that a skipped identifier never
                // uses up an id.
                ++channelId;
            }

            // The result holds no event definitions and no unlock lists, and the conversions are
            // copied into a new list.
            var sessionConfiguration = new SessionConfiguration
            {
                ApplicationGroups = applicationGroups.Values,
                Channels = channels,
                Conversions = new List<ConversionBase>(conversions),
                EventDefinitions = Enumerable.Empty<EventDefinition>(),
                Identifier = $"FileAppGroup_{this.fileDriver.Identifier}",
                ParameterGroups = parameterGroups,
                Parameters = parameters,
                UnlockLists = new Dictionary<uint, ParameterUnlockList>()
            };

            return new List<ISessionConfiguration> { sessionConfiguration };
        }


        /// <summary>
        /// Each call reads the driver again; session data items are empty and the owner is always
        /// NullTeamId.
        /// </summary>
        public ISessionInformation LoadSessionInformation()
        {
            return new SessionInformation
            {
                EndTime = this.fileDriver.EndTime,
                Identifier = this.fileDriver.Identifier,
                Laps = this.fileDriver.GetLaps(),
                Markers = this.fileDriver.GetMarkers(),
                Constants = this.fileDriver.GetConstants(),
                SessionDataItems = Enumerable.Empty<SessionDataItem>(),
                StartTime = this.fileDriver.StartTime,
                TimeOfRecording = this.fileDriver.TimeOfRecording,
                OwnerId = NullTeamId
            };
        }


        /// <summary>
        /// Must run before LoadSessionConfiguration or LoadSessionInformation; the returned value
        /// is the driver's report on whether loading succeeded.
        /// </summary>
        public bool PrepareFileForLoadingSessionInformationAndConfiguration(string filePath, bool detailsOnly)
        {
            this.IsPreparedForDetailsOnly = true;

            return this.fileDriver.LoadForInfoAndConfig();
        }

        /// <summary>
        /// Must run before the sample getters are used, and its result is the driver's report on
        /// whether loading succeeded.
        /// </summary>
        public bool PrepareFileForRetrievingData(string filePath)
        {
            this.IsPreparedForDetailsOnly = false;

            return this.fileDriver.LoadForData();
        }

        public IDeferredDataResult GetDataForParameter(string parameterIdentifier, IEnumerable<uint> channelIds, long startTime, long endTime)
        {
            throw new NotSupportedException();
        }

        #endregion Configuration and Information
    }
}
