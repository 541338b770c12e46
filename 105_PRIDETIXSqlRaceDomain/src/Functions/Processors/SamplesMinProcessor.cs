/*
 * Reports the smallest of the first windowSize cached samples for a parameter. Execute calls
 * through a delegate that starts at Initialize, which builds the data access from the first
 * parameterId, primes the base cache at the timestamp and then points the delegate at Advance.
 * Later calls refill the cache up to the new timestamp and rescan it.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class SamplesMinProcessor :
		WindowedProcessorBase,
		IProcessor
	{
		// Assigned function is Initialize on first call and Advance on subsequent calls
		private Func<IExecutionContext, string, int, long, double> executeAction;

		public SamplesMinProcessor() : base(50000)
		{
			executeAction = Initialize;
		}

		public double CurrentValue { get; private set; }

		#region Execute methods

		public double Execute(
			IExecutionContext executionContext,
			string parameterId,
			int windowSize,
			long timestamp)
		{
#pragma warning disable CA1062 // suppress CA1062 while trying to minimize the call overhead cost
			return executeAction(
				executionContext,
				parameterId,
				windowSize,
				timestamp);
#pragma warning restore CA1062
		}

		private double Advance(
			IExecutionContext executionContext,
			string parameterId,
			int windowSize,
			long timestamp)
		{
			// Later calls reuse the first call's data access, so only windowSize and timestamp
			// affect the result here.
			FillCache(timestamp);
			CalculateSamplesMin(windowSize);
			return CurrentValue;
		}

		private void CalculateSamplesMin(
			int windowSize)
		{
			// With windowSize 0 the loop never runs and double.MaxValue is returned.
			var minSampleValue = double.MaxValue;
			var cachedValues = CachedValues;
			for (var i = 0; i < windowSize; i++)
			{
				minSampleValue = Math.Min(minSampleValue, cachedValues[i]);
			}
			CurrentValue = minSampleValue;
		}

		private double Initialize(IExecutionContext executionContext, string parameterId, int windowSize, long timestamp)
		{
#pragma warning disable CA1062
			var pda = executionContext.Session.CreateParameterDataAccess(parameterId);
#pragma warning restore CA1062

			Initialize(pda, windowSize, timestamp, true);
			CalculateSamplesMin(windowSize);

			executeAction = Advance;
			return CurrentValue;
		}

		#endregion Execute methods
	}
}
