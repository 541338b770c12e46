using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace SELNEVO.RTA.Model.Data
{
	/// <summary>
	/// Contains methods for extracting specified parts of data containers.
	/// </summary>
	/// <remarks>
	/// In the case of timestamped channels and row data, this only affects the data that will be serialized.
	/// The in-memory representation of that data is not sliced.
	/// </remarks>
	public static class DataSlicer
	{
		/// <summary>
		/// Pooled arrays may be longer than requested, so code below only reads the prefix it
		/// copied in and passes explicit offsets and lengths.
		/// </summary>
		private static readonly ArrayPool<long> TimestampsPool = ArrayPool<long>.Shared;
		private static readonly ArrayPool<byte> BufferPool = ArrayPool<byte>.Shared;
		
		/// <summary>
		/// Creates a new <see cref="RowDataList"/> containing row data from the specified time range.
		/// </summary>
		/// <param name="data">The source row data.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// A <see cref="RowDataList"/> containing row data with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static RowDataList Slice(this RowDataList data, long? startTime, long? endTime)
		{
			var buffer = new List<RowData>(data.RowData.Count);
			foreach (var rd in data.RowData)
			{
				if (rd.InRange(startTime, endTime))
					buffer.Add(rd);
			}
			
			// When every row is kept the source instance is returned as is, so callers must not
			// assume a new list and must not mutate the result.
			return buffer.Count == data.RowData.Count
				? data
				: new RowDataList { RowData = { buffer } };
		}
		
		/// <summary>
		/// Creates a new <see cref="EventsList"/> containing event records from the specified time range.
		/// </summary>
		/// <param name="data">The source event records.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// An <see cref="EventsList"/> containing events with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static EventsList Slice(this EventsList data, long? startTime, long? endTime)
		{
			var buffer = new List<Event>(data.Events.Count);
			foreach (var ev in data.Events)
			{
				if (ev.InRange(startTime, endTime))
					buffer.Add(ev);
			}
			
			// As with row data, a full match returns the source list itself rather than a copy.
			return buffer.Count == data.Events.Count
				? data
				: new EventsList { Events = { buffer } };
		}

		/// <summary>
		/// Merge the given periodic channels into one list and slice channel data from the specified time range.
		/// </summary>
		/// <param name="lists">The lists of periodic channels data.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// A list of sliced periodic channels containing samples with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static PeriodicDataList SliceTogether
			(this IEnumerable<PeriodicDataList> lists, long? startTime, long? endTime)
		{
			var buffer = new RepeatedField<PeriodicData>();
			foreach (var list in lists)
			{
				// Channels that slice to zero samples are dropped, so the merged list can hold
				// fewer entries than the inputs, and the same channel may appear once per input
				// list.
				buffer.Add(
					from d in list.PeriodicData
					select d.Slice(startTime, endTime)
					into d
					where !d.IsEmpty()
					select d
				);
			}
			return new PeriodicDataList { PeriodicData = { buffer } };
		}

		/// <summary>
		/// Merge the given timestamped channels into one list and slice channel data from the specified time range.
		/// </summary>
		/// <param name="lists">The lists of timestamped channels data.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// A list of sliced timestamped channels containing samples with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static TimestampedDataList SliceTogether
			(this IEnumerable<TimestampedDataList> lists, long? startTime, long? endTime)
		{
			var buffer = new RepeatedField<TimestampedData>();
			foreach (var list in lists)
			{
				buffer.Add(
					from d in list.TimestampedData
					select d.Slice(startTime, endTime)
					into d
					where !d.IsEmpty()
					select d
				);
			}
			return new TimestampedDataList { TimestampedData = { buffer } };
		}

		/// <summary>
		/// Creates a new <see cref="PeriodicDataList"/> containing channel data from the specified time range.
		/// </summary>
		/// <param name="data">The source channel data.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// A list of sliced periodic channels containing samples with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static PeriodicDataList Slice(this PeriodicDataList data, long? startTime, long? endTime)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			var unchanged = true;
			var buffer = new List<PeriodicData>(data.PeriodicData.Count);
			
			foreach (var d in data.PeriodicData)
			{
				var s = d.Slice(startTime, endTime);
				// Slice returns the same instance when a channel is fully in range, so reference
				// equality tells whether anything was cut.
				unchanged &= ReferenceEquals(d, s);
				buffer.Add(s);
			}
			
			// Unlike SliceTogether, empty sliced channels are kept here, so the result always has
			// one entry per source channel.
			return unchanged
				? data
				: new PeriodicDataList { PeriodicData = { buffer } };
		}
		
		/// <summary>
		/// Creates a new <see cref="TimestampedDataList"/> containing channel data from the specified time range.
		/// </summary>
		/// <param name="data">The source channel data.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// A list of sliced timestamped channels containing samples with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static TimestampedDataList Slice(this TimestampedDataList data, long? startTime, long? endTime)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			var unchanged = true;
			var buffer = new List<TimestampedData>(data.TimestampedData.Count);
			
			foreach (var d in data.TimestampedData)
			{
				var s = d.Slice(startTime, endTime);
				unchanged &= ReferenceEquals(d, s);
				buffer.Add(s);
			}
			
			return unchanged
				? data
				: new TimestampedDataList { TimestampedData = { buffer } };
		}

		/// <summary>
		/// Creates a new <see cref="PeriodicData"/> containing samples from the specified time range.
		/// </summary>
		/// <param name="data">The source channel data.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// A <see cref="PeriodicData"/> containing samples with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static PeriodicData Slice(this PeriodicData data, long? startTime, long? endTime)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			
			// An open end (null) is unbounded; only two given bounds are checked against each
			// other, and equal bounds are allowed.
			if (startTime.HasValue && endTime.HasValue && endTime < startTime)
				throw new ArgumentOutOfRangeException(nameof(endTime), "endTime < startTime");

			var samples = data.Samples;
			var interval = data.Interval;
			
			var (firstTime, lastTime) = data.TimeBounds();

			// Empty results keep the channel id, start and interval so the receiver still knows
			// which channel had no data.
			if (samples <= 0 || (endTime.HasValue && firstTime > endTime) || (startTime.HasValue && lastTime < startTime))
			{
				return new PeriodicData
				{
					ChannelId = data.ChannelId,
					StartTimestamp = data.StartTimestamp,
					Interval = interval
				};
			}
			
			// Fully in range.
			if ((startTime == null || startTime <= firstTime) && (endTime == null || endTime >= lastTime))
				return data;
	
			var start = 0;
			var length = samples;
			
			if (startTime.HasValue)
			{
				// Find the first sample with time >= startTime.
				while (firstTime < startTime)
				{
					// start and length move together so start + length stays the index just past
					// the last sample.
					++start;
					--length;
					
					firstTime += interval;
				}
			}
			
			if (endTime.HasValue)
			{
				// Find the last sample with time <= endTime.
				while (lastTime > endTime)
				{
					--length;
					lastTime -= interval;
				}
			}

			// Reached when the range falls between two samples, for example [101, 109] with
			// interval 10.
			if (length == 0)
			{
				return new PeriodicData
				{
					ChannelId = data.ChannelId,
					StartTimestamp = data.StartTimestamp,
					Interval = interval
				};
			}
			
			var buffer = BufferPool.Rent(data.Buffer.Length);
			
			try
			{
				data.Buffer.CopyTo(buffer, 0);
				// Assumes all samples have the same size, so the byte count is exactly samples *
				// sampleSize.
				var sampleSize = data.Buffer.Length / data.Samples;

				return new PeriodicData
				{
					ChannelId = data.ChannelId,
					StartTimestamp = firstTime,
					Interval = interval,
					Samples = length,
					Buffer = ByteString.CopyFrom(buffer, start * sampleSize, length * sampleSize)
				};
			}
			finally
			{
				BufferPool.Return(buffer);
			}
		}

		/// <summary>
		/// Creates a new <see cref="TimestampedData"/> containing samples from the specified time range.
		/// </summary>
		/// <param name="data">The source channel data.</param>
		/// <param name="startTime">The relative timestamp of the start of the time range.</param>
		/// <param name="endTime">The relative timestamp of the end of the time range.</param>
		/// <returns>
		/// A <see cref="TimestampedData"/> containing samples with timestamps
		/// in [<paramref name="startTime"/>, <paramref name="endTime"/>].
		/// </returns>
		public static TimestampedData Slice(this TimestampedData data, long? startTime, long? endTime)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			if (startTime != null && endTime != null && endTime < startTime)
				throw new ArgumentOutOfRangeException(nameof(endTime), "endTime < startTime");

			var count = data.TimestampDeltas.Count;
			var scale = data.TimestampDeltasScale;
			
			var timestamps = TimestampsPool.Rent(count);

			try
			{
				data.TimestampDeltas.CopyTo(timestamps, 0);
					
				var firstTime = data.StartTimestamp;
				var lastTime = firstTime;
				
				// Starts at 1 and ORs in the signs of the deltas; a negative sign sets every bit
				// (-1), so the value stays 1 only if no delta is negative. A zero delta does not
				// clear it.
				var allPositive = 1;
				
				for (var i = 0; i < count; ++i)
				{
					var delta = timestamps[i];
					lastTime += delta * scale;
					allPositive |= Math.Sign(delta);
				}

				// No delta is negative, so timestamps are sorted in ascending order.
				if (allPositive == 1)
				{
					// With no deltas lastTime equals firstTime, so the bounds cover only the start
					// timestamp.
					if ((count == 0) || (endTime != null && firstTime > endTime) || (startTime != null && lastTime < startTime))
					{
						return new TimestampedData
						{
							ChannelId = data.ChannelId,
							StartTimestamp = firstTime,
							TimestampDeltasScale = scale
						};
					}
						
					// Fully in range.
					if ((startTime == null || startTime <= firstTime) && (endTime == null || endTime >= lastTime))
						return data;

					var start = 0;
					var length = 0;
					var firstSliceTime = firstTime;
					var currentTime = firstTime;
					
					for (var i = 0; i < count; ++i)
					{
						// The first delta moves from StartTimestamp to the first sample, so
						// timestamps are the running sum of delta * scale.
						currentTime += timestamps[i] * scale;
						
						if (startTime != null && currentTime < startTime)
							continue;

						firstSliceTime = currentTime;
						// The first kept delta is set to zero because the new StartTimestamp
						// already is that sample's time, and the later deltas stay relative.
						timestamps[i] = 0;
						start = i;
						
						while (i < count)
						{
							// The inner loop adds timestamps[i] again, but it is zero on entry, so
							// the first kept sample is counted once and the walk goes on from
							// there.
							currentTime += timestamps[i] * scale;
							if (endTime != null && currentTime > endTime) break;

							++i;
						}

						// i is now the index of the first sample past endTime, or count, so the
						// slice covers [start, i).
						length = i - start;
						break;
					}

					if (length == 0)
					{
						return new TimestampedData
						{
							ChannelId = data.ChannelId,
							StartTimestamp = firstTime,
							TimestampDeltasScale = scale
						};
					}
				
					var buffer = BufferPool.Rent(data.Buffer.Length);
				
					try
					{
						data.Buffer.CopyTo(buffer, 0);
						var sampleSize = data.Buffer.Length / count;

						// The deltas are copied out because the rented array goes back to the pool
						// in the finally block.
						var sliceTimestamps = new long[length];
						Array.Copy(timestamps, start, sliceTimestamps, 0, length);

						return new TimestampedData
						{
							ChannelId = data.ChannelId,
							StartTimestamp = firstSliceTime,
							TimestampDeltasScale = scale,
							TimestampDeltas = { sliceTimestamps },
							Buffer = ByteString.CopyFrom(buffer, start * sampleSize, length * sampleSize)
						};
					}
					finally
					{
						BufferPool.Return(buffer);
					}
				}
				
				// Slow path: Some deltas are negative, so timestamps are not (fully) sorted.
				
				var buffer2 = BufferPool.Rent(data.Buffer.Length);
				// Sized like the source buffer because the kept samples can never use more bytes
				// than the input.
				var sampleBuffer = BufferPool.Rent(buffer2.Length);

				try
				{
					data.Buffer.CopyTo(buffer2, 0);
					var sampleSize = data.Buffer.Length / count;
					
					var timestampBuffer = new List<long>(count);
					var currentTime = firstTime;
					var lastTimeStamp = firstTime;
					var sampleIndex = 0;
					
					for (var i = 0; i < count; ++i)
					{
						var delta = timestamps[i];
						currentTime += delta * scale;
						
						// In unsorted data, samples outside the range can sit between samples
						// inside it, so each sample is tested on its own rather than cut as one
						// block.
						if (startTime != null && currentTime < startTime)
							continue;

						if (endTime != null && currentTime > endTime)
							continue;
					
						// Deltas are rebuilt relative to the last kept sample, starting from the
						// original StartTimestamp; each difference is a sum of delta * scale
						// terms, so dividing by scale is exact.
						timestampBuffer.Add((currentTime - lastTimeStamp) / scale);
						lastTimeStamp = currentTime;
						
						for (var j = 0; j < sampleSize; ++j)
							sampleBuffer[sampleIndex++] = buffer2[i * sampleSize + j];
					}

					return new TimestampedData
					{
						ChannelId = data.ChannelId,
						StartTimestamp = firstTime,
						TimestampDeltasScale = scale,
						TimestampDeltas = { timestampBuffer },
						Buffer = ByteString.CopyFrom(sampleBuffer, 0, sampleIndex)
					};
				}
				finally
				{
					BufferPool.Return(sampleBuffer);
					BufferPool.Return(buffer2);
				}
			}
			finally
			{
				TimestampsPool.Return(timestamps);
			}
		}
	}
}
