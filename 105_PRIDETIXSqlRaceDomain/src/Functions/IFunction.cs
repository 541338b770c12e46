/*
 * The executable unit: Execute runs the function against an IExecutionContext.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunction
    {
        void Execute(IExecutionContext executionContext);
    }
}
