namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The settings view of an x-axis mapping.
    /// </summary>
    public interface IXAxisMappingConfigurationView
    {
    }
}
