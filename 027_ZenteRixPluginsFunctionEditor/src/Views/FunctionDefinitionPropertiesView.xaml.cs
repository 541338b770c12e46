/*
 * View for a function definition's properties. Construction only loads the XAML, and the type
 * serves as IFunctionDefinitionPropertiesView and IView.
 */
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    internal partial class FunctionDefinitionPropertiesView : UserControl, IFunctionDefinitionPropertiesView, IView
    {
        public FunctionDefinitionPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
