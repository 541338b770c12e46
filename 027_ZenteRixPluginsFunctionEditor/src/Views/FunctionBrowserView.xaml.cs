/*
 * Hosts the function list and exposes a command that starts inline renaming of one function's
 * entry.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class FunctionBrowserView : UserControl, IFunctionBrowserView, IView
    {
        public FunctionBrowserView()
        {
            this.InitializeComponent();

            this.RenameFunctionCommand = new DelegateCommand<IFunctionDefinitionController>(delegate(IFunctionDefinitionController controller)
            {
                // Picks the first EditableTextBlock found under FunctionList whose DataContext
                // equals the given controller. If none matches, the command does nothing.
                EditableTextBlock textBlock = this.FunctionList.FindChildren<EditableTextBlock>().FirstOrDefault(x => object.Equals(x.DataContext, controller));
                if (textBlock == null)
                {
                    return;
                }

                // This has no effect when the block's IsEditable is false, because the
                // IsInEditMode setter ignores true in that case.
                textBlock.IsInEditMode = true;
                Keyboard.Focus(textBlock);
            });
        }

        public ICommand RenameFunctionCommand
        {
            get;
        }
    }
}
