namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A processor that functions can call.
    /// </summary>
    public interface IProcessorReference
    {
        string Name { get; }

        string Description { get; }

        int ArgumentCount { get; }
    }
}
