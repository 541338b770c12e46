/*
 * Contract exposing a sequence of session summary view models named DraggableSessions.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ISelectedSessionData
    {
        IEnumerable<IDataSourceSessionSummaryViewModel> DraggableSessions { get; }
    }
}
