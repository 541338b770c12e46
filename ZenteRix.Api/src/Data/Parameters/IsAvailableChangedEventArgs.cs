using System;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter became available in its session or stopped being so.
    /// </summary>
    public sealed class IsAvailableChangedEventArgs : EventArgs
    {
        public IsAvailableChangedEventArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }

        public bool IsAvailable { get; }
    }
}
