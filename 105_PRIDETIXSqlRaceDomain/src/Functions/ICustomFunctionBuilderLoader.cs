/*
 * Exposes one parameterless LoadAll operation that returns nothing.
 */
using SELNEVO.Configuration;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;
using NLog;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface ICustomFunctionBuilderLoader
    {
        void LoadAll();
    }
}
