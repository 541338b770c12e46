/*
 * A validation message made up of a numeric error id and its text.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionValidationError
    {
        uint ErrorId { get; }
        string ErrorText { get; }
    }
}
