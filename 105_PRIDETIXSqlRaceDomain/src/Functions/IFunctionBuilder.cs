/*
 * Creates implementation definitions and builds function definitions into an
 * IFunctionBuilderOutput. Each build takes a FunctionBuildResults supplied by the caller and a
 * dryRun flag. Initialize reports success as a bool, and SuppressSaving is exposed as a flag.
 */
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionBuilder
    {
        bool SuppressSaving { get; }

        IFunctionBuilderOutput Build(IFunctionDefinition functionDefinition, FunctionBuildResults functionBuildResults, bool dryRun);

        IFunctionImplementationDefinition CreateFunctionImplementationDefinition();

        bool Initialize();
    }
}
