/*
 * Function editor view whose code only loads its XAML layout. It is excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class FunctionEditorView : UserControl
    {
        public FunctionEditorView()
        {
            this.InitializeComponent();
        }
    }
}
