/*
 * Marks an implementation definition whose source is held as a settable C# code string.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.CSharp
{
    public interface ICSharpFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        string FunctionCode { get; set; }
    }
}
