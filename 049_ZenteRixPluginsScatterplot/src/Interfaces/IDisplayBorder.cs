using System;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// An interface for our spatial layout.
    /// </summary>
    /// <remarks>
    /// The concept here is that our space looks like this:
    /// +-------------------------------------+
    /// |                                     |
    /// |  +----+------------------+----+     |
    /// |  |L   |                  |R   |     |
    /// |  |e   |                  |i   |     |
    /// |  |f   |   Scatterplot    |g   |     |
    /// |  |t   |                  |h   |     |
    /// |  |    |                  |t   |     |
    /// |  |M   |                  |M   |     |
    /// |  |a   |                  |a   |     |
    /// |  |r   |                  |r   |     |
    /// |  |g   |                  |g   |     |
    /// |  |i   |                  |i   |     |
    /// |  |n   |                  |n   |     |
    /// |  +----+------------------+----+     |
    /// |  |Bottom Margin               |     |
    /// |  +----------------------------+     |
    /// |                                     |
    /// +-------------------------------------+
    /// 
    /// Where left and right margin are graphics items (strips) underneath the scatterplot, and they belong to the Scatterplot.
    /// Any generic graphics items can be added to the Bottom margin, and the Bottom margin belongs to the Display Area.
    /// </remarks>
    public interface IDisplayBorder : IGraphicsItem, IDisposable
    {
        /// <summary>
        /// Return the actual coordinate measure of the bottom of all of the graphics items within the bottom margin.
        /// </summary>
        /// <remarks>This is unsigned, and all other computations use unsigned values.</remarks>
        int ActualBottom { get; }

        /// <summary>
        /// Return the actual height of the data as it appears in WPF
        /// </summary>
        int ActualHeight { get; }

        /// <summary>
        /// Return the actual coordinate measure of the left-most edge of all of the graphics items within the left margin.
        /// </summary>
        /// <remarks>This is unsigned, and all other computations use unsigned values.</remarks>
        int ActualLeft { get; }

        /// <summary>
        /// Return the actual coordinate measure of the right-most edge of all of the graphics items within the right margin.
        /// </summary>
        /// <remarks>This is unsigned, and all other computations use unsigned values.</remarks>
        int ActualRight { get; }

        /// <summary>
        /// Return the actual coordinate measure of the top of all of the graphics items within the top margin.
        /// </summary>
        /// <remarks>This is unsigned, and all other computations use unsigned values.</remarks>
        int ActualTop { get; }

        /// <summary>
        /// Return the actual width of the data as it appears in WPF
        /// </summary>
        /// <returns>The actual width</returns>
        int ActualWidth { get; }

        /// <summary>
        /// The bottom boundary in WPF coordinates.
        /// </summary>
        float Bottom { get; }

        /// <summary>
        /// The background color
        /// </summary>
        AtlasColor Color { get; set; }

        /// <summary>
        /// Get the height of the scatterplot in WPF coordinates.
        /// </summary>
        float Height { get; }

        /// <summary>
        /// Gets the pixel position of the left side of the display area in WPF coordinates.
        /// </summary>
        float Left { get; }

        /// <summary>
        /// The registered margin graphics items, by graphics item and margin position.
        /// </summary>
        IDictionary<IGraphicsItem, IDictionary<Api.Position, IMarginGraphicsItem>> MarginGraphicsItems { get; }

        /// <summary>
        /// The right boundary in WPF coordinates.
        /// </summary>
        float Right { get; }

        /// <summary>
        /// The top boundary in WPF coordinates.
        /// </summary>
        float Top { get; }

        /// <summary>
        /// Get the width of the scatterplot in WPF coordinates.
        /// </summary>
        float Width { get; }

        /// <summary>
        /// Determines if a point is in the scatterplot.
        /// </summary>
        /// <param name="point">The point</param>
        /// <returns>True or false</returns>
        bool Contains(PointF point);

        /// <summary>
        /// For a given margin graphics item, get its size.
        /// </summary>
        /// <param name="graphicsItem">The item</param>
        /// <param name="position">The margin position</param>
        /// <returns>The size of the item</returns>
        int GetItemSize(IGraphicsItem graphicsItem, Api.Position position);

        /// <summary>
        /// For a given margin graphics item, find where the indicated edge is.
        /// </summary>
        float GetPosition(IGraphicsConversions conversions, IGraphicsItem graphicsItem, Api.Position position);

        /// <summary>
        /// For a given graphics item, register its size as a margin on the given side. Used during measurement.
        /// </summary>
        /// <param name="graphicsItem">The item</param>
        /// <param name="rowIndex">The row it occupies</param>
        /// <param name="position">The margin position</param>
        /// <param name="size">The desired size</param>
        void RegisterMarginGraphicsItem(IGraphicsItem graphicsItem, int rowIndex, Api.Position position, int size);

        /// <summary>
        /// Update a given margin graphics item's size.
        /// </summary>
        /// <param name="graphicsItem">The item</param>
        /// <param name="position">The margin position</param>
        /// <param name="size">The new size</param>
        void UpdateMarginGraphicsItemSize(IGraphicsItem graphicsItem, Api.Position position, int size);
    }
}
