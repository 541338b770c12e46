using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Layout: key, identifier, start and end time, time of recording as ticks, team id, session
    /// type, then the versions used to record and needed to read.
    /// </summary>
    internal class BasicSessionInformationSerializer : IStreamSerializer2<BasicSessionInformation>
    {
        /// <summary>
        /// Fields are read in exactly the order Serialize writes them. Changing one side without
        /// the other misreads every field after the change.
        /// </summary>
        public BasicSessionInformation Deserialize(Stream stream)
        {
            var key = stream.ReadGuid();
            var identifier = stream.ReadString();
            var startTime = stream.ReadInt64();
            var endTime = stream.ReadInt64();
            // Only the ticks are stored. The DateTime read back has Kind Unspecified, whatever
            // Kind was written.
            var timeOfRecording = new DateTime(stream.ReadInt64());
            var teamId = stream.ReadUInt32();
            var sessionType = stream.ReadString();
            var versionUsedToRecord = stream.ReadString();
            var minimumVersionToRead = stream.ReadString();

            return new BasicSessionInformation(key, identifier, startTime, endTime, timeOfRecording, teamId, sessionType,
                versionUsedToRecord, minimumVersionToRead);
        }

        public void Serialize(BasicSessionInformation item, Stream stream)
        {
            stream.WriteGuid(item.Key);
            // Null strings are written as empty, so they come back as empty strings rather than
            // null.
            stream.WriteString(item.Identifier ?? string.Empty);
            stream.WriteInt64(item.StartTime);
            stream.WriteInt64(item.EndTime);
            stream.WriteInt64(item.TimeOfRecording.Ticks);
            stream.WriteUInt32(item.TeamId);
            stream.WriteString(item.SessionType ?? string.Empty);
            stream.WriteString(item.VersionUsedToRecord ?? string.Empty);
            stream.WriteString(item.MinimumVersionToRead ?? string.Empty);
        }
    }
}
