/*
 * Carries one composite session identifier, set once in the constructor, on a signal derived from
 * SignalBase.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.F1Timeline.Signals
{
    internal class ColorPickerOpened : SignalBase
    {
        public ColorPickerOpened(CompositeSessionIdentifier identifier)
        {
            Identifier = identifier;
        }

        public CompositeSessionIdentifier Identifier { get; }
    }
}
