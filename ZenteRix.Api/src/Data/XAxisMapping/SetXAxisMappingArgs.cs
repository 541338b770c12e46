using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Api.Data.XAxisMapping
{
    /// <summary>
    /// The x-axis mapping that displays are asked to use, and the page whose displays take it (null: every display).
    /// </summary>
    public sealed class SetXAxisMappingArgs
    {
        public SetXAxisMappingArgs(IXAxisMappingAdapter xAxisMappingAdapter, string pageIdentifier = null)
        {
            XAxisMappingAdapter = xAxisMappingAdapter;
            PageIdentifier = pageIdentifier;
        }

        public IXAxisMappingAdapter XAxisMappingAdapter { get; }

        public string PageIdentifier { get; }
    }
}
