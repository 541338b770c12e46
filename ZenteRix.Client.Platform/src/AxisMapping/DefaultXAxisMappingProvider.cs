using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Client.Platform.AxisMapping
{
    /// <summary>
    /// <see cref="IDefaultXAxisMappingProvider"/>: the time axis, which a display uses until it has a set; with a set,
    /// a display takes the instance for it through <see cref="IXAxisMappingsController.GetXAxisMappingInstanceFor"/>.
    /// </summary>
    public sealed class DefaultXAxisMappingProvider : IDefaultXAxisMappingProvider
    {
        public IXAxisMappingInstance DefaultXAxisMappingInstance { get; } = new TimeXAxisMappingInstance(null);
    }
}
