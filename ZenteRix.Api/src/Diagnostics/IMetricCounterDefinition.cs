namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// A counter the program keeps (a count or an amount) under a category.
    /// </summary>
    public interface IMetricCounterDefinition
    {
        string Category { get; }

        string Name { get; }

        string Unit { get; }
    }
}
