using System;
using System.Xml.Serialization;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.Scatterplot.Extensions;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar
{
    /// <summary>
    /// Visible is readonly, so it can only be set through the constructor.
    /// </summary>
    [Serializable]
    public struct ColorDetails
    {
        /// <summary>
        ///     Gets or sets the color value.
        /// </summary>
        public AtlasColor Color;

        /// <summary>
        ///     Gets or sets the dimmed color value.
        /// </summary>
        public AtlasColor DimmedColor;

        /// <summary>
        ///     Gets whether the color should be visible.
        /// </summary>
        public readonly bool Visible;

        public ColorDetails(AtlasColor color, bool visible = true)
        {
            Color = color;
            // The dimmed colour is derived once here at factor 0.25; changing Color later does not
            // update it.
            DimmedColor = color.GetDimmedColor(0.25f);
            Visible = visible;
        }
    }
}
