/*
 * Disposable contract that gives a view model instance a Guid identifier.
 */
using System;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface IViewModel : IDisposable
    {
        Guid InstanceIdentifier { get; }
    }
}
