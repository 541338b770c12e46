/*
 * Applies a compare mode to every composite session in the containers whose identifier matches,
 * and reads back the mode of a container's primary session. For each session the setup provider
 * resolves the mode, session key and lap id; non-primary sessions are moved to that lap before the
 * container records the mode.
 */
namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    using System.Linq;
    using Api.Core.Sessions;
    using Api.Data.Sessions;
    using Interfaces;

    internal class SetCompareService : ISetCompareService
    {
        private readonly ISessionService sessionService;
        private readonly ICompositeSessionCompareModeSetupProvider setupProvider;

        public SetCompareService(ICompositeSessionCompareModeSetupProvider setupProvider, ISessionService sessionService)
        {
            this.setupProvider = setupProvider;
            this.sessionService = sessionService;
        }

        public SessionCompareMode GetCurrentCompareMode(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            var compositeSessionContainerController = this.sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier == compositeSessionContainerIdentifier);
            // Falls back to FastestLap when no container matches or the container has no primary
            // session.
            return compositeSessionContainerController?.PrimaryCompositeSession?.SessionCompareMode ?? SessionCompareMode.FastestLap;
        }

        public void SetCompareModeForSet(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, SessionCompareMode compareMode)
        {
            // Get all composite session containers
            foreach (var compositeSessionContainer in this.sessionService.CompositeSessionContainerControllers)
            {
                if (compositeSessionContainer.InstanceIdentifier != compositeSessionContainerIdentifier) continue;

                // Go through composite sessions in each container which we want to manipulate
                foreach (var compositeSession in compositeSessionContainer.CompositeSessions)
                {
                    // Copied per session because the provider may change the mode by ref, for
                    // example FastestLap to Global when no fastest lap exists, and that change
                    // must not carry over to the next session.
                    var newMode = compareMode;
                    // Sessions with no lap under the current point make Provide return false and
                    // are left unchanged.
                    if (this.setupProvider.Provide(compositeSession, ref newMode, out var sessionKey, out var lapId))
                    {
                        // If the session is not the primary one AND current lap under current point is different from new lap
                        if (!compositeSession.IsPrimary && compositeSession.GetLapUnderCurrentPoint().LapId != lapId)
                        {
                            compositeSession.SetTimeBaseToLapId(lapId, sessionKey);
                        }

                        // Finally set new range selector mode
                        compositeSessionContainer.SetSessionCompareMode(compositeSession.Key, newMode, sessionKey, lapId);
                    }
                }
            }
        }
    }
}
