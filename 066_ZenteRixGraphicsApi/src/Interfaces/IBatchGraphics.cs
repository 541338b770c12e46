using System.Collections.Generic;

using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Graphics.Api.Interfaces
{
    /// <summary>
    /// This interface is implemented on graphics that have streamlined API
    /// for drawing. This is often necessary due to the nature of the underlying
    /// graphics API.
    /// </summary>
    public interface IBatchGraphics
    {
        #region Vector Drawing
        /// <summary>
        /// The count limits drawing to the first count lines of the list. Callers in
        /// GraphicsExtensions do not validate the count before calling this.
        /// </summary>
        void DrawSimpleLines(IReadOnlyList<GraphicsLine> lines, int count, AtlasColor colour);
        void DrawSimpleLines(IReadOnlyList<ColoredEntity<GraphicsLine>> lines, int count);
        #endregion // Vector Drawing

        #region Text Drawing
        /// <summary>
        /// The lists are parallel, one entry per message. A null drawbackGround means the
        /// background applies to all messages; a null backgroundColour means the text is
        /// transparent.
        /// </summary>
        void DrawText(IReadOnlyList<string> messages, IReadOnlyList<GraphicsPoint> locations, 
            IGraphicsFont font, IReadOnlyList<AtlasColor> foregroundColours,
            IReadOnlyList<bool> drawbackGround, AtlasColor? backgroundColour);
        #endregion // Text Drawing

        #region Font Metrics

        /// <summary>
        /// Returns the text size of the collection of messages, in pixels, given the font in use.
        /// </summary>
        /// <param name="messages">Text strings to stored into the returned GraphicsSize</param>
        /// <param name="font">The font with which the messages will be rendered</param>
        /// <param name="sizes">The resulting calculation in GraphicsSize form.</param>
        void MeasureText(IReadOnlyList<string> messages, IGraphicsFont font, IList<GraphicsSize> sizes);

        #endregion // Font Metrics
    }
}
