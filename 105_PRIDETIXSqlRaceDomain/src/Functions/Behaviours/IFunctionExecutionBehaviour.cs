/*
 * Declares a public function behaviour that runs against a FunctionExecutionState passed to
 * Execute.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Behaviours
{
    public interface IFunctionExecutionBehaviour : IFunctionBehaviour
    {
        void Execute(FunctionExecutionState functionExecutionState);
    }
}
