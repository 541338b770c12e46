using System;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// The scatterplot graphics item that shows the current zoom level.
    /// </summary>
    public interface IZoomLevelIndicator : IGraphicsItem, IDisposable
    {
    }
}
