using System;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    /// <summary>
    /// The window that lists the masked events; it hides instead of closing, so one instance is reused.
    /// </summary>
    internal interface IMaskedEventsWindow : IWindow, IDisposable
    {
    }
}
