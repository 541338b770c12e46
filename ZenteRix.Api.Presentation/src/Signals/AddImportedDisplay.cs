using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Asks the selected page to add an imported display.
    /// </summary>
    public sealed class AddImportedDisplay : SignalBase<AddImportedDisplayArgs>
    {
        public AddImportedDisplay(AddImportedDisplayArgs data)
            : base(data)
        {
        }
    }
}
