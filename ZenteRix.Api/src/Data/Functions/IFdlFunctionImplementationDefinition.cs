namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A function written in FDL.
    /// </summary>
    public interface IFdlFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        string FunctionCode { get; set; }
    }
}
