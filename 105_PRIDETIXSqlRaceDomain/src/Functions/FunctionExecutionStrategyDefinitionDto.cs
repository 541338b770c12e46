using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Stored form of a function execution strategy; ExecutionStrategyId names the strategy that reads it.
    /// </summary>
    public abstract class FunctionExecutionStrategyDefinitionDto
    {
        protected FunctionExecutionStrategyDefinitionDto(Guid executionStrategyId)
        {
            ExecutionStrategyId = executionStrategyId;
        }

        public Guid ExecutionStrategyId { get; set; }
    }
}
