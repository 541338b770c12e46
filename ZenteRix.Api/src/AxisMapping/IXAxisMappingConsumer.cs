namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// A display that draws against an x-axis mapping, which the x-axis mapping selector may change.
    /// </summary>
    public interface IXAxisMappingConsumer
    {
        IXAxisMappingAdapter XAxisMappingAdapter { get; }

        void SetXAxisMapping(IXAxisMappingAdapter xAxisMappingAdapter);
    }
}
