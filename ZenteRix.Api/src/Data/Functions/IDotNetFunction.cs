namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A function given as a .NET object, held by its definition's <see cref="IDotNetFunctionImplementationDefinition"/>.
    /// </summary>
    public interface IDotNetFunction
    {
        string Name { get; }

        void Execute(IExecutionContext executionContext);
    }
}
