using System;
using System.Linq;

using SELNEVO.Core;


namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// Represents the combination of timestamp, data and status arrays for a session
	/// </summary>
	public class CompositeSample : IEquatable<CompositeSample>
	{
		public CompositeSample() { }

		/// <summary>
		/// Constructs a composite sample of the specified session key, with zero timestamps, 
		/// and the specified data and status.
		/// </summary>
		public CompositeSample(SessionKey key, double[] data, DataStatusType[] status)
		{
			this.SessionKey = key;
			this.Data = data;
			this.Status = status;
			// Timestamps are all zero, one per data point; a null data array throws here.
			Timestamp = new long[data.Length];
		}

		public CompositeSample(SessionKey key, long[] timestamp, double[] data)
		{
			this.SessionKey = key;
			this.Timestamp = timestamp;
			this.Data = data;
			// Every status takes the enum's zero value.
			this.Status = new DataStatusType[data.Length];
		}

		public CompositeSample(SessionKey key, long[] timestamp, double[] data, DataStatusType[] status)
		{
			this.SessionKey = key;
			this.Timestamp = timestamp;
			this.Data = data;
			this.Status = status;
		}

		/// <summary>
		/// The session key for the composite sample
		/// </summary>
		public SessionKey SessionKey { get; set; }

		/// <summary>
		/// An array of timestamps for each point in Data. 
		/// </summary>
		public long[] Timestamp { get; set; }

		/// <summary>
		/// An array of data associated with Timestamp at the same index.
		/// </summary>
		public double[] Data { get; set; }

		/// <summary>
		/// An array of data status types at each point in Timestamp.
		/// </summary>
		public DataStatusType[] Status { get; set; }

		public override string ToString()
		{
			return this.SessionKey.ToString();
		}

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
			// An exact type match means a subclass instance is never equal to a base instance.
			return obj.GetType() == typeof(CompositeSample) && Equals((CompositeSample)obj);
		}

		public virtual bool Equals(CompositeSample other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			// SessionKey is not compared, so batches from different sessions with matching times,
			// values and statuses are equal; GetHashCode leaves the key out to stay consistent
			// with this.
			return this.Timestamp.SequenceEqual(other.Timestamp) && this.Data.SequenceEqual(other.Data) && this.Status.SequenceEqual(other.Status);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Each array folds as (hash * 17) ^ element hash, so order matters; for ints 1
				// then 2: (0*17)^1 = 1, then (1*17)^2 = 19. Unchecked lets long arrays wrap
				// instead of throwing.
				var hashTimestamp = Timestamp.Aggregate(0, (current, element) => (current * 17) ^ element.GetHashCode());
				var hashData = Data.Aggregate(0, (current, element) => (current * 17) ^ element.GetHashCode());
				var hashStatus = Status.Aggregate(0, (current, element) => (current * 17) ^ element.GetHashCode());
				return hashTimestamp ^ hashData ^ hashStatus;
			}
		}

		public static bool operator ==(CompositeSample left, CompositeSample right)
		{
			// The static object.Equals handles null on either side before calling the virtual
			// Equals(object).
			return Equals(left, right);
		}

		public static bool operator !=(CompositeSample left, CompositeSample right)
		{
			return !Equals(left, right);
		}
	}
}
