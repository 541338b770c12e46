using System;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// Each value is a single bit, so values combine. None means no bit is set.
    /// </summary>
    [Flags]
    public enum WorkbookState
    {
        None = 0,
        Loaded = 0x01,
        Dirty = 0x02,
        Changed = 0x1000,
        ActivateActivePage = 0x2000,
        ClosedForSession = 0x4000
    }
}
