/*
 * Disposable selector that exposes the selected session controller and raises an event when it
 * changes.
 */
using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal interface ISessionSelectorViewModel : IDisposable
    {
        event EventHandler<SelectedSessionChangedEventArgs> SelectedSessionChanged;

        ISessionController SelectedSession { get; }
    }
}
