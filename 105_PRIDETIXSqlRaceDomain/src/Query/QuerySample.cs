/*
 * Represents one time-stamped sample with a numeric value, display text and a status type. Its
 * identity is the timestamp alone: equality, hashing and both operators compare only Timestamp.
 * Two samples that share a timestamp are equal even when their data differs.
 */
using SELNEVO.Core;
using System;

namespace PRIDETIX.SqlRace.Domain.Query
{
    public class QuerySample : IEquatable<QuerySample>
    {
        public QuerySample() { }

        /// <summary>
        /// A sample built without a status type gets DataStatusType.Sample.
        /// </summary>
        public QuerySample(long timestamp, double data, string displayData) : this(timestamp, data, displayData, DataStatusType.Sample) {}

        public QuerySample(long timestamp, double data, string displayData, DataStatusType sampleDataType)
        {
            Timestamp = timestamp;
            Data = data;
            DisplayData = displayData;
            SampleDataType = sampleDataType;
        }

        public long Timestamp { get; set; }

        public double Data { get; set; }

        public string DisplayData { get; set; }



        public DataStatusType SampleDataType { get; set; }


        public override string ToString()
        {
            // DisplayData is left out of this text.
            return $"{Timestamp},{Data},{SampleDataType}";
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;

            // Because of the exact-type check, an instance of a derived type never equals a
            // QuerySample here.
            return obj.GetType() == typeof (QuerySample) && Equals((QuerySample) obj);
        }

        public bool Equals(QuerySample other)
        {
            if (other == null)
                return false;

            return ReferenceEquals(this, other) ||
                other.Timestamp.Equals(this.Timestamp);
        }

        public override int GetHashCode()
        {
            if (this == null) return 0;
            return Timestamp.GetHashCode();
        }

        public static bool operator ==(QuerySample left, QuerySample right)
        {
            // Static object.Equals returns true for two nulls and false when only one side is
            // null; otherwise it calls Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(QuerySample left, QuerySample right)
        {
            return !Equals(left, right);
        }
    }
}
