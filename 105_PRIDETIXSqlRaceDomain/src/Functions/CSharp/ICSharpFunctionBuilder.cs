namespace PRIDETIX.SqlRace.Domain.Functions.CSharp
{
    /// <summary>
    /// Builds functions implemented by C# source.
    /// </summary>
    internal interface ICSharpFunctionBuilder : IFunctionBuilder
    {
    }
}
