/*
 * Three-way setting: all parameters are restricted, none are, or only some are.
 */
using PRIDETIX.SqlRace.Domain.Repositories.Parameters;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal enum RdaSetting : int
    {
#pragma warning disable 1591
        AllParametersAreRestricted,
        AllParametersAreUnrestricted,
        SomeParametersAreRestricted
#pragma warning restore 1591
    }
}
