using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Models dashboard options.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DashboardOptions : IDashboardOptions
    {
        /// <summary>
        /// Gets or sets the closed session display timeout.
        /// </summary>
        public int ClosedSessionDisplayTimeout { get; set; }

        /// <summary>
        /// Gets or sets the live session last update display timeout.
        /// </summary>
        public int LiveSessionLastUpdateDisplayTimeout { get; set; }

        /// <summary>
        /// Gets or sets whether or not the grids should be locked.
        /// </summary>
        public bool LockGrids { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of sessions to show when the grids are locked.
        /// </summary>
        public int LockGridsMaxSessions { get; set; }

        /// <summary>
        /// Gets or sets the parameter to lock the grids on when enabled.
        /// </summary>
        public string LockGridsParameter { get; set; }

        /// <summary>
        /// Gets or sets the selected page.
        /// </summary>
        public string SelectedPage { get; set; }

        /// <summary>
        /// Gets or sets the sort grid timer interval. This can be used to control how long between calls to
        /// update sorting on the grid.
        /// </summary>
        public int SortGridTimerInterval { get; set; }

        /// <summary>
        /// The driver initials.
        /// </summary>
        public string DriverInitials { get; set; }
    }
}
