/*
 * Event priority levels, from High as 0 down to Debug as 3.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
   
    public enum EventPriorityType : int
    {
        High,
        Medium,
        Low,
        Debug,
    }
}
