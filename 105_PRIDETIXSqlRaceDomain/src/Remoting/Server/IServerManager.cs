/*
 * Declares server setup, taking a flag for whether to start the server.
 */
using PRIDETIX.SqlRace.Domain.Remoting;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    public interface IServerManager
    {
        void ConfigureServer(bool startServer);
    }
}
