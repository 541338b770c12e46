/*
 * Holds a time window with a start, an end, a length and a definition; Set takes the start and the
 * end in a single call.
 */
using System;

using ZenteRix.Plugins.ExportData.Enums;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface ITimeBase
    {
        TimebaseDefinition Definition { get; set; }
        TimeSpan End { get; set; }
        TimeSpan Length { get; set; }
        TimeSpan Start { get; set; }

        void Set(TimeSpan start, TimeSpan end);
    }
}
