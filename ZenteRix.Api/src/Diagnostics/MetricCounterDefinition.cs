namespace ZenteRix.Api.Diagnostics
{
    public sealed class MetricCounterDefinition : IMetricCounterDefinition
    {
        /// <summary>
        /// The description and whether the counter is kept per instance are given by the callers but not kept:
        /// the counters are logged once for the program under their category and name.
        /// </summary>
        public MetricCounterDefinition(string category, string name, string description, bool isMultiInstance, string unit)
        {
            Category = category;
            Name = name;
            Unit = unit;
        }

        public string Category { get; }

        public string Name { get; }

        public string Unit { get; }
    }
}
