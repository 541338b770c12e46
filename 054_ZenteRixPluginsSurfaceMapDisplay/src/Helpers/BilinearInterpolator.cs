/*
 * Estimates a map value at any (x, z) point of a rectangular grid by bilinear interpolation.
 * SmashYValue finds the neighbouring index pair around the point on each axis, using a binary
 * search for the closest axis value. It then reads the four corner values from DataSet, where rows
 * run by z and columns by x, and blends them by distance. A point outside either axis range
 * returns false with y set to 0.
 */
namespace ZenteRix.Plugins.SurfaceMapDisplay.Helpers
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Grid read from a map file; DataSet[i][j] holds the value at ZAxisValues[i] and
	/// XAxisValues[j], and the Min/Max pairs give the extent on each axis.
	/// </summary>
	public struct GridDataSetParams
	{
		public List<double> XAxisValues;
		public List<double> ZAxisValues;
		public List<List<double>> DataSet;
		public int XSize;
		public int ZSize;

		public double XMin;
		public double XMax;
		public double YMin;
		public double YMax;
		public double ZMin;
		public double ZMax;
	}

	internal static class BilinearInterpolator
	{
		public static bool SmashYValue(GridDataSetParams grid, double x, double z, out double y)
		{
			var xIndexSegment = FindSegmentIndexes(grid.XAxisValues, x);
			var zIndexSegment = FindSegmentIndexes(grid.ZAxisValues, z);
			// A segment index of -1 or Count means the point lies beyond an axis end: for axis [0,
			// 10, 20] and x = 25 the segment is (2, 3), so this returns false.
			if (xIndexSegment.Item1 < 0 || xIndexSegment.Item2 >= grid.XAxisValues.Count || zIndexSegment.Item1 < 0 || zIndexSegment.Item2 >=grid.ZAxisValues.Count)
			{
				y = 0;
				return false;
			}
			var x1 = grid.XAxisValues[xIndexSegment.Item1];
			var x2 = grid.XAxisValues[xIndexSegment.Item2];
			var z1 = grid.ZAxisValues[zIndexSegment.Item1];
			var z2 = grid.ZAxisValues[zIndexSegment.Item2];

			// An exact hit on an axis value gives a one-point segment; widening it keeps the
			// divisor nonzero, and the weights still put all of the result on that axis value.
			if (x1 == x2) x2 += 10.0 / 1000000.0;
			if (z1 == z2) z2 += 10.0 / 1000000.0;

			double q11 = grid.DataSet[zIndexSegment.Item1][xIndexSegment.Item1];
			double q12 = grid.DataSet[zIndexSegment.Item1][xIndexSegment.Item2];
			double q21 = grid.DataSet[zIndexSegment.Item2][xIndexSegment.Item1];
			double q22 = grid.DataSet[zIndexSegment.Item2][xIndexSegment.Item2];

			// q12 and q21 are passed swapped because the callee names corners by x index then z
			// index, while these locals are named by z then x.
			y = BilinearInterpolation(x1, x2, z1, z2, q11, q21, q12, q22, x, z);
			return true;
		}

		/// <summary>
		/// Binary search that assumes ascending axis values and remembers the nearest element it
		/// probed; for [0, 10, 20] and 12 it probes 10 then 20 and returns 1.
		/// </summary>
		private static int FindClosestIndex(IReadOnlyList<double> axesValues, double value)
		{
			var left = 0;
			var right = axesValues.Count - 1;
			var minDistance = (double?)null;
			var minDistanceIndex = 0;

			while (left <= right)
			{
				var midIndex = (right + left) / 2;
				var distance = Math.Abs(value - axesValues[midIndex]);

				if (!minDistance.HasValue || distance < minDistance.Value) // if we find closer distance we can update best segment
				{
					minDistanceIndex = midIndex;
					minDistance = distance;
				}

				if (distance == 0) // even if we are perfectly on the point that is the closest point, so we don't need to find the second point
				{
					break;
				}

				// if value is greater we are on next part, value is less we are before previous one
				if (value > axesValues[midIndex])
					left = midIndex + 1;
				else
					right = midIndex - 1;
			}
			return minDistanceIndex;
		}

		static Tuple<int, int> FindSegmentIndexes(IReadOnlyList<double> axesValues, double value)
		{
			var closestIndex = FindClosestIndex(axesValues, value);

			int secondPointIndex;

			if (value == axesValues[closestIndex])
			{
				secondPointIndex = closestIndex;
			}
			else if (value > axesValues[closestIndex])
			{
				secondPointIndex = closestIndex + 1;
			}
			else
			{
				secondPointIndex = closestIndex - 1;
			}

			if (closestIndex > secondPointIndex)
				return new Tuple<int, int>(secondPointIndex, closestIndex);

			return new Tuple<int, int>(closestIndex, secondPointIndex);
		}

		public static double BilinearInterpolation(double x1, double x2, double y1, double y2,
			double q11, double q12, double q21, double q22, double x, double y)
		{

			return ((x2 - x) * (y2 - y) * q11) / ((x2 - x1) * (y2 - y1))
				   + ((x - x1) * (y2 - y) * q21) / ((x2 - x1) * (y2 - y1))
				   + ((x2 - x) * (y - y1) * q12) / ((x2 - x1) * (y2 - y1))
				   + ((x - x1) * (y - y1) * q22) / ((x2 - x1) * (y2 - y1));
		}
	}
}
