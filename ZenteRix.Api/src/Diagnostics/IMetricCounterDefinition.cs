namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// A counter the program keeps (a count or an amount) under a category.
    /// </summary>
    public interface IMetricCounterDefinition
    {
        string Category { get; }

        string Name { get; }

        string Description { get; }

        /// <summary>
        /// Whether the counter is kept apart for each instance that counts (false: one counter for the program).
        /// </summary>
        bool IsMultiInstance { get; }

        string Unit { get; }
    }
}
