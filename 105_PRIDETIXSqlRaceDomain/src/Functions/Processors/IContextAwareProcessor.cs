/*
 * A processor variant whose Execute overloads take an execution context, a parameter id and a
 * timestamp, and return a double.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Processors;

public interface IContextAwareProcessor : IProcessor
{
    double Execute(IExecutionContext executionContext, string parameterId, long timestamp);

    double Execute(IExecutionContext executionContext, string parameterId, bool weightStatistics, long timestamp);
}
