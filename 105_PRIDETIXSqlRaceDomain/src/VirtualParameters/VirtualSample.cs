using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Data structure representing each virtual sample.
    /// </summary>
    public class VirtualSample : IEquatable<VirtualSample>
    {
        /// <summary>
        /// Intialise the virtual sample
        /// </summary>
        public VirtualSample(long timestamp, double dataValue, DataStatusType status)
        {
            Timestamp = timestamp;
            Data = dataValue;
            MinData = dataValue;
            MaxData = dataValue;
            Status = status;
        }

        /// <summary>
        /// Initialise the virtual sample
        /// </summary>
        public VirtualSample(long timestamp, double dataMinValue, double dataMaxValue, DataStatusType status)
        {
            Timestamp = timestamp;
            // Data is the midpoint of the range, e.g. min 2 and max 6 give 4.
            Data = (dataMinValue + dataMaxValue) / 2;
            MinData = dataMinValue;
            MaxData = dataMaxValue;
            Status = status;
        }

        /// <summary>
        ///  The parameter value timestamp
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// The parameter value corresponding to this sample
        /// </summary>
        public double MinData { get; set; }

        /// <summary>
        /// The parameter value corresponding to this sample
        /// </summary>
        public double MaxData { get; set; }

        /// <summary>
        /// The parameter value corresponding to this sample
        /// </summary>
        public double Data { get; set; }

        /// <summary>
        /// The status of the parameter value.
        /// </summary>
        public DataStatusType Status { get; set; }

        /// <summary>
        /// Only an exact VirtualSample type can be equal, so a derived type never matches a base
        /// instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == typeof(VirtualSample) && Equals((VirtualSample) obj);
        }

        /// <summary>
        /// MinData and MaxData play no part in equality, so two samples that differ only in range
        /// count as equal.
        /// </summary>
        public bool Equals(VirtualSample other)
        {
            return other != null
                   && (ReferenceEquals(this, other) || (other.Data.Equals(Data) && other.Status.Equals(Status)
                                                                                && other.Timestamp.Equals(Timestamp)));
        }

        public override int GetHashCode()
        {
            if (this is null)
            {
                return 0;
            }

            var dataHashCode = Data.GetHashCode();
            var timestampHashCode = Timestamp.GetHashCode();
            // The status is hashed through its name, so equal statuses always give the same hash.
            var statusHashCode = Status.ToString().GetHashCode();

            // Uses the same three fields as Equals, so equal samples always hash alike.
            return dataHashCode ^ timestampHashCode ^ statusHashCode;
        }

        /// <summary>
        /// Goes through object.Equals, so two nulls are equal and a null and a non-null are not.
        /// </summary>
        public static bool operator ==(VirtualSample left, VirtualSample right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(VirtualSample left, VirtualSample right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("Timestamp:[{0}], Value:[{1}], Status:[{2}]", Timestamp, Data, Status);
        }
    }
}
