/*
 * Grid graphics item, set with a grid scrolling switch and with a grid display mode plus a y-scale
 * alignment flag.
 */
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IGrid : IGraphicsItem
    {
        void SetDisplayConfiguration(bool enableGridScrolling);
        
        void SetDisplayProperties(PluginDisplayPropertyOptions.GridDisplayMode mode, bool alignGridToYScale);
    }
}
