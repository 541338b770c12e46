namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    /// <summary>
    /// An x-axis mapping as a list of mappings shows it.
    /// </summary>
    public interface IXAxisMappingAdapterViewModel
    {
        string Name { get; }
    }
}
