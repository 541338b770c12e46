using System;

namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// Invalidation status changed event args.
    /// </summary>
    public sealed class InvalidationStatusChangedEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidationStatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="status">Invalidation status.</param>
        public InvalidationStatusChangedEventArgs(InvalidationStatus status)
        {
            // Invalidation status carried by the event; read-only once constructed.
            Status = status;
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// Gets invalidation status.
        /// </summary>
        public InvalidationStatus Status { get; }

        #endregion Public Properties
    }
}
