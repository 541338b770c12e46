/*
 * Acquires a token for a key within a timeout, reporting success as a bool, and validates tokens.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionExecutionTokens
    {
        bool TryAcquireToken(ExecutionTokenKey key, TimeSpan acquisitionTimeout, out IFunctionExecutionToken token);
        
        bool Validate(IFunctionExecutionToken token);
    }
}
