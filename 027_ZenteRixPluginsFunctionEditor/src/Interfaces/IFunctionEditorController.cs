/*
 * Central contract of the function editor. It holds the observable set of definition controllers
 * and the selected one; it creates, removes, saves and builds functions and opens the tool
 * windows. It raises events for additions, changes, renames, removals, refreshes, build start and
 * finish, validation failures and selection changes.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionEditorController : IDisposable
    {    
        event EventHandler<FunctionEventArgs> FunctionAdded;
        event EventHandler<FunctionBuildFinishedEventArgs> FunctionBuildFinished;
        event EventHandler<FunctionBuildStartedEventArgs> FunctionBuildStarted;
        event EventHandler<FunctionEventArgs> FunctionModified;
        event EventHandler<FunctionEventArgs> FunctionRemoved;
        event EventHandler<FunctionEventArgs> FunctionRenamed;
        event EventHandler FunctionsRefreshed;
        event EventHandler<FunctionValidationResultsEventArgs> FunctionValidationFailed;
        event EventHandler<SelectedFunctionDefinitionChangedEventArgs> SelectedFunctionDefinitionChanged;

        DeferredNotificationObservableCollection<IFunctionDefinitionController> FunctionDefinitions { get; }
        /// <summary>
        /// The selection can be set by controller here, or by a controller's instance Guid through
        /// SetSelectedFunctionDefinition.
        /// </summary>
        IFunctionDefinitionController SelectedFunctionDefinition { get; set; }

        void BuildSelectedFunction();
        IFunctionDefinitionController CreateNewFunction();
        IFunctionDefinitionController CreateNewFunctionExample();
        void RemoveFunction(IFunctionDefinitionController controller);
        void Save(IFunctionDefinitionController functionDefinition);
        void SetSelectedFunctionDefinition(Guid instanceIdentifier);
        void ShowFunctionBrowser();
        void ShowFunctionBuildOutput();
        void ShowFunctionParameterBrowser();
        void ShowFunctionParameters();
        void ShowFunctionProperties();
    }
}
