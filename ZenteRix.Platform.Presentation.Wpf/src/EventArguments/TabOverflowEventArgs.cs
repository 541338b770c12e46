using System;
using ActiproSoftware.Windows.Controls;

namespace ZenteRix.Platform.Presentation.Wpf.EventArguments
{
    /// <summary>
    /// The page tabs' overflow behaviour after a settings change.
    /// </summary>
    public sealed class TabOverflowEventArgs : EventArgs
    {
        public TabOverflowEventArgs(TabOverflowBehavior tabOverflowBehavior)
        {
            TabOverflowBehavior = tabOverflowBehavior;
        }

        public TabOverflowBehavior TabOverflowBehavior { get; }
    }
}
