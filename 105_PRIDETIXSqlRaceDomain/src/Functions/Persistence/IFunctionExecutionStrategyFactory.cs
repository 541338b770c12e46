/*
 * Builds the IFunctionExecutionStrategy identified by a given Guid.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

internal interface IFunctionExecutionStrategyFactory
{
    IFunctionExecutionStrategy Create(Guid functionExecutionStrategyId);
}
