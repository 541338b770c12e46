/*
 * Smooths one parameter's samples with a recursive filter fed by a 100-slot ring buffer, which is
 * filled by reading forward through the shared parameter data access. The constructor seeks to the
 * start timestamp and seeds slot 0. Each CalcValue then keeps reading until the buffer reaches the
 * requested timestamp, folding every new sample into a running value. CurrentValue stays NaN until
 * the buffer has wrapped once.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class PhaseCompFilter
	{
		private const double MaxAlpha = 1D;

		private const double MinAlpha = 0.025D;

		private const double DoubleEpsilon = 2.2204460492503131E-16D;

		public const int PhaseCompFilterOrder = 100;

		private readonly ParameterDataAccessBase pda;

		private readonly double[] sampleCache;

		private readonly long[] timeCache;

		private readonly bool initialised;

		private double alpha;

		private double gain;

		private bool initialisingBuffer;

		private int nextCacheIndex;

		private double omega;

		private double workingValue;

		public double CurrentValue { get; private set; }

		public PhaseCompFilter(ParameterDataAccessBase pda, double frequency, long timestamp)
		{
			this.pda = pda;
			sampleCache = new double[PhaseCompFilterOrder];
			timeCache = new long[PhaseCompFilterOrder];
			nextCacheIndex = 0;
			initialisingBuffer = true;
			CurrentValue = double.NaN;
			initialised = Initialise(frequency, timestamp);
		}

		private bool Initialise(double frequency, long timestamp)
		{
			long sampleTime = pda.SampleTime;
			if (sampleTime == 0)
			{
				return false;
			}
			// alpha is 2π·frequency·SampleTime/1e9: frequency 1 with SampleTime 10,000,000 gives
			// about 0.063, while frequency 0.1 gives about 0.0063 and is raised to MinAlpha.
			alpha = 6.2831853071795862d * frequency / (1000000000.0d / sampleTime);
			if (alpha - MaxAlpha > DoubleEpsilon)
			{
				alpha = MaxAlpha;
			}
			else if (MinAlpha - alpha > DoubleEpsilon)
			{
				alpha = MinAlpha;
			}
			omega = 1D - alpha;
			// Normalises the weighted sum of PhaseCompFilterOrder terms.
			gain = 1D - Math.Pow(omega, PhaseCompFilterOrder);
			pda.SampleTime = sampleTime;
			pda.GoTo(timestamp);
			var stabilizationTestValues = pda.GetNextSamples(1, StepDirection.Reverse);

			// When the preceding sample is valid and at least one SampleTime earlier, the reader
			// is sent back to timestamp before the forward read.
			if (stabilizationTestValues.DataStatus[0] == DataStatusType.Sample &&
				timestamp - stabilizationTestValues.Timestamp[0] >= sampleTime)
			{
				pda.GoTo(timestamp);
			}
			int cacheIndex = 0;
			var filterDataValues = pda.GetNextSamples(1, StepDirection.Forward);
			sampleCache[cacheIndex] = filterDataValues.Data[0];
			timeCache[cacheIndex] = filterDataValues.Timestamp[0];
			if (filterDataValues.DataStatus[0] != DataStatusType.Sample)
			{
				return false;
			}
			cacheIndex++;
			for (; cacheIndex < PhaseCompFilterOrder; cacheIndex++)
			{
				sampleCache[cacheIndex] = 0D;
				timeCache[cacheIndex] = timeCache[cacheIndex - 1];
			}
			nextCacheIndex = 1;
			workingValue = sampleCache[0];
			CurrentValue = double.NaN;
			return true;
		}

		public bool CalcValue(long timestamp)
		{
			if (!initialised)
			{
				return false;
			}
			// oldestIndex marks the slot after the write position, which the next read overwrites;
			// after warm-up the loop stops once that slot is past timestamp.
			int oldestIndex = nextCacheIndex;
			while (timeCache[oldestIndex] < timestamp)
			{
				oldestIndex = (nextCacheIndex + 1) % PhaseCompFilterOrder;
				if (!initialisingBuffer && timeCache[oldestIndex] > timestamp)
				{
					break;
				}
				var filterDataValues = pda.GetNextSamples(1, StepDirection.Forward);
				sampleCache[nextCacheIndex] = filterDataValues.Data[0];
				timeCache[nextCacheIndex] = filterDataValues.Timestamp[0];
				if (filterDataValues.DataStatus[0] != DataStatusType.Sample)
				{
					return false;
				}
				if (!initialisingBuffer)
				{
					int slotIndex = nextCacheIndex;
					double weightedSum = omega * sampleCache[slotIndex];
					// Walks backwards from the newest slot to the oldest, wrapping 0 to 99 and
					// multiplying by omega each step, so newer samples carry higher powers of
					// omega.
					while (slotIndex != oldestIndex)
					{
						slotIndex--;
						if (slotIndex < 0)
						{
							slotIndex = 99;
						}
						weightedSum = (weightedSum + sampleCache[slotIndex]) * omega;
					}
					weightedSum += sampleCache[oldestIndex];
					workingValue *= omega;
					workingValue += alpha * alpha * weightedSum / gain;
					CurrentValue = workingValue;
				}
				nextCacheIndex++;
				// The first wrap to slot 0 ends warm-up, 99 reads after the seed sample.
				if (nextCacheIndex == PhaseCompFilterOrder)
				{
					nextCacheIndex = 0;
					if (initialisingBuffer)
					{
						initialisingBuffer = false;
					}
				}
			}
			return true;
		}
	}
}
