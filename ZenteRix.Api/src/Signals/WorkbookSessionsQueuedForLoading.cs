using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A workbook queued its sessions for loading (the instance identifiers of those sessions, as their SessionModel gives them).
    /// </summary>
    public sealed class WorkbookSessionsQueuedForLoading : SignalBase
    {
        public WorkbookSessionsQueuedForLoading(IEnumerable<Guid> instanceIdentifiers)
        {
            InstanceIdentifiers = instanceIdentifiers;
        }

        public IEnumerable<Guid> InstanceIdentifiers { get; }
    }
}
