/*
 * Converts CalculationMode enum values to their string form and parses them back.
 */
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface ICalculationModeConverter
{
    string ConvertToString(CalculationMode calculationMode);

    CalculationMode ConvertFromString(string calculationMode);
}
