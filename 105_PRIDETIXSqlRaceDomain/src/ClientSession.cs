using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// One client's hold on an open session; the session manager closes the session when the
    /// last hold on it is closed.
    /// </summary>
    internal sealed class ClientSession : IClientSession
    {
        private readonly SessionManager sessionManager;
        private bool closed;

        public ClientSession(Session session, SessionManager sessionManager)
        {
            Session = session ?? throw new ArgumentNullException(nameof(session));
            this.sessionManager = sessionManager;
        }

        public Session Session { get; }

        public Guid ClientSubscriberId { get; } = Guid.NewGuid();

        public void Close()
        {
            if (closed)
            {
                return;
            }

            closed = true;
            sessionManager.Close(this);
        }

        public void Dispose()
        {
            Close();
        }
    }
}
