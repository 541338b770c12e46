/*
 * Declares what the parameter browser view model offers: change notification, window layout,
 * disposal, a command to add parameters and the presenter for the selected parameter.
 */
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Windows;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace ZenteRix.Plugins.ParameterBrowser.Interfaces
{
    internal interface IParameterBrowserViewModel : IDisposable, INotifyPropertyChanged, IWindowLayout
    {
        ICommand AddParametersCommand { get; }
        ISelectedParameterPresenterView SelectedParameterPresenter { get; }
    }
}
