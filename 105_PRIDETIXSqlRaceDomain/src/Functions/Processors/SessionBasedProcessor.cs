/*
 * Base for functions computed over a whole session. It creates the parameter data access once,
 * gates execution through ShouldExecute, and delegates the calculation to SessionExecute.
 * Historical sessions pass the session end as the timestamp and cache the result against the
 * session's start and end times, recomputing only when either changes.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	internal abstract class SessionBasedProcessor
		: IContextAwareProcessor, IProcessor
	{
		private double valueCache;

		private long lastStartTime;

		private long lastEndTime;

		protected ParameterDataAccessBase ParameterDataAccess;

		public double CurrentValue { get; private set; }

		public double Execute(IExecutionContext executionContext, string parameterId, long timestamp)
		{
			return Execute(executionContext, parameterId, true, timestamp);
		}

		public double Execute(IExecutionContext executionContext, string parameterId, bool weightStatistics, long timestamp)
		{
			CurrentValue = 0.0;

			if (ParameterDataAccess == null)
			{
				ParameterDataAccess = executionContext.Session.CreateParameterDataAccess(parameterId);
			}

			// By default only historical sessions pass, so the Live branch below runs only when a
			// subclass widens ShouldExecute; states that pass the check but are neither Historical
			// nor Live return 0.
			if (!ShouldExecute(executionContext))
			{
				CurrentValue = double.NaN;
				return CurrentValue;
			}

			var start = executionContext.Session.StartTime;
			var end = executionContext.Session.EndTime;

			// Optimisation - If analysis of this session has already been calculated 
			// for historical sessions, then return the value calculated earlier
			if (executionContext.Session.State == SessionState.Historical)
			{
				if ((lastStartTime == start) && (lastEndTime == end))
				{
					CurrentValue = valueCache;
					return CurrentValue;
				}

				CurrentValue = SessionExecute(executionContext, end, weightStatistics);

				lastStartTime = start;
				lastEndTime = end;
				valueCache = CurrentValue;
			}
			else if (executionContext.Session.State == SessionState.Live)
			{
				// Live results are recomputed on every call, using the caller's timestamp.
				CurrentValue = SessionExecute(executionContext, timestamp, weightStatistics);
			}
			return CurrentValue;
		}

		protected virtual bool ShouldExecute(IExecutionContext executionContext)
		{
			return executionContext.Session.State == SessionState.Historical;
		}

		protected abstract double SessionExecute(IExecutionContext executionContext, long timestamp, bool weightStatistics);
	}
}
