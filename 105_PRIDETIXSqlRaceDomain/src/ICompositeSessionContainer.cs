using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Holds several composite sessions. Index zero is the primary composite session, and the
    /// others are compared against it.
    /// </summary>
    public interface ICompositeSessionContainer : IDisposable
    {
        /// <summary>
        /// Gets the composite sessions.
        /// </summary>
        /// <value>The underlying composite sessions.</value>
        IReadOnlyList<ICompositeSession> CompositeSessions { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ICompositeSessionContainer"/> is disposed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if disposed; otherwise, <c>false</c>.
        /// </value>
        bool Disposed { get; }

        /// <summary>
        /// Gets the name of the container.
        /// </summary>
        /// <value>The name of the container.</value>
        string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the key to identify the container.
        /// </summary>
        /// <value>The key.</value>
        CompositeSessionContainerKey Key { get; set; }

        /// <summary>
        /// Gets the primary composite session.
        /// </summary>
        /// <value>The primary.</value>
        ICompositeSession PrimaryCompositeSession { get; }

        /// <summary>
        /// Gets the mapper uri.
        /// </summary>
        /// <value>The mapper uri.</value>
        string XAxisParameter { get; }

        /// <summary>
        /// Adds the specified composite session to this container.
        /// </summary>
        /// <param name="compositeSession">The composite session to add.</param>
        void Add(ICompositeSession compositeSession);

        /// <summary>
        /// Adds the specific composite sessions to this container
        /// </summary>
        /// <param name="compositeSessions">List of composite sessions.</param>
        void Add(List<ICompositeSession> compositeSessions);

        /// <summary>
        /// Creates a new composite telemetry data access instance.
        /// </summary>
        /// <param name="identifier">The parameter identifier.</param>
        ICompositeContainerParameterDataAccess CreateParameterDataAccess(string identifier);

        /// <summary>
        /// Promotes a composite session to the primary composite session.
        /// Two things will happen in this method. First an internal list is reordered so that the session that matches the specified key will be placed at index zero
        /// and be considered as the new primary composite session in this instance. Secondly the session that was primary before this method was invoked will be updated
        /// so that it is reflected correctly in the returned list.
        /// </summary>
        /// <param name="key">The unique key identifying the instance to promote.</param>
        /// <returns>The previous primary composite session.</returns>
        ICompositeSession PromoteToPrimary(CompositeSessionKey key);

        /// <summary>
        /// Remove the composite session associated to the specified composite session key from this container.
        /// </summary>
        /// <param name="key">Composite session's unique key.</param>
        void Remove(CompositeSessionKey key);

        /// <summary>
        /// Removes the composite sessions associated to the specified composite session keys from this container.
        /// </summary>
        /// <param name="keys">Composite session keys.</param>
        void Remove(List<CompositeSessionKey> keys);

        /// <summary>
        /// Sets how the sessions should be compared.
        /// </summary>
        /// <param name="autoFit">
        /// If the sessions are to be fitted to the primary composite session.
        /// </param>
        void SetAutoFitLaps(bool autoFit);

        /// <summary>
        /// Sets how a composite telemetry session should be compared to the Primary composite session.
        /// </summary>
        /// <param name="key">The session to configure.</param>
        /// <param name="autoFit">If true, the session will be fitted to the Primary.</param>
        void SetAutoFitLaps(CompositeSessionKey key, bool autoFit);

        /// <summary>
        /// Sets the limit for how much the data may be stretched.
        /// </summary>
        /// <param name="autoFitLimit">The auto fit limit.</param>
        void SetAutoFitLimit(double autoFitLimit);

        /// <summary>
        /// Sets the limit for the composite containe's primary session.
        /// </summary>
        /// <param name="key">The composite session to configure.</param>
        /// <param name="autoFitLimit">The auto fit limit.</param>
        void SetAutoFitLimit(CompositeSessionKey key, double autoFitLimit);

        /// <summary>
        /// Sets the offset value for a specific composite session. Can only be altered if the container is in SessionComparison mode.
        /// </summary>
        /// <param name="key">The Composite Session key to apply the offset to.</param>
        /// <param name="offset">Offset in milliseconds.</param>
        void SetOffsetValue(CompositeSessionKey key, long offset);

        /// <summary>
        /// Sets the offset value of the specified session in percent.
        /// </summary>
        /// <param name="key">The Composite Session key to apply the offset to.</param>
        /// <param name="offset">The offset in percent, from 0.0 to 100.0.</param>
        void SetOffsetValue(CompositeSessionKey key, double offset);

        /// <summary>
        /// Configures this instance with the specified offset.
        /// </summary>
        /// <param name="offset">Offset in milliseconds.</param>
        void SetOffsetValue(long offset);

        /// <summary>
        /// Configures this instance with the specified offset.
        /// </summary>
        /// <param name="offset">Offset in % of the total session length.</param>
        void SetOffsetValue(double offset);

        /// <summary>
        /// Sets the session compare mode.
        /// </summary>
        /// <param name="compositeSessionKey">The composite session key.</param>
        /// <param name="compareMode">The compare mode.</param>
        /// <param name="sessionKey">The secondary session to compare it against.</param>
        /// <param name="lapId">The lap ID for the by Lap mode.</param>
        void SetSessionCompareMode(CompositeSessionKey compositeSessionKey, SessionCompareMode compareMode, SessionKey sessionKey, int? lapId = null);

        /// <summary>
        /// Configures this instance with the mapper.
        /// </summary>
        /// <param name="identifier">The uri.</param>
        void SetXAxisParameter(string identifier);
    }
}
