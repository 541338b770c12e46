/*
 * Pairs an RTA session with a client session under one disposable handle. Session identity and
 * subscriber id come from the client session, while waiting for configuration and resolving apps,
 * parameters and events are forwarded unchanged to the RTA session. Disposing, directly or through
 * Close, disposes both owned sessions once, RTA session first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Config;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.RTA;

internal sealed class RTAClientSession : IRTAClientSession
{
    private readonly RTASession rtaSession;
    private readonly IClientSession clientSession;

    internal RTAClientSession(RTASession rtaSession, IClientSession clientSession)
    {
        this.rtaSession = rtaSession ?? throw new ArgumentNullException(nameof(rtaSession));
        this.clientSession = clientSession ?? throw new ArgumentNullException(nameof(clientSession));
    }

    /// <summary>
    /// Finalizer backstop for when a caller forgets to dispose; it calls the same idempotent
    /// Dispose but leaves the owned sessions to their own finalization.
    /// </summary>
    ~RTAClientSession()
    {
        Dispose(false);
    }

    /// <summary>
    /// Set before any disposal work, so a second Dispose, a Close or the finalizer returns at once.
    /// </summary>
    private bool disposed;
    public void Dispose()
    {
        Dispose(true);
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
            return;
        disposed = true;

        // On the finalizer path, the object is only marked disposed.
        if (!disposing)
            return;

        rtaSession.Dispose();
        clientSession.Dispose();

        // Finalization is suppressed only after both owned sessions have been disposed.
        GC.SuppressFinalize(this);
    }
    public void Close()
    {
        Dispose();
    }

    public Domain.Session Session => clientSession.Session;
    public Guid ClientSubscriberId => clientSession.ClientSubscriberId;

    public Task WaitForConfiguration()
    {
        return rtaSession.WaitForConfiguration();
    }

    /// <summary>
    /// A default filter has both times null and ExcludeRowData false, and it is passed through as
    /// is.
    /// </summary>
    public Task ResolveAppParametersAsync(ICollection<string> appNames, RTAChannelFilter filter = default, System.Threading.CancellationToken cancellationToken = default)
    {
        return rtaSession.ResolveAppParametersAsync(appNames, filter, cancellationToken);
    }

    public Task ResolveParametersAsync(ICollection<string> parameterIdentifiers, RTAChannelFilter filter = default, System.Threading.CancellationToken cancellationToken = default)
    {
        return rtaSession.ResolveParametersAsync(parameterIdentifiers, filter, cancellationToken);
    }

    public Task ResolveEventsAsync(RTAEventsFilter filter = default, System.Threading.CancellationToken cancellationToken = default)
    {
        return rtaSession.ResolveEventsAsync(filter, cancellationToken);
    }
}
