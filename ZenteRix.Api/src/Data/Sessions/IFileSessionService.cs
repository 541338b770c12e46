using System;
using SELNEVO.Core;
using ZenteRix.Platform.Data.Sessions;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// What happens to session files: a file session indexed, the steps and errors of processing its configuration,
    /// a session file deleted.
    /// </summary>
    public interface IFileSessionService
    {
        event EventHandler<FileSessionEventArgs> FileSessionIndexed;

        event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingStep;

        event EventHandler<IdentifierEventArgsWithMessage<SessionKey>> FileSessionConfigurationProcessingError;

        event EventHandler<FileSessionEventArgs> FileSessionDeleted;
    }
}
