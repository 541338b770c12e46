using System;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// A dialog (overlay) on the active display was opened or closed.
    /// </summary>
    public sealed class OverlayOnActiveDisplayChangedEventArgs : EventArgs
    {
        public OverlayOnActiveDisplayChangedEventArgs(bool isOpen)
        {
            IsOpen = isOpen;
        }

        public bool IsOpen { get; }
    }
}
