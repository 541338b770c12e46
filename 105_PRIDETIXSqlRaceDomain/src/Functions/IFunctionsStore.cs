/*
 * Maps function definition instance ids to function objects. It adds or replaces an object
 * together with its build results, and removes by definition id. It fetches by the function
 * object's own instance id, which is a different id.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionsStore
    {
        void AddOrReplaceFunctionObjectForDefinition(Guid functionDefInstanceId, IFunctionObject functionObj, FunctionBuildResults buildResults);
        IFunctionObject GetFunction(Guid functionObjectInstanceId);
        void RemoveFunctionObjectFor(Guid functionDefInstanceId);
    }
}
