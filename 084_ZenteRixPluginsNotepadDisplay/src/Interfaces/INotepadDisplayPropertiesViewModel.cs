/*
 * Declares the settings the Notepad display's properties view model exposes on top of the base
 * display-properties contract: text box alignment and padding, text colour, font family and font
 * size, each readable and writable.
 */
using System.Windows;
using System.Windows.Media;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.NotepadDisplay.Interfaces
{
    /// <summary>
    /// Interface for <see cref="IDisplayPropertiesViewModel" /> for Notepad Display.
    /// </summary>
    internal interface INotepadDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        #region Display Properties
        HorizontalAlignment TextBoxHorizontalAlignment { get; set; }
        VerticalAlignment TextBoxVerticalAlignment { get; set; }
        Thickness TextBoxPadding { get; set; }
        Color TextColor { get; set; }
        FontFamily TextFontFamily { get; set; }
        int TextFontSize { get; set; }
        #endregion // Display Properties
    }
}
