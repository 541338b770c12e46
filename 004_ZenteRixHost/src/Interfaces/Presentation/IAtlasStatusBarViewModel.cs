using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Status;

namespace ZenteRix.Host.Interfaces.Presentation;

/// <summary>
/// State shown in the main window status bar.
/// </summary>
internal interface IAtlasStatusBarViewModel
{
    // readonly because only updated by the StatusLogger
    ObservableCollection<IStatusMessageDetails> ErrorsAndWarnings { get; }

    /// <summary>
    ///     Used in the application window to indicate the application state (running or not).
    /// </summary>
    SolidColorBrush ApplicationStateColor { get; set; }

    /// <summary>
    ///     Whether the StatusMessage parameter has an error.
    /// </summary>
    bool HasErrors { get; set; }

    /// <summary>
    /// The current status text.
    /// </summary>
    string StatusMessage { get; set; }

    /// <summary>
    /// Clears the list of errors and warnings.
    /// </summary>
    ICommand ClearErrorsCommand { get; }

    /// <summary>
    ///     Returns the error count for the errors and warnings list collection
    /// </summary>
    int ErrorCount { get; }
}
