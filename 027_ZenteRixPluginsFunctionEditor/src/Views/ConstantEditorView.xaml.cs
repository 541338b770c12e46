/*
 * Code-behind for a user control whose content is defined in its XAML.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    public partial class ConstantEditorView : UserControl
    {
        public ConstantEditorView()
        {
            InitializeComponent();
        }
    }
}
