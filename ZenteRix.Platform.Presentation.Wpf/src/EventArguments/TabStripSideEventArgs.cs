using System;
using ActiproSoftware.Windows.Controls;

namespace ZenteRix.Platform.Presentation.Wpf.EventArguments
{
    /// <summary>
    /// The side of the page tab strip after a settings change.
    /// </summary>
    public sealed class TabStripSideEventArgs : EventArgs
    {
        public TabStripSideEventArgs(Side tabStripSide)
        {
            TabStripSide = tabStripSide;
        }

        public Side TabStripSide { get; }
    }
}
