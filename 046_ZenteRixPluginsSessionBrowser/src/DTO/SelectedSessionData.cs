/*
 * Holds a sequence of session summary view models as given. A lazy query passed in runs again on
 * each enumeration and reflects later changes to its source.
 */
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System.Collections.Generic;

namespace ZenteRix.Plugins.SessionBrowser.DTO
{
    internal class SelectedSessionData : ISelectedSessionData
    {
        public SelectedSessionData(IEnumerable<IDataSourceSessionSummaryViewModel> draggableSessions)
        {
            DraggableSessions = draggableSessions;
        }
        public IEnumerable<IDataSourceSessionSummaryViewModel> DraggableSessions { get; }
    }
}
