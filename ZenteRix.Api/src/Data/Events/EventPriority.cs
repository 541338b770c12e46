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
        /// The priority of an item that has none (an error shown among events).
        /// </summary>
        Unknown = 0x40,

        /// <summary>
        /// Every priority: tested as a bit flag, it matches an item of any priority.
        /// </summary>
        All = High | Medium | Low | Debug | None | Silent | Unknown,

        /// <summary>
        /// No priority chosen (nothing excluded).
        /// </summary>
        Default = 0
    }
}
