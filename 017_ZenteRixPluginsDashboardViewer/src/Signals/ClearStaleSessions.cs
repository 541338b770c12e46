/*
 * Signal type with no payload, told apart on the signal bus by its type alone.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Dashboard.Viewer.Signals;

internal sealed class ClearStaleSessions : SignalBase
{
}
