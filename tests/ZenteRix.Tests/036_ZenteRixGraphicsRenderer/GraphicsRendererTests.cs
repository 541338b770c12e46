using System.Linq;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Renderer;
using Xunit;

namespace ZenteRix.Tests.P036
{
    // 036 is a WPF/WinForms assembly: its GDI surface calls gdi32 and its Direct3D surfaces need a
    // device, so neither runs here; the pixel maps that scenes plot into touch neither.
    public class GraphicsRendererTests
    {
        [Fact]
        public void OrderedPixelMap_KeepsPlottingOrder_AndMovesARepaintedPixelToTheTop()
        {
            var red = new AtlasColor(255, 0, 0);
            var green = new AtlasColor(0, 255, 0);
            var blue = new AtlasColor(0, 0, 255);
            // GraphicsFactory.CreateOrderedPixelMap makes this map; the factory itself names WPF
            // types (fonts), so the map is made directly.
            var map = new OrderedPixelMap(4, 3);

            map[1, 1] = red;
            map[2, 2] = green;
            map[3, 0] = red;
            // Painting (1,1) again unlinks it and appends it, so it is drawn last.
            map[1, 1] = blue;

            Assert.Equal(3, map.Count);
            Assert.Equal(new[] { (2, 2, green), (3, 0, red), (1, 1, blue) },
                map.GetPixels().Select(p => (p.Entity.X, p.Entity.Y, p.Color)).ToArray());
        }
    }
}
