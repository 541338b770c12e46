/*
 * Pairs a CalculationMode with a frequency given as a double.
 */
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface ICalculationModeInfo
    {
        double Frequency { get; }
        CalculationMode Mode { get; }
    }
}
