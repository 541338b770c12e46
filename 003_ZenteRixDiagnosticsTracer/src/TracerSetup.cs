/*
 * Immutable pair of a category name and an enabled flag that TracerExtensions uses when creating a
 * tracer for a type.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    public sealed class TracerSetup
    {
        public TracerSetup(string categoryName, bool isTracingEnabled)
        {
            this.CategoryName = categoryName;
            this.IsTracingEnabled = isTracingEnabled;
        }

        public string CategoryName { get; }

        public bool IsTracingEnabled { get; }
    }
}
