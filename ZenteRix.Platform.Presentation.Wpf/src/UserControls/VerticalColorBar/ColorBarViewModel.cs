using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.VerticalColorBar
{
    /// <summary>
    /// <see cref="IColorBarViewModel"/> over a colour bar; the axis runs over the segments' values until a display sets it.
    /// </summary>
    public sealed class ColorBarViewModel : BindableBase, IColorBarViewModel
    {
        private string axisLabel;
        private double axisMinValue;
        private double axisMaxValue;

        public ColorBarViewModel(ColorBarModel model)
        {
            Title = model.Title;
            Type = model.Type;
            // The list is built once and keeps the model's order. Callers that need value order
            // sort it themselves.
            Segments = model.Segments.Select(s => (IColorBarSegmentViewModel)new ColorBarSegmentViewModel(s)).ToList();
            // With no segments the axis stays at 0..0. Otherwise it spans the lowest to the
            // highest value until a display sets it (see CreateColorMap).
            if (Segments.Count > 0)
            {
                axisMinValue = Segments.Min(s => s.Value);
                axisMaxValue = Segments.Max(s => s.Value);
            }
        }

        public string Title { get; }

        public ColorBarType Type { get; }

        public IReadOnlyList<IColorBarSegmentViewModel> Segments { get; }

        public string AxisLabel
        {
            get => axisLabel;
            set => SetProperty(ref axisLabel, value);
        }

        public double AxisMinValue
        {
            get => axisMinValue;
            set => SetProperty(ref axisMinValue, value);
        }

        public double AxisMaxValue
        {
            get => axisMaxValue;
            set => SetProperty(ref axisMaxValue, value);
        }
    }
}
