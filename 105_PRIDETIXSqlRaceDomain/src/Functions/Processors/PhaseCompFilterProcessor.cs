/*
 * Wraps PhaseCompFilter as a per-parameter function. The first call creates the data access and
 * the filter and returns NaN; each later call advances the filter to the timestamp.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal sealed class PhaseCompFilterProcessor
		: IProcessor
	{
		private ParameterDataAccessBase pda;

		private PhaseCompFilter phaseCompFilter;

		public double CurrentValue { get; private set; }

		public double Execute(IExecutionContext executionContext, string parameterId, double frequency, long timestamp)
		{
			CurrentValue = 0.0;
			if (pda == null)
			{
				pda = executionContext.Session.CreateParameterDataAccess(parameterId);
			}
			if (pda.SampleTime == 0L)
			{
				return CurrentValue = double.NaN;
			}
			if (phaseCompFilter == null)
			{
				phaseCompFilter = new PhaseCompFilter(pda, frequency, timestamp);
			}
			else
			{
				ISession session = executionContext.Session;
				if ((session.State == SessionState.Live) || (session.State == SessionState.LiveNotInServer))
				{
					// Live sessions get NaN while timestamp is within 200 sample times of the
					// session end, e.g. within 2,000,000,000 at a SampleTime of 10,000,000.
					if (session.EndTime - timestamp < pda.SampleTime * 100L * 2L)
					{
						return CurrentValue = double.NaN;
					}
				}
				if (!phaseCompFilter.CalcValue(timestamp))
				{
					return CurrentValue = double.NaN;
				}
			}
			return CurrentValue = phaseCompFilter.CurrentValue;
		}
	}
}
