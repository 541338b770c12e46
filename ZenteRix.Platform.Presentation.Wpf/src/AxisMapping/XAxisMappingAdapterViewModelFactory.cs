using ZenteRix.Api.AxisMapping;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace ZenteRix.Platform.Presentation.Wpf.AxisMapping
{
    /// <summary>
    /// <see cref="IXAxisMappingAdapterViewModelFactory"/>: an <see cref="XAxisMappingAdapterViewModel"/> for the mapping.
    /// </summary>
    public sealed class XAxisMappingAdapterViewModelFactory : IXAxisMappingAdapterViewModelFactory
    {
        /// <summary>
        /// Each call makes a new view model, so one mapping asked for twice gives two instances.
        /// </summary>
        public IXAxisMappingAdapterViewModel Create(IXAxisMappingAdapter xAxisMappingAdapter)
        {
            return new XAxisMappingAdapterViewModel(xAxisMappingAdapter);
        }
    }
}
