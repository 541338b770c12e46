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
    Maximum = 8
}
