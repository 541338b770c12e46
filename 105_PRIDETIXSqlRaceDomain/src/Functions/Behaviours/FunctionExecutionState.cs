/*
 * Carries the session and time range that execution behaviours read and narrow.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Behaviours
{
	public class FunctionExecutionState
	{
		public ISession Session { get; set; }

		public TimeRange TimeRange { get; set; }
	}
}
