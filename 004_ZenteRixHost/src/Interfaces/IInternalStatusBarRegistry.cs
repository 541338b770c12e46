/*
 * Extends the public status bar registry with read-only access to its current registrations.
 */
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Host.StatusBar;

namespace ZenteRix.Host.Interfaces;

internal interface IInternalStatusBarRegistry : IStatusBarRegistry
{
    IReadOnlyList<StatusBarRegistration> StatusBarRegistrations { get; }
}
