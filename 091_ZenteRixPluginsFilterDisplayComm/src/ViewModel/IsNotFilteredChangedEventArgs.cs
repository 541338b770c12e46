/*
 * Carries the new IsNotFiltered value an item reports after it changes.
 */
using System;

namespace ZenteRix.Plugins.FilterDisplay.Common.ViewModel
{
    public sealed class IsNotFilteredChangedEventArgs : EventArgs
    {
        public IsNotFilteredChangedEventArgs(bool isNotFiltered)
        {
            IsNotFiltered = isNotFiltered;
        }

        public bool IsNotFiltered { get; }
    }
}
