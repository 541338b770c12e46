using System;
using System.Threading.Tasks;
using PRIDETIX.SqlRaceDistribution.Messaging.Handshake;

namespace PRIDETIX.SqlRaceDistribution.Messaging.Base
{
    /// <summary>
    /// A handshake step against one SQL Race database server. Steps run in the background and
    /// report progress, success and failures (the server's own error text) through
    /// NotificationEvent.
    /// </summary>
    public abstract class HandshakeBase
    {
        protected HandshakeBase(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public event EventHandler<HandshakeEventArgs> NotificationEvent;

        protected string ConnectionString { get; }

        protected void Notify(string message)
        {
            NotificationEvent?.Invoke(this, new HandshakeEventArgs(message));
        }

        /// <summary>
        /// Runs the step on a worker; an exception ends it and its message is reported.
        /// </summary>
        protected void Run(Action step)
        {
            Task.Run(() =>
            {
                try
                {
                    step();
                }
                catch (Exception ex)
                {
                    Notify(ex.Message);
                }
            });
        }
    }
}
