using System.Collections.Generic;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A colour bar as a display shows it: its segments (from the highest value down), its kind, and the axis beside it.
    /// </summary>
    public interface IColorBarViewModel
    {
        string Title { get; }

        ColorBarType Type { get; }

        IReadOnlyList<IColorBarSegmentViewModel> Segments { get; }

        /// <summary>
        /// The text of the axis (the coloured parameter's name).
        /// </summary>
        string AxisLabel { get; set; }

        double AxisMinValue { get; set; }

        double AxisMaxValue { get; set; }
    }
}
