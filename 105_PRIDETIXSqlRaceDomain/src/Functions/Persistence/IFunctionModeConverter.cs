/*
 * Converts FunctionMode enum values to strings and parses strings back into them.
 */
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IFunctionModeConverter
{
    string ConvertToString(FunctionMode functionMode);

    FunctionMode ConvertFromString(string functionMode);
}
