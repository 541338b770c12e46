using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Extensions;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Border
{
    /// <summary>
    /// Defines the border created by the extra space outside the hard boundary of the scatterplot.
    /// This also keeps track of graphics items that are attached to the scatterplot.
    /// Attached items are assigned by Position enumeration: e.g. Top, Bottom, Left, Right
    /// </summary>
    public sealed class DisplayBorder : ScatterplotGraphicsItemBase, IDisplayBorder
    {
        #region Constants

        /// <summary>
        /// Minimum pixel gap kept on every side of the frame, even when no margin items are
        /// registered. It is scaled for DPI in OnReset before use.
        /// </summary>
        public const int PermanentScreenSpaceMarginSizePixels = 1;

        #endregion

        #region Fields
        private GraphicsRectangle border;
        private GraphicsSize permanentScreenSpaceMarginSize;
        #endregion

        #region Constructor

        public DisplayBorder(ILogger logger, IScatterplotScene scene)
            : base(logger, scene)
        {
            Color = new AtlasColor(255, 64, 64, 64);
            MarginGraphicsItems = new Dictionary<IGraphicsItem, IDictionary<Position, IMarginGraphicsItem>>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The value (in pixels) of the bottom of the default border (includes permanent screen space margin)
        /// </summary>
        public int ActualBottom { get; private set; }

        /// <summary>
        /// The value (in pixels) of the actual height of the default border (includes permanent screen space margin)
        /// </summary>
        public int ActualHeight { get; private set; }

        /// <summary>
        /// The value (in pixels) of the left of the default border (not including permanent screen space margin)
        /// </summary>
        public int ActualLeft { get; private set; }

        /// <summary>
        /// The value (in pixels) of the right of the default border (not including permanent screen space margin)
        /// </summary>
        public int ActualRight { get; private set; }

        /// <summary>
        /// The value (in pixels) of the top of the default border (not including permanent screen space margin)
        /// </summary>
        public int ActualTop { get; private set; }

        /// <summary>
        /// The value (in pixels) of the actual width of the default border (not including permanent screen space margin)
        /// </summary>
        public int ActualWidth { get; private set; }

        /// <summary>
        /// The value in data space of the bottom of the scatterplot border.
        /// </summary>
        public float Bottom { get; private set; }

        /// <summary>
        /// The color of the border.
        /// Default = AtlasColor(255, 64, 64, 64), Gray
        /// </summary>
        public AtlasColor Color { get; set; }

        /// <summary>
        /// The value in data space of the height of the scatterplot border.
        /// </summary>
        public float Height { get; private set; }

        /// <summary>
        /// The value in data space of the left of the scatterplot border.
        /// </summary>
        public float Left { get; private set; }

        /// <summary>
        /// Maintains the graphicsItems in the margin and the positions assigned to the margin
        /// </summary>
        public IDictionary<IGraphicsItem, IDictionary<Position, IMarginGraphicsItem>> MarginGraphicsItems { get; }

        /// <summary>
        /// The value in data space of the right of the scatterplot border.
        /// </summary>
        public float Right { get; private set; }

        /// <summary>
        /// The value in data space of the top of the scatterplot border.
        /// </summary>
        public float Top { get; private set; }

        /// <summary>
        /// The value in data space of the width of the scatterplot border.
        /// </summary>
        public float Width { get; private set; }

        #endregion

        #region Methods

        public bool Contains(PointF point)
        {
            return point.X > Left &&
                   point.X < Right &&
                   point.Y > Bottom &&
                   point.Y < Top;
        }

        /// <summary>
        /// Get the size (in pixels) of the IMarginGraphicsItem registered for given graphicsItem instance and Position.
        /// </summary>
        /// <param name="graphicsItem"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public int GetItemSize(IGraphicsItem graphicsItem, Position position)
        {
            IDictionary<Position, IMarginGraphicsItem> itemPositions;
            if (!MarginGraphicsItems.TryGetValue(graphicsItem, out itemPositions))
            {
                // Items must be registered through RegisterMarginGraphicsItem before their size
                // can be read. Lookups are by instance, so a different instance of the same type
                // still throws.
                throw new ArgumentException("Margin graphicsItem of type: " + graphicsItem.GetType().Name + " is not yet registered.");
            }

            IMarginGraphicsItem marginGraphicsItem;
            if (!itemPositions.TryGetValue(position, out marginGraphicsItem))
            {
                throw new ArgumentException($"Position of {position} is not yet registered for graphicsItem type: {graphicsItem.GetType().Name}");
            }

            return marginGraphicsItem.Size;
        }

        /// <summary>
        /// Get data space location (from 0 to x) of the left middle of the IMarginGraphicsItem registered for given graphicsItem instance and Position.
        /// </summary>
        /// <param name="conversions"></param>
        /// <param name="graphicsItem"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public float GetPosition(IGraphicsConversions conversions, IGraphicsItem graphicsItem, Position position)
        {
            IDictionary<Position, IMarginGraphicsItem> itemPositions;
            if (!MarginGraphicsItems.TryGetValue(graphicsItem, out itemPositions))
            {
                throw new ArgumentException(
                "Margin graphicsItem of type: " + 
                    graphicsItem.GetType().Name + " is not yet registered.");
            }

            if (!itemPositions.TryGetValue(position, out IMarginGraphicsItem marginGraphicsItem))
            {
                throw new ArgumentException($"Position of {position} is not yet registered for graphicsItem type: {graphicsItem.GetType().Name}");
            }

            // get the items related to the same graphicsItem and position by row index.
            List<IMarginGraphicsItem> renderables = new List<IMarginGraphicsItem>();
            // Only enabled items count toward the offset, so disabling an item moves the items
            // stacked after it.
            foreach (KeyValuePair<IGraphicsItem, IDictionary<Position, IMarginGraphicsItem>> marginRenderable in 
                MarginGraphicsItems.Where(marginRenderable => marginRenderable.Key.Enabled))
            {
                // Each graphics item holds at most one entry per position, so there is at most one
                // candidate per item here.
                if (marginRenderable.Value.TryGetValue(position, out IMarginGraphicsItem marginItem))
                {
                    renderables.Add(marginItem);
                }
            }

            // get it so even though this is enumerable object, we can group by row and in order of position.
            List<IGrouping<int, IMarginGraphicsItem>> rows = renderables.GroupBy(x => x.RowIndex).OrderBy(x => x.Key).ToList();

            // user has ordered positions by Top -> Bottom if from outside in or Left to Right if on sides inside out.
            int currentScreenOffsetInPixels = 0;
            foreach (IGrouping<int, IMarginGraphicsItem> row in rows)
            {
                // The reference item's own size is included, so the result marks its far edge and
                // not its near edge. Example: rows of size 20 and 15 give an offset of 35 when the
                // reference is in the second row.
                currentScreenOffsetInPixels += row.Max(x => x.Size);

                if (row.Contains(marginGraphicsItem))
                {
                    // this row holds the reference item, we'll stop counting here, once we have our total in screenspace.
                    break;
                }
            }

            // converts the current pixel offset to dataspace so we can use this in our drawing directly
            float dataSpaceOffsetAmount = 0;

            // This is the data-space size of a single pixel on each axis. Multiplying by the pixel
            // offset turns the stacked margin into data units.
            PointF conversionFactorPixelsToDataSpace = conversions.PixelToDataSize(new GraphicsSize(1, 1));
            RectangleF dataCoords = conversions.DataSpaceCoords;
            // Top and Right measure inward from the maximum edge, so the offset is subtracted
            // there. Left and Bottom measure from the minimum edge, so it is added.
            switch (position)
            {
                case Position.Top:
                    float topOffset = currentScreenOffsetInPixels * conversionFactorPixelsToDataSpace.Y;
                    dataSpaceOffsetAmount = dataCoords.Top - topOffset;
                    break;
                case Position.Right:
                    float rightOffset = currentScreenOffsetInPixels * conversionFactorPixelsToDataSpace.X;
                    dataSpaceOffsetAmount = dataCoords.Right - rightOffset;
                    break;
                case Position.Left:
                    float leftOffset = currentScreenOffsetInPixels * conversionFactorPixelsToDataSpace.X;
                    dataSpaceOffsetAmount = dataCoords.Left + leftOffset;
                    break;
                case Position.Bottom:
                    float bottomOffset = currentScreenOffsetInPixels * conversionFactorPixelsToDataSpace.Y;
                    dataSpaceOffsetAmount = dataCoords.Bottom + bottomOffset;
                    break;
            }

            return dataSpaceOffsetAmount;
        }

        /// <summary>
        /// RegisterMarginItem registers the existence of the graphicsItem so we can increment our border so the graphicsItem
        /// is not drawn over the graph or other parts of the user interface.
        /// </summary>
        /// <param name="graphicsItem">IRendeable instance to display in the margin</param>
        /// <param name="rowIndex">rowIndex is the lineup along either sides row.
        /// Items will be lined up in this order and rows will be assigned to next <see cref="RegisterMarginGraphicsItem"/> based on the highest last  </param>
        /// <param name="position">Position assigned <see cref="Position"/> (Left, Right, Top, Bottom)</param>
        /// <param name="size">size registered will increment the screen space border or margin so attached graphicsItems can be
        /// displayed withough being rendered over your main debugScatterplot</param>
        public void RegisterMarginGraphicsItem(IGraphicsItem graphicsItem, int rowIndex, Position position, int size)
        {
            IDictionary<Position, IMarginGraphicsItem> itemPositions;
            // The first registration of an instance creates its own position map. Later
            // registrations for other positions share that map.
            if (!MarginGraphicsItems.TryGetValue(graphicsItem, out itemPositions))
            {
                itemPositions = new Dictionary<Position, IMarginGraphicsItem>();
                MarginGraphicsItems.Add(new KeyValuePair<IGraphicsItem, IDictionary<Position, IMarginGraphicsItem>>(graphicsItem, itemPositions));
            }

            // Only one margin entry is allowed per item and position. A second registration
            // replaces the first, after a warning, and takes the new row index.
            if (itemPositions.TryGetValue(position, out IMarginGraphicsItem marginGraphicsItem))
            {
                Logger.Warning("A margin graphicsItem is already registered for type: {0} at position: {1}.  Replacing the existing item.",
                    graphicsItem.GetType().Name, position);
                itemPositions.Remove(position);
            }

            marginGraphicsItem = new MarginGraphicsItem(graphicsItem, rowIndex, position, size);
            itemPositions.Add(position, marginGraphicsItem);

            // Margin space changes, so the frame has to be recalculated.
            RefreshGraphics();
        }

        /// <summary>
        /// Updates the IMarginGraphicsItem size.
        /// </summary>
        /// <param name="graphicsItem"></param>
        /// <param name="position"></param>
        /// <param name="size"></param>
        public void UpdateMarginGraphicsItemSize(IGraphicsItem graphicsItem, Position position, int size)
        {
            if(MarginGraphicsItems.TryGetValue(graphicsItem, out IDictionary<Position, IMarginGraphicsItem> itemPositions)
                && itemPositions.TryGetValue(position, out IMarginGraphicsItem marginGraphicsItem))
            {
                // When the size is unchanged, the method returns early to avoid a redraw. Items
                // that are not registered are ignored without an error.
                if (marginGraphicsItem.Size == size)
                {
                    return;
                }

                marginGraphicsItem.Size = size;
                RefreshGraphics();
            }
        }
        protected override void OnDisposeManagedResources()
        {
            MarginGraphicsItems.Clear();
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Enabled)
            {
                return;
            }
            graphics.Draw(border, Color);
        }


        /// <summary>
        /// Update the border to convert pixels.
        /// </summary>
        /// <param name="conversions"></param>
        protected override void OnReset(IGraphicsConversions conversions)
        {
            // This must run before OnUpdate, because the margin arithmetic there reads this field.
            permanentScreenSpaceMarginSize = conversions.ClientDetails.ToPixelSizesAdjustedForDpi(PermanentScreenSpaceMarginSizePixels);
        }

        /// <summary>
        /// This method is where decisions are made about updating this block
        /// </summary>
        /// <param name="graphics">Target to draw on</param>
        /// <param name="conversions">Conversions class to get pixel/screen sizes etc.</param>
        /// <returns></returns>
        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            // A disabled border keeps its previous data-space and pixel bounds, because nothing
            // below runs.
            if (!Enabled)
            {
                return RenderType.None;
            }

            #region Calculate borders (in pixels))

            // left border = permanent margin + any attached graphicsItems on the left.
            int pixelLeft = permanentScreenSpaceMarginSize.Width + GetScreenSpaceMarginSizeFor(Position.Left);

            // bottom margin = permanent margin + any attached graphicsItems on the bottom.
            int pixelBottom = permanentScreenSpaceMarginSize.Height + GetScreenSpaceMarginSizeFor(Position.Bottom);

            // right margin = permanent margin + any attached graphicsItems on the right.
            int pixelRight = permanentScreenSpaceMarginSize.Width + GetScreenSpaceMarginSizeFor(Position.Right);

            // top margin = permanent margin + any attached graphicsItems on the top.
            int pixelTop = permanentScreenSpaceMarginSize.Height + GetScreenSpaceMarginSizeFor(Position.Top);

            #endregion

            #region Calculate borders (in data space)

            RectangleF dataCoords = conversions.DataSpaceCoords;
            float actualLeft =  dataCoords.Left + conversions.PixelToDataWidth(pixelLeft);
            // Data space grows upward, so the top inset is subtracted from Top. Pixel space grows
            // downward, which is why the pixel Top below is just the inset.
            float actualTop = dataCoords.Top - conversions.PixelToDataHeight(pixelTop);
            float actualRight = dataCoords.Right - conversions.PixelToDataWidth(pixelRight);
            float actualBottom = dataCoords.Bottom + conversions.PixelToDataHeight(pixelBottom);

            // Left, Bottom,... all in data space.
            Left = actualLeft;
            Top = actualTop;
            Right = actualRight; 
            Bottom = actualBottom;

            float actualDataWidth = actualRight - actualLeft;
            float actualDataHeight = actualTop - actualBottom;

            // The width is clamped to 1 so callers that divide by Width or Height never get zero
            // or a negative value when the margins overlap. Left, Right, Top and Bottom are left
            // unclamped.
            Width = (actualDataWidth > 0) ? actualDataWidth : 1;
            Height = (actualDataHeight > 0) ? actualDataHeight : 1;

            #endregion

            #region Calculate borders (in pixel space).

            ActualLeft = pixelLeft;
            ActualTop = pixelTop;
            // Right and Bottom are absolute pixel coordinates measured from the client size.
            // Example: a width of 800 with a right margin of 31 gives 769.
            ActualRight = conversions.ClientDetails.PixelWidth - pixelRight;
            ActualBottom = conversions.ClientDetails.PixelHeight - pixelBottom;

            int actualPixelWidth = ActualRight - ActualLeft;
            // The pixel width and height are clamped to at least 1, matching the clamp in data
            // space.
            ActualWidth = (actualPixelWidth > 0) ? actualPixelWidth : 1;

            int actualPixelHeight = ActualBottom - ActualTop;
            ActualHeight = (actualPixelHeight > 0) ? actualPixelHeight : 1;

            #endregion

            // The rectangle is built from its edges, not its size, so it can be inverted when the
            // margins exceed the client area.
            border = new GraphicsRectangle(ActualLeft, ActualTop, ActualRight, ActualBottom);

            return RenderType.All;
        }

        /// <summary>
        /// Sum of size in pixels for items in the given position are drawn with margin offset.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private int GetScreenSpaceMarginSizeFor(Position position)
        {
            // Items in the same row overlap, so each row counts only its largest size, and the
            // rows then add up. Example: row 0 holds 20 and 12, row 1 holds 15, giving 35. This
            // sum includes disabled items, unlike GetPosition.
            return MarginGraphicsItems
                .SelectMany(item => item.Value)
                .Where(marginGraphicsItem => marginGraphicsItem.Key == position)
                .Select(marginGraphicsItem => marginGraphicsItem.Value)
                .GroupBy(renderable => renderable.RowIndex)
                .Sum(item => item.Aggregate(0, (current, marginGraphicsItem) => Math.Max(current, marginGraphicsItem.Size)));
        }

        private void OnFontHeightChanged(object sender, EventArgs eventArgs)
        {
            RefreshGraphics();
        }

        #endregion
    }

    /// <summary>
    /// This is a mutable record of one margin reservation. Size changes in place through
    /// UpdateMarginGraphicsItemSize.
    /// </summary>
    public class MarginGraphicsItem : IMarginGraphicsItem
    {
        #region Constructor

        public MarginGraphicsItem(IGraphicsItem graphicsItem, int rowIndex, Position position, int size)
        {
            GraphicsItem = graphicsItem;
            RowIndex = rowIndex;
            Position = position;
            Size = size;
        }

        #endregion

        #region Properties

        /// <summary>
        /// graphicsItem to be attached to the border.
        /// </summary>
        public IGraphicsItem GraphicsItem { get; private set;}

        /// <summary>
        /// Position enumeration value identifying this IMarginGraphicsItem as an item to be rendered
        /// in the DisplayBorder system and where exactly within our border window space it should be displayed.
        /// </summary>
        public Position Position { get; private set; }

        /// <summary>
        /// The row along its side in which this IMarginGraphicsItem is lined up.
        /// </summary>   
        public int RowIndex { get; private set; }

        /// <summary>
        /// Rendering space to be reserved to display the debugScatterplot so it fits in our window
        /// with items positioned around our debugScatterplotRenderable without rendering over it's display area.
        /// </summary>
        public int Size { get; set; }
        #endregion
    }
}
