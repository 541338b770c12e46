using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Unlike the other details classes this one is mutable; set all three properties before it is
    /// sent.
    /// </summary>
    public sealed class ToggleGlobalSessionEnabledDetails
    {
        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; set; }

        public CompositeSessionKey CompositeSessionKey { get; set; }

        public bool IsEnabled { get; set; }
    }
}
