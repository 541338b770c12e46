/*
 * Reports a parameter's sample rate as 1e9 divided by its minimum sample interval, e.g. an
 * interval of 10,000,000 gives 100; the data access is created once, from the first parameterId.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class SamplesPerSecondProcessor
		: IProcessor
	{
		private ParameterDataAccessBase pda;

		public double CurrentValue { get; private set; }

		public double Execute(IExecutionContext executionContext, string parameterId)
		{
			CurrentValue = 0.0;

#pragma warning disable CA1062

			if (pda == null)
			{
				pda = executionContext.Session.CreateParameterDataAccess(parameterId);
			}

			double sampleInterval = Convert.ToDouble(pda.GetMinimumSampleInterval(0, pda.UseSubSampledChannels));

#pragma warning restore CA1062

			return CurrentValue = (1000000000.0 / sampleInterval);
		}
	}
}
