namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The state a <see cref="IDotNetFunction"/> runs with over one range of samples.
    /// </summary>
    public interface IExecutionContext
    {
    }
}
