using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Models dashboard display settings.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DashboardDisplay : IDashboardDisplay
    {
        /// <summary>
        /// Gets or sets the alternate row color.
        /// </summary>
        public string AlternateRowColor { get; set; }

        /// <summary>
        /// Gets or sets the name of the font.
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Gets or sets the row color.
        /// </summary>
        public string RowColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the selected row.
        /// </summary>
        public string SelectedRowColor { get; set; }
    }
}
