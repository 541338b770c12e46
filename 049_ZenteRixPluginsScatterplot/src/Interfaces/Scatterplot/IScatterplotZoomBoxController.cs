/*
 * Zoom-box contract fed PointF positions in a start, update, end sequence, where EndZoomBox takes
 * a cancel flag.
 */
using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public interface IScatterplotZoomBoxController : IZoomBoxController, IZoomController
    {
        void StartZoomBox(PointF position);

        void UpdateZoomBoxPosition(PointF position);

        void EndZoomBox(bool cancel);
    }
}
