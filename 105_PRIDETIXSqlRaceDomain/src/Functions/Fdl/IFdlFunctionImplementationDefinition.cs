/*
 * Implementation definition that stores its FDL source as a settable string.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    public interface IFdlFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        string FunctionCode { get; set; }
    }
}
