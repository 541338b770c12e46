/*
 * Immutable event data carrying one long cursor point, fixed at construction.
 */
namespace ZenteRix.Automation.Client
{
    using System;

    public sealed class CursorPointChangedEventArgs : EventArgs
    {
        #region Constructors (1)

        public CursorPointChangedEventArgs(long point) { Point = point; }

        #endregion Constructors

        #region Properties (1)

        public long Point { get; }

        #endregion Properties
    }
}
