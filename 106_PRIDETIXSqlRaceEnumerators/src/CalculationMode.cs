using System.ComponentModel;

namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// The Description text is the readable label for each mode.
/// </summary>
public enum CalculationMode
{
    [Description("Each sample point")] EachSamplePoint,

    [Description("Fixed frequency")] FixedFrequency,

    [Description("Highest rate")] HighestRate
}
