/*
 * Code-behind for the circuit editor user control; its constructor only loads the content defined
 * in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Editor
{
    /// <summary>
    /// Interaction logic for CircuitEditorView.xaml
    /// </summary>
    internal partial class CircuitEditorView : UserControl
    {
        public CircuitEditorView()
        {
            InitializeComponent();
        }
    }
}
