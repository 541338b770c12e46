using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// A display read from a file, to add to the selected page.
    /// </summary>
    public sealed class AddImportedDisplayArgs
    {
        public AddImportedDisplayArgs(Display display)
        {
            Display = display;
        }

        public Display Display { get; }
    }
}
