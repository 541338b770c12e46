using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A workbook queued its sessions for loading (the instance identities of their composite sessions).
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
