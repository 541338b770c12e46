using System;

namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Values are single bits, so several modes can be requested at once, for example Minimum | Maximum
/// = 10.
/// </summary>
[Flags]
public enum SampleModeType
{
    First = 1,
    Minimum = 2,
    Mean = 4,
    Maximum = 8,
    // Names that 105's data access uses: FirstValue fills DataFirst, RawData fills Data (the
    // value 4 that native callers map to Data), MinMax and All combine the single bits.
    FirstValue = First,
    RawData = Mean,
    MinMax = Minimum | Maximum,
    All = FirstValue | Minimum | RawData | Maximum
}
