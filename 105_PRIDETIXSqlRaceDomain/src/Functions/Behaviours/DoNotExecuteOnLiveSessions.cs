/*
 * Empties the execution time range of any session in the live state, so no data gets computed;
 * other sessions keep their range.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Behaviours
{
	internal sealed class DoNotExecuteOnLiveSessions : IFunctionExecutionBehaviour
	{
		public void Execute(FunctionExecutionState functionExecutionState)
		{
		    if (functionExecutionState.Session.State != SessionState.Live)
		        return;

            //Empty time range
            functionExecutionState.TimeRange = new TimeRange();
		}
	}
}
