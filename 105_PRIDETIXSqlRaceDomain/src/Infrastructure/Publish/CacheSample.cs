using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
	/// <summary>
	/// A sample per time.
	/// </summary>
	internal class CacheSample
	{
		/// <summary>
		/// The size of a double.
		/// </summary>
		private const int SizeOfDouble = 8;
		/// <summary>
		/// Used in the size sums below, where the literal 8 stands for each timestamp.
		/// </summary>
		private const int SizeOfLong = 8;
		private static readonly int SizeOfDataStatus = 2;

		/// <summary>
		/// Initializes a new instance of the <see cref="CacheSample"/> class.
		/// </summary>
		public CacheSample(uint channelId, bool isMixedData)
		{
			ChannelId = channelId;
			// Starts at the maximum so the first Add always lowers it; LastTimestamp starts at
			// zero, so negative timestamps never raise it.
			FirstTimestamp = Int64.MaxValue;
			IsMixedData = isMixedData;
		}

		/// <summary>
		/// Gets the added samples count.
		/// </summary>
		public uint AddedSamplesCount { get; private set; }

		/// <summary>
		/// Gets the channel identifier.
		/// </summary>
		public uint ChannelId { get; private set; }

		/// <summary>
		/// Gets the data.
		/// </summary>
		public double[] Data { get; private set; }

		/// <summary>
		/// Gets the data status.
		/// </summary>
		public SELNEVO.Core.DataStatusType[] DataStatus { get; private set; }

		/// <summary>
		/// Gets the first timestamp.
		/// </summary>
		public long FirstTimestamp { get; set; }

		/// <summary>
		/// Whether it has real samples.
		/// </summary>
		public bool HasRealSamples { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance has samples.
		/// </summary>
		public bool HasSamples
		{
			get { return AddedSamplesCount != 0; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is mixed data.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is mixed data; otherwise, <c>false</c>.
		/// </value>
		public bool IsMixedData { get; private set; }

		/// <summary>
		/// Gets the last timestamp.
		/// </summary>
		public long LastTimestamp { get; set; }

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		public double[] MaximumValue { get; private set; }

		/// <summary>
		/// Gets the mean value.
		/// </summary>
		public double[] MeanValue { get; private set; }

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		public double[] MinimumValue { get; private set; }

		/// <summary>
		/// Gets the channel meta identifier.
		/// </summary>
		public string ParameterIdentifier { get; set; }

		/// <summary>
		/// Gets the size.
		/// </summary>
		public long Size { get; private set; }

		/// <summary>
		/// Gets the size in byte.
		/// </summary>
		public long SizeInByte { get; private set; }

		/// <summary>
		/// Gets the timestamp.
		/// </summary>
		public long[] Timestamp { get; private set; }

		/// <summary>
		/// Clears all errors and data status.
		/// </summary>
		public void ClearAllErrors()
		{
			for (int i = 0; i < Size; i++)
			{
				// Clears only the error flag and keeps the other status bits; it reads DataStatus,
				// so one of the Alloc methods must run first.
				DataStatus[i] &= ~SELNEVO.Core.DataStatusType.Incomplete;
			}
		}

		/// <summary>
		/// Adds the reduced value
		/// </summary>
		internal void Add(double minimumValue, double maximumValue, double meanValue, long timestamp, SELNEVO.Core.DataStatusType dataStatus)
		{
			// Requires AllocMinMax first; once AddedSamplesCount reaches Size the array write
			// throws IndexOutOfRangeException.
			MinimumValue[AddedSamplesCount] = minimumValue;
			MaximumValue[AddedSamplesCount] = maximumValue;
			MeanValue[AddedSamplesCount] = meanValue;
			Timestamp[AddedSamplesCount] = timestamp;
			DataStatus[AddedSamplesCount] = dataStatus;

			if (timestamp > LastTimestamp)
			{
				LastTimestamp = timestamp;
			}

			if (timestamp < FirstTimestamp)
			{
				FirstTimestamp = timestamp;
			}

			AddedSamplesCount++;
		}


		/// <summary>
		/// Adds the raw sample.
		/// </summary>
		internal void Add(double data, long timestamp, SELNEVO.Core.DataStatusType dataStatus)
		{
			// Requires Alloc first, since Data stays null after AllocMinMax only.
			Data[AddedSamplesCount] = data;
			Timestamp[AddedSamplesCount] = timestamp;
			DataStatus[AddedSamplesCount] = dataStatus;

			if (timestamp > LastTimestamp)
			{
				LastTimestamp = timestamp;
			}

			if (timestamp < FirstTimestamp)
			{
				FirstTimestamp = timestamp;
			}

			AddedSamplesCount++;
		}

		/// <summary>
		/// Allocations the specified size.
		/// </summary>
		/// <param name="size">The size.</param>
		internal void Alloc(long size)
		{
			Size = size;
			Data = new double[size];
			DataStatus = new SELNEVO.Core.DataStatusType[size];
			Timestamp = new long[size];
			AddedSamplesCount = 0;
			// For size 100 this gives 800 + 200 + 800 = 1800 bytes.
			SizeInByte = (size * SizeOfDouble) + SizeOfDataStatus * size +
						 SizeOfLong * size;
		}

		/// <summary>
		/// Allocations the min max.
		/// </summary>
		/// <param name="size">The size.</param>
		internal void AllocMinMax(long size)
		{
			Size = size;
			MinimumValue = new double[size];
			MaximumValue = new double[size];
			MeanValue = new double[size];
			DataStatus = new SELNEVO.Core.DataStatusType[size];
			Timestamp = new long[size];
			AddedSamplesCount = 0;
			// Three value arrays per sample: for size 100 this gives 2400 + 200 + 800 = 3400
			// bytes.
			SizeInByte = 3 * size * SizeOfDouble + SizeOfDataStatus * size + SizeOfLong * size;
		}
	}

	/// <summary>
	/// Never returns 0, so a SortedList accepts several entries with the same key; IndexOfKey and
	/// Remove by key then never find an entry, so entries must be removed by index.
	/// </summary>
	internal class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
	{
		public int Compare(TKey x, TKey y)
		{
			int result = x.CompareTo(y);

			// Equal keys compare as greater, so a duplicate goes after the entries already there.
			return result == 0 ? 1 : result;
		}
	}
}
