/*
 * Builds an IFunctionExecutionStrategyDefinition for the strategy identified by a Guid.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IFunctionExecutionStrategyDefinitionFactory
{
    IFunctionExecutionStrategyDefinition Create(Guid functionExecutionStrategyId);
}
