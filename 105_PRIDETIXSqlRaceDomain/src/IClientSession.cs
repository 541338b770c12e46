/*
 * Ties a session to a client subscriber id; closable and disposable.
 */
using System;

namespace PRIDETIX.SqlRace.Domain;

public interface IClientSession : IDisposable
{
    Session Session { get; }

    Guid ClientSubscriberId { get; }

    void Close();
}
