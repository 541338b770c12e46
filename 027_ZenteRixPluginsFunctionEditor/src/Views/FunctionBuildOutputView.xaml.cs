/*
 * View for function build output. Its code only loads its XAML, and it serves as
 * IFunctionBuildOutputView and IView.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class FunctionBuildOutputView : UserControl, IFunctionBuildOutputView, IView
    {
        public FunctionBuildOutputView()
        {
            this.InitializeComponent();
        }
    }
}
