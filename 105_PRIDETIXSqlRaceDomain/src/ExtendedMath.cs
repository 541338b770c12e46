using System;
using System.Runtime.CompilerServices;

namespace PRIDETIX.SqlRace.Domain
{
	internal static class ExtendedMath
	{
		/// <summary>
		/// Returns the smallest power of two strictly greater than value: 5 gives 8, 8 gives 16,
		/// and 0 gives 1. Negative input gives 0, and anything above 2^30 gives int.MaxValue,
		/// because the next power would overflow.
		/// </summary>
		public static int GetNextNearestPowerOfTwo(int value)
		{
			if (value < 0)
			{
				return 0;
			}

			if (value > 1073741824)
			{
				return int.MaxValue;
			}
			
			int start = value;

			value = 1;

			while (start != 0)
			{
				value <<= 1;

				start = start >> 1;
			}

			return value;
		}

		/// <summary>
		/// Computes the standard deviation from the mean, the number of samples and the sum of the squared samples; returns 0 when the result is not a number
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static double StdDev(double meanValue, long numberOfSamples, double sumOfSquaredSampleData)
		{
			// Population variance is E[x²] minus mean². Rounding can make it slightly negative,
			// and zero samples divide to NaN, so NaN falls back to 0.
			double result = Math.Sqrt(sumOfSquaredSampleData / (numberOfSamples) - (meanValue * meanValue));
			return double.IsNaN(result) ? 0 : result;
		}
	}


}
