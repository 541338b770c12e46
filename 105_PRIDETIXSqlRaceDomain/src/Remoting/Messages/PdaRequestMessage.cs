using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for data values of a parameter's channels: either numberOfSamples values
    /// stepping sampleInterval from startTime, or, when sampleTimestamps is given, one value at
    /// each of those timestamps. The session key travels as the message key.
    /// </summary>
    internal class PdaRequestMessage : MessageBase
    {
        public PdaRequestMessage(SessionKey sessionKey, string connectionString, string parameterIdentifier, IList<uint> channelIds,
            int numberOfSamples, SampleModeType sampleMode, long startTime, long sampleInterval, bool interpolate, long[] sampleTimestamps)
            : base(MessageEntityType.PdaRequestMessage, sessionKey)
        {
            ConnectionString = connectionString;
            ParameterIdentifier = parameterIdentifier;
            ChannelIds = channelIds;
            NumberOfSamples = numberOfSamples;
            SampleMode = sampleMode;
            StartTime = startTime;
            SampleInterval = sampleInterval;
            Interpolate = interpolate;
            SampleTimestamps = sampleTimestamps;
        }

        public string ConnectionString { get; }

        public string ParameterIdentifier { get; }

        public IList<uint> ChannelIds { get; }

        public int NumberOfSamples { get; }

        public SampleModeType SampleMode { get; }

        public long StartTime { get; }

        public long SampleInterval { get; }

        public bool Interpolate { get; }

        /// <summary>
        /// The timestamps to read at; null for a stepped read.
        /// </summary>
        public long[] SampleTimestamps { get; }
    }
}
