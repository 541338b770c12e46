/*
 * View for function parameters. Its code only loads the XAML, and it serves as
 * IFunctionParametersView and IView.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class FunctionParametersView : UserControl, IFunctionParametersView, IView
    {
        public FunctionParametersView()
        {
            this.InitializeComponent();
        }
    }
}
