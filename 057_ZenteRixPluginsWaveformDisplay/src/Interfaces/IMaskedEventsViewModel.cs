/*
 * Property-change notifying view model with a window layout. It holds a settable list of masked
 * event data and a call that shows the masked events window.
 */
using System.Collections.Generic;
using System.ComponentModel;

using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.WaveformDisplay.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IMaskedEventsViewModel : INotifyPropertyChanged, IWindowLayout
    {
        IList<MaskedEventData> MaskedEventData { get; set; }

        void ShowMaskedEventsWindow();
    }
}
