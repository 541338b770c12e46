using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A segment of a colour bar as shown: its value, its colour and whether the user hid the values in it.
    /// </summary>
    public interface IColorBarSegmentViewModel
    {
        double Value { get; }

        AtlasColor Color { get; }

        bool IsHidden { get; set; }
    }
}
