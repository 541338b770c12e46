using System;

namespace ZenteRix.Host.StatusBar
{
    /// <summary>
    /// A status bar item registered by a plug-in: the type of its view and the type its view model is
    /// resolved by.
    /// </summary>
    internal sealed class StatusBarRegistration
    {
        public StatusBarRegistration(Type viewType, Type viewModelType)
        {
            ViewType = viewType;
            ViewModelType = viewModelType;
        }

        public Type ViewType { get; }

        public Type ViewModelType { get; }
    }
}
