/*
 * Groups three enums for interactive drawing items: the item kind, the gradient cursor handle
 * (middle or either end) and the parameter sizing handle (top, middle or bottom).
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems
{
    internal static class InteractionItemType
    {
        public enum GradientCursorType
        {
            Middle = 0,
            End1 = 1,
            End2 = 2
        }

        public enum ItemType
        {
            EventMarker = 0,
            ParameterSizingHandle = 1,
            YAxis = 2,
            GradientCursorHandle = 3,
        }

        public enum SizingHandleType
        {
            Top = 0,
            Middle = 1,
            Bottom = 2
        }
    }
}
