/*
 * Event data for a change of selected display set, carrying the previous and the new selection;
 * either may be null, as their annotations allow.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    using System;
    using JetBrains.Annotations;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    public sealed class SelectedChangedEventArgs : EventArgs
    {
        public SelectedChangedEventArgs(IDisplaySet previous, [CanBeNull] IDisplaySet current)
        {
            Previous = previous;
            Current = current;
        }

        [CanBeNull]
        public IDisplaySet Current { get; }

        [CanBeNull]
        public IDisplaySet Previous { get; }
    }
}
