/*
 * Disposable data logging contract that is started and stopped, reports whether it is running, and
 * writes on demand through Write.
 */
using System;

using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    internal interface IDataLoggingService : IDisposable
    {
        bool IsRunning { get; }
        void Start();
        void Stop();
        void Write();
    }
}
