/*
 * Logs a failed session-summary save and then sends the same text, followed by the exception
 * message, to the user as an error through the signal bus.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using System;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal static class Utilities
    {
        public static void HandleSessionDetailSaveException(ISignalBus signalBus, ILogger logger, Exception ex)
        {
            logger.Error("Error occurred saving session summary value.", ex);
            string message = $"Error occurred saving session summary value. {ex.Message}";
            signalBus.SendErrorMessage(message);
        }
    }
}
