/*
 * Converts metrics to and from the byte format sent over UDP. Serialize(List) writes a Batch type
 * byte and a count, merges metrics that share a key into one record by appending their time stamp
 * and value lists, and writes each record with a length prefix. Parameters are keyed by name plus
 * their groups, events by text alone. Serialize(MetricsBase) lays out type, time stamps, text,
 * description and values, then the parameter or event tail; DeserializeSingleMetric reads the same
 * order and splits the lists back into one metric per time stamp. Deserialize accepts a batch or a
 * single record and throws InvalidDataException when counts exceed the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace PRIDETIX.OCS.Metrics
{
    static class MetricsSerializer
    {
        /// <summary>
        /// The serializer
        /// </summary>
        public static byte[] Serialize(List<MetricsBase> metricsBatch)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteByte((byte)MetricsType.Batch);
                // Parameter and event keys share this dictionary; a metric whose key already holds
                // the other kind fails the Type check below and is not written.
                var metric = new Dictionary<string, MetricsBase>();
                foreach (var currmet in metricsBatch)
                {
                    if (currmet is MetricsParameter)
                    {
                        var mp = currmet as MetricsParameter;
                        // For example, name "cpu" with groups "a" and "b" gives the key "cpuab".
                        var key = GetKey(mp.Text, mp.Groups);
                        MetricsBase val;
                        if (metric.TryGetValue(key, out val))
                        {
                            if (val.Type == MetricsType.ParameterData)
                            {
                                // Two "cpu" metrics with times t1, t2 and values 1, 2 become one
                                // record with time stamps [t1, t2] and values [1, 2]; description
                                // and units come from the first.
                                val.TimeStamps.AddRange(mp.TimeStamps);
                                val.Values.AddRange(mp.Values);
                            }
                        }
                        else
                            metric[key] = new MetricsParameter(mp.TimeStamps, mp.Text, mp.Description, mp.Groups, mp.Units, mp.Values);

                    }
                    else if (currmet is MetricsEvent)
                    {
                        var me = currmet as MetricsEvent;
                        MetricsBase val;
                        // Events with the same text merge into the first one's record and keep its
                        // description and event type.
                        if (metric.TryGetValue(currmet.Text, out val))
                        {
                            if (val.Type == MetricsType.EventData)
                            {
                                var mev = val as MetricsEvent;
                                mev.TimeStamps.AddRange(me.TimeStamps);
                                mev.Values.AddRange(me.Values);
                                mev.Values2.AddRange(me.Values2);
                                mev.Values3.AddRange(me.Values3);
                            }
                        }
                        else
                            metric[currmet.Text] = new MetricsEvent(me.TimeStamps, me.Text, me.Description, me.EventType, me.Values, me.Values2, me.Values3);
                    }
                }
                // The count is written after merging, so it matches the one record per distinct key
                // written below.
                stream.WriteInt32(metric.Count);
                foreach (var x in metric.Values)
                {
                    var result = Serialize(x);
                    // Each record gets its own Int32 length prefix so Deserialize can pass
                    // DeserializeSingleMetric exactly one record's bytes.
                    stream.WriteByteArray(result);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Appends the group names to the name with no separator, in list order.
        /// </summary>
        internal static string GetKey(string name, List<string> groups)
        {
            var sb = new StringBuilder(name);
            groups.ForEach(x => sb.Append(x));
            return sb.ToString();
        }

        /// <summary>
        /// The deserializer
        /// </summary>
        public static List<MetricsBase> Deserialize(byte[] data)
        {
            var result = new List<MetricsBase>();

            using (var stream = new MemoryStream(data))
            {
                var messageType = stream.ReadByte();
                // Any other first byte means the whole datagram is one record from
                // Serialize(MetricsBase), passed on with its type byte. An empty array reads -1
                // here and ends as an empty list, because every missing count reads as zero.
                if (messageType == (byte)MetricsType.Batch)
                {
                    var numberOfMessages = stream.ReadInt32();
                    // Each record needs at least its 4-byte length prefix; for example 40
                    // remaining bytes allow at most 10 records.
                    if (numberOfMessages < 0 || numberOfMessages > (stream.Length - stream.Position) / 4)
                        throw new InvalidDataException("Message count exceeds the remaining data.");
                    for (int i = 0; i < numberOfMessages; i++)
                    {
                        var singleMetric = DeserializeSingleMetric(stream.ReadByteArray());
                        result.AddRange(singleMetric);
                    }
                }
                else
                {
                    var singleMetric = (DeserializeSingleMetric(data));
                    result.AddRange(singleMetric);
                }
            }
            return result;
        }

        /// <summary>
        /// Serializes the specified metrics.
        /// </summary>
        /// <param name="metrics">The metrics.</param>
        /// <returns>Serialized metrics</returns>
        public static byte[] Serialize(MetricsBase metrics)
        {
            using (var stream = new MemoryStream())
            {
                // Record layout: type byte, time stamps, text, description, values, then the
                // type-specific tail, which DeserializeSingleMetric must read in this same order.
                stream.WriteByte((byte)metrics.Type);

                stream.WriteLongArray(metrics.TimeStamps);

                stream.WriteString(metrics.Text);

                stream.WriteString(metrics.Description);

                stream.WriteDoubleArray(metrics.Values);

                if (metrics is MetricsParameter)
                {
                    var mp = metrics as MetricsParameter;
                    stream.WriteStringList(mp.Groups);
                    stream.WriteString(mp.Units);
                }
                else if (metrics is MetricsEvent)
                {
                    var me = metrics as MetricsEvent;
                    // The event type is stored in a single byte.
                    stream.WriteByte((byte)me.EventType);
                    stream.WriteDoubleArray(me.Values2);
                    stream.WriteDoubleArray(me.Values3);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes the single metric.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private static List<MetricsBase> DeserializeSingleMetric(byte[] data)
        {
            var result = new List<MetricsBase>();
            using (var stream = new MemoryStream(data))
            {
                // At end of data ReadByte gives -1, which matches neither branch below, so the
                // result is an empty list.
                var metricsType = (MetricsType)stream.ReadByte();

                var timeStamps = stream.ReadLongArray();

                var text = stream.ReadString();

                var desc = stream.ReadString();

                // Each time stamp needs a value at the same index; values beyond the time stamp
                // count are ignored.
                var values = stream.ReadDoubleArray().ToList();
                if (values.Count < timeStamps.Count)
                    throw new InvalidDataException("Fewer values than time stamps.");

                if (metricsType == MetricsType.ParameterData)
                {
                    var groups = stream.ReadStringList();
                    var units = stream.ReadString();
                    // Time stamps [t1, t2] with values [1, 2] give two parameters, ([t1], [1]) and
                    // ([t2], [2]), reversing the merge done in Serialize; all of them share one
                    // groups list.
                    result.AddRange(timeStamps.Select((t, i) => new MetricsParameter(
                        new List<long> { t },
                        text,
                        desc,
                        groups,
                        units,
                        new List<double> { values[i] })).Cast<MetricsBase>());
                }
                else if (metricsType == MetricsType.EventData)
                {
                    var eventType = (MetricEventType)(byte)stream.ReadByte();
                    var values2 = stream.ReadDoubleArray().ToList();
                    var values3 = stream.ReadDoubleArray().ToList();
                    // All three value lists must cover every time stamp, as each produced event
                    // takes one entry from each.
                    if (values2.Count < timeStamps.Count || values3.Count < timeStamps.Count)
                        throw new InvalidDataException("Fewer values than time stamps.");
                    result.AddRange(timeStamps.Select((t, i) => new MetricsEvent(
                        new List<long> { t },
                        text,
                        desc,
                        eventType,
                        new List<double> { values[i] },
                        new List<double> { values2[i] },
                        new List<double> { values3[i] })).Cast<MetricsBase>());
                }
                // Types other than parameter and event data produce an empty list.
                return result;
            }
        }
    }
}
