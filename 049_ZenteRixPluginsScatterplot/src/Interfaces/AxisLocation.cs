using System.ComponentModel;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Represents an axis edge.
    /// </summary>
    public enum AxisLocation
    {
        /// <summary>
        /// Left edge of viewport.
        /// </summary>
        [Description("Left")]
        Left,

        /// <summary>
        /// Top edge of viewport.
        /// </summary>
        [Description("Top")]
        Top,

        /// <summary>
        /// Right edge of viewport.
        /// </summary>
        [Description("Right")]
        Right,

        /// <summary>
        /// Bottom edge of viewport.
        /// </summary>
        [Description("Bottom")]
        Bottom,
    }
}
