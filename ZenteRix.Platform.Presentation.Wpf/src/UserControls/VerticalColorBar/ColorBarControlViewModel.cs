using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Media;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.VerticalColorBar
{
    /// <summary>
    /// <see cref="IColorBarControlViewModel"/>: the colour bar a display shows; the user's choices are told on the UI dispatcher.
    /// </summary>
    public sealed class ColorBarControlViewModel : BindableBase, IColorBarControlViewModel
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IColorBarProvider colorBarProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private IColorBarViewModel colorBarViewModel;

        public ColorBarControlViewModel(IDialogProvider dialogProvider, IColorBarProvider colorBarProvider,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            this.dialogProvider = dialogProvider;
            this.colorBarProvider = colorBarProvider;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
        }

        public event EventHandler<string> ColorBarChanged;

        public event EventHandler SegmentVisibilityChanged;

        public IColorBarViewModel ColorBarViewModel
        {
            get => colorBarViewModel;
            private set => SetProperty(ref colorBarViewModel, value);
        }

        public void SetColorBarViewModel(IColorBarViewModel viewModel)
        {
            ColorBarViewModel = viewModel;
        }

        public void Clear()
        {
            ColorBarViewModel = null;
        }

        /// <summary>
        /// The index counts segments in ascending value order, not list order, and is clamped. A
        /// negative index gives the lowest segment and one past the end gives the highest. A null
        /// or empty bar and a hidden segment all give Transparent.
        /// </summary>
        public Color GetSegmentColor(IColorBarViewModel viewModel, int index)
        {
            if (viewModel == null || viewModel.Segments.Count == 0)
            {
                return Colors.Transparent;
            }

            var ascending = viewModel.Segments.OrderBy(s => s.Value).ToList();
            var segment = ascending[Math.Max(0, Math.Min(index, ascending.Count - 1))];
            return segment.IsHidden ? Colors.Transparent : segment.Color.ToMediaColor();
        }

        /// <summary>
        /// This overwrites the current bar's axis label and range with the parameter's display name
        /// and range. It returns null when there is no bar or no controller, and an empty array
        /// when the bar has no segments.
        /// </summary>
        public double[] CreateColorMap(IParameterController parameterController)
        {
            if (ColorBarViewModel == null || parameterController == null)
            {
                return null;
            }

            ColorBarViewModel.AxisLabel = parameterController.DisplayName;
            ColorBarViewModel.AxisMinValue = parameterController.DisplayMinimum;
            ColorBarViewModel.AxisMaxValue = parameterController.DisplayMaximum;

            var values = ColorBarViewModel.Segments.Select(s => s.Value).OrderBy(v => v).ToArray();
            if (values.Length == 0)
            {
                return values;
            }

            // Each segment's value is placed proportionally on the display range; a segment starts halfway between its value
            // and the value of the segment below it (the lowest at the display minimum).
            var barMinimum = values[0];
            var barRange = values[values.Length - 1] - barMinimum;
            var displayRange = parameterController.DisplayMaximum - parameterController.DisplayMinimum;
            // Values 0, 5 and 10 on a display range of 100..200 are placed at 100, 150 and 200.
            // The returned starts are 100, 125 and 175. When all values are equal, barRange is 0,
            // which would divide by zero, so every segment is placed at the display minimum.
            var placed = values.Select(v => barRange == 0
                    ? parameterController.DisplayMinimum
                    : parameterController.DisplayMinimum + ((v - barMinimum) / barRange * displayRange))
                .ToArray();
            var starts = new double[placed.Length];
            // The lowest segment always starts at the display minimum, whatever its value.
            starts[0] = parameterController.DisplayMinimum;
            for (var i = 1; i < placed.Length; i++)
            {
                starts[i] = (placed[i - 1] + placed[i]) / 2;
            }

            return starts;
        }
    }
}
