/*
 * Enumerates the mouse interaction states of the waveform display, from clicks, panning and
 * zooming through to dragging offsets and reference cursor start points or ranges.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal sealed class Interaction
    {
        public enum MouseInteraction
        {
            Default,
            Click,
            AutoPanning,
            Panning,
            ZoomEnabled,
            Zooming,
            RightZoomed,
            LeftZoomed,
            SetParameterDistribution,
            HideCursorOnWaveformDragging,
            SetGradientCursor,
            DragOffset,
            DragReferenceCursorStartPoint,
            DragReferenceCursorRange,
            DragReferenceCursorStartPointOptionAvailable,
            DragReferenceCursorRangeOptionAvailable,
        }
    }
}
