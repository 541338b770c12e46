using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;

namespace SELNEVO.RTA.Model.Data
{
	/// <summary>
	/// Utility methods for model data messages.
	/// </summary>
	public static class DataExtensions
	{
		/// <summary>
		/// Sets a collection of irregular timestamps in delta representation,
		/// providing an effective means of compression.
		/// </summary>
		/// <param name="data">The data whose timestamps are to be set.</param>
		/// <param name="timestamps">The array of timestamps to set.</param>
		/// <exception cref="ArgumentNullException">data is null -or- timestamps is null.</exception>
		public static void SetTimestamps(this TimestampedData data, long[] timestamps)
		{
			if (timestamps == null)
				throw new ArgumentNullException(nameof(timestamps));
			
			// The null check comes first because timestamps.Length is read before the overload
			// does its own checks.
			SetTimestamps(data, timestamps, timestamps.Length);
		}

		/// <summary>
		/// Sets the sample timestamps of the data container in a compact representation (delta with common scale) from the specified array.
		/// </summary>
		/// <param name="data">The data whose timestamps are to be set.</param>
		/// <param name="timestamps">The array of timestamps to set.</param>
		/// <param name="length">The number of elements in <paramref name="timestamps"/> that contain the source timestamps to be set.</param>
		/// <exception cref="ArgumentNullException">data is null -or- timestamps is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">length is less than 1 or greater than the array length.</exception>
		public static void SetTimestamps(this TimestampedData data, long[] timestamps, int length)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			
			if (timestamps == null)
				throw new ArgumentNullException("timestamps");

			if (length < 1 || length > timestamps.Length)
				throw new ArgumentOutOfRangeException("timestamps");

			var deltas = data.TimestampDeltas;
			deltas.Clear();
			
			// A single timestamp is kept as start plus one zero delta, so the delta count always
			// equals the sample count.
			if (length == 1)
			{
				data.StartTimestamp = timestamps[0];
				data.TimestampDeltasScale = 1;
				deltas.Add(0);
				return;
			}
			
			if (length == 2)
			{
				var t0 = timestamps[0];
				var t1 = timestamps[1];
				
				data.StartTimestamp = t0;
				// Two timestamps use the difference as scale with deltas [0, 1]; for 100 and 130
				// this gives scale 30. A negative difference gives a negative scale.
				data.TimestampDeltasScale = t1 - t0;
				
				deltas.Add(0);
				deltas.Add(1);
				return;
			}

			var sharedPool = ArrayPool<long>.Shared;
			var buffer = sharedPool.Rent(length);

			try
			{
				// Store the differences between timestamps to allow GCD calculation later.
				buffer[0] = 0;

				var lastTime = timestamps[0];

				for (var i = 1; i < length; ++i)
				{
					var time = timestamps[i];
					buffer[i] = time - lastTime;
					lastTime = time;
				}
				
				// Calculate the GCD of all the deltas, then store the GCD in the scale field.

				var scale = buffer[1];
							
				for (var i = 2; i < length; ++i)
					scale = Gcd(scale, buffer[i]);

				// The GCD is zero only when every delta is zero. The deltas are then all stored as
				// 0 with scale 0, and the timestamps still rebuild as StartTimestamp.
				if (scale == 0)
				{
					// All timestamps are equal! Clear the array and set the scale to 0.
					Array.Clear(buffer, 0, length);
				}
				else
				{
					// Divide all elements by GCD.
					for (var i = 0; i < length; ++i)
						buffer[i] /= scale;
				}
				
				data.StartTimestamp = timestamps[0];
				data.TimestampDeltasScale = scale;
			
				// Rented arrays are often longer than length, so only the first length elements
				// may be added.
				if (buffer.Length == length)
				{
					deltas.AddRange(buffer);
				}
				else
				{
					deltas.AddRange(new ArraySegment<long>(buffer, 0, length).AsCollection());
				}
			}
			finally
			{
				sharedPool.Return(buffer);
			}
		}

		/// <summary>
		/// Calculates the greatest common divisor of the specified numbers.
		/// </summary>
		/// <returns>The greatest common divisor of the specified numbers.</returns>
		private static long Gcd(long a, long b)
		{
			// The loop runs until b is zero, so deltas of either sign are reduced; the result may
			// be negative, which still divides every delta exactly.
			while (b != 0)
			{
				var t = b;
				b = a%b;
				a = t;
			}

			return a;
		}

		/// <summary>
		/// Calculates and fills an array of timestamps from the specified data.
		/// </summary>
		/// <param name="data">The data whose timestamps to fill.</param>
		/// <param name="timestamps">The array of timestamps to fill.</param>
		/// <returns>The number of timestamps that were filled.</returns>
		/// <exception cref="ArgumentNullException">data is null -or- timestamps is null.</exception>
		public static int FillTimestamps(this TimestampedData data, long[] timestamps)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			if (timestamps == null)
				throw new ArgumentNullException("timestamps");

			var deltas = data.TimestampDeltas;
			// Stops at the shorter of the two, so a small target array gets a prefix and no error.
			var length = Math.Min(deltas.Count, timestamps.Length);
			var scale = data.TimestampDeltasScale;
			var time = data.StartTimestamp;
			
			for (var i = 0; i < length; ++i)
			{
				time += deltas[i]*scale;
				timestamps[i] = time;
			}
			
			return length;
		}

		/// <summary>
		/// Gets the time bounds of the specified data.
		/// </summary>
		/// <param name="data">The data whose bounds to retrieve.</param>
		/// <returns>The earliest and latest timestamp in <paramref name="data"/>.</returns>
		public static (long Start, long End) TimeBounds(this TimestampedData data)
		{
			var scale = data.TimestampDeltasScale;
			var deltas = data.TimestampDeltas;
			var deltaCount = data.TimestampDeltas.Count;
			
			var firstTime = data.StartTimestamp;
			var lastTime = firstTime;
			var currentTime = firstTime;

			for (var i = 0; i < deltaCount; ++i)
			{
				currentTime += deltas[i] * scale;
				// Min and max are tracked because deltas may be negative, so the last sample is
				// not always the latest. StartTimestamp is included even if the first delta moves
				// away from it.
				firstTime = Math.Min(firstTime, currentTime);
				lastTime = Math.Max(lastTime, currentTime);
			}
			
			return (firstTime, lastTime);
		}

		/// <summary>
		/// Gets the time bounds of the specified data.
		/// </summary>
		/// <param name="data">The data whose bounds to retrieve.</param>
		/// <returns>The earliest and latest timestamp in <paramref name="data"/>.</returns>
		public static (long Start, long End) TimeBounds(this PeriodicData data)
		{
			var start = data.StartTimestamp;
			var samples = data.Samples;

			// With no samples both bounds are the start timestamp; for example, start 100,
			// interval 10 and 5 samples gives (100, 140).
			return samples != 0
				? (start, start + data.Interval*(samples - 1))
				: (start, start);
		}

		/// <summary>
		/// Gets the size of each samples in the specified data.
		/// </summary>
		public static int SampleSize(this TimestampedData data)
		{
			var count = data.TimestampDeltas.Count;

			// Integer division assumes every sample has the same size; zero samples gives 0 rather
			// than dividing by zero.
			return count != 0
				? data.Buffer.Length / count
				: 0;
		}

		/// <summary>
		/// Gets the size of each samples in the specified data.
		/// </summary>
		public static int SampleSize(this PeriodicData data)
		{
			var samples = data.Samples;
			
			return samples != 0
				? data.Buffer.Length/samples
				: 0;
		}

		/// <summary>
		/// Determines whether the specified data contains the specified channel.
		/// </summary>
		/// <param name="data">The data container.</param>
		/// <param name="channels">The channels.</param>
		/// <returns>True if the channel is in the set; otherwise, false.</returns>
		public static bool In(this TimestampedData data, ChannelRangeSet channels)
		{
			return channels.Contains(data.ChannelId);
		}

		/// <summary>
		/// Determines whether the specified data contains the specified channel.
		/// </summary>
		/// <param name="data">The data container.</param>
		/// <param name="channels">The channels.</param>
		/// <returns>True if the channel is in the set; otherwise, false.</returns>
		public static bool In(this PeriodicData data, ChannelRangeSet channels)
		{
			return channels.Contains(data.ChannelId);
		}

		/// <summary>
		/// Determines whether the specified data contains any of the specified channels.
		/// </summary>
		/// <param name="data">The data container.</param>
		/// <param name="channels">The channels.</param>
		/// <returns>True if the channel is in the set; otherwise, false.</returns>
		public static bool In(this RowData data, ChannelRangeSet channels)
		{
			// A row matches if any of its channels is requested, and it is kept whole, including
			// the channels that were not asked for.
			foreach (var channel in data.ChannelIds)
			{
				if (channels.Contains(channel))
					return true;
			}
				
			return false;
		}

		/// <summary>
		/// Filters the specified timestamped data to the specified channels.
		/// </summary>
		public static TimestampedDataList Filter(this TimestampedDataList data, ChannelRangeSet channels)
		{
			// An empty list is returned as the same instance; otherwise a new list is built even
			// when every channel matches.
			return data.IsEmpty()
				? data
				: new TimestampedDataList { TimestampedData = { data.TimestampedData.Where(d => d.In(channels)) } };
		}

		/// <summary>
		/// Filters the specified periodic data to the specified channels.
		/// </summary>
		public static PeriodicDataList Filter(this PeriodicDataList data, ChannelRangeSet channels)
		{
			return data.IsEmpty()
				? data
				: new PeriodicDataList { PeriodicData = { data.PeriodicData.Where(d => d.In(channels)) } };
		}

		/// <summary>
		/// Filters the specified row data to the specified channels.
		/// </summary>
		public static RowDataList Filter(this RowDataList data, ChannelRangeSet channels)
		{
			return data.IsEmpty()
				? data
				: new RowDataList
				{
					RowData = {data.RowData.Where(rd => rd.In(channels))}
				};
		}

		/// <summary>
		/// Returns true if this container contains no timestamped data.
		/// </summary>
		public static bool IsEmpty(this TimestampedData data)
		{
			return data.TimestampDeltas.Count == 0;
		}

		/// <summary>
		/// Returns true if this container contains no periodic data.
		/// </summary>
		public static bool IsEmpty(this PeriodicData data)
		{
			return data.Samples == 0;
		}

		/// <summary>
		/// Returns true if this container contains no events.
		/// </summary>
		public static bool IsEmpty(this EventsList data)
		{
			return data.Events.Count == 0;
		}

		/// <summary>
		/// Returns true if this container contains no row data.
		/// </summary>
		public static bool IsEmpty(this RowDataList data)
		{
			return data.RowData.Count == 0;
		}

		/// <summary>
		/// Returns true if this container contains no periodic data.
		/// </summary>
		public static bool IsEmpty(this PeriodicDataList data)
		{
			return data.PeriodicData.Count == 0;
		}
		
		/// <summary>
		/// Returns true if this container contains no timestamped data.
		/// </summary>
		public static bool IsEmpty(this TimestampedDataList data)
		{
			return data.TimestampedData.Count == 0;
		}

		/// <summary>
		/// Returns an <see cref="IEnumerable{T}"/> listing all channels sent with this data.
		/// </summary>
		public static IEnumerable<uint> ChannelIds(this RowDataList data)
		{
			return data.RowData.SelectMany(rd => rd.ChannelIds).Distinct<uint>();
		}

		/// <summary>
		/// Returns an <see cref="IEnumerable{T}"/> listing all channels sent with this data.
		/// </summary>
		public static IEnumerable<uint> ChannelIds(this PeriodicDataList data)
		{
			return data.PeriodicData.Select(pd => pd.ChannelId).Distinct();
		}

		/// <summary>
		/// Returns an <see cref="IEnumerable{T}"/> listing all channels sent with this data.
		/// </summary>
		public static IEnumerable<uint> ChannelIds(this TimestampedDataList data)
		{
			return data.TimestampedData.Select(td => td.ChannelId).Distinct();
		}
		
		/// <summary>
		/// Returns true if the row data has a timestamp in the specified range.
		/// </summary>
		public static bool InRange(this RowData data, long? startTime, long? endTime)
		{
			return
				(!startTime.HasValue || data.Timestamp >= startTime.Value) &&
				(!endTime.HasValue || data.Timestamp <= endTime.Value);
		}

		/// <summary>
		/// Returns true if the event has a timestamp in the specified range.
		/// </summary>
		public static bool InRange(this Event data, long? startTime, long? endTime)
		{
			return
				(!startTime.HasValue || data.Timestamp >= startTime.Value) &&
				(!endTime.HasValue || data.Timestamp <= endTime.Value);
		}

		/// <summary>
		/// Encapsulates an <see cref="ArraySegment{T}"/> in an <see cref="ICollection{T}"/> interface.
		/// </summary>
		private static ArraySegmentCollection<T> AsCollection<T>(this ArraySegment<T> segment)
		{
			return new ArraySegmentCollection<T>(segment);
		}

		/// <summary>
		/// An <see cref="ICollection"/> interface that wraps an <see cref="ArraySegment{T}"/>.
		/// </summary>
		private sealed class ArraySegmentCollection<T>: ICollection, IEnumerable<T>
		{
			private readonly ArraySegment<T> segment;
			
			public ArraySegmentCollection(ArraySegment<T> segment)
			{
				this.segment = segment;
			}

			IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>)segment).GetEnumerator();
			public IEnumerator GetEnumerator() => ((IEnumerable<T>)segment).GetEnumerator();
			/// <summary>
			/// Only T[] targets work; any other array type becomes null through the as cast.
			/// </summary>
			public void CopyTo(Array array, int index) => ((ICollection<T>)segment).CopyTo(array as T[], index);
			public int Count => segment.Count;
			public bool IsSynchronized => false;
			public object SyncRoot => this;
		}
	}
}
