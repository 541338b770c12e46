/*
 * Request plan for events that can also be cancelled at a latest time.
 */
namespace PRIDETIX.SqlRace.RTA.Planner
{
    internal interface IEventsRequestPlan : IRequestPlan
    {
        void Cancel(long latestTime);
    }
}
