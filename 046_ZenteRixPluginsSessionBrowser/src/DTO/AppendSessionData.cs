/*
 * Adds a batch identifier and an optional drop target to the selected-session payload. The drop
 * target is null when the caller omits it, and both are get-only properties fixed at construction.
 */
using System;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System.Collections.Generic;

namespace ZenteRix.Plugins.SessionBrowser.DTO
{
    internal class AppendSessionData : SelectedSessionData, IAppendSessionData
    {
        public AppendSessionData(IEnumerable<IDataSourceSessionSummaryViewModel> draggableSessions, Guid batchAppendLoadIdentifier, ICompositeSessionViewModel dropTarget = null)  : base (draggableSessions)
        {
            BatchIdentifier = batchAppendLoadIdentifier;
            DropTarget = dropTarget;
        }
        
        public Guid BatchIdentifier { get; }
        public ICompositeSessionViewModel DropTarget { get; }
    }
}
