using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Represents data statuses that may accompany each value of a parameter's
    /// data.
    /// </summary>
    [ComVisible( true )]
    [Guid( "5F436CEC-883C-4C5C-BA5E-AF966C6EA842" )]
    [Flags]
    public enum DataStatusType : ushort
    {
        /// <summary>
        /// Indicates that the timestamp represents a missing sample.
        /// </summary>
        Missing          = 0x0000,

        /// <summary>
        /// Indicates that the sample is but one of potentially many of the same
        /// timestamp, and therefore has not yet been averaged against any
        /// others.
        /// </summary>
        Sample           = 0x0001,

        /// <summary>
        /// Indicates that a value of the parameter has not yet been received at
        /// or after the time of this timestamp, so the value of the parameter
        /// is its configured starting value from the parameter's definition.
        /// </summary>
        Default          = 0x0002,

        /// <summary>
        /// Flag used to indicate that the timestamp is prior to the first
        /// received sample from the data source.  Therefore, the value of the
        /// parameter will either be the configured default value of the
        /// parameter, or missing entirely.
        /// </summary>
        BeforeStart      = 0x0004,

        /// <summary>
        /// Flag used to indicate that the timestamp is after the last
        /// received sample was recorded from the data source.
        /// </summary>
        AfterEnd         = 0x0008,

        /// <summary>
        /// Flag used to indicate bad data was detected within a bit mask that
        /// is part of the data stream.
        /// </summary>
        Incomplete       = 0x0010,

        /// <summary>
        /// Flag used to indicate the value(s) at this timestamp have been
        /// determined by interpolating the value(s) of marker values
        /// immediately before and after this timestamp.
        /// </summary>
        Interpolated     = 0x0020,

        /// <summary>
        /// Flag used to indicate the value(s) at this timestamp are marked
        /// pending.  The value(s) may not be available, or are in the process
        /// of being processed.
        /// </summary>
        Pending          = 0x0040,

        /// <summary>
        /// Flag used to indicate that the timestamp falls within a gap, so
        /// interpolation should not be performed over the sample.
        /// </summary>
        Gap              = 0x0080
    }
}
