using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions.Behaviours
{
    /// <summary>
    /// On live sessions, limits execution to completed laps.
    /// </summary>
    internal sealed class DoNotExecuteOnLiveLaps : IFunctionExecutionBehaviour
	{
		public void Execute(FunctionExecutionState functionExecutionState)
		{
		    //Only applies to live sessions
		    ISession session = functionExecutionState.Session;
            if (session.State != SessionState.Live)
		    {
		        return;
		    }

		    //Do not execute if there aren't 2 or more laps
		    var laps = session.LapCollection;
		    // With one lap or none, an empty time range means nothing runs.
		    if (laps.Count <= 1)
		    {
                functionExecutionState.TimeRange = new TimeRange();
				return;
		    }

            //Only execute up to the end of the second from last lap, if it has an end time
		    Lap secondFromLastLap = laps[laps.Count - 2];

            // A second-to-last lap with no end time leaves the end time unchanged.
            functionExecutionState.TimeRange = new TimeRange(
                functionExecutionState.TimeRange.StartTime,
		        Math.Min(functionExecutionState.TimeRange.EndTime,
		            secondFromLastLap.EndTime ?? long.MaxValue));
		}
	}
}
