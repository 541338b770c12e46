using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A set's primary composite session changed.
    /// </summary>
    public sealed class PrimaryCompositeSessionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Takes the old controller first and the new one second; swapping the arguments reverses
        /// the reported change.
        /// </summary>
        public PrimaryCompositeSessionChangedEventArgs(ICompositeSessionController oldPrimaryCompositeSessionController,
            ICompositeSessionController newPrimaryCompositeSessionController)
        {
            OldPrimaryCompositeSessionController = oldPrimaryCompositeSessionController;
            NewPrimaryCompositeSessionController = newPrimaryCompositeSessionController;
        }

        public ICompositeSessionController OldPrimaryCompositeSessionController { get; }

        public ICompositeSessionController NewPrimaryCompositeSessionController { get; }
    }
}
