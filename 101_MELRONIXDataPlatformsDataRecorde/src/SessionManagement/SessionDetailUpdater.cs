using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    /// <summary>
    /// Applies a session's identifier and details to its wrapper, each only when the writing config
    /// enables it.
    /// </summary>
    internal class SessionDetailUpdater : ISessionDetailUpdater
    {
        private readonly IWritingConfigProvider writingConfigProvider;
        private readonly IClientSessionWrapperProvider clientSessionWrapperProvider;

        public SessionDetailUpdater(IClientSessionWrapperProvider clientSessionWrapperProvider, IWritingConfigProvider writingConfigProvider)
        {
            this.clientSessionWrapperProvider = clientSessionWrapperProvider;
            this.writingConfigProvider = writingConfigProvider;
        }

        public void UpdateSession(RecorderSessionInfo sessionInfo)
        {
            var writingConfig = this.writingConfigProvider.GetWritingConfig();

            if (!this.clientSessionWrapperProvider.TryGetClientSession(
                    sessionInfo.SessionKey, out var clientSessionWrapper) || clientSessionWrapper == null)
            {
                return;
            }

            // Setting the identifier does not depend on the details flag; an unknown session is
            // skipped before either is applied.
            if (writingConfig.UseStreamApiSessionIdentifier)
            {
                clientSessionWrapper.UpdateIdentifier(this.ResolveIdentifier(sessionInfo));
            }

            if (!writingConfig.UseStreamApiSessionDetails)
            {
                return;
            }
            foreach (var kvp in sessionInfo.SessionDetails)
            {
                clientSessionWrapper.UpdateSessionDetail(kvp.Key, kvp.Value);
            }
        }

        // For an associate session whose paired main session is still known, the identifier is built from the main
        // session's identifier, the associate's session type and its three-digit version; otherwise the
        // identifier reported for the session is used as is.
        private string ResolveIdentifier(RecorderSessionInfo sessionInfo)
        {
            if (this.clientSessionWrapperProvider.TryGetAssociateSessionInfo(sessionInfo.SessionKey, out var associateSessionInfo)
                && associateSessionInfo.HasValue
                && this.clientSessionWrapperProvider.TryGetClientSession(associateSessionInfo.Value.MainSessionKey, out var mainClientSessionWrapper)
                && mainClientSessionWrapper != null)
            {
                // The version is zero-padded to three digits, for example main "R1", type "VIRT"
                // and version 7 give "R1.VIRT.007". The main wrapper is used even if it is
                // disposed.
                return $"{mainClientSessionWrapper.SessionIdentifier}.{associateSessionInfo.Value.SessionType}.{associateSessionInfo.Value.Version:D3}";
            }

            return sessionInfo.Identifier;
        }
    }
}
