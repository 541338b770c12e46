/*
 * Disposable view model for the event marker popup. It holds a settable list of tooltip rows,
 * IsOpen and WantToOpen flags, and a WPF Rect placement rectangle, and it exposes mouse enter and
 * leave commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IEventMarkerPopupViewModel : IViewModel, IDisposable
    {
        IList<EventTooltipData> Data { get; set; }
        bool IsOpen { get; set; }
        ICommand MouseEnterCommand { get; }
        ICommand MouseLeaveCommand { get; }
        Rect PlacementRectangle { get; set; }
        bool WantToOpen { get; set; }
    }
}
