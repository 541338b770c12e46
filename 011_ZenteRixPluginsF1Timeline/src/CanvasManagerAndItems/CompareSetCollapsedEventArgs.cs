/*
 * Event data that carries one composite session container identifier for a compare set, fixed at
 * construction and read-only afterwards.
 */
using System;

using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems
{
    internal class CompareSetCollapsedEventArgs : EventArgs
    {
        public CompareSetCollapsedEventArgs(CompositeSessionContainerIdentifier setGuid)
        {
            SetGuid = setGuid;
        }

        public CompositeSessionContainerIdentifier SetGuid { get; }
    }
}
