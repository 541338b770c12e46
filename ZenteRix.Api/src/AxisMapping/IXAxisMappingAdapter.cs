namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// An x-axis mapping as the program lists it (by name).
    /// </summary>
    public interface IXAxisMappingAdapter
    {
        string Name { get; }
    }
}
