using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Data.XAxisMapping
{
    /// <summary>
    /// Asks the displays of a page, or of the whole workbook, to use an x-axis mapping.
    /// </summary>
    public sealed class SetXAxisMapping : SignalBase<SetXAxisMappingArgs>
    {
        public SetXAxisMapping(SetXAxisMappingArgs args)
            : base(args)
        {
        }
    }
}
