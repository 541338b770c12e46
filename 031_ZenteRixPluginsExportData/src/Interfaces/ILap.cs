/*
 * Describes one lap: a fixed index and name, a settable timing, and flags that mark it as
 * significant or fastest.
 */
using System;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface ILap
    {
        int Index { get; }
        string Name { get; }
        ITimeBase Timing { get; set; }
        bool IsSignificant { get; set; }
        bool IsFastest { get; set; }
    }
}
