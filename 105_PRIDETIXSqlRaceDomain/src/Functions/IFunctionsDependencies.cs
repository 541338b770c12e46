/*
 * Tracks dependencies between functions as a graph whose vertices hold IPrototype values. Function
 * objects are added, updated or removed together with their build results. Callers can read the
 * parameters that depend on a given identifier, or all vertices in the order the method name
 * gives.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionsDependencies
    {
        void AddFunctionDependencies(IFunctionObject functionObj, FunctionBuildResults buildResults);
        IReadOnlyList<IReadOnlyDirectedGraphVertex<IPrototype>> GetFunctionParametersThatDependOn(string dependencyId);
        IReadOnlyList<IReadOnlyDirectedGraphVertex<IPrototype>> GetFunctionParameterVerticesInTopographicalOrder();
        void RemoveFunctionDependencies(IFunctionObject functionObj);
        void UpdateFunctionDependencies(IFunctionObject existingFunctionObj, IFunctionObject functionObj, FunctionBuildResults buildResults);
    }
}
