using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Represents the filter priority of an event in a list.
    /// </summary>
    [ComVisible( true )]
    [Guid( "3FF41D92-860E-4FCF-957F-59170C46EE3C" )]
    [Flags]
    public enum EventPriority
    {
        /// <summary>
        /// Priorities are single bits so a filter can OR several together, for example High |
        /// Medium = 0x03 to show both.
        /// </summary>
        High    = 0x01,
        Medium  = 0x02,
        Low     = 0x04,
        Debug   = 0x08,
        /// <summary>
        /// None is its own bit rather than zero, so it can be selected in a filter like any other
        /// priority.
        /// </summary>
        None    = 0x10
    }
}
