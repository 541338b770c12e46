/*
 * Tool window view contract exposing a settable scope identity.
 */
using ZenteRix.Api.Core;

namespace ZenteRix.Host.Interfaces.Docking;

internal interface IToolWindowView
{
    IScopeIdentity ScopeIdentity { get; set; }
}
