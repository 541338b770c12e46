/*
 * Code-behind for the circuit editor window; its constructor only loads the content defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Editor
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal partial class CircuitEditorWindow : Window
    {
        public CircuitEditorWindow()
        {
            InitializeComponent();
        }
    }
}
