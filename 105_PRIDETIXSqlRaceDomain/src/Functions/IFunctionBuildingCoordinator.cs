/*
 * Builds a function definition with an option to deploy on success, or builds an anonymous
 * function object that is returned through an out parameter.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionBuildingCoordinator
    {
        FunctionBuildResults Build(IFunctionDefinition functionDef, bool deployIfBuildSucceeds);
        FunctionBuildResults TryBuildAnonymous(IFunctionDefinition functionDef, out IFunctionObject functionObject);
    }
}
