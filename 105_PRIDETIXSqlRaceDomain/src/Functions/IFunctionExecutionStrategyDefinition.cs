/*
 * Strategy definition identified by a Guid, which converts to and from
 * FunctionExecutionStrategyDefinitionDto.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionExecutionStrategyDefinition
    {
        Guid ExecutionStrategyId { get; }
   
        void FromDto(FunctionExecutionStrategyDefinitionDto dto);
        FunctionExecutionStrategyDefinitionDto ToDto();
    }
}
