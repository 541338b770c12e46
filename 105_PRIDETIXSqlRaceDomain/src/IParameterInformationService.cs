/*
 * Resolves the application group name for a given parameter.
 */
namespace PRIDETIX.SqlRace.Domain
{
    internal interface IParameterInformationService
    {
        string GetApplicationGroupNameFor(ParameterBase parameter);
    }
}
