using System;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Represents a scatterplot's background graphics within a viewport.
    /// </summary>
    public interface IBackground : IGraphicsItem, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the background colour.
        /// </summary>
        AtlasColor Color { get; set; }

        /// <summary>
        /// Gets the color used during drawing which may be blended from <see cref="Color" /> and the rendering platform's background color.
        /// </summary>
        AtlasColor DrawingColor { get; }
        #endregion
    }
}
