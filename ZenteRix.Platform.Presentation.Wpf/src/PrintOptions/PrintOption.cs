using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Platform.Presentation.Wpf.PrintOptions
{
    /// <summary>
    /// A section of a display's print options: its header and the view that edits it.
    /// </summary>
    public sealed class PrintOption
    {
        public PrintOption(string header, IViewRegistration viewRegistration)
        {
            Header = header;
            ViewRegistration = viewRegistration;
        }

        public string Header { get; }

        public IViewRegistration ViewRegistration { get; }
    }
}
