/*
 * Names the three mouse actions a parameter click can report: left click, double left click and
 * Alt left click.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications
{
    internal sealed class ParameterInteraction
    {
        public enum MouseState
        {
            LeftClick,
            DoubleLeftClick,
            AltLeftClick
        }
    }
}
