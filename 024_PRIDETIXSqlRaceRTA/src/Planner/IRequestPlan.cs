/*
 * Common request plan shape: session, optional time bounds, completion and cancellation.
 */
namespace PRIDETIX.SqlRace.RTA.Planner
{
    internal interface IRequestPlan
    {
        string SessionIdentity { get; }

        long? StartTime { get; }
        long? EndTime { get; }

        void Complete();

        void Cancel();
    }
}
