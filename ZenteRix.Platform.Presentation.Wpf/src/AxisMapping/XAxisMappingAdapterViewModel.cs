using ZenteRix.Api.AxisMapping;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace ZenteRix.Platform.Presentation.Wpf.AxisMapping
{
    /// <summary>
    /// <see cref="IXAxisMappingAdapterViewModel"/> over an x-axis mapping.
    /// </summary>
    public sealed class XAxisMappingAdapterViewModel : IXAxisMappingAdapterViewModel
    {
        private readonly IXAxisMappingAdapter xAxisMappingAdapter;

        public XAxisMappingAdapterViewModel(IXAxisMappingAdapter xAxisMappingAdapter)
        {
            this.xAxisMappingAdapter = xAxisMappingAdapter;
        }

        /// <summary>
        /// The name is read through on each get and raises no change notification.
        /// </summary>
        public string Name => xAxisMappingAdapter.Name;
    }
}
