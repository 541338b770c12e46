// Stand-in for SciChart.Drawing.Common.IRenderContext2D (SciChart WPF charts): the drawing surface a series is rendered onto.
using System.Windows;
using System.Windows.Media;

namespace SciChart.Drawing.Common
{
    public interface IRenderContext2D
    {
        IPen2D CreatePen(Color color, bool antiAliasing, float strokeThickness, double opacity);

        IBrush2D CreateBrush(Color color);

        void DrawEllipse(IPen2D strokePen, IBrush2D fillBrush, Point center, double width, double height);
    }
}
