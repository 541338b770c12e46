/*
 * Token keyed by ExecutionTokenKey that can be released. GetOrAddExecutionContext takes a factory
 * rather than a ready-made context.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionExecutionToken
    {
        ExecutionTokenKey Key { get; }
        
        ExecutionContext GetOrAddExecutionContext(Func<ExecutionContext> executionContextFactory);
        
        void Release();
    }
}
