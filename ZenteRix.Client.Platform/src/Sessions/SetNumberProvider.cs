using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISetNumberProvider"/> over the session service's sets.
    /// </summary>
    public sealed class SetNumberProvider : ISetNumberProvider
    {
        private readonly ISessionService sessionService;

        public SetNumberProvider(ISessionService sessionService)
        {
            this.sessionService = sessionService;
        }

        public IEnumerable<int> GetInUsedSetNumbers()
        {
            // Ascending, with duplicates kept, and copied into a list, so later changes to the
            // controllers do not change the result.
            return sessionService.CompositeSessionContainerControllers.Select(c => c.SetNumber).OrderBy(n => n).ToList();
        }
    }
}
