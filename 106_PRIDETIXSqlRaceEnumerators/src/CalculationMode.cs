using System.ComponentModel;

namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// The Description text is the readable label for each mode.
/// </summary>
public enum CalculationMode
{
    [Description("Each sample point")] EachSamplePoint,

    [Description("Fixed frequency")] FixedFrequency,

    [Description("Highest rate")] HighestRate,

    // Names that 105's virtual parameter processor uses, with the same values.
    ForEachSamplePoint = EachSamplePoint,

    HighestSampleRate = HighestRate
}
