/*
 * Carries the session chosen in SessionSelectorViewModel when SelectedSessionChanged fires. It can
 * be null, because a refresh clears the selection before choosing a new one.
 */
using System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal sealed class SelectedSessionChangedEventArgs : EventArgs
    {
        public SelectedSessionChangedEventArgs(ISessionController selectedSession)
        {
            this.SelectedSession = selectedSession;
        }

        public ISessionController SelectedSession { get; }
    }
}
