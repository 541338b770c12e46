namespace PRIDETIX.SqlRace.Domain.Functions.DotNet
{
    /// <summary>
    /// Builds functions implemented by a compiled .NET function object.
    /// </summary>
    internal interface IDotNetFunctionBuilder : IFunctionBuilder
    {
    }
}
