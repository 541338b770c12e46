using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A display that can be printed (its view models offer print options).
    /// </summary>
    public interface IPrintableDisplayViewModel : IDisplayViewModel
    {
        /// <summary>
        /// Gets the display ready to be printed (before the preview or the print).
        /// </summary>
        void OnPrintPreview();

        /// <summary>
        /// Runs once the display has been printed.
        /// </summary>
        void OnPrintExecuted();
    }
}
