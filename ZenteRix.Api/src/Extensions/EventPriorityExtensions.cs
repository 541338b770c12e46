using ZenteRix.Api.Data.Events;

namespace ZenteRix.Api.Extensions
{
    public static class EventPriorityExtensions
    {
        /// <summary>
        /// Whether the flags hold the priority.
        /// </summary>
        public static bool HasBitFlag(this EventPriority flags, EventPriority priority)
        {
            return (flags & priority) != 0;
        }
    }
}
