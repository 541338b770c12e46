/*
 * Central disposable dashboard contract that holds the loaded configuration and its file path, and
 * exposes settings for data logging throttling and for locking cars to the grid. Each of the four
 * settable settings has a matching change event. Server status, server version, session status and
 * parameter data come in keyed by server IP address. Typed events announce processed messages,
 * data and status updates, and stale-state changes, so subscribers are told of changes instead of
 * polling. Stale sessions can be cleared, and that has its own event.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    internal interface IDashboardService : IDisposable
    {
        event EventHandler ConfigurationFilePathChanged;

        event EventHandler DataLoggingThrottleEnabledChanged;

        event EventHandler DataLoggingThrottleHzChanged;

        event EventHandler LockCarsToGridChanged;

        event EventHandler<ParameterDataMessageProcessedEventArgs> ParameterDataMessageProcessed;

        event EventHandler<ParameterDataUpdatedEventArgs> ParameterDataUpdated;

        event EventHandler<ServerStatusUpdatedEventArgs> ServerStatusUpdated;

        event EventHandler<SessionStaleStateChangedEventArgs> SessionStaleStateChanged;

        event EventHandler<SessionStatusUpdatedEventArgs> SessionStatusUpdated;

        event EventHandler StaleSessionsCleared;

        IDashboardConfiguration Configuration { get; }

        string ConfigurationFilePath { get; set; }

        bool DataLoggingThrottleEnabled { get; set; }

        int DataLoggingThrottleHz { get; set; }

        bool LockCarsToGrid { get; set; }

        void ClearStaleSessions();
        string GetServerStatus();
        IDashboardLiveSession GetSession(string sessionKey);
        /// <summary>
        /// Takes the page view models as an argument, which matches the configuration service's
        /// save, since that also needs the pages.
        /// </summary>
        void SaveConfiguration(IList<IPageViewModel> pages);
        void SelectConfigurationFile();
        void SetServerStatus(string serverIpAddress, string status);
        void SetServerVersion(string serverIpAddress, string version);
        /// <summary>
        /// One call delivers a dictionary of DashboardData entries, all for a single server
        /// address.
        /// </summary>
        void UpdateParameterData(string serverIpAddress, IDictionary<string, DashboardData> data);
        void UpdateSessionStatus(string serveripAddress, SessionStatusMessage sessionStatusMessage);
    }
}
