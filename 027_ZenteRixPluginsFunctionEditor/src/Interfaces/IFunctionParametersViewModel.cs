/*
 * Tool window view model that tracks which function definition controller is selected for showing
 * parameters.
 */
using System;
using System.ComponentModel;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionParametersViewModel : IFunctionEditorToolWindowViewModel, IDisposable, INotifyPropertyChanged
    {
        IFunctionDefinitionController SelectedFunctionDefinitionController { get; set; }
    }
}
