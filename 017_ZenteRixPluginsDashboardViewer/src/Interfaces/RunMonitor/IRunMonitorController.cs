/*
 * Disposable run monitor contract that is started and stopped, reports connected and enabled
 * state, and raises car status update events.
 */
using System;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor
{
    internal interface IRunMonitorController : IDisposable
    {
        event EventHandler<CarStatusUpdatedEventArgs> CarStatusUpdated;

        bool IsConnected { get; }
        bool IsEnabled { get; }

        void Start();
        void Stop();
    }
}
