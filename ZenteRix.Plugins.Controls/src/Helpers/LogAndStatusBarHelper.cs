using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.Controls.Helpers
{
    public static class LogAndStatusBarHelper
    {
        /// <summary>
        /// Logs the message (as an error or as information) and shows the status-bar message.
        /// </summary>
        public static void LogMessageAndUpdateStatusBar(ILogger logger, ISignalBus signalBus, string statusBarMessage, string logMessage, bool isError)
        {
            if (isError)
            {
                logger.Error(logMessage);
                signalBus.SendErrorMessage(statusBarMessage);
            }
            else
            {
                logger.Information(logMessage);
                signalBus.SendStatusMessage(statusBarMessage);
            }
        }
    }
}
