/*
 * Converts a LineStyle's dash pattern and offset into a WPF DashStyle, casting each pattern entry
 * to double.
 */
using System.Linq;
using System.Windows.Media;
using ZenteRix.Graphics.Api;
namespace ZenteRix.Graphics.Renderer.DrawingContext;

internal static class LineStyleExtensions
{
    internal static DashStyle ToPenDashStyle(this LineStyle lineStyle)
    {
        return new DashStyle(lineStyle.Pattern.Select(i => (double)i), lineStyle.Offset);
    }
}
