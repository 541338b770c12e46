namespace ZenteRix.Api.Diagnostics
{
    public sealed class MetricCounterDefinition : IMetricCounterDefinition
    {
        public MetricCounterDefinition(string category, string name, string description, bool isMultiInstance, string unit)
        {
            Category = category;
            Name = name;
            Description = description;
            IsMultiInstance = isMultiInstance;
            Unit = unit;
        }

        public string Category { get; }

        public string Name { get; }

        public string Description { get; }

        public bool IsMultiInstance { get; }

        public string Unit { get; }
    }
}
