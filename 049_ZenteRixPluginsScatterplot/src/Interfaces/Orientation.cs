using System.ComponentModel;
using ZenteRix.Api.Core;
namespace ZenteRix.Plugins.Scatterplot.Interfaces
{   
    /// <summary>
    /// A generic orientation for the axes
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Horizontal
        /// </summary>
        [Description("Horizontal")]
        Horizontal,

        /// <summary>
        /// Vertical
        /// </summary>
        [Description("Vertical")]
        Vertical
    }
}
