using System;

namespace ZenteRix.Api.Model
{
    [Flags]
    public enum WorkbookState
    {
        None = 0,
        Loaded = 1,
        Changed = 2,
        Dirty = 4,
        ActivateActivePage = 8,
        ClosedForSession = 16
    }
}
