using System;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// What a display needs to reach to show its data.
    /// </summary>
    [Flags]
    public enum ConnectivityRequirement
    {
        None = 0,
        DataService = 1,
        Internet = 2
    }
}
