/*
 * Returns, as a read-only list, the DTO Types used for function execution strategy definitions.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IFunctionExecutionStrategyRegister
{
    IReadOnlyList<Type> GetFunctionExecutionStrategyDefinitionDtoTypes();
}
