/*
 * Writes channel and row data into a session by converting double arrays to typed byte buffers
 * through ConvertDoubleArrayToByteArray. It also looks up event definitions and parameters by
 * exact matching on the session's collections.
 */
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Matlab.Extensions;
using System.Linq;

namespace PRIDETIX.SqlRace.Matlab
{
    public static class Session
    {
        public static void AddChannelData(Domain.Session session, uint channelId, long timestamp, int count, double[] data)
        {
            // The channel's own data type decides the byte layout, so channelId must exist in
            // session.Channels.
            var dataType = session.Channels.ToList().Find(c => c.Id == channelId).DataType;

            // Converts the first count values, starting at index 0.
            var byteData = data.ConvertDoubleArrayToByteArray(count, dataType);

            session.AddChannelData(channelId, timestamp, count, byteData);
        }

        public static void AddRowData(Domain.Session session, int dataType, long timestamp, System.Collections.Generic.IList<uint> channelIds, double[] data)
        {
            // The int is cut to a byte before the enum cast, so 257 is treated as 1.
            var sqlRaceDataType = (DataType)(byte)dataType;
            var byteData = data.ConvertDoubleArrayToByteArray(channelIds.Count, sqlRaceDataType);

            session.AddRowData(timestamp, channelIds, byteData);
        }

        public static void BulkAddRowData(Domain.Session session, int dataType, long[] timestamps, System.Collections.Generic.IList<uint> channelIds, double[] data)
        {
            // Data is row-major: one row of channelIds.Count values per timestamp. For example, 3
            // timestamps and 2 channels need 6 values, and row k starts at index 2k.
            if (data.Length != (timestamps.Length * channelIds.Count))
            {
                throw new System.ArgumentException("Data length must be exactly (timestamps.Length * channelIds.Length) in length.", nameof(data));
            }

            var sqlRaceDataType = (DataType)(byte)dataType;

            var channelCount = channelIds.Count;
            var arrayOffset = 0;
            foreach (var timestamp in timestamps)
            {
                var byteData = data.ConvertDoubleArrayToByteArray(channelCount, sqlRaceDataType, arrayOffset);
                session.AddRowData(timestamp, channelIds, byteData);
                arrayOffset += channelCount;
            }
        }

        public static Domain.EventDefinition GetEventDefinition(Domain.Session session, int id, string group)
        {
            var availableDefitions = session.EventDefinitions.ToList();

            // SingleOrDefault gives null when nothing matches and throws InvalidOperationException
            // when more than one definition matches both id and group.
            return availableDefitions.SingleOrDefault(e => e.EventDefinitionId == id && e.GroupName == group);
        }

        public static Domain.ParameterBase GetParameter(Domain.Session session, string name)
        {            
            return session.Parameters.ToList().SingleOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Returns every parameter with that exact name, or an empty array when none match.
        /// </summary>
        public static Domain.ParameterBase[] GetParameters(Domain.Session session, string name)
        {
            var availableParameters = session.Parameters.ToList().Where(p => p.Name == name);

            return availableParameters.ToArray();
        }
    }
}
