using System;
using System.Windows.Media;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    /// <summary>
    /// The colour bar beside a display: the colour bar shown, the user's choice of another (by title) and of the segments
    /// whose values are hidden.
    /// </summary>
    public interface IColorBarControlViewModel
    {
        IColorBarViewModel ColorBarViewModel { get; }

        /// <summary>
        /// Raised with the title of the colour bar the user chose.
        /// </summary>
        event EventHandler<string> ColorBarChanged;

        /// <summary>
        /// Raised when the user hid or showed a segment's values.
        /// </summary>
        event EventHandler SegmentVisibilityChanged;

        void SetColorBarViewModel(IColorBarViewModel colorBarViewModel);

        /// <summary>
        /// Shows no colour bar.
        /// </summary>
        void Clear();

        /// <summary>
        /// The colour of the segment at the index, counted from the segment of the lowest value up (clamped to the bar's
        /// segments); transparent when the segment is hidden or the bar has none.
        /// </summary>
        Color GetSegmentColor(IColorBarViewModel colorBarViewModel, int index);

        /// <summary>
        /// Runs the colour bar's axis over the parameter's display range, names it after the parameter, and gives the
        /// parameter value at which each segment starts, from the lowest segment up (the indexes of
        /// <see cref="GetSegmentColor"/>): the segments' values are placed proportionally on the display range and a segment
        /// starts halfway from the segment below (the lowest at the display minimum). Null when no colour bar is shown.
        /// </summary>
        double[] CreateColorMap(IParameterController parameterController);
    }
}
