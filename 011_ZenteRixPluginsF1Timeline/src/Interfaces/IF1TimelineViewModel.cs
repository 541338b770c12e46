/*
 * Timeline view model contract that adds a size-changed command to the base view model,
 * change-notification and disposal interfaces.
 */
using ZenteRix.Api.Presentation.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    internal interface IF1TimelineViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        ICommand CommandSizeChanged { get; }
    }
}
