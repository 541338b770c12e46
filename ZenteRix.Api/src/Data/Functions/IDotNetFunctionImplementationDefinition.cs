namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A function implemented by a .NET object.
    /// </summary>
    public interface IDotNetFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        IDotNetFunction Function { get; set; }
    }
}
