/*
 * Reports the largest value among the first windowSize cached samples of one parameter. The first
 * Execute creates the data access, lets the windowed base fill its cache at the timestamp, and
 * swaps the delegate to Advance. Later calls only refill the cache and rescan it, and the
 * parameterId passed to them is ignored.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class SamplesMaxProcessor
		: WindowedProcessorBase
		, IProcessor
	{
		// Assigned function is Initialize on first call and Advance on subsequent calls
		private Func<IExecutionContext, string, int, long, double> executeAction;

		public SamplesMaxProcessor() : base(50000)
		{
			executeAction = Initialize;
		}

		public double CurrentValue { get; private set; }

		#region Execute implementations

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
			FillCache(timestamp);
			CalculateSamplesMax(windowSize);
			return CurrentValue;
		}

		private void CalculateSamplesMax(
			int windowSize)
		{
			// Starting at double.MinValue means a windowSize of 0 reports double.MinValue rather
			// than NaN.
			var maxSampleValue = double.MinValue;
			var cachedValues = CachedValues;
			for (var i = 0; i < windowSize; i++)
			{
				maxSampleValue = Math.Max(maxSampleValue, cachedValues[i]);
			}
			CurrentValue = maxSampleValue;
		}

		private double Initialize(IExecutionContext executionContext, string parameterId, int windowSize, long timestamp)
		{
#pragma warning disable CA1062
			var pda = executionContext.Session.CreateParameterDataAccess(parameterId);
#pragma warning restore CA1062
			Initialize(pda, windowSize, timestamp, true);
			CalculateSamplesMax(windowSize);

			// Switching after the first result means Initialize runs once per processor instance.
			executeAction = Advance;
			return CurrentValue;
		}

		#endregion Execute implementations
	}
}
