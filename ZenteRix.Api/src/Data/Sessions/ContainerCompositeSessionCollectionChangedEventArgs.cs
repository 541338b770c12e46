using System;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class ContainerCompositeSessionCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Identifies only the container; the state says whether a session was added or removed or
        /// all were cleared, but not which session.
        /// </summary>
        public ContainerCompositeSessionCollectionChangedEventArgs(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            SessionCollectionChangedState sessionCollectionChangedState)
        {
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            SessionCollectionChangedState = sessionCollectionChangedState;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public SessionCollectionChangedState SessionCollectionChangedState { get; }
    }
}
