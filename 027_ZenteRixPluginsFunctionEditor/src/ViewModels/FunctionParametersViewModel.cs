/*
 * A tool-window view model for a parameters panel that mirrors the function editor controller's
 * selected function, docked on the right in the parameters group and shown at start. The
 * controller stores the selection: reads and writes go straight to it. Controller selection-change
 * and refresh events raise property notifications so bindings re-read the current selection.
 */
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Properties;
using System;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal sealed class FunctionParametersViewModel : FunctionEditorToolWindowViewModel,
        IFunctionParametersViewModel
    {
        private readonly IFunctionEditorController functionEditorController;

        public FunctionParametersViewModel(IFunctionEditorController functionEditorController)
        {
            this.functionEditorController = functionEditorController;
            Title = Resources.FunctionParametersTitle;
            Identity = Resources.FunctionParametersWindowIdentity;
            DefaultDock = Side.Right;
            DockGroup = Resources.DockGroupParameters;
            IsInitiallyAutoHidden = false;

            SubscribeToEvents();
        }

        /// <summary>
        /// The setter notifies even when the value is unchanged. HandleSelectedFunctionChanged
        /// usually passes a value the controller already holds, and bindings still need to
        /// re-query.
        /// </summary>
        public IFunctionDefinitionController SelectedFunctionDefinitionController
        {
            get => functionEditorController.SelectedFunctionDefinition;
            set
            {
                if (functionEditorController.SelectedFunctionDefinition == value)
                {
                    NotifyPropertyChanged(nameof(SelectedFunctionDefinitionController));
                    return;
                }

                functionEditorController.SelectedFunctionDefinition = value;
                NotifyPropertyChanged(nameof(SelectedFunctionDefinitionController));
            }
        }

        /// <summary>
        /// Detaching the controller events stops the controller from keeping this instance
        /// reachable through its handlers.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();

            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Notifies only when a selection with a loaded FunctionDefinition exists; otherwise the
        /// refresh is ignored.
        /// </summary>
        private void HandleFunctionsRefreshed(object sender, EventArgs e)
        {
            //We want to trigger the Handling Error behaviour for any invalid parameters.
            if (SelectedFunctionDefinitionController?.FunctionDefinition != null)
            {
                NotifyPropertyChanged(nameof(SelectedFunctionDefinitionController));
            }
        }

        private void HandleSelectedFunctionChanged(object sender, SelectedFunctionDefinitionChangedEventArgs e)
        {
            SelectedFunctionDefinitionController = e.NewValue;
        }

        private void SubscribeToEvents()
        {
            functionEditorController.SelectedFunctionDefinitionChanged += HandleSelectedFunctionChanged;
            functionEditorController.FunctionsRefreshed += HandleFunctionsRefreshed;
        }

        private void UnsubscribeFromEvents()
        {
            functionEditorController.SelectedFunctionDefinitionChanged -= HandleSelectedFunctionChanged;
            functionEditorController.FunctionsRefreshed -= HandleFunctionsRefreshed;
        }
    }
}
