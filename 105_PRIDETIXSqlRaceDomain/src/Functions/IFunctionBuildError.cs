/*
 * A build message made up of its text and a flag that separates warnings from errors.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionBuildError
    {
        string ErrorText { get; }
        bool IsWarning { get; }
    }
}
