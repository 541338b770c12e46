using System;

namespace ZenteRix.Api.Data.Events
{
    [Flags]
    public enum EventPriority
    {
        High = 0x01,
        Medium = 0x02,
        Low = 0x04,
        Debug = 0x08,
        None = 0x10,
        Silent = 0x20,

        /// <summary>
        /// No priority chosen (nothing excluded).
        /// </summary>
        Default = 0
    }
}
