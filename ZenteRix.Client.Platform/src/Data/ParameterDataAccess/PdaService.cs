using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Sessions;

namespace ZenteRix.Client.Platform.Data.ParameterDataAccess
{
    /// <summary>
    /// <see cref="IPdaService"/> over the composite sessions loaded into the program's sets (and their parameters held in memory).
    /// </summary>
    public sealed class PdaService : IPdaService
    {
        private readonly ISessionService sessionService;

        public PdaService(ISessionService sessionService)
        {
            this.sessionService = sessionService;
        }

        public ICompositePdaAdapter GetCompositePda(CompositeSessionKey key, string parameterIdentifier)
        {
            var compositeSession = sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions)
                .OfType<CompositeSessionController>().FirstOrDefault(s => s.Key == key);
            var transientParameter = compositeSession?.GetTransientParameter(parameterIdentifier);
            if (transientParameter != null)
            {
                return new TransientPdaAdapter(transientParameter, compositeSession.SessionControllers.First().Key, compositeSession.Laps);
            }

            var sessions = compositeSession?.SessionControllers.OfType<SessionController>()
                .Where(s => s.Session.GetParameterOrDefault(parameterIdentifier) != null).ToList();
            return sessions == null || sessions.Count == 0 ? null : new CompositePdaAdapter(sessions, parameterIdentifier);
        }
    }
}
