/*
 * Signal type that adds no members to SignalBase.
 */
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.GoTo.Signals;

internal class OpenGoToWindow : SignalBase
{
}
