/*
 * Code-behind for the recorder editor window, which Plugin pairs with RecorderEditorViewModel
 * through the view service.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for RecorderEditorWindow.xaml
    /// </summary>
    internal partial class RecorderEditorWindow : Window
    {
        public RecorderEditorWindow()
        {
            this.InitializeComponent();
        }
    }
}
