using System;

namespace SELNEVO.Core
{
    /// <summary>
    /// Status flags that accompany each sample value. Missing is 0, so it can only be matched by equality.
    /// </summary>
    [Flags]
    public enum DataStatusType : byte
    {
        Missing = 0x0,
        Sample = 0x1,
        Default = 0x2,
        BeforeStart = 0x4,
        AfterEnd = 0x8,
        Incomplete = 0x10,
        Interpolated = 0x20,

        /// <summary>
        /// The value is the last sample before the time asked for, held: no sample of the parameter
        /// falls at that time.
        /// </summary>
        DataOld = 0x40,

        // The names the waveform display uses for the same statuses.
        None = Missing,
        SampleDataValid = Sample,
        Valid = Sample,
        Good = Sample,
        OK = Sample,
        IsSuspect = Sample,
        DataAvailableFlag = Default,
        Insufficient = AfterEnd,
        DataFault = Incomplete,
        DataCompleteFlag = Interpolated,
        IsSelected = Interpolated,
        NoTimestamps = DataOld,
        NoData = DataOld,
    }
}
