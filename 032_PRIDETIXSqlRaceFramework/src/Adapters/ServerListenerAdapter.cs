/*
 * Exports the server listener registered with the service locator to MEF composition, resolving it
 * on each read.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Server;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class ServerListenerAdapter
    {
        [Export]
        public IServerListener ServerListener
        {
            get { return ServiceLocator.GetInstance<IServerListener>(); }
        }
    }
}
