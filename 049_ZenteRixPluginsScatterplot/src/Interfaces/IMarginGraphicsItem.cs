using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Stand-in for graphics items that participate in margin layout.
    /// </summary>
    public interface IMarginGraphicsItem
    {
        /// <summary>
        /// Which side this graphics item lives on
        /// </summary>
        Api.Position Position { get; }

        /// <summary>
        /// Reference to the underlying graphics item
        /// </summary>
        IGraphicsItem GraphicsItem { get; }

        /// <summary>
        /// The row needed for display
        /// </summary>
        int RowIndex { get; }

        /// <summary>
        /// The size needed - basically this is the current width (depending on whether
        /// the graphics item is located along the top or bottom, left or right) needed to display the graphics item.
        /// </summary>
        int Size { get; set; }
    }
}
