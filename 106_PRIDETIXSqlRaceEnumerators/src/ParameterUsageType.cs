/*
 * Measurement is zero, so a bitwise flag test for it always succeeds.
 */
using System;

namespace PRIDETIX.SqlRace.Enumerators;

[Flags]
public enum ParameterUsageType
{
    Measurement = 0,
    Configuration = 1,
    Virtual = 2,
    Function = 4
}
