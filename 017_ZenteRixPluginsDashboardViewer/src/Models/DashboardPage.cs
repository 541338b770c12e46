using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Models a dashboard page.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [DebuggerDisplay("{Name}")]
    internal class DashboardPage : IDashboardPage
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        public IEnumerable<IDashboardParameter> Parameters { get; set; }
    }
}
