using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    /// <summary>
    /// Makes the view model of an x-axis mapping.
    /// </summary>
    public interface IXAxisMappingAdapterViewModelFactory
    {
        IXAxisMappingAdapterViewModel Create(IXAxisMappingAdapter xAxisMappingAdapter);
    }
}
