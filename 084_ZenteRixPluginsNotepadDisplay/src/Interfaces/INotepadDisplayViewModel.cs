using System.Reflection.Emit;
using System.Windows;
using System.Windows.Media;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.NotepadDisplay.Interfaces
{
    /// <summary>
    /// Interface for <see cref="NotepadDisplayViewModel">View Model</see> to present a textual
    /// data display in <see cref="NotepadDisplay">Display</see>. 
    /// </summary>
    internal interface INotepadDisplayViewModel : IDisplayViewModel
    {
        #region Display Properties
        /// <summary>
        /// TextColor is a string here; the view model stores it as a name such as "Black".
        /// </summary>
        string TextColor { get; set; }
        FontFamily TextFontFamily { get; set; }
        int TextFontSize { get; set; }
        /// <summary>
        /// Alignment and padding apply to the TextBox holding the notes; padding uses Thickness as
        /// its value type.
        /// </summary>
        HorizontalAlignment TextBoxHorizontalAlignment { get; set; }
        VerticalAlignment TextBoxVerticalAlignment { get; set; }
        Thickness TextBoxPadding { get; set; }
        #endregion // Display Properties
    }
}
