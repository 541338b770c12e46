using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.VerticalColorBar
{
    /// <summary>
    /// <see cref="IColorBarSegmentViewModel"/> over a segment of a colour bar.
    /// </summary>
    public sealed class ColorBarSegmentViewModel : BindableBase, IColorBarSegmentViewModel
    {
        private bool isHidden;

        /// <summary>
        /// Value and colour are read once from the model. Only IsHidden can change afterwards.
        /// </summary>
        public ColorBarSegmentViewModel(ColorBarSegmentModel model)
        {
            Value = model.Value;
            Color = model.Color;
        }

        public double Value { get; }

        public AtlasColor Color { get; }

        public bool IsHidden
        {
            get => isHidden;
            set => SetProperty(ref isHidden, value);
        }
    }
}
