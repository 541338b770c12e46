using System.Net;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// Represents the server-side component of the client-server framework.
    /// </summary>
    internal interface IServer
    {
        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        bool IsRunning { get; }

        /// <summary>
        /// Starts the server using the specified path to underlying data.
        /// </summary>
        /// <param name="serverEndPoint">The server end point.</param>
        /// <param name="connectionString">The database connection string.</param>
        /// <param name="sessionManager">The session manager.</param>
        void Start(IPEndPoint serverEndPoint, string connectionString, SessionManager sessionManager);
    }
}
