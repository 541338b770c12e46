using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The manual offset of a composite session changed.
    /// </summary>
    public sealed class OffsetChangedEventArgs : EventArgs
    {
        public OffsetChangedEventArgs(ManualOffset offset)
        {
            Offset = offset;
        }

        public ManualOffset Offset { get; }
    }
}
