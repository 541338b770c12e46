using System;
using System.Collections.Generic;
using ZenteRix.Host.Interfaces;

namespace ZenteRix.Host.StatusBar
{
    /// <summary>
    /// Collects the status bar items that plug-ins register, in registration order.
    /// </summary>
    internal sealed class StatusBarRegistry : IInternalStatusBarRegistry
    {
        private readonly List<StatusBarRegistration> statusBarRegistrations = new List<StatusBarRegistration>();

        public IReadOnlyList<StatusBarRegistration> StatusBarRegistrations => statusBarRegistrations.AsReadOnly();

        public void Register(Type viewType, Type viewModelType)
        {
            statusBarRegistrations.Add(new StatusBarRegistration(viewType, viewModelType));
        }
    }
}
